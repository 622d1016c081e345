/*
 * Wraps option and parameter objects from the structural and IFC conversion code as Grasshopper
 * values so they can travel along wires between components. Each wrapper is always valid and
 * reports a fixed type name and text instead of describing its contents. Duplicating gives a new
 * wrapper around the same Value, handed over through the copy constructor.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using ZenviNia.Structure;
using ZenviNia.Ifc;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Internal, so only this assembly builds it; the text form is the fixed type name rather than
    /// anything read from the parameters.
    /// </summary>
    class GH_StructPropSecParams : GH_Goo<ZenviNia.Structure.Props.StructPropSec.Parameters>
    {
        public GH_StructPropSecParams(ZenviNia.Structure.Props.StructPropSec.Parameters val)
            : base(val)
        {
        }
        public override IGH_Goo Duplicate()
        {
            // The new wrapper is given the same Value rather than a rebuilt parameters object.
            return new GH_StructPropSecParams(Value);
        }
        public override bool IsValid
        {
            get { return true; }
        }

        public override string ToString()
        {
            return "StructPropSecParams";
        }

        public override String TypeDescription => "StructPropSecParams";

        public override string TypeName => "StructPropSecParams";
    }

    public class GH_ConvertFromIfcOptions : GH_Goo<IfcStructuralAnalysisModel.ConvertFromIfcOptions>
    {
        /// <summary>
        /// The parameterless form starts from a fresh options object so a newly created wrapper
        /// never holds a null Value.
        /// </summary>
        public GH_ConvertFromIfcOptions()
            : base(new IfcStructuralAnalysisModel.ConvertFromIfcOptions(1)) { }
        public GH_ConvertFromIfcOptions(GH_ConvertFromIfcOptions ba)
            : base(ba.Value) { }
        public GH_ConvertFromIfcOptions(IfcStructuralAnalysisModel.ConvertFromIfcOptions ba)
            : base(ba) { }

        public override string ToString() { return "ConvertFromIfcOptions"; }
        /// <summary>
        /// Goes through the copy constructor, which passes on the source's Value instead of
        /// building new options.
        /// </summary>
        public override IGH_Goo Duplicate() { return new GH_ConvertFromIfcOptions(this); }
        public override bool IsValid => true;

        public override String TypeDescription => "ConvertFromIfcOptions";

        public override string TypeName => "ConvertFromIfcOptions";
    }

    public class GH_ConvertFromIfcClassFilter : GH_Goo<IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter>
    {
        /// <summary>
        /// As with the options wrapper, the default holds a new filter rather than null.
        /// </summary>
        public GH_ConvertFromIfcClassFilter()
            : base(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter()) { }
        public GH_ConvertFromIfcClassFilter(GH_ConvertFromIfcClassFilter ba)
            : base(ba.Value) { }
        public GH_ConvertFromIfcClassFilter(IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter ba)
            : base(ba) { }

        public override string ToString() { return "ConvertFromIfcClassFilter"; }
        public override IGH_Goo Duplicate() { return new GH_ConvertFromIfcClassFilter(this); }
        public override bool IsValid => true;

        public override String TypeDescription => "ConvertFromIfcClassFilter";

        public override string TypeName => "ConvertFromIfcClassFilter";
    }
}
