/*
 * Wraps a structural point load as Grasshopper goo so it can pass between component parameters,
 * with duplication handled through the copy constructor.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using ZenviNia.Structure;
using Grasshopper.Kernel.Types;
using ZenviNia.Ifc;
using StructLoads = ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    public class GH_PointLoad : GH_Goo<StructLoads.IStructPointLoad>
    {
        public GH_PointLoad(StructLoads.IStructPointLoad pl)
        {
            Value = pl;
        }
        /// <summary>
        /// Takes the other wrapper's Value as it is, without cloning the load, so Duplicate yields
        /// a new wrapper around the same value.
        /// </summary>
        public GH_PointLoad(GH_PointLoad pl)
        {
            Value = pl.Value;
        }
        public GH_PointLoad DuplicatePointLoad()
        {
            return new GH_PointLoad(this);
        }
        public override IGH_Goo Duplicate()
        {
            return DuplicatePointLoad();
        }
        /// <summary>
        /// Reports valid even when Value is null.
        /// </summary>
        public override bool IsValid => true;
        public override string ToString()
        {
            // A null Value displays as an empty string.
            if (Value != null)
                return Value.ToString();
            return "";
        }
        public override string TypeDescription => "Structural List";
        public override string TypeName => "StrList";
    }
}
