/*
 * Builds a ConvertFromIfcOptions from detection tolerances, two lists of bare planes and two
 * mapping file paths. SolveInstance fills a DetectOptions from the numeric and boolean inputs and
 * wraps each plane in a ProjectionPlaneCurve using those tolerances. It then attaches the
 * DetectOptions to the outer options through mDetect. Unlike ggConvertIfcOptions2_OBSOLETE, it
 * takes no curves, restraint planes or class filters, and it checks both mapping paths before the
 * options are created.
 */
using ZenviNia.Ifc;
using ZenviNia.GH.Structure;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZenviNia.GGRhino;
using Grasshopper.Kernel.Types;

namespace ZenviNia.GH
{
    public class ggConvertIfcOptions_OBSOLETE : ggGHComp
    {
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.logo_ifc24x24; } }
        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.hidden;
        public override bool IsBakeCapable => false;
        public override Guid ComponentGuid => new Guid("46959AE1-45C4-4AA0-A6EA-25FABE6CAD67");
        public ggConvertIfcOptions_OBSOLETE() : base(ggGH.mPref + "ConvertIfcOptions", "O", "Options for converting from IFC", ggGH.mGHCat, ggGH.mGHSubCat) { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Every numeric default is scaled by mScaleToCAD; for example, with a factor of 1000
            // the plan seek default 1.2 becomes 1200 and the flex tolerance 0.05 becomes 50.
            double sc = GGRhino.GGRhino.mScaleToCAD;
            pManager.AddNumberParameter("Plan Node Seek", "P", "Radius search zone for existing node within horizontal plane", GH_ParamAccess.item, 1.2 * sc);
            pManager.AddNumberParameter("Vertical Node Seek", "V", "Vertical range to search for nodes", GH_ParamAccess.item, 0.5 * sc);
            pManager.AddNumberParameter("Flex Tolerance", "F", "Acceptable deviation distance for resulting member axis", GH_ParamAccess.item, 0.05 * sc);
            pManager.AddNumberParameter("Opening Size", "O", "Minimum size of opening to be included", GH_ParamAccess.item, 1 * sc);
            pManager.AddBooleanParameter("Split", "Split", "Split members into elements at junctions", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Project", "P", "Project nodes to stories", GH_ParamAccess.item, false);
            pManager.AddPlaneParameter("HorizPlanes", "H", "Horizontal Planes to project nodes onto", GH_ParamAccess.list);
            pManager.AddPlaneParameter("ProjectionPlanes", "P", "Other Planes to project nodes onto", GH_ParamAccess.list);

            pManager.AddTextParameter("MatMapPath", "M", "Path to Material Mapping File", GH_ParamAccess.item, "");
            pManager.AddTextParameter("ProfMapPath", "P", "Path to Profile Mapping File", GH_ParamAccess.item, "");
            // The two plane lists and both paths are optional; an unconnected plane list leaves
            // its list empty, so no ProjectionPlaneCurve is added for it.
            pManager[6].Optional = pManager[7].Optional = pManager[8].Optional = pManager[9].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Options", "O", "Convert From Ifc Options", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IfcStructuralAnalysisModel.DetectOptions opts = new IfcStructuralAnalysisModel.DetectOptions(1.0);
            // The tolerances are read first because the plane wrappers below receive
            // VerticalTolerance and NodeSeekTolerance when they are constructed.
            DA.GetData(0, ref opts.NodeSeekTolerance);
            DA.GetData(1, ref opts.VerticalTolerance);
            DA.GetData(2, ref opts.FlexTolerance);
            DA.GetData(3, ref opts.OpeningThresholdTolerance);
            DA.GetData(4, ref opts.SplitMembersToElements);
            DA.GetData(5, ref opts.ProjectNodesToStories);

            string pathMap = "", pathProf = "";
            List<Plane> pl = new List<Plane>(), pl2 = new List<Plane>();
            List<IfcStructuralAnalysisModel.ProjectionPlaneCurve> hp = new List<IfcStructuralAnalysisModel.ProjectionPlaneCurve>(), projPlanes = new List<IfcStructuralAnalysisModel.ProjectionPlaneCurve>();
            // Horizontal planes are given the vertical tolerance, whereas the projection planes
            // read next take the plan seek tolerance.
            DA.GetDataList(6, pl);
            foreach (Plane p in pl)
                 hp.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, opts.VerticalTolerance));
            opts.HorizontalPlanes.AddRange(hp);
            DA.GetDataList(7, pl2);
            foreach (Plane p in pl2)
                projPlanes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, opts.NodeSeekTolerance));
            opts.ProjectionPlanes.AddRange(projPlanes);
            DA.GetData(8, ref pathMap);
            DA.GetData(9, ref pathProf);
            // A non-empty path to a missing file ends the solve with an error and no output; an
            // empty path is accepted as meaning no mapping file.
            if (!string.IsNullOrEmpty(pathMap) && !File.Exists(pathMap))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Material Mapping file not found : " + pathMap);
                return;
            }
            if (!string.IsNullOrEmpty(pathProf) && !File.Exists(pathProf))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Profile Mapping file not found : " + pathProf);
                return;
            }
            // The options are built only after both path checks pass, with AnalysisMembersOnly set
            // to false and both paths stored exactly as given.
            IfcStructuralAnalysisModel.ConvertFromIfcOptions options = new IfcStructuralAnalysisModel.ConvertFromIfcOptions(1.0);
            options.mDetect = opts;
            options.AnalysisMembersOnly = false;
            options.MappingMaterialsFilename = pathMap;
            options.MappingProfilesFilename = pathProf;
            DA.SetData(0, new GH_ConvertFromIfcOptions(options));
        }
    }
}
