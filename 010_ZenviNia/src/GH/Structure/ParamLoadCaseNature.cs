/*
 * Registers the load case nature enumeration as a Grasshopper parameter under a fixed component
 * Guid.
 */
using System;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    public class ParamLoadCaseNature : ggEnumParam<StructLoadCase.NATURE>
    {
        public ParamLoadCaseNature() { }
        public override Guid ComponentGuid => new Guid("{7FB2817B-0E94-4bf6-B5AE-CCFE586935CC}");
    }
}
