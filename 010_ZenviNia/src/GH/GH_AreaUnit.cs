/*
 * Grasshopper data wrapper for a Units.Area value; the parameterless constructor stores the enum's
 * zero value.
 */
using Grasshopper.Kernel.Types;

namespace ZenviNia.GH
{
    public class GH_AreaUnit : GH_BRASATECEnum<Units.Area>
    {
        public GH_AreaUnit() : base(0) { }
        public GH_AreaUnit(Units.Area a) : base(a) { }
    }
}
