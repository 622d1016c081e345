// Stand-in for Grasshopper: parameters (GH_Param<T>, GH_PersistentParam<T>) and the built-in Param_* types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    internal interface IGH_PersistentSetter { void SetPersistentData(params object[] values); }

    /// <summary>A parameter: wires (sources/recipients), volatile data of type T, access, mapping.</summary>
    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly List<IGH_Param> m_sources = new List<IGH_Param>();
        private readonly List<IGH_Param> m_recipients = new List<IGH_Param>();
        protected GH_Param(IGH_InstanceDescription tag) : base(tag) { }
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public virtual GH_ParamKind Kind
        {
            get
            {
                var c = m_owner as GH_Component;
                if (c == null) return GH_ParamKind.floating;
                return c.Params.Input.Contains(this) ? GH_ParamKind.input : c.Params.Output.Contains(this) ? GH_ParamKind.output : GH_ParamKind.unknown;
            }
        }
        public virtual GH_ParamData DataType => m_sources.Count > 0 ? GH_ParamData.remote : GH_ParamData.@local;
        public virtual string TypeName => typeof(T).Name;
        public virtual bool IconCapableUI => true;
        public IList<IGH_Param> Sources => m_sources;
        public IList<IGH_Param> Recipients => m_recipients;
        public void AddSource(IGH_Param source)
        {
            if (source == null || m_sources.Contains(source)) return;
            m_sources.Add(source);
            if (!source.Recipients.Contains(this)) source.Recipients.Add(this);
        }
        public void RemoveSource(IGH_Param source)
        {
            if (m_sources.Remove(source)) source.Recipients.Remove(this);
        }
        public void RemoveAllSources() { foreach (var s in m_sources.ToList()) RemoveSource(s); }
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;
        public override void CreateAttributes() => m_attributes = new GH_FloatingParamAttributes(this);
        public override void ClearData() { base.ClearData(); m_data.Clear(); }

        /// <summary>A parameter of a component expires with (and solves through) its component.</summary>
        public override void ExpireSolution(bool recompute)
        {
            if (m_owner is GH_ActiveObject owner) owner.ExpireSolution(recompute);
            else base.ExpireSolution(recompute);
        }
        internal override IEnumerable<GH_ActiveObject> UpstreamObjects() => m_sources.Select(TopLevel).Where(o => o != null && o != this);
        internal override IEnumerable<GH_ActiveObject> DownstreamObjects() => m_recipients.Select(TopLevel).Where(o => o != null && o != this);

        /// <summary>Takes the data of the sources (cast to T, paths kept) or, without sources, the custom data; then applies the mapping.</summary>
        public override void CollectData()
        {
            if (Locked) return;
            if (m_sources.Count > 0) CollectVolatileData_FromSources();
            else CollectVolatileData_Custom();
            if (DataMapping == GH_DataMapping.Flatten) m_data.Flatten();
            else if (DataMapping == GH_DataMapping.Graft) m_data.Graft(false);
        }
        protected virtual void CollectVolatileData_FromSources()
        {
            foreach (var s in m_sources) AddVolatileDataTree(s.VolatileData);
        }
        protected virtual void CollectVolatileData_Custom() { }
        public override void ComputeData()
        {
            Phase = GH_SolutionPhase.Collecting;
            m_data.Clear();
            CollectData();
            Phase = GH_SolutionPhase.Computed;
        }

        protected virtual T InstantiateT()
        {
            var t = typeof(T);
            return t.IsAbstract || t.IsInterface || t.GetConstructor(Type.EmptyTypes) == null ? null : (T)Activator.CreateInstance(t);
        }
        /// <summary>Null stays null; anything else is cast to T (a failed cast adds a warning and a null).</summary>
        internal bool CastToT(object data, out T result)
        {
            result = null;
            if (data == null) return true;
            if (GH_Cast.To(data, out result)) return true;
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Data conversion failed from " + ((data as IGH_Goo)?.TypeName ?? data.GetType().Name) + " to " + TypeName);
            return false;
        }
        public bool AddVolatileData(GH_Path path, object data)
        {
            T v;
            bool ok = CastToT(data, out v);
            m_data.EnsurePath(path).Add(v);
            return ok;
        }
        public bool AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            bool ok = true;
            m_data.EnsurePath(path);
            if (list != null) foreach (var x in list) ok &= AddVolatileData(path, x);
            return ok;
        }
        public bool AddVolatileDataTree(IGH_Structure tree)
        {
            bool ok = true;
            for (int i = 0; i < tree.PathCount; i++) ok &= AddVolatileDataList(tree.Paths[i], tree.get_Branch(i));
            return ok;
        }
        public override string ToString() => NickName + " (" + m_data.DataCount + " items)";
    }

    /// <summary>A parameter that keeps data set on it (PersistentData) and outputs it when it has no sources.</summary>
    public abstract class GH_PersistentParam<T> : GH_Param<T>, IGH_PersistentSetter where T : class, IGH_Goo
    {
        private readonly GH_Structure<T> m_persistent = new GH_Structure<T>();
        protected GH_PersistentParam(IGH_InstanceDescription tag) : base(tag) { }
        public GH_Structure<T> PersistentData => m_persistent;
        public void SetPersistentData(params object[] values)
        {
            m_persistent.Clear();
            var b = m_persistent.EnsurePath(new GH_Path(0));
            foreach (var v in values ?? new object[0])
            {
                T t;
                if (CastToT(v, out t)) b.Add(t);
            }
        }
        protected override void CollectVolatileData_Custom()
        {
            for (int i = 0; i < m_persistent.PathCount; i++) m_data.AppendRange(m_persistent.get_Branch(i), m_persistent.Paths[i]);
        }
        /// <summary>
        /// Gives a cancelling default. In Grasshopper these prompts are abstract, so every
        /// persistent parameter type must implement them; here a subclass that doesn't override
        /// them still compiles and never prompts.
        /// </summary>
        protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;
        protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;
        protected virtual ToolStripMenuItem Menu_CustomSingleValueItem() => null;

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            if (m_persistent.PathCount == 0) return true;
            var pd = writer.CreateChunk("PersistentData");
            pd.SetInt32("Count", m_persistent.PathCount);
            for (int i = 0; i < m_persistent.PathCount; i++)
            {
                var branch = m_persistent.get_Branch(i);
                var bc = pd.CreateChunk("Branch", i);
                bc.SetString("Path", m_persistent.Paths[i].ToString());
                bc.SetInt32("Count", branch.Count);
                for (int j = 0; j < branch.Count; j++)
                    if (branch[j] != null) branch[j].Write(bc.CreateChunk("Item", j));
            }
            return true;
        }
        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            m_persistent.Clear();
            var pd = reader.FindChunk("PersistentData");
            if (pd == null) return true;
            int count = pd.GetInt32("Count");
            for (int i = 0; i < count; i++)
            {
                var bc = pd.FindChunk("Branch", i);
                if (bc == null) continue;
                var path = new GH_Path();
                path.FromString(bc.GetString("Path"));
                var branch = m_persistent.EnsurePath(path);
                int n = bc.GetInt32("Count");
                for (int j = 0; j < n; j++)
                {
                    var ic = bc.FindChunk("Item", j);
                    T t = ic == null ? null : InstantiateT();
                    branch.Add(t != null && t.Read(ic) ? t : null);
                }
            }
            return true;
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        private readonly List<KeyValuePair<string, int>> m_named = new List<KeyValuePair<string, int>>();
        public Param_Integer() : base(new GH_InstanceDescription("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive")) { }
        public override Guid ComponentGuid => new Guid("7911b930-7684-4649-84c3-b1eacc91a476");
        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// No icon is returned in this stub, unlike Grasshopper, whose Integer parameter shows its
        /// own bitmap.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;
        public void AddNamedValue(string name, int value) => m_named.Add(new KeyValuePair<string, int>(name, value));
        public IList<KeyValuePair<string, int>> NamedValues => m_named;
    }
    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base(new GH_InstanceDescription("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive")) { }
        public override Guid ComponentGuid => new Guid("b180a43d-4d81-49d8-8b24-99ab08e9fe11");
    }
    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base(new GH_InstanceDescription("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive")) { }
        public override Guid ComponentGuid => new Guid("e22589ac-9ead-4047-a270-0efde2d96978");
    }
    public class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base(new GH_InstanceDescription("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive")) { }
        public override Guid ComponentGuid => new Guid("f1b285ed-f71b-4c96-80e4-e757cf3fca65");
    }
    public class Param_Colour : GH_PersistentParam<GH_Colour>
    {
        public Param_Colour() : base(new GH_InstanceDescription("Colour", "Col", "Contains a collection of RGB colours", "Params", "Primitive")) { }
        public override Guid ComponentGuid => new Guid("13f6b101-f3b8-4fd6-86a4-7d76939d9a02");
    }
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base(new GH_InstanceDescription("Generic Data", "Generic", "Contains a collection of generic data", "Params", "Primitive")) { }
        public override Guid ComponentGuid => new Guid("5a237f43-394f-4c2a-8fae-ec3f22890264");
    }
    public class Param_Transform : GH_PersistentParam<GH_Transform>
    {
        public Param_Transform() : base(new GH_InstanceDescription("Transform", "X", "Contains a collection of transformations", "Params", "Primitive")) { }
        public override Guid ComponentGuid => new Guid("7c5ac6a4-c3c9-44f1-a508-72d26dc3980e");
    }
    public class Param_Point : GH_PersistentParam<GH_Point>
    {
        public Param_Point() : base(new GH_InstanceDescription("Point", "Pt", "Contains a collection of three-dimensional points", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("10bc6280-065e-4f4b-9087-7f603bfb3cd7");
    }
    public class Param_Vector : GH_PersistentParam<GH_Vector>
    {
        public Param_Vector() : base(new GH_InstanceDescription("Vector", "Vec", "Contains a collection of three-dimensional vectors", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("4e2abab3-d1c7-46c3-aada-295813338efd");
    }
    public class Param_Plane : GH_PersistentParam<GH_Plane>
    {
        public Param_Plane() : base(new GH_InstanceDescription("Plane", "Pln", "Contains a collection of three-dimensional axis-systems", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("aab7f0a8-8fd5-4c79-abd6-8b7440c791f2");
    }
    public class Param_Line : GH_PersistentParam<GH_Line>
    {
        public Param_Line() : base(new GH_InstanceDescription("Line", "Ln", "Contains a collection of line segments", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("3867a35e-efa4-45fe-a3e9-23ffe9b40299");
    }
    public class Param_Curve : GH_PersistentParam<GH_Curve>
    {
        public Param_Curve() : base(new GH_InstanceDescription("Curve", "Crv", "Contains a collection of generic curves", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("65d2c3cf-2421-4e46-8627-d5f5943653e9");
    }
    public class Param_Brep : GH_PersistentParam<GH_Brep>
    {
        public Param_Brep() : base(new GH_InstanceDescription("Brep", "Brep", "Contains a collection of Breps", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("9006b9ad-d334-4d87-bd3e-fb4fb9b7def2");
    }
    public class Param_Surface : GH_PersistentParam<GH_Surface>
    {
        public Param_Surface() : base(new GH_InstanceDescription("Surface", "Srf", "Contains a collection of generic surfaces", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("05df8b01-89bb-45b6-a535-e13791a296b9");
    }
    public class Param_Mesh : GH_PersistentParam<GH_Mesh>
    {
        public Param_Mesh() : base(new GH_InstanceDescription("Mesh", "Mesh", "Contains a collection of polygon meshes", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("76c14ae7-62e0-49e3-aa7e-eb3a8705d7b8");
    }
    public class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base(new GH_InstanceDescription("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry")) { }
        public override Guid ComponentGuid => new Guid("380dc6d1-b1ef-45d0-a90f-4690f030f861");
    }
}
