/*
 * A linear release that is written into a Robot linear-release label under the name it holds.
 * DescribeLinearRelease gives a four-character key from the x, y, z and xx flags.
 * StoreLinearReleaseLabel sets rigidity and optional stiffnesses, then stores the label.
 */
namespace ZenviNia.Structure.ROBOT
{
    public class RobotLinearRelease : ZenviNia.Structure.Elements.StructElementRelease
    {
        internal string LinearReleaseLabel = "";
        public RobotLinearRelease() { }
        internal RobotLinearRelease(string name) { this.LinearReleaseLabel = name; }
        /// <summary>
        /// The key uses only x, y, z and xx, for example "0011" when z and xx are released.
        /// Releases that differ only in yy or zz give the same key.
        /// </summary>
        internal static string DescribeLinearRelease(ZenviNia.Structure.Elements.StructElementRelease rel)
        {
            return (rel.x ? "1" : "0") + (rel.y ? "1" : "0") + (rel.z ? "1" : "0") + (rel.xx ? "1" : "0");
        }
        internal void StoreLinearReleaseLabel(RobotOM.IRobotLabelServer ls)
        {
            RobotOM.IRobotLabel lab = ls.Create(RobotOM.IRobotLabelType.I_LT_LINEAR_RELEASE, LinearReleaseLabel);
            RobotOM.IRobotLinearReleaseData rel = (RobotOM.IRobotLinearReleaseData)lab.Data;
            // A released freedom maps to flexible and a fixed one to rigid.
            rel.UX = x ? RobotOM.IRobotLinearReleaseDefinitionType.I_LRDT_FLEXIBLE : RobotOM.IRobotLinearReleaseDefinitionType.I_LRDT_RIGID;
            rel.UY = y ? RobotOM.IRobotLinearReleaseDefinitionType.I_LRDT_FLEXIBLE : RobotOM.IRobotLinearReleaseDefinitionType.I_LRDT_RIGID;
            rel.UZ = z ? RobotOM.IRobotLinearReleaseDefinitionType.I_LRDT_FLEXIBLE : RobotOM.IRobotLinearReleaseDefinitionType.I_LRDT_RIGID;

            rel.RX = xx ? RobotOM.IRobotLinearReleaseDefinitionType.I_LRDT_FLEXIBLE : RobotOM.IRobotLinearReleaseDefinitionType.I_LRDT_RIGID;
            // A stiffness is written only when it is not NaN, so NaN leaves Robot's value
            // unchanged. Each value is multiplied by 1000, so Sx = 2.5 sets KX to 2500. Sxx goes
            // to HX.
            if (!double.IsNaN(Sx))
                rel.KX = Sx * 1000;
            if (!double.IsNaN(Sy))
                rel.KY = Sy * 1000;
            if (!double.IsNaN(Sz))
                rel.KZ = Sz * 1000;
            if(!double.IsNaN(Sxx))
                rel.HX = Sxx*1000;
            ls.Store(lab);                    
        }
    }
}
