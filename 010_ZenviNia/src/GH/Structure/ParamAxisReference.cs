/*
 * Registers the axis-reference enumeration as a Grasshopper parameter under a fixed component
 * Guid.
 */
using System;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class ParamAxisReference : ggEnumParam<ZenviNia.Structure.StructLoads.AxisReference>
    {
        public ParamAxisReference() { }
        public override Guid ComponentGuid => new Guid("{e9c83210-5ed2-4104-a296-5cbffff9031b}");
    }
}
