/*
 * Collects detection tolerances, three lists of projection or restraint geometry, include and
 * exclude class filters and two mapping file paths, and packs them into a ConvertFromIfcOptions
 * for output. SolveInstance fills a DetectOptions first, because each ProjectionPlaneCurve takes
 * its tolerances from it as it is built. That DetectOptions is then attached to the outer options
 * through mDetect. Each geometry list accepts planes or closed planar curves, and class filters
 * may be plain strings or filter objects from ggConvertIfcFilter. The mapping paths are checked
 * last, and a missing file ends the solve without output.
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
    public class ggConvertIfcOptions2_OBSOLETE : ggGHComp
    {
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.logo_ifc24x24; } }
        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.hidden;
        public override bool IsBakeCapable => false;
        public override Guid ComponentGuid => new Guid("1DDF5BB4-A3DB-48B6-8F9E-9E4A5C479A1E");
        public ggConvertIfcOptions2_OBSOLETE() : base(ggGH.mPref + "ConvertIfcOptions", "O", "Options for converting from IFC", ggGH.mGHCat, ggGH.mGHSubCat) { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Every numeric default is scaled by mScaleToCAD; for example, with a factor of 1000
            // the plan seek default 0.2 becomes 200 and the brace seek default 1.2 becomes 1200.
            double sc = GGRhino.GGRhino.mScaleToCAD;
            pManager.AddNumberParameter("Plan Node Seek", "P", "Radius search zone for existing node within horizontal plane", GH_ParamAccess.item, 0.2 * sc);
            pManager.AddNumberParameter("Vertical Node Seek", "V", "Vertical range to search for nodes", GH_ParamAccess.item, 0.5 * sc);
            pManager.AddNumberParameter("Brace Node Seek", "B", "Vertical range to search for nodes", GH_ParamAccess.item, 1.2 * sc);
            pManager.AddNumberParameter("Flex Tolerance", "F", "Acceptable deviation distance for resulting member axis", GH_ParamAccess.item, 0.05 * sc);
            pManager.AddNumberParameter("Opening Size", "O", "Minimum size of opening to be included", GH_ParamAccess.item, 1 * sc);
            pManager.AddBooleanParameter("Split", "Split", "Split members into elements at junctions", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Project", "P", "Project nodes to stories", GH_ParamAccess.item, false);
            pManager.AddGenericParameter("HorizPlanes", "H", "Horizontal Planes or Planar Curves to project nodes onto. If a Planar Curve is provided nodes or members within that bounding of the curve will be snapped or split", GH_ParamAccess.list);
            pManager.AddGenericParameter("ProjectionPlanes", "P", "Other Planes or Planar Curves to project nodes onto. If a Planar Curve is provided nodes or members within that bounding of the curve will be snapped or split", GH_ParamAccess.list);
            pManager.AddGenericParameter("RestraintPlanes", "R", "Planes or Planar Curves to test and create pin restraints at for column and walls.", GH_ParamAccess.list);

            pManager.AddGenericParameter("Include Ifc Class Filter", "I", "Ifc Classes filter to include in analysis element identification. Alternatively you can provide direct string input of classes, comma delimited. An IfcBuilding Element filter is applied automatically.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Exclude Ifc Class Filter", "E", "Ifc Classes filter to exclude in analysis element identification. Alternatively you can provide direct string input of classes, comma delimited", GH_ParamAccess.list);
            pManager.AddTextParameter("MatMapPath", "M", "Path to Material Mapping File", GH_ParamAccess.item, "");
            pManager.AddTextParameter("ProfMapPath", "P", "Path to Profile Mapping File", GH_ParamAccess.item, "");
            // Inputs 7 to 13 are optional: the three geometry lists, both filter lists and both
            // paths. Inputs 0 to 6 always fall back to their registered defaults.
            pManager[7].Optional = pManager[8].Optional = pManager[9].Optional = pManager[10].Optional = pManager[11].Optional = pManager[12].Optional = pManager[13].Optional = true;
            // Flattening the two filter inputs delivers a whole tree of strings or filter objects
            // to one SolveInstance call as a single list.
            pManager[10].DataMapping = pManager[11].DataMapping = GH_DataMapping.Flatten; 
        
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Options", "O", "Convert From Ifc Options", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each field is overwritten by ref from its input in turn; when GetData fails, the
            // field keeps the value the constructor gave it.
            IfcStructuralAnalysisModel.DetectOptions opts = new IfcStructuralAnalysisModel.DetectOptions(1.0);
            // The tolerances must be read before the geometry loops, since the
            // ProjectionPlaneCurve constructors receive NodeSeekTolerance and VerticalTolerance
            // when they are built.
            DA.GetData(0, ref opts.NodeSeekTolerance);
            DA.GetData(1, ref opts.VerticalTolerance);
            DA.GetData(2, ref opts.BraceNodeSeekTolerance);
            DA.GetData(3, ref opts.FlexTolerance);
            DA.GetData(4, ref opts.OpeningThresholdTolerance);
            DA.GetData(5, ref opts.SplitMembersToElements);
            DA.GetData(6, ref opts.ProjectNodesToStories);

            string pathMap = "", pathProf = "";
            List<IfcStructuralAnalysisModel.ProjectionPlaneCurve> pl = new List<IfcStructuralAnalysisModel.ProjectionPlaneCurve>(), pl2 = new List<IfcStructuralAnalysisModel.ProjectionPlaneCurve>(), pl3 = new List<IfcStructuralAnalysisModel.ProjectionPlaneCurve>();
            List<IGH_Goo> objPlanes = new List<IGH_Goo>(), projObjPlanes = new List<IGH_Goo>(), restObjPlanes = new List<IGH_Goo>();
            // Items are sorted by type name: anything not reporting "Plane" is tried as a curve. A
            // curve is kept only if it is closed and TryGetPlane recovers its plane. A bad item
            // adds an error message, but the loop continues, so the valid items still reach
            // HorizontalPlanes.
            if (DA.GetDataList(7, objPlanes))
            {
                foreach (IGH_Goo iGoo in objPlanes)
                {
                    Plane p = new Plane();
                    if (iGoo.TypeName != "Plane")
                    {
                        Curve c = null; 
                        if(GH_Convert.ToCurve(iGoo, ref c, GH_Conversion.Both))
                        {
                            // A horizontal curve is given both the plan seek and the vertical
                            // tolerance, whereas a bare plane below gets only the vertical
                            // tolerance.
                            if(c.TryGetPlane(out p) && c.IsClosed)
                                pl.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, c, opts.NodeSeekTolerance,opts.VerticalTolerance));
                            else
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Input Curves need to be Closed planar curves");                            
                        }
                        else
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Need to provide plane or planar CLOSED curve"); 
                    }
                    else
                    {
                        GH_Convert.ToPlane(iGoo, ref p, GH_Conversion.Both);
                        pl.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, opts.VerticalTolerance));
                    }
                }
                opts.HorizontalPlanes.AddRange(pl);
            }
            // Projection geometry follows the same pattern, but both curves and bare planes are
            // built with NodeSeekTolerance alone.
            if (DA.GetDataList(8, projObjPlanes))
            {
                foreach (IGH_Goo iGoo in projObjPlanes)
                {
                    Plane p = new Plane();
                    if (iGoo.TypeName != "Plane")
                    {
                        Curve c = null;
                        if (GH_Convert.ToCurve(iGoo, ref c, GH_Conversion.Both))
                        {
                            if (c.TryGetPlane(out p) && c.IsClosed)
                                pl2.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, c, opts.NodeSeekTolerance));
                            else
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Curves need to be Closed planar curves");
                        }
                        else
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Need to provide plane or planar CLOSED curve");
                    }
                    else
                    {
                        GH_Convert.ToPlane(iGoo, ref p, GH_Conversion.Both);
                        pl2.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, opts.NodeSeekTolerance));
                    }
                }
                opts.ProjectionPlanes.AddRange(pl2);
            }
            // Restraint geometry repeats the horizontal pattern: curves get the plan seek and
            // vertical tolerances, and bare planes get the vertical tolerance.
            if (DA.GetDataList(9, restObjPlanes))
            {
                foreach (IGH_Goo iGoo in restObjPlanes)
                {
                    Plane p = new Plane();
                    if (iGoo.TypeName != "Plane")
                    {
                        Curve c = null;
                        if (GH_Convert.ToCurve(iGoo, ref c, GH_Conversion.Both))
                        {
                            if (c.TryGetPlane(out p) && c.IsClosed)
                                pl3.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, c, opts.NodeSeekTolerance, opts.VerticalTolerance));
                            else
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Curves need to be Closed planar curves");
                        }
                        else
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Need to provide plane or planar CLOSED curve");
                    }
                    else
                    {
                        GH_Convert.ToPlane(iGoo, ref p, GH_Conversion.Both);
                        pl3.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, opts.VerticalTolerance));
                    }
                }
                opts.RestraintPlanes.AddRange(pl3);
            }

            // The outer options are created only once the DetectOptions is complete, and
            // AnalysisMembersOnly is set to false regardless of any input.
            IfcStructuralAnalysisModel.ConvertFromIfcOptions options = new IfcStructuralAnalysisModel.ConvertFromIfcOptions(1.0);
            options.mDetect = opts;
            options.AnalysisMembersOnly = false;

            List<IGH_Goo> include = new List<IGH_Goo>();
            // classTypical serves both as the out target of each string conversion and as the
            // fallback class name when a conversion fails.
            string classTypical = "IfcBuildingElement";
            List<IGH_Goo> exclude = new List<IGH_Goo>();
            // When the include input yields nothing, a single filter on "IfcBuiltElement" is
            // added, so includedFilterList always has an entry in that case.
            if (DA.GetDataList(10, include))
            {
                foreach (IGH_Goo item in include)
                {
                    // An item that is not a filter object is tried as a string. If that fails, an
                    // "IfcBuildingElement" filter is added in its place and an error is reported,
                    // so every include item adds exactly one filter.
                    if (!(item is GH_ConvertFromIfcClassFilter) )
                    {
                        if(! GH_Convert.ToString(item, out classTypical, GH_Conversion.Both))
                        {
                            classTypical = "IfcBuildingElement";
                            options.includedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(new ApplicableFilter(classTypical)));
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Provide string or class a IfcClassfilter");
                        }
                        else
                            options.includedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(new ApplicableFilter(classTypical)));
                    }
                    else
                    {
                        // The wrapped filter's class and four substring lists are passed to a new
                        // ClassFilter constructor, rather than the wrapped instance itself being
                        // added.
                        GH_ConvertFromIfcClassFilter paramFilter = item as GH_ConvertFromIfcClassFilter;
                        options.includedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(paramFilter.Value.filterClass, paramFilter.Value.typeContains, paramFilter.Value.nameContains, paramFilter.Value.tagContains, paramFilter.Value.descContains));
                    }
                }
            }
            else
            {
                classTypical = "IfcBuiltElement";
                ApplicableFilter filter = new ApplicableFilter(classTypical);
                options.includedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(filter));
            }
            // Exclusions follow the include loop with two differences: an unconvertible item adds
            // nothing, and there is no default exclusion, so a missing input leaves
            // excludedFilterList as the constructor made it.
            if (DA.GetDataList(11, exclude))
            {
                foreach (IGH_Goo item in exclude)
                {
                    if (!(item is GH_ConvertFromIfcClassFilter))
                    {
                        if (!GH_Convert.ToString(item, out classTypical, GH_Conversion.Both))
                        {
                            classTypical = "";
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Provide string or class a IfcClassfilter");
                        }
                        else
                            options.excludedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(new ApplicableFilter(classTypical)));
                    }
                    else
                    {
                        GH_ConvertFromIfcClassFilter paramFilter = item as GH_ConvertFromIfcClassFilter;
                        options.excludedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(paramFilter.Value.filterClass, paramFilter.Value.typeContains, paramFilter.Value.nameContains, paramFilter.Value.tagContains, paramFilter.Value.descContains));
                    }
                }
            }
            DA.GetData(12, ref pathMap);
            DA.GetData(13, ref pathProf);
            // An empty path means no mapping file. A non-empty path to a file that does not exist
            // returns before SetData, so no options are output for this solve.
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
            // The paths are stored only after both checks pass; an empty string is stored as given
            // when no file is supplied.
            options.MappingMaterialsFilename = pathMap;
            options.MappingProfilesFilename = pathProf;
            DA.SetData(0, new GH_ConvertFromIfcOptions(options));
        }
    }
}
