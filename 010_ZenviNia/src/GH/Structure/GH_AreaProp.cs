/*
 * Wraps two-dimensional structural property data as Grasshopper goo. GH_Struct2dProp builds on
 * GH_StructProp for the property itself, and GH_Struct2dPropParams carries the property's
 * Parameters value. Both report fixed type names and descriptions. Each Duplicate builds a new
 * wrapper around the Value the source already holds.
 */
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.GGRhino;
using ZenviNia.Utilities;

namespace ZenviNia.GH.Structure
{
    public class GH_Struct2dProp : GH_StructProp
    {
        public GH_Struct2dProp()
        {}
        internal GH_Struct2dProp(ZenviNia.Structure.Props.Struct2DProp r) : base(r) { }
        /// <summary>
        /// Passes the other wrapper's Value straight to the base, so the new wrapper is built from
        /// what the source holds.
        /// </summary>
        internal GH_Struct2dProp(GH_Struct2dProp restr) : base(restr.Value) { }
        
        public override IGH_Goo Duplicate()
        { return new GH_Struct2dProp(this); }

        public override string TypeDescription
        { get { return "Struct2dProp"; } }

        public override string TypeName
        { get { return "Struct2dProp"; } }
    }

    internal class GH_Struct2dPropParams : GH_Goo<ZenviNia.Structure.Props.Struct2DProp.Parameters>
    {
        public GH_Struct2dPropParams(ZenviNia.Structure.Props.Struct2DProp.Parameters val) : base(val)
        {
        }

        /// <summary>
        /// Builds a new wrapper from the same Value instead of a deep copy of the parameters.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            return new GH_Struct2dPropParams(Value);
        }

        public override bool IsValid
        {
            // Any value counts as valid, null included, since no check is made.
            get { return true; }
        }
        public override string ToString()
        {
            return "Struct2dPropParams";
        }

        public override string TypeDescription
        {
            get { return "Struct2dPropParams"; }
        }

        public override string TypeName
        {
            get { return "Struct2dPropParams"; }
        }
    }
}
