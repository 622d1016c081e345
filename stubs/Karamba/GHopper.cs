// Stand-in for Karamba (karamba.gha): the Grasshopper goo wrappers of Karamba's data.
using System.Linq;
using Grasshopper.Kernel.Types;
using Karamba.CrossSections;
using Karamba.Elements;
using Karamba.Joints;
using Karamba.Loads;
using Karamba.Materials;
using Karamba.Models;
using Karamba.Nodes;
using Karamba.Supports;
using Rhino.Geometry;

namespace Karamba.GHopper.Elements
{
    public class GH_Element : GH_Goo<BuilderElement>
    {
        public GH_Element(BuilderElement element) : base(element) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Element";
        public override string TypeDescription => "Karamba element";
        public override IGH_Goo Duplicate() => new GH_Element(m_value);
        public override string ToString() => TypeName + " " + m_value?.id;
    }
}

namespace Karamba.GHopper.Supports
{
    public class GH_Support : GH_Goo<Support>
    {
        public GH_Support(Support support) : base(support) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Support";
        public override string TypeDescription => "Karamba support";
        public override IGH_Goo Duplicate() => new GH_Support(m_value);
        public override string ToString() => TypeName + " " + m_value?.node_ind;
    }
}

namespace Karamba.GHopper.Loads
{
    public class GH_Load : GH_Goo<Load>
    {
        public GH_Load(Load load) : base(load) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Load";
        public override string TypeDescription => "Karamba load";
        public override IGH_Goo Duplicate() => new GH_Load(m_value);
        public override string ToString() => TypeName + " " + m_value?.GetType().Name + " " + m_value?.LcName;
    }
}

namespace Karamba.GHopper.CrossSections
{
    public class GH_CrossSection : GH_Goo<CroSec>
    {
        public GH_CrossSection(CroSec crosec) : base(crosec) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "CrossSection";
        public override string TypeDescription => "Karamba cross section";
        public override IGH_Goo Duplicate() => new GH_CrossSection(m_value);
        public override string ToString() => TypeName + " " + m_value?.name;
    }
}

namespace Karamba.GHopper.Materials
{
    public class GH_FemMaterial : GH_Goo<FemMaterial>
    {
        public GH_FemMaterial(FemMaterial material) : base(material) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "FemMaterial";
        public override string TypeDescription => "Karamba material";
        public override IGH_Goo Duplicate() => new GH_FemMaterial(m_value);
        public override string ToString() => TypeName + " " + m_value?.name;
    }
}

namespace Karamba.GHopper.Joints
{
    public class GH_Joint : GH_Goo<Joint>
    {
        public GH_Joint(Joint joint) : base(joint) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Joint";
        public override string TypeDescription => "Karamba joint";
        public override IGH_Goo Duplicate() => new GH_Joint(m_value);
        public override string ToString() => TypeName + " " + m_value?.name;
    }
}

namespace Karamba.GHopper.Models
{
    /// <summary>A model as geometry: its box is that of its nodes; a transform or morph moves a copy's nodes (all else shared).</summary>
    public class GH_Model : GH_GeometricGoo<Model>
    {
        public GH_Model() { }
        public GH_Model(Model model) : base(model) { }
        public override string TypeName => "Model";
        public override string TypeDescription => "Karamba model";
        public override string ToString() => TypeName + (m_value == null ? "" : " " + m_value.nodes.Count + " nodes, " + m_value.elems.Count + " elements");
        private System.Collections.Generic.IEnumerable<Point3d> points() =>
            (m_value?.nodes ?? new System.Collections.Generic.List<Node>()).Where(n => n != null).Select(n => new Point3d(n.pos.X, n.pos.Y, n.pos.Z));
        public override BoundingBox Boundingbox => GetBoundingBox(Rhino.Geometry.Transform.Identity);
        public override BoundingBox GetBoundingBox(Transform xform) => points().Any() ? new BoundingBox(points(), xform) : BoundingBox.Empty;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Model(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) => moved(p => xform * p);
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => moved(xmorph.MorphPoint);
        private GH_Model moved(System.Func<Point3d, Point3d> move)
        {
            if (m_value == null) return null;
            Model m = (Model)m_value.MemberwiseCopy();
            m.nodes = m_value.nodes.ConvertAll(n =>
            {
                if (n == null) return null;
                Point3d p = move(new Point3d(n.pos.X, n.pos.Y, n.pos.Z));
                return new Node(n.ind, new Karamba.Geometry.Point3(p.X, p.Y, p.Z));
            });
            return new GH_Model(m);
        }
    }
}
