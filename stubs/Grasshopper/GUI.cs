// Stand-in for Grasshopper: canvas, attributes, capsules, menus and fonts; drawing is a no-op, layout keeps its numbers.
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(MouseButtons button, PointF canvasLocation) { Button = button; CanvasLocation = canvasLocation; }
        public MouseButtons Button { get; }
        public PointF CanvasLocation { get; }
    }

    /// <summary>A menu entry hosting a control; the key handler gets the control's key-down events.</summary>
    public class GH_MenuCustomControl
    {
        public delegate void KeyDownEventHandler(GH_MenuCustomControl sender, KeyEventArgs e);
        public GH_MenuCustomControl(ToolStripDropDown menu, Control control, KeyDownEventHandler keydown, bool enabled, int width, bool lockwidth)
        {
            Control = control;
            var item = new ToolStripControlHost(control) { Enabled = enabled };
            if (width > 0) item.Width = width;
            if (keydown != null) control.KeyDown += (s, e) => keydown(this, e);
            menu?.Items.Add(item);
        }
        public Control Control { get; }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { First, Wires, Groups, Objects, Overlay, Last }
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
    public enum GH_Palette { Normal, Hidden, Locked, Warning, Error, White, Grey, Black, Pink, Brown, Blue, Transparent }

    public class GH_CanvasDocumentChangedEventArgs : EventArgs
    {
        public GH_CanvasDocumentChangedEventArgs(GH_Document newDocument) { NewDocument = newDocument; }
        public GH_Document NewDocument { get; }
    }

    public class GH_Viewport
    {
        public float Zoom { get; set; } = 1f;
        /// <summary>
        /// The visible region is a fixed rectangle two million units wide around the origin, and
        /// Zoom does not change it, so almost any box counts as visible. In Grasshopper the region
        /// follows the canvas control's size, pan and zoom.
        /// </summary>
        public RectangleF VisibleRegion { get; set; } = new RectangleF(-1e6f, -1e6f, 2e6f, 2e6f);
        public bool IsVisible(ref RectangleF rec, float padding)
        {
            var r = rec;
            r.Inflate(padding, padding);
            return VisibleRegion.IntersectsWith(r);
        }
    }

    /// <summary>Headless canvas: holds a document and a viewport, draws nothing.</summary>
    public class GH_Canvas
    {
        public delegate void DocumentChangedEventHandler(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e);
        private GH_Document m_document;
        public event DocumentChangedEventHandler DocumentChanged;
        public GH_Viewport Viewport { get; } = new GH_Viewport();
        public Graphics Graphics { get; set; }
        public GH_Document Document
        {
            get => m_document;
            set
            {
                if (m_document == value) return;
                m_document = value;
                DocumentChanged?.Invoke(this, new GH_CanvasDocumentChangedEventArgs(value));
            }
        }
        /// <summary>
        /// Refresh does nothing in this stub. Grasshopper's canvas repaints itself when it is
        /// refreshed.
        /// </summary>
        public void Refresh() { }
    }

    /// <summary>A drawn box; keeps its bounds, draws nothing.</summary>
    public class GH_Capsule : IDisposable
    {
        private GH_Capsule(RectangleF box) { Box = Rectangle.Round(box); }
        public Rectangle Box { get; }
        public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette) => new GH_Capsule(box);
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text) => new GH_Capsule(box);
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text, int highlight, int radius) => new GH_Capsule(box);
        /// <summary>
        /// Adding a grip and rendering do nothing here, so only the rounded Box is kept.
        /// Grasshopper draws the capsule, and any grip added to it, onto the given graphics.
        /// </summary>
        public void AddOutputGrip(float y) { }
        public void Render(Graphics graphics, bool selected, bool locked, bool hidden) { }
        public void Dispose() { }
    }
}

namespace Grasshopper.Kernel
{
    public enum GH_PickBox { Window, Crossing }

    public static class GH_FontServer
    {
        private static Font s_standard;
        public static Font Standard => s_standard ?? (s_standard = new Font(FontFamily.GenericSansSerif, 8f));
        public static Size MeasureString(string text, Font font) => TextRenderer.MeasureText(text ?? string.Empty, font);
    }

    public interface IGH_Attributes
    {
        bool Selected { get; set; }
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool HasInputGrip { get; }
        bool HasOutputGrip { get; }
        PointF OutputGrip { get; }
        void ExpireLayout();
        void PerformLayout();
    }

    /// <summary>Attributes hold an object's canvas layout and selection; rendering and mouse handling do nothing.</summary>
    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }
        public T Owner { get; }
        public virtual bool Selected { get; set; }
        public virtual RectangleF Bounds { get; set; }
        public virtual PointF Pivot { get; set; }
        public virtual bool AllowMessageBalloon => true;
        public virtual bool HasInputGrip => true;
        public virtual bool HasOutputGrip => true;
        public virtual bool TooltipEnabled => true;
        public virtual PointF OutputGrip => new PointF(Bounds.Right, (Bounds.Top + Bounds.Bottom) / 2f);
        public virtual bool IsPickRegion(PointF point) => Bounds.Contains(point);
        public virtual bool IsPickRegion(RectangleF box, GH_PickBox method) => method == GH_PickBox.Window ? box.Contains(Bounds) : box.IntersectsWith(Bounds);
        public virtual bool IsTooltipRegion(PointF point) => Bounds.Contains(point);
        public virtual bool IsMenuRegion(PointF point) => Bounds.Contains(point);
        protected virtual void Layout() { Bounds = new RectangleF(Pivot, new SizeF(50f, 20f)); }
        public void PerformLayout() => Layout();
        public virtual void ExpireLayout() { }
        protected virtual void PrepareForRender(GH_Canvas canvas) { }
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }
        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component component) : base(component) { }
        /// <summary>Body width grows with the nick name; height follows the larger parameter count (20 px each, at least 1).</summary>
        protected override void Layout()
        {
            int rows = Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            float width = Math.Max(50f, (Owner.NickName ?? "").Length * 7f + 20f);
            Bounds = new RectangleF(Pivot, new SizeF(width, 20f * rows));
        }
    }

    public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param param) : base(param) { }
    }
}

// Namespaces the callers import; each holds one type of its own.
namespace Grasshopper.Kernel.Special
{
    public class GH_Scribble { }
}
namespace Grasshopper.Kernel.Geometry
{
    public class Node2List { }
}
namespace Grasshopper.Kernel.Types.Transforms
{
    public interface ITransform { }
}
namespace Grasshopper.Kernel.Parameters.Hints
{
    public interface IGH_TypeHint { }
}
namespace Grasshopper.Kernel.Expressions
{
    public class GH_ExpressionParser { }
}
namespace Grasshopper.GUI.Gradient
{
    public class GH_Gradient { }
}
namespace Grasshopper.GUI.Canvas.Interaction
{
    public interface IGH_MouseInteraction { }
}
