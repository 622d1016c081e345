/*
 * Models an imposed strain on bars as one scalar and exports it to IFC as a constant single
 * displacement on the load's curve members, with the value as its X component. A value whose
 * magnitude is 1e-8 or less produces no IFC output.
 */
using ZenviNia.Ifc;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamStrain : StructLoad
    {
        public StructLoadBeamStrain(string list, int caseID, double load) : base(list, caseID, load) { }
        internal static StructLoadBeamStrain Parse(string str, StructureModel.ScaleFactors scale)
        {
            return FromFields(StructObj.getFields(str), scale);
        }
        internal static StructLoadBeamStrain FromFields(List<string> strs, StructureModel.ScaleFactors scale)
        {
            return null;
        }
        internal override void AssignToIfc(IfcStructuralAnalysisModel m, IfcStructuralLoadCase lc)
        {
            double pres = Math.Abs(LoadValue);
            double sensitivity = 1e-8;
            if (pres > sensitivity)
            {
                // The Y and Z displacement components are always zero.
                IfcStructuralLoadSingleDisplacement ds = new IfcStructuralLoadSingleDisplacement(m.ehg) { Name = StringTable.qtp(22070), Displacement = new Vector3d(LoadValue, 0, 0) };
                lc.iws(Name, GetCurveMembers(), ds, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
            }
        }
    }
}
