/*
 * Declares two Grasshopper parameter types by closing the generic ggEnumParam over
 * StructLoadCase.TYPE and over StructLoadCaseCombination.Type, each with its own fixed GUID that
 * identifies the parameter.
 */
using System;

using Grasshopper.Kernel.Parameters;

using Grasshopper.Kernel;
using System.Windows.Forms;

using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    public class ParamLoadCaseType : ggEnumParam<StructLoadCase.TYPE>
    {
        public ParamLoadCaseType() : base() { }
        public override Guid ComponentGuid { get { return new Guid("{5AC8FAE8-005B-4556-BCA2-A6F936325FB3}"); } }
    }
    public class ParamLoadComboType : ggEnumParam<StructLoadCaseCombination.Type>
    {
        public ParamLoadComboType() : base() { }
        public override Guid ComponentGuid { get { return new Guid("{93AEA9D7-148B-4478-B367-E8FFA5A687D3}"); } }
    }
}
