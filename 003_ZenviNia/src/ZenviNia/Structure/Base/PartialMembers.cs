using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure
{
    /// <summary>Other names under which callers reach members of StructMaterial.</summary>
    public partial class StructMaterial
    {
        /// <summary>The IFC material of the owner's database.</summary>
        internal IfcMaterial ConstructDB(IfcOwnerHistory ownerHistory, StructureModel.ModelInfo info) => ToIfcMaterial(ownerHistory.Database, info);
    }
}

namespace ZenviNia.Structure.Models
{
    public abstract partial class TribLoadDefinition
    {
        /// <summary>Surface load of the definition at a point.</summary>
        internal double calcSlabSurfaceLoad(Point3d p, double tol) => ElevationDelta(p, tol);
    }
}
