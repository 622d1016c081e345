/*
 * Models a temperature change on bars as a three-component vector. The vector goes unchanged into
 * a Robot thermal bar record (values 0 to 2) and into an IFC temperature load with constant
 * activity. The base load value is fixed at 0, so the vector carries all the data.
 */
using ZenviNia.Ifc;
using RobotOM;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamTemp : StructLoad
    {
        internal Vector3d temperatureChange;
        internal StructLoadBeamTemp(string list, int caseID, Vector3d temps) : base(list, caseID, 0) { temperatureChange = temps; }
        internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
        {
            IRobotLoadRecordMngr mngr = robotCase.Records;
            int id = mngr.New(IRobotLoadRecordType.I_LRT_BAR_THERMAL);
            IRobotLoadRecord record = mngr.Get(id);
            record.Objects.FromText(ListExpression);
            record.SetValue(0, temperatureChange.X);
            record.SetValue(1, temperatureChange.Y);
            record.SetValue(2, temperatureChange.Z);
            return true;
        }
        internal static StructLoadBeamPoint FromFields(List<string> strs, StructureModel.ScaleFactors scale)
        {
            if (strs == null)
                return null;
            string f = TextParser.cbl(strs[0]);
            string.Compare(f, StringTable.qtp(22077), true);
            return null;
        }
        /// <summary>
        /// Unlike prestress and strain, there is no magnitude threshold here, so a zero vector
        /// still produces an IFC load.
        /// </summary>
        internal override void AssignToIfc(IfcStructuralAnalysisModel m, IfcStructuralLoadCase lc)
        {
            IfcStructuralLoadTemperature ls = new IfcStructuralLoadTemperature(m.ehg, temperatureChange.X, temperatureChange.Y, temperatureChange.Z) { Name = Name };
            lc.iws(Name, GetCurveMembers(), ls, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
        }
    }
}
