/*
 * Models a concentrated moment on bars, inheriting the position field, its negative-fraction
 * convention and the rest of StructLoadBeamPoint's behaviour. Only the Robot export differs: it
 * fills the same concentrated record type but puts the vector into values 3 to 5 rather than 0 to
 * 2.
 */
using ZenviNia.Ifc;
using Rhino.Geometry;
using RobotOM;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Class <c>StructLoadBeamPointMoment</c> representing the application of a moment to beam element(s) at the specified position.
    /// </summary>
    public class StructLoadBeamPointMoment : StructLoadBeamPoint
    {
        internal StructLoadBeamPointMoment(string list, int caseID, bool global, double position, Vector3d force) : base(list, caseID, !global, position, force) { }
        /// <summary>
        /// Values 6, 13 and 11 are set exactly as in the force version.
        /// </summary>
        internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
        {
            IRobotLoadRecordMngr mngr = robotCase.Records;
            int id = mngr.New(IRobotLoadRecordType.I_LRT_BAR_FORCE_CONCENTRATED);
            IRobotLoadRecord record = mngr.Get(id);
            record.Objects.FromText(ListExpression);
            record.SetValue(6, loadPosition < 0 ? -loadPosition : loadPosition);
            record.SetValue(13, loadPosition < 0 ? 1.0 : 0.0);
            record.SetValue(11, mAxisRef == AxisReference.LOCAL ? 1 : 0);
            record.SetValue(3, Direction.X);
            record.SetValue(4, Direction.Y);
            record.SetValue(5, Direction.Z);
            return true;
        }
    }
}
