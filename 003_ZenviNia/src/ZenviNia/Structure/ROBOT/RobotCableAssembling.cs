/*
 * Cable assembly parameters are coded 1 to 5, so 0 names none.
 */
namespace ZenviNia.Structure.ROBOT
{
    public enum RobotCableAssembling
    {
        STRESSES_SIGMA = 1,
        FORCE_FO = 2,
        LENGTH_L = 3,
        ELONGATION_DL_RELATIVE = 4,
        ELONGATION_DL = 5
    }
}
