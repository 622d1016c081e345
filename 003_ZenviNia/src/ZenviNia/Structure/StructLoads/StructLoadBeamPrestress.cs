/*
 * Models a prestress on bars given as one scalar, read from text fields and exported to IFC as a
 * single force along X on the load's curve members.
 */
using ZenviNia.Ifc;
using Rhino.Geometry;
using Autodesk.SMX.Core.Schema;
using RobotOM;
using System;
using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamPrestress : StructLoad
    {
        public StructLoadBeamPrestress(string list, int caseID, double load) : base(list, caseID, load) { }
        internal static StructLoadBeamPrestress Parse(string str, StructureModel.ScaleFactors scale)
        {
            return FromFields(StructObj.getFields(str), scale);
        }
        /// <summary>
        /// Field 0 must match a string-table keyword, compared case-insensitively. With exactly
        /// four fields, they are keyword, list, case id and value. Otherwise field 1 is the name,
        /// and list, case id and value follow in fields 2 to 4, so at least five fields are then
        /// needed.
        /// </summary>
        internal static StructLoadBeamPrestress FromFields(List<string> strs, StructureModel.ScaleFactors scale)
        {
            if (strs == null)
                return null;
            if (strs.Count >= 1)
            {
                string ss = TextParser.cbl(strs[0]);
                if (string.Compare(ss, StringTable.qtp(22043), true) == 0)
                {
                    if (strs.Count == 4)
                        return new StructLoadBeamPrestress(strs[1], int.Parse(strs[2]), double.Parse(strs[3], ggBasic.ni)) { crn = TextParser.ccd(strs[0]) };
                    return new StructLoadBeamPrestress(strs[2], int.Parse(strs[3]), double.Parse(strs[4], ggBasic.ni)) { crn = TextParser.ccd(strs[0]), Name = strs[1] };
                }
            }
            return null;
        }
        internal override void AssignToIfc(IfcStructuralAnalysisModel m, IfcStructuralLoadCase lc)
        {
            double pres = Math.Abs(LoadValue);
            double sensitivity = 1e-8;
            // A magnitude of 1e-8 or less exports nothing; otherwise the signed LoadValue becomes
            // ForceX.
            if (pres > sensitivity)
            {
                IfcStructuralLoadSingleForce ls = new IfcStructuralLoadSingleForce(m.ehg) { Name = StringTable.qtp(22059), ForceX = LoadValue };
                lc.iws(Name, GetCurveMembers(), ls, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
            }
        }
    }
}
