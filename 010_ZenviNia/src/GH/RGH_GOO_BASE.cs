/*
 * Provides an integer parameter that stores enum choices as their positions among the enum's
 * values, and on-canvas push buttons for components. ggEnumParam.Read converts saved data in which
 * an enum was written by name, under a Data chunk or inside PersistentData, into integer
 * persistent data after the base integer parameter has read the rest. The button bases install
 * ggGHButtonComponent_Attributes, which grows the component for one or two buttons, keeps a
 * pressed flag per button from mouse events and expires the owner's solution on release; derived
 * components read those flags through ButtonActivate and ButtonTwoActivate.
 */
using ZenviNia.Structure;
using GH_IO.Serialization;
using GH_IO.Types;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.GH
{
	/// <summary>
	/// Persistent values are indices into Enum.GetValues, not the enum's numeric values: for an
	/// enum declared as A = 5, B = 10, the name B is stored as 1.
	/// </summary>
	public abstract class ggEnumParam<TEnum> : Param_Integer where TEnum : struct, IConvertible
	{
		private string mItemName;
		/// <summary>
		/// Name of the sub-chunk and item that Read looks for inside each stored item; the
		/// parameterless constructor sets it to the enum's type name.
		/// </summary>
		private string mChunkName = "";
		protected ggEnumParam() : base()
		{
			mItemName = mChunkName = typeof(TEnum).Name;
		}
		protected ggEnumParam(string chunkName, string itemName) : base()
		{
			mChunkName = chunkName;
			mItemName = itemName;
		}
		public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
		/// <summary>
		/// Accepts a PersistentData chunk written by name, or a Data chunk holding one item named
		/// after the enum; either way the result is integer persistent data, and true is returned
		/// on every path, including failed parses.
		/// </summary>
		public override bool Read(GH_IO.Serialization.GH_IReader reader)
		{
			string s = typeof(TEnum).Name;
			GH_IReader chunk = null;
			List<int> perst = new List<int>();
			GH_Chunk dataChunk = null;
			// The PersistentData chunk is detached from the reader before base.Read, so the
			// integer parameter never parses these name-based items itself; they are rebuilt below
			// from the held reference.
			if(reader.ChunkExists("PersistentData"))
			{
				chunk = reader.FindChunk("PersistentData");
				if (chunk != null)
				{
					((GH_Chunk)reader).RemoveChunk("PersistentData");
				}
			}
			else
			{
				// Chunks are scanned from last to first, so values from several matching Data
				// chunks are collected in reverse order.
				for (int i = reader.ChunkCount - 1; i >= 0; i--)
				{
					if (string.Compare(reader.Chunks[i].Name, "Data", true) == 0)
					{
						// Only the first sub-chunk of a Data chunk is inspected, and only when it
						// holds exactly one item whose name matches the enum type, ignoring case.
						dataChunk = (reader.Chunks[i] as GH_Chunk).Chunks[0] as GH_Chunk;
						if (dataChunk.ItemCount == 1)
						{
							GH_Item o = dataChunk.Items[0];
							if (string.Compare(o.Name, s, true) == 0)
							{
								string valstr = o._string;
								if (valstr != null)
								{
									TEnum tenum;
									if (Enum.TryParse(valstr, true, out tenum))
									{
										// The name is kept as its position among the enum's values,
										// as the value lists number their labels.
										perst.Add(Array.IndexOf(Enum.GetValues(typeof(TEnum)), tenum));
									}
								}
							}
						}
					}
				}
			}
            // Errors from the base reader are ignored so the enum values recovered above are still
            // applied.
            try
            {
				base.Read(reader);
			}
			catch (Exception)
			{ 
            }
			// Values recovered from Data chunks are appended to branch {0}, after whatever the
			// base reader placed there.
			if (perst.Count > 0)
			{
				List<Grasshopper.Kernel.Types.GH_Integer> volList = PersistentData.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(0));
				for (int i = 0; i < perst.Count; i++)
					volList.Add(new GH_Integer(perst[i]));
			}
			else if(chunk!=null)
			{
                // The stored branches replace any persistent data the base reader produced.
                PersistentData.Clear();
                int itemCount = 0;
                // Without a Count entry the parameter is left with no persistent data.
                if (!chunk.TryGetInt32("Count", ref itemCount))
                    return true;

                for (int i = 0; i < itemCount; i++)
                {
                    // Each branch chunk carries its path as text, such as "{0;1}", which is parsed
                    // back into a GH_Path.
                    GH_IReader bchunk = chunk.FindChunk("Branch", i);
                    string ss = bchunk.GetString("Path");
                    Grasshopper.Kernel.Data.GH_Path pth = new Grasshopper.Kernel.Data.GH_Path();
                    pth.FromString(ss);
                    List<GH_Integer> tvolList = PersistentData.EnsurePath(pth);
                    int Count = bchunk.GetInt32("Count");
                    for (int ii = 0; ii < Count; ii++)
                    {
                        GH_IReader ichunk = bchunk.FindChunk("Item", ii);
                        // A missing item chunk keeps its slot as a null entry so item positions
                        // within the branch are preserved.
                        if (ichunk == null)
                        {
                            tvolList.Add(null);
                            continue;
                        }
                        // Three item layouts are accepted: a sub-chunk with an item named
                        // mChunkName holding the enum name; a sub-chunk whose items are tried as
                        // names and otherwise taken as integers; or no sub-chunk, where each item
                        // is taken as an integer.
                        GH_IReader p = ichunk.FindChunk(mChunkName);
                        if (p != null)
                        {
                            if (p.ItemExists(mChunkName))
                            {
                                string valstr = p.GetString(mChunkName);
                                TEnum tenum;
                                // An unknown name becomes a null entry rather than a default
                                // index.
                                if (Enum.TryParse(valstr, true, out tenum))
                                    tvolList.Add(new Grasshopper.Kernel.Types.GH_Integer(Array.IndexOf(Enum.GetValues(typeof(TEnum)), tenum)));
                                else
                                    tvolList.Add(null);
                            }
                            else
                            {
                               foreach (GH_Item item in p.Items)
                                {
                                    TEnum tenum;
                                    // A recognised name is converted to its index; otherwise the
                                    // item's integer field is used as the index directly.
                                    if (Enum.TryParse(item._string, true, out tenum))
                                        tvolList.Add(new Grasshopper.Kernel.Types.GH_Integer(Array.IndexOf(Enum.GetValues(typeof(TEnum)), tenum)));
                                    else
                                        tvolList.Add(new GH_Integer(item._int32));
                                }
                            }
                        }
                        else
                        {
                            foreach (GH_Item item in ichunk.Items)
                            {
                                tvolList.Add(new GH_Integer(item._int32));
                            }
                        }
                    }
                }
            }
			return true;
		}
    }

    /// <summary>
    /// Component base that draws one or two buttons below its body; derived classes supply the
    /// labels and query the pressed state through ButtonActivate and ButtonTwoActivate.
    /// </summary>
    public abstract class ggGHButtonComponentNonSolve : GH_Component
    {
        public abstract string getButtonText();
        /// <summary>
        /// The default empty label means no second button is drawn.
        /// </summary>
        public virtual string getButtonTextTwo()
        { return ""; }

        public ggGHButtonComponentNonSolve() : base("ABlank", "Agg", "ANot to be used", "A", "A")
        { }
        public ggGHButtonComponentNonSolve(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory)
           : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory)
        {
        }
        /// <summary>
        /// Labels are read once, when the attributes are created, so derived classes must be able
        /// to return them at that point.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new ggGHButtonComponent_Attributes(this, getButtonText(), getButtonTextTwo());
        }
        /// <summary>
        /// Returns false when the attributes are not button attributes, such as before
        /// CreateAttributes has run.
        /// </summary>
        protected bool ButtonActivate()
        {
            return (m_attributes as ggGHButtonComponent_Attributes)?.Activate ?? false;
        }
        protected bool ButtonTwoActivate()
        {
            return (m_attributes as ggGHButtonComponent_Attributes)?.Activate2 ?? false;
        }
    }

    /// <summary>
    /// Same button behaviour as ggGHButtonComponentNonSolve, but derived from ggGHSolveBase, so the
    /// event handler places these components in its solver group.
    /// </summary>
    public abstract class ggGHButtonComponentSolveBase : ggGHSolveBase
    {
        public abstract string getButtonText();
        public virtual string getButtonTextTwo()
        { return ""; }

        public ggGHButtonComponentSolveBase() : base("ABlank", "Agg", "ANot to be used", "A", "A")
        { }
        public ggGHButtonComponentSolveBase(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory)
           : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory)
        {
        }
        public override void CreateAttributes()
        {
            m_attributes = new ggGHButtonComponent_Attributes(this, getButtonText(), getButtonTextTwo());
        }
        protected bool ButtonActivate()
        {
            return (m_attributes as ggGHButtonComponent_Attributes)?.Activate ?? false;
        }
        protected bool ButtonTwoActivate()
        {
            return (m_attributes as ggGHButtonComponent_Attributes)?.Activate2 ?? false;
        }
    }

    /// <summary>
    /// Draws the buttons and turns mouse presses into the Activate and Activate2 flags, which are
    /// set on press and cleared on release.
    /// </summary>
    public class ggGHButtonComponent_Attributes : GH_ComponentAttributes
    {
        private System.Drawing.Rectangle ButtonOneBounds { get; set; }
        private System.Drawing.Rectangle ButtonTwoBounds { get; set; }
        private string ButtonTextOne;
        private string ButtonTextTwo;

        /// <summary>
        /// Set only when a non-empty second label is given; layout, drawing and the second button's
        /// bounds depend on it.
        /// </summary>
        private bool InitButtonTwo = false;
        public bool Activate = false;
        public bool Activate2 = false;

        public ggGHButtonComponent_Attributes(GH_Component owner, string buttonText1, string buttonText2) : base(owner)
        {
            ButtonTextOne = buttonText1;
            if (!string.IsNullOrEmpty(buttonText2))
            {
                InitButtonTwo = true;
                ButtonTextTwo = buttonText2;
            }
        }
        /// <summary>
        /// Extends the component's bounds by 22 pixels per button and places the buttons in that
        /// strip, shrunk by 2 pixels on each side. With two buttons and a base height of 60, the
        /// bounds grow to 104; button one spans 62 to 80 below the top and button two 84 to 102.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();

            System.Drawing.Rectangle buttonRectangle = GH_Convert.ToRectangle(Bounds);
            int len = InitButtonTwo ? 2 : 1;
            buttonRectangle.Height += 22 * len;

            System.Drawing.Rectangle one = buttonRectangle;
            one.Y = one.Bottom - 22 * len;
            one.Height = 22;
            one.Inflate(-2, -2);
            if (InitButtonTwo)
            {
                System.Drawing.Rectangle two = buttonRectangle;
                two.Y = two.Bottom - 22;
                two.Height = 22;
                two.Inflate(-2, -2);
                ButtonTwoBounds = two;
            }
            Bounds = buttonRectangle;
            ButtonOneBounds = one;
        }
        /// <summary>
        /// Buttons are drawn only on the Objects channel, grey while pressed and black otherwise;
        /// each capsule is disposed right after drawing.
        /// </summary>
        protected override void Render(Grasshopper.GUI.Canvas.GH_Canvas canvas, System.Drawing.Graphics graphics, Grasshopper.GUI.Canvas.GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel == Grasshopper.GUI.Canvas.GH_CanvasChannel.Objects)
            {
                Grasshopper.GUI.Canvas.GH_Capsule capsulOne = Activate ? Grasshopper.GUI.Canvas.GH_Capsule.CreateTextCapsule(ButtonOneBounds, ButtonOneBounds, Grasshopper.GUI.Canvas.GH_Palette.Grey, ButtonTextOne, 2, 0)
                                                                       : Grasshopper.GUI.Canvas.GH_Capsule.CreateTextCapsule(ButtonOneBounds, ButtonOneBounds, Grasshopper.GUI.Canvas.GH_Palette.Black, ButtonTextOne, 2, 0);
                capsulOne.Render(graphics, Selected, Owner.Locked, false);
                capsulOne.Dispose();

                if (InitButtonTwo)
                {
                    Grasshopper.GUI.Canvas.GH_Capsule capsulTwo = Activate2 ? Grasshopper.GUI.Canvas.GH_Capsule.CreateTextCapsule(ButtonTwoBounds, ButtonTwoBounds, Grasshopper.GUI.Canvas.GH_Palette.Grey, ButtonTextTwo, 2, 0)
                                                                            : Grasshopper.GUI.Canvas.GH_Capsule.CreateTextCapsule(ButtonTwoBounds, ButtonTwoBounds, Grasshopper.GUI.Canvas.GH_Palette.Black, ButtonTextTwo, 2, 0);
                    capsulTwo.Render(graphics, Selected, Owner.Locked, false);
                    capsulTwo.Dispose();
                }

            }
        }
        /// <summary>
        /// A release over the button that was pressed expires the owner's solution with a recompute
        /// and only then clears that button's flag.
        /// </summary>
        public override Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseUp(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                System.Drawing.RectangleF rec = ButtonOneBounds;
                System.Drawing.RectangleF recTwo = ButtonTwoBounds;
                if (Activate && rec.Contains(e.CanvasLocation))
                {
                    Owner.ExpireSolution(true);
                    Activate = false;
                    sender.Refresh();
                    return Grasshopper.GUI.Canvas.GH_ObjectResponse.Handled;
                }
                else if (Activate2 && recTwo.Contains(e.CanvasLocation))
                {
                    Owner.ExpireSolution(true);
                    Activate2 = false;
                    sender.Refresh();
                    return Grasshopper.GUI.Canvas.GH_ObjectResponse.Handled;
                }
                else if (Activate || Activate2)
                {
                    Activate = false;
                    Activate2 = false;
                    sender.Refresh();
                    return Grasshopper.GUI.Canvas.GH_ObjectResponse.Release;
                }
            }
            return base.RespondToMouseUp(sender, e);
        }
        /// <summary>
        /// A left press inside a button sets its flag and captures the mouse so the release returns
        /// to this object. Button one is tested first; without a second button its bounds are empty
        /// and never match.
        /// </summary>
        public override Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDown(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                System.Drawing.RectangleF rec = ButtonOneBounds;
                System.Drawing.RectangleF recTwo = ButtonTwoBounds;
                if (rec.Contains(e.CanvasLocation))
                {
                    Activate = true;
                    sender.Refresh();
                    return Grasshopper.GUI.Canvas.GH_ObjectResponse.Capture;
                }
                else if (recTwo.Contains(e.CanvasLocation))
                {
                    Activate2 = true;
                    sender.Refresh();
                    return Grasshopper.GUI.Canvas.GH_ObjectResponse.Capture;
                }
            }
            return base.RespondToMouseDown(sender, e);
        }

    }
}
