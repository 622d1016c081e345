/*
 * Stores a prescribed displacement and rotation for a node list in a load case, and writes them to
 * a Robot case as a node-displacement record, with values 0 to 2 for displacement and 3 to 5 for
 * rotation.
 */
using System;
using ZenviNia.Ifc ;
using Rhino.Geometry;

namespace ZenviNia.Structure
{
    namespace StructLoads
    {
        [Serializable]
        public class StructLoadNodeDisp : StructLoad
        { 
            internal Vector3d Displacement;
            internal Vector3d Rotation;
            public StructLoadNodeDisp(string list, int caseID, Vector3d disp, Vector3d rotation) : base(list, caseID)
            {
                // An invalid vector is not stored, so the field keeps its default zero vector;
                // that vector is valid and is later written as zeros.
                if(disp.IsValid)
                    Displacement = disp;
                if(rotation.IsValid)
                    Rotation = rotation;
            }
            internal override bool CanBakeRobot(RobotOM.IRobotSimpleCase caze)
            {
                int i = caze.Records.New(RobotOM.IRobotLoadRecordType.I_LRT_NODE_DISPLACEMENT);
                RobotOM.IRobotLoadRecord lr = caze.Records.Get(i);
                lr.Objects.FromText(ListExpression);
                if (Displacement.IsValid)
                {
                    lr.SetValue(0, Displacement.X);
                    lr.SetValue(1, Displacement.Y);
                    lr.SetValue(2, Displacement.Z);
                }
                if (Rotation.IsValid)
                {
                    lr.SetValue(3, Rotation.X);
                    lr.SetValue(4, Rotation.Y);
                    lr.SetValue(5, Rotation.Z);
                }
                return true;
            }
        }
    }
}
