/*
 * Option sets for GSA model data: area and region kinds, element types, rigid link types, and mesh
 * generation settings. No values are assigned, so each member takes its position counted from
 * zero; for example ELEMTYPE.BAR is 0 and DAMPER is 16.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.GSA
{
    public enum AREATYPE
    {
        UNDEF,
        VOID,
        ONE_WAY,
        TWO_WAY,
        MULTI_WAY
    }

    public enum ELEMTYPE
    {
        BAR,
        BEAM,
        CABLE,
        LINK,
        SPACER,
        STRUT,
        TIE,
        QUAD4,
        QUAD8,
        TRI3,
        TRI6,
        MASS,
        GROUND,
        SPRING,
        BRICK8,
        GRD_SPRING,
        DAMPER
    }
    
    public enum GSARIGIDLINKTYPE
    {
        ALL,
        XY,
        YZ,
        ZX,
        PIN,
        XY_PIN,
        YZ_PIN,
        ZX_PIN
    }

    /// <summary>
    /// YES comes first and is 0, so an unassigned field of this or any other YES/NO enum here reads
    /// as YES.
    /// </summary>
    public enum LINETIEDINT
    {
        YES,
        NO
    };

    /// <summary>
    /// UNDEF is last (2), so an unassigned field reads as SIMPLE, not UNDEF.
    /// </summary>
    public enum MESHINGOPTION
    {
        SIMPLE,
        QUAD_BUILD,
        UNDEF
    }

    public enum MESHGENDENSITY
    {
        FINE,
        DENSE,
        SPARSE
    };

    public enum MESHGENBANDWIDTH
    {
        YES,
        NO
    };

    public enum MESHGENCAD
    {
        YES,
        NO
    };

    public enum MESHGenElem
    {
        QUAD4,
        QUAD8,
        QUAD9
    }
    
    public enum MESHGENMEMB
    {
        YES,
        NO
    };

    public enum MESHGENOFFSET
    {
        YES,
        NO
    };

    public enum MESHGENSPEED
    {
        FAST,
        RIGOROUS
    };

    public enum MESHGENSS
    {
        YES,
        NO
    };

    public enum MESHGENSTEP
    {
        CONSTANT,
        LINEAR
    };

    public enum REGIONTYPE
    {
        UNDEF,
        GENERAL,
        TWOD_MESH,
        RIGID
    }
    
    public enum STEPDEFINITION
    {
        USE_REGION_STEP_SIZE,
        STEP_SIZE,
        NUM_SEGMENTS,
    }


}
