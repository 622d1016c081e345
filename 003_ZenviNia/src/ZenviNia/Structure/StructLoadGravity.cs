/*
 * Holds a gravity load as a vector on a list and load case, read from a text record and written
 * out either as an IFC load case's self-weight vector or as a dead-load record in a Robot case.
 * Parse splits the text into fields, and ParseGravity chooses the field layout from the record's
 * version and field count.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Ifc;
using Rhino.Geometry;
using RobotOM;

namespace ZenviNia.Structure
{
    namespace StructLoads
    {
        [System.Serializable]
        public class StructLoadGravity : StructLoad
        {
            internal Vector3d GravityVector;
            public StructLoadGravity(string list, int caseID, Vector3d load) : base(list, caseID)
            {
                GravityVector = load;
            }
            internal static new StructLoadGravity Parse(string str, StructureModel.ScaleFactors scale)
            {
                return ParseGravity(getFields(str), scale);
            }
            internal static StructLoadGravity ParseGravity(List<string> fields, StructureModel.ScaleFactors scale)
            {
                if (fields == null)
                    return null;
                int version = 0;
                // The call fills version through ref, and version then chooses the layout below; a
                // record of any other type gives null.
                string typ = TextParser.cbk(fields[0], ref version);
                if (String.Compare(typ, StringTable.qtp(22249), true) == 0)
                {
                    // Version 3 or later puts the list in field 1, the case id in field 4 and the
                    // vector in fields 5 to 7. Older records with exactly six fields use fields 1
                    // to 5; otherwise field 1 is the Name and the rest shift one place right.
                    // int.Parse and double.Parse throw on malformed text.
                    if (version >= 3)
                        return new StructLoadGravity(fields[1], int.Parse(fields[4]), new Vector3d(double.Parse(fields[5], ggBasic.ni), double.Parse(fields[6], ggBasic.ni), double.Parse(fields[7], ggBasic.ni))) { crn = TextParser.ccd(fields[0]) };
                    else if (fields.Count == 6)
                        return new StructLoadGravity(fields[1], int.Parse(fields[2]), new Vector3d(double.Parse(fields[3], ggBasic.ni), double.Parse(fields[4], ggBasic.ni), double.Parse(fields[5], ggBasic.ni))) { crn = TextParser.ccd(fields[0]) };
                    else
                        return new StructLoadGravity(fields[2], int.Parse(fields[3]), new Vector3d(double.Parse(fields[4], ggBasic.ni), double.Parse(fields[5], ggBasic.ni), double.Parse(fields[6], ggBasic.ni))) { crn = TextParser.ccd(fields[0]), Name = fields[1] };
                }
                return null;
            }
            internal override void AssignToIfc(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
            {
                // Assigning here replaces any self-weight vector already set on the case.
                loadCase.SelfWeightVector = GravityVector;
            }
            internal override bool CanBakeRobot(RobotOM.IRobotSimpleCase caze)
            {
                int i = caze.Records.New(IRobotLoadRecordType.I_LRT_DEAD);
                RobotOM.IRobotLoadRecord lr = caze.Records.Get(i);
                // A list expression equal to the string-table entry, ignoring case, sets value 15
                // to 1 and assigns no objects; any other expression goes to Objects.FromText, with
                // value 15 set to 0.
                if (String.Compare(ListExpression, StringTable.qtp(22152), true) == 0)
                    lr.SetValue(15, 1);
                else
                {
                    lr.Objects.FromText(ListExpression);
                    lr.SetValue(15, 0);
                }
                // Both branches then write the X, Y and Z components of the vector to values 0 to
                // 2, and the method returns true.
                lr.SetValue(0, GravityVector.X);
                lr.SetValue(1, GravityVector.Y);
                lr.SetValue(2, GravityVector.Z);
                return true;
            }
        }
    }
}
