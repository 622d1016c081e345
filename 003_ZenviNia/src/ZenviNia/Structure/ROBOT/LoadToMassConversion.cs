/*
 * Adds a load-to-mass conversion record to a Robot case. The constructor reduces the factor to a
 * sign kept in Direction, and CanBakeRobot writes that sign and the magnitude of LoadValue as
 * separate record values, so the stored magnitude is never negative.
 */
using System;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure.ROBOT
{
    public class LoadToMassConversion : StructLoad
    {
        internal CARTAXIS Axis = CARTAXIS.Z;
        internal int Direction = -1;
        internal bool IncludeMassX = false;
        internal bool IncludeMassY = false;
        internal bool IncludeMassZ = false;

        /// <summary>
        /// Direction follows the sign of factor, e.g. factor -2 gives -1 while factor 0 gives 1.
        /// The three flags are taken in order from onbars, onelems and userFactor.
        /// </summary>
        internal LoadToMassConversion(int caseID, double factor, CARTAXIS dir, bool onbars, bool onelems, bool userFactor) : base("", caseID, factor)
        {
            Axis = dir;
            Direction = factor < 0 ? -1 : 1;
            IncludeMassX = onbars;
            IncludeMassY = onelems;
            IncludeMassZ = userFactor;
        }

        internal override bool CanBakeRobot(RobotOM.IRobotSimpleCase robCase)
        {

            int nLoadRecord = robCase.Records.New((RobotOM.IRobotLoadRecordType)39);
            RobotOM.IRobotLoadRecord lrec = robCase.Records.Get(nLoadRecord);
            lrec.SetValue(4, LoadCaseId);
            lrec.SetValue(6, (double)Axis);
            lrec.SetValue(7, (double)Direction);
            lrec.SetValue(3, Math.Abs(LoadValue));
            lrec.SetValue(0, IncludeMassX ? 1 : 0);
            lrec.SetValue(1, IncludeMassY ? 1 : 0);
            lrec.SetValue(2, IncludeMassZ ? 1 : 0);
            return true;
        }
    }

}
