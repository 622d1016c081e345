/*
 * Wraps an IfcCardinalPointReference value in a GH_BRASATECEnum subclass.
 */
using Rhino.Geometry;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Ifc;
namespace ZenviNia.GH
{
    /// <summary>
    /// The parameterless constructor falls back to default(IfcCardinalPointReference).
    /// </summary>
    public class GH_StructPropInsertPoint : GH_BRASATECEnum<IfcCardinalPointReference>
    { public GH_StructPropInsertPoint(IfcCardinalPointReference a) : base(a) { } public GH_StructPropInsertPoint() : base(default(IfcCardinalPointReference)) { } }
}
