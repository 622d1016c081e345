/*
 * Registers the direction enumeration as a Grasshopper parameter under its own fixed component
 * Guid.
 */
using System;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class ParameterDirection : ggEnumParam<DIRECTION>
    {
        public ParameterDirection() { }
        public override Guid ComponentGuid => new Guid("{5c98183c-b94a-4e5b-bbb3-00194a44ce4e}");
    }
}
