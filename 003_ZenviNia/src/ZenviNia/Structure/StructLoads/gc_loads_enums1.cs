/*
 * Enums for loads and analysis: axis reference, 2D direction, where spacer forces are saved, and
 * solution, relaxation and form-finding types.
 */
namespace ZenviNia.Structure.StructLoads
{

    public enum AxisReference
    {
        GLOBAL,
        LOCAL,
        ELEMENT,
        AXIS
    }
    
    /// <summary>
    /// BOTH is 0, so an unassigned direction covers both axes.
    /// </summary>
    public enum DIRECTION2d
    {
        BOTH,
        X,
        Y
    }

    public enum SAVESPACERLOAD
    {
        SAVE_SPACER_FORCE_TO_ELEM,
        SAVE_SPACER_FORCE_TO_SPACER,
        SAVE_SPACER_FORCE_TO_NONE
    }

    /// <summary>
    /// UNDEF is 0 here and in SOLUTIONRELAX, so unassigned fields read as undefined.
    /// </summary>
    public enum SOLUTION
    {
        UNDEF,
        STATIC,
        MODAL,
        RITZ,
        BUCKLING,
        STATIC_PD,
        MODAL_PD,
        RITZ_PD,
        MASS,
        STATIC_NL_PD,
        INFLUENCE
    }

    public enum SOLUTIONRELAX
    {
        UNDEF,
        STATIC_NL,
        BUCKLING_NL,
        FORM_FINDING,
        BUCKLING_MEMB
    }



    public enum FORMFINDING
    {
        FORM_FIND,
        SOAP_FORM,
        FORCE_FORM
    }

}
