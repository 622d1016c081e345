// Stand-in for Grasshopper: kernel object model (descriptions, document objects, active objects, components, data access).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }
    [Flags]
    public enum GH_Exposure { hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64, septenary = 128, obscure = 65536 }
    public enum GH_SolutionPhase { Blank, Collecting, Collected, Computing, Computed, Failed }
    public enum GH_LoadingInstruction { Proceed, Abort }
    public enum GH_GetterResult { success, cancel, accept }
    public enum GH_DataMapping { None, Flatten, Graft }
    public enum GH_ParamData { @local, remote, @void }
    public enum GH_ParamKind { unknown, floating, input, output }

    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
    }

    public interface IGH_DocumentObject : IGH_InstanceDescription, GH_ISerializable
    {
        Guid ComponentGuid { get; }
        IGH_Attributes Attributes { get; set; }
        void CreateAttributes();
        GH_Document OnPingDocument();
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        GH_SolutionPhase Phase { get; set; }
        void ExpireSolution(bool recompute);
        void ClearData();
        void CollectData();
        void ComputeData();
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
    }

    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
    }

    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        bool AddVolatileData(GH_Path path, object data);
        bool AddVolatileDataList(GH_Path path, IEnumerable list);
        bool AddVolatileDataTree(IGH_Structure tree);
    }

    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }

    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
    }

    public interface IGH_StateAwareObject
    {
        string SaveState();
        void LoadState(string state);
    }

    public class GH_PreviewWireArgs
    {
        public GH_PreviewWireArgs(Rhino.Display.DisplayPipeline pipeline, Color color, int thickness) { Pipeline = pipeline; Color = color; Thickness = thickness; }
        public Rhino.Display.DisplayPipeline Pipeline { get; }
        public Color Color { get; }
        public int Thickness { get; }
    }

    public class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(Rhino.Display.DisplayPipeline pipeline, Rhino.Display.DisplayMaterial material) { Pipeline = pipeline; Material = material; }
        public Rhino.Display.DisplayPipeline Pipeline { get; }
        public Rhino.Display.DisplayMaterial Material { get; }
    }

    public class GH_InstanceDescription : IGH_InstanceDescription
    {
        public GH_InstanceDescription(IGH_InstanceDescription other)
        {
            if (other == null) return;
            Name = other.Name; NickName = other.NickName; Description = other.Description; Category = other.Category; SubCategory = other.SubCategory;
        }
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subcategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subcategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; private set; } = Guid.NewGuid();
        public void NewInstanceGuid() => InstanceGuid = Guid.NewGuid();

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetGuid("InstanceGuid", InstanceGuid);
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            if (Description != null) writer.SetString("Description", Description);
            return true;
        }
        public virtual bool Read(GH_IReader reader)
        {
            Guid id = Guid.Empty;
            if (reader.TryGetGuid("InstanceGuid", ref id)) InstanceGuid = id;
            string s = null;
            if (reader.TryGetString("NickName", ref s)) NickName = s;
            if (reader.TryGetString("Description", ref s)) Description = s;
            return true;
        }
    }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document m_document;
        internal IGH_DocumentObject m_owner;
        protected GH_DocumentObject(IGH_InstanceDescription tag) : base(tag) { }
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public virtual bool Obsolete => GetType().IsDefined(typeof(ObsoleteAttribute), true);
        protected virtual Bitmap Icon => null;
        public IGH_Attributes Attributes
        {
            get { if (m_attributes == null) CreateAttributes(); return m_attributes; }
            set { m_attributes = value; }
        }
        public abstract void CreateAttributes();
        /// <summary>The document holding this object, or the one holding its owner (for a component's parameter).</summary>
        public GH_Document OnPingDocument() => m_document ?? m_owner?.OnPingDocument();
        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text) => Menu_AppendItem(menu, text, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
            if (click != null) item.Click += click;
            menu?.Items.Add(item);
            return item;
        }
        public static ToolStripSeparator Menu_AppendSeparator(ToolStripDropDown menu)
        {
            var sep = new ToolStripSeparator();
            menu?.Items.Add(sep);
            return sep;
        }
        public static GH_MenuCustomControl Menu_AppendCustomItem(ToolStripDropDown menu, Control control, GH_MenuCustomControl.KeyDownEventHandler keydown = null, bool enabled = true, int width = -1, bool lockwidth = false)
            => new GH_MenuCustomControl(menu, control, keydown, enabled, width, lockwidth);
    }

    /// <summary>An object that takes part in solutions: phase, lock, runtime messages, expiry.</summary>
    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        protected GH_ActiveObject(IGH_InstanceDescription tag) : base(tag) { }
        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }
        public bool Locked { get; set; }
        public GH_SolutionPhase Phase { get; set; }
        public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => m_messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => m_messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        public virtual void ClearData() => m_messages.Clear();
        public virtual void CollectData() { }
        public abstract void ComputeData();
        /// <summary>Clears data, returns to Blank, expires everything downstream; with recompute starts a new solution.</summary>
        public virtual void ExpireSolution(bool recompute)
        {
            ClearData();
            Phase = GH_SolutionPhase.Blank;
            foreach (var r in DownstreamObjects())
                if (r.Phase != GH_SolutionPhase.Blank) r.ExpireSolution(false);
            if (recompute) OnPingDocument()?.NewSolution(false);
        }
        internal virtual IEnumerable<GH_ActiveObject> DownstreamObjects() => Enumerable.Empty<GH_ActiveObject>();
        internal virtual IEnumerable<GH_ActiveObject> UpstreamObjects() => Enumerable.Empty<GH_ActiveObject>();
        internal static GH_ActiveObject TopLevel(IGH_Param p) => ((p as GH_DocumentObject)?.m_owner ?? p) as GH_ActiveObject;
    }

    public class GH_ComponentParamServer
    {
        internal GH_ComponentParamServer(GH_Component owner) { Owner = owner; }
        public GH_Component Owner { get; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }
        public GH_ComponentParamServer Params { get; }
        public bool Hidden { get; set; }
        public string Message { get; set; }
        public virtual bool IsBakeCapable => Params.Output.Any(p => p.VolatileData.AllData(true).Any(g => g is IGH_BakeAwareData || g is IGH_GeometricGoo));
        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        /// <summary>
        /// SolveInstance has an empty default body in this stub, so a component that does not
        /// override it simply produces no output. In Grasshopper this method is abstract, and every
        /// component must override it.
        /// </summary>
        protected virtual void SolveInstance(IGH_DataAccess DA) { }
        public override void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);
        /// <summary>
        /// ExpirePreview does nothing in this stub. In Grasshopper it discards the component's
        /// cached preview and, when redraw is true, redraws the Rhino viewports.
        /// </summary>
        public void ExpirePreview(bool redraw) { }
        public virtual void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null, obj_ids);
        /// <summary>Bakes every output item that knows how to bake itself.</summary>
        public virtual void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach (var p in Params.Output)
                foreach (var g in p.VolatileData.AllData(true))
                {
                    Guid id;
                    if (g is IGH_BakeAwareData b && b.BakeGeometry(doc, att ?? new ObjectAttributes(), out id) && obj_ids != null) obj_ids.Add(id);
                }
        }
        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params) p.ClearData();
        }
        internal override IEnumerable<GH_ActiveObject> UpstreamObjects() => Params.Input.SelectMany(p => p.Sources).Select(TopLevel).Where(o => o != null && o != this);
        internal override IEnumerable<GH_ActiveObject> DownstreamObjects() => Params.Output.SelectMany(p => p.Recipients).Select(TopLevel).Where(o => o != null && o != this);

        /// <summary>
        /// Collects the inputs, then runs SolveInstance per branch and, within a branch, once per item of the longest
        /// item-access input (shorter inputs repeat their last item); list inputs get the whole branch, tree inputs the tree.
        /// </summary>
        public override void ComputeData()
        {
            Phase = GH_SolutionPhase.Collecting;
            foreach (var p in Params.Input) { p.ClearData(); p.CollectData(); }
            foreach (var p in Params.Output) p.ClearData();
            Phase = GH_SolutionPhase.Computing;
            bool missing = false;
            foreach (var p in Params.Input)
                if (!p.Optional && p.VolatileDataCount == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + p.NickName + " failed to collect data");
                    missing = true;
                }
            if (!missing)
            {
                var DA = new GH_DataAccess(this);
                var flat = Params.Input.Where(p => p.Access != GH_ParamAccess.tree).ToList();
                var items = flat.Where(p => p.Access == GH_ParamAccess.item).ToList();
                var lead = flat.OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
                int branches = Math.Max(1, lead?.VolatileData.PathCount ?? 0);
                for (int b = 0; b < branches; b++)
                {
                    var lists = flat.ToDictionary(p => p, p => p.VolatileData.PathCount == 0 ? new ArrayList() : new ArrayList(p.VolatileData.get_Branch(Math.Min(b, p.VolatileData.PathCount - 1))));
                    GH_Path path = lead == null || lead.VolatileData.PathCount == 0 ? new GH_Path(0) : lead.VolatileData.Paths[b];
                    int n = Math.Max(1, items.Count == 0 ? 1 : items.Max(p => lists[p].Count));
                    for (int i = 0; i < n; i++)
                    {
                        DA.Begin(lists, path, i, n);
                        try { SolveInstance(DA); }
                        catch (Exception ex) { if (Environment.GetEnvironmentVariable("GH_TRACE") != null) Console.Error.WriteLine(ex); AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + ex.Message); }
                    }
                }
            }
            Phase = GH_SolutionPhase.Computed;
        }

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            for (int i = 0; i < Params.Input.Count; i++) Params.Input[i].Write(writer.CreateChunk("param_input", i));
            for (int i = 0; i < Params.Output.Count; i++) Params.Output[i].Write(writer.CreateChunk("param_output", i));
            return true;
        }
        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            for (int i = 0; i < Params.Input.Count; i++) { var c = reader.FindChunk("param_input", i); if (c != null) Params.Input[i].Read(c); }
            for (int i = 0; i < Params.Output.Count; i++) { var c = reader.FindChunk("param_output", i); if (c != null) Params.Output[i].Read(c); }
            return true;
        }

        /// <summary>What the input and output managers share: adding a described parameter to one side of the component.</summary>
        public abstract class GH_ParamManager
        {
            private readonly GH_Component m_owner;
            private readonly List<IGH_Param> m_params;
            internal GH_ParamManager(GH_Component owner, List<IGH_Param> side) { m_owner = owner; m_params = side; }
            public int ParamCount => m_params.Count;
            public IGH_Param this[int index] => m_params[index];
            public int AddParameter(IGH_Param parameter) { ((GH_DocumentObject)parameter).m_owner = m_owner; m_params.Add(parameter); return ParamCount - 1; }
            public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameter.Name = name; parameter.NickName = nickname; parameter.Description = description; parameter.Access = access;
                return AddParameter(parameter);
            }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Boolean(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Integer(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Number(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_String(), name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Plane(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Vector(), name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Point(), name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Curve(), name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Geometry(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_GenericObject(), name, nickname, description, access);
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner, owner.Params.Input) { }
            private int Add(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access, object @default)
            {
                int i = AddParameter(p, name, nickname, description, access);
                (p as IGH_PersistentSetter)?.SetPersistentData(@default);
                return i;
            }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => Add(new Param_Boolean(), name, nickname, description, access, @default);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Add(new Param_Integer(), name, nickname, description, access, @default);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => Add(new Param_Number(), name, nickname, description, access, @default);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) => Add(new Param_String(), name, nickname, description, access, @default);
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, Color @default) => Add(new Param_Colour(), name, nickname, description, access, @default);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) => Add(new Param_Plane(), name, nickname, description, access, @default);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Vector3d @default) => Add(new Param_Vector(), name, nickname, description, access, @default);
            public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Line(), name, nickname, description, access);
            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Brep(), name, nickname, description, access);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Mesh(), name, nickname, description, access);
            public int AddTransformParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Transform(), name, nickname, description, access);
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner, owner.Params.Output) { }
            public void Register_BRepParam(string name, string nickname, string description) => AddParameter(new Param_Brep(), name, nickname, description, GH_ParamAccess.item);
            public void Register_SurfaceParam(string name, string nickname, string description) => AddParameter(new Param_Surface(), name, nickname, description, GH_ParamAccess.item);
            public void Register_MeshParam(string name, string nickname, string description) => AddParameter(new Param_Mesh(), name, nickname, description, GH_ParamAccess.item);
            public void Register_PlaneParam(string name, string nickname, string description) => AddPlaneParameter(name, nickname, description, GH_ParamAccess.item);
            public void Register_PointParam(string name, string nickname, string description) => AddPointParameter(name, nickname, description, GH_ParamAccess.item);
            public void Register_CurveParam(string name, string nickname, string description, GH_ParamAccess access) => AddCurveParameter(name, nickname, description, access);
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int paramIndex, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_Structure tree);
        GH_Path ParameterTargetPath(int paramIndex);
    }

    /// <summary>What one SolveInstance call sees: the current branch of each input and the item index.</summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component m_owner;
        private Dictionary<IGH_Param, ArrayList> m_lists;
        private GH_Path m_path;
        private int m_item, m_count;
        public GH_DataAccess(GH_Component owner) { m_owner = owner; }
        internal void Begin(Dictionary<IGH_Param, ArrayList> lists, GH_Path path, int item, int count) { m_lists = lists; m_path = path; m_item = item; m_count = count; }

        private IGH_Param In(int i) => i >= 0 && i < m_owner.Params.Input.Count ? m_owner.Params.Input[i] : null;
        private IGH_Param Out(int i) => i >= 0 && i < m_owner.Params.Output.Count ? m_owner.Params.Output[i] : null;
        private IList Branch(IGH_Param p) => p.Access == GH_ParamAccess.tree ? new ArrayList(p.VolatileData.AllData(false).ToList()) : m_lists[p];

        private bool Cast<T>(IGH_Param p, object data, out T result)
        {
            if (GH_Cast.To(data, out result)) return true;
            m_owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + ((data as IGH_Goo)?.TypeName ?? data.GetType().Name) + " to " + typeof(T).Name + " (" + p.NickName + ")");
            return false;
        }
        public bool GetData<T>(int index, ref T destination)
        {
            var p = In(index);
            if (p == null) return false;
            var b = Branch(p);
            if (b.Count == 0) return false;
            object data = b[Math.Min(m_item, b.Count - 1)];
            T v;
            if (data == null || !Cast(p, data, out v)) return false;
            destination = v;
            return true;
        }
        public bool GetDataList<T>(int index, List<T> list)
        {
            var p = In(index);
            if (p == null) return false;
            var b = Branch(p);
            foreach (var data in b)
            {
                T v;
                if (data != null && Cast(p, data, out v)) list.Add(v);
            }
            return b.Count > 0;
        }
        private GH_Path Target(IGH_Param o) => o.Access == GH_ParamAccess.list && m_count > 1 ? m_path.AppendElement(m_item) : m_path;
        public bool SetData(int paramIndex, object data)
        {
            var o = Out(paramIndex);
            return o != null && o.AddVolatileData(Target(o), data);
        }
        public bool SetDataList(int paramIndex, IEnumerable data)
        {
            var o = Out(paramIndex);
            return o != null && o.AddVolatileDataList(Target(o), data);
        }
        public bool SetDataTree(int paramIndex, IGH_Structure tree)
        {
            var o = Out(paramIndex);
            return o != null && tree != null && o.AddVolatileDataTree(tree);
        }
        public GH_Path ParameterTargetPath(int paramIndex) { var o = Out(paramIndex); return o == null ? m_path : Target(o); }
    }

    /// <summary>The casting rule used by data access and parameters: target's CastFrom, source's CastTo, then plain conversions.</summary>
    internal static class GH_Cast
    {
        public static bool To<T>(object data, out T result)
        {
            result = default(T);
            if (data == null) return false;
            if (data is T direct) { result = direct; return true; }
            Type q = typeof(T);
            var goo = data as IGH_Goo;
            object raw = goo != null ? goo.ScriptVariable() : data;
            if (typeof(IGH_Goo).IsAssignableFrom(q))
            {
                if (q.IsInterface || q.IsAbstract)
                {
                    if (GH_Convert.ToGoo(raw) is T wrapped) { result = wrapped; return true; }
                }
                else if (q.GetConstructor(Type.EmptyTypes) != null)
                {
                    var inst = (IGH_Goo)Activator.CreateInstance(q);
                    if (inst.CastFrom(data) || (raw != null && !ReferenceEquals(raw, data) && inst.CastFrom(raw))) { result = (T)inst; return true; }
                }
            }
            T cast;
            if (goo != null && goo.CastTo(out cast) && cast != null) { result = cast; return true; }
            return raw != null && GH_Convert.CastValue(raw, ref result);
        }
    }
}
