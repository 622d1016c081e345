/*
 * Builds one IFC class filter for the canvas. It combines a comma-delimited class string with
 * optional lists of substrings to match against an element's type, name, tag and description.
 * SolveInstance wraps these in a ClassFilter and outputs it inside GH_ConvertFromIfcClassFilter.
 * The options component in ggConvertIfcOptions2_OBSOLETE unpacks that wrapper into its include or
 * exclude filter lists.
 */
using ZenviNia.Ifc;
using ZenviNia.GH.Structure;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using ZenviNia.GGRhino;

namespace ZenviNia.GH
{
    public class ggConvertIfcFilter : ggGHComp
    {
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.logo_ifc24x24; } }
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        public override bool IsBakeCapable => false;
        public override Guid ComponentGuid => new Guid("B62CEAA8-5818-4091-AECA-2411C9D527F8");
        public ggConvertIfcFilter() : base(ggGH.mPref + "ConvertIfcFilter", "F", "IFC Elemnt filter for converting from IFC to Structural Analysis", ggGH.mGHCat, ggGH.mGHSubCat) { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Ifc Class", "C", "Ifc Classes to include in analysis element identification, comma delimited", GH_ParamAccess.item);
            pManager.AddTextParameter("Type Contains", "T", "List of strings for Type related filter search", GH_ParamAccess.list);
            pManager.AddTextParameter("Name Contains", "N", "List of strings for Name related filter search", GH_ParamAccess.list);
            pManager.AddTextParameter("Tag Contains", "T", "List of strings for Tag related filter search", GH_ParamAccess.list);
            pManager.AddTextParameter("Descrip Contains", "D", "List of strings for Description related filter search", GH_ParamAccess.list);

            // Only the class string is required; any of the four substring lists may be left
            // unconnected, and its list then stays empty.
            pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Ifc Filter", "F", "Convert From Ifc Filter", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> typeC = new List<string>(), nameC = new List<string>(), tagC = new List<string>(), descC = new List<string>();
            // A default-constructed filter is made up front so that SetData at the end has a value
            // to output even when no class string arrives.
            IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter filter = new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter();
            string cl = "";

            // The substring lists are read only when a class string was obtained; otherwise the
            // default filter created above is output unchanged.
            if (DA.GetData(0, ref cl))
            {
                ApplicableFilter classFilter = new ApplicableFilter(cl);
                DA.GetDataList(1, typeC);
                DA.GetDataList(2, nameC);
                DA.GetDataList(3, tagC);
                DA.GetDataList(4, descC);
                
                filter = new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(classFilter, typeC,nameC,tagC,descC);
            }
            DA.SetData(0, new GH_ConvertFromIfcClassFilter(filter));
        }
    }
}
