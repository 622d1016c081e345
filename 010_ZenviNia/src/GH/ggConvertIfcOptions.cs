/*
 * Builds one IFC-conversion options object for Grasshopper from tolerances, switches, projection
 * geometry, IFC class filters and mapping file paths. SolveInstance first copies the numeric and
 * boolean inputs into a DetectOptions. It then turns planes or closed planar curves into
 * ProjectionPlaneCurve lists using those tolerances, and wraps everything in a
 * ConvertFromIfcOptions along with include and exclude class filters. The input indices read in
 * SolveInstance must match the order in RegisterInputParams, and the single output is set only
 * when any given mapping file exists.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Ifc;

namespace ZenviNia.GH
{
    public class ggConvertIfcOptions : ggGHComp
    {
        protected override System.Drawing.Bitmap Icon => ZenviNia.Properties.Resources.logo_ifc24x24;
        /// <summary>
        /// The component name is the shared prefix plus ConvertIfcOptions, filed under the shared
        /// category and subcategory, with nickname O.
        /// </summary>
        public ggConvertIfcOptions() : base(ggGH.mPref + "ConvertIfcOptions", "O", "Options for converting from IFC", ggGH.mGHCat, ggGH.mGHSubCat) { }
        /// <summary>
        /// Combining primary with obscure keeps the component in the primary group but hides it
        /// from the ribbon, so it is reached through search.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return Grasshopper.Kernel.GH_Exposure.primary | Grasshopper.Kernel.GH_Exposure.obscure; } }

        /// <summary>
        /// Registration order fixes the indices 0 to 14 that SolveInstance reads, so inserting or
        /// moving a parameter shifts every later index. Length defaults are metre values multiplied
        /// by the to-CAD scale; with a scale of 1000, the 0.2 plan seek default becomes 200.
        /// </summary>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            double sf = GGRhino.GGRhino.mScaleToCAD;
            pManager.AddNumberParameter("Plan Node Seek", "P", "Radius search zone for existing node within horizontal plane", Grasshopper.Kernel.GH_ParamAccess.item, 0.2 * sf); //0
            pManager.AddNumberParameter("Vertical Node Seek", "V", "Vertical range to search for nodes", Grasshopper.Kernel.GH_ParamAccess.item, 0.5 * sf); //1
            pManager.AddNumberParameter("Brace Node Seek", "B", "Vertical range to search for nodes", Grasshopper.Kernel.GH_ParamAccess.item, 1.2 * sf); //2
            pManager.AddNumberParameter("Flex Tolerance", "F", "Acceptable deviation distance for resulting member axis", Grasshopper.Kernel.GH_ParamAccess.item, 0.05 * sf); //3
            pManager.AddNumberParameter("Opening Size", "O", "Minimum size of opening to be included", Grasshopper.Kernel.GH_ParamAccess.item, 1 * sf); //4
            pManager.AddBooleanParameter("Split", "Split", "Split members into elements at junctions", Grasshopper.Kernel.GH_ParamAccess.item, true); //5
            pManager.AddBooleanParameter("Project", "P", "Project nodes to stories", Grasshopper.Kernel.GH_ParamAccess.item, false); //6
            pManager.AddBooleanParameter("Grids", "P", "Project nodes to Ifc Grids", Grasshopper.Kernel.GH_ParamAccess.item, false); //7
            pManager.AddGenericParameter("HorizPlanes", "H", "Horizontal Planes or Planar Curves to project nodes onto. If a Planar Curve is provided nodes or members within that bounding of the curve will be snapped or split", Grasshopper.Kernel.GH_ParamAccess.list); //8
            pManager.AddGenericParameter("ProjectionPlanes", "P", "Other Planes or Planar Curves to project nodes onto. If a Planar Curve is provided nodes or members within that bounding of the curve will be snapped or split", Grasshopper.Kernel.GH_ParamAccess.list); //9
            pManager.AddGenericParameter("RestraintPlanes", "R", "Planes or Planar Curves to test and create pin restraints at for column and walls.", Grasshopper.Kernel.GH_ParamAccess.list); //10
            pManager.AddGenericParameter("Include Ifc Class Filter", "I", "Ifc Classes filter to include in analysis element identification. Alternatively you can provide direct string input of classes, comma delimited. An IfcBuilding Element filter is applied automatically.", Grasshopper.Kernel.GH_ParamAccess.list); //11
            pManager.AddGenericParameter("Exclude Ifc Class Filter", "E", "Ifc Classes filter to exclude in analysis element identification. Alternatively you can provide direct string input of classes, comma delimited", Grasshopper.Kernel.GH_ParamAccess.list); //12
            pManager.AddTextParameter("MatMapPath", "M", "Path to Material Mapping File", Grasshopper.Kernel.GH_ParamAccess.item, "");//13
            pManager.AddTextParameter("ProfMapPath", "P", "Path to Profile Mapping File", Grasshopper.Kernel.GH_ParamAccess.item, "");//14
            // Inputs 8 to 14 are optional, so the component still solves when they are
            // unconnected; their GetData and GetDataList calls then simply return false.
            pManager[8].Optional = pManager[9].Optional = pManager[10].Optional = pManager[11].Optional = pManager[12].Optional = pManager[13].Optional = pManager[14].Optional = true;
            // Flattening the two filter inputs means a tree of filters reaches one SolveInstance
            // call as a single list instead of one call per branch.
            pManager[11].DataMapping = pManager[12].DataMapping = Grasshopper.Kernel.GH_DataMapping.Flatten;
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Options", "O", "Convert From Ifc Options", Grasshopper.Kernel.GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            // The tolerances read below overwrite the defaults in op only when their input yields
            // data. Inputs 0–7 all have defaults, so in practice they are always set.
            // Lengths are read in CAD units, which are sf metres each.
            double sf = GGRhino.GGRhino.mScaleFromCAD;
            // The tolerances must be read before the plane loops below, because each
            // ProjectionPlaneCurve is built with the tolerance values held in op at that moment.
            IfcStructuralAnalysisModel.DetectOptions op = new IfcStructuralAnalysisModel.DetectOptions(sf);
            _ = DA.GetData(0, ref op.NodeSeekTolerance);
            _ = DA.GetData(1, ref op.VerticalTolerance);
            _ = DA.GetData(2, ref op.BraceNodeSeekTolerance);
            _ = DA.GetData(3, ref op.FlexTolerance);
            _ = DA.GetData(4, ref op.OpeningThresholdTolerance);
            _ = DA.GetData(5, ref op.SplitMembersToElements);
            _ = DA.GetData(6, ref op.ProjectNodesToStories);
            _ = DA.GetData(7, ref op.ProjectNodesToGrids);
            string matMapPath = "", profMapPath = "";
            List<IfcStructuralAnalysisModel.ProjectionPlaneCurve> hPlanes = new List<IfcStructuralAnalysisModel.ProjectionPlaneCurve>(), projPlanes = new List<IfcStructuralAnalysisModel.ProjectionPlaneCurve>(), restraintPlanes = new List<IfcStructuralAnalysisModel.ProjectionPlaneCurve>();
            List<Grasshopper.Kernel.Types.IGH_Goo> horizPlanes = new List<Grasshopper.Kernel.Types.IGH_Goo>(), projnPlanes = new List<Grasshopper.Kernel.Types.IGH_Goo>(), restrPlanes = new List<Grasshopper.Kernel.Types.IGH_Goo>();
            // For horizontal planes, a bare plane gets only the vertical tolerance, while a closed
            // planar curve gets both the plan seek and vertical tolerances. An item that fits
            // neither case is skipped with an error and the loop continues; such errors do not
            // stop the output from being set.
            if (DA.GetDataList(8, horizPlanes))
            {
                foreach (Grasshopper.Kernel.Types.IGH_Goo gi in horizPlanes)
                {
                    Rhino.Geometry.Plane p = default(Rhino.Geometry.Plane);
                    Rhino.Geometry.Curve curve = null;
                    // The test compares the goo's type name, so any item whose TypeName is not
                    // exactly Plane goes to the curve branch, even if it could convert to a plane.
                    if (gi.TypeName == "Plane")
                    {
                        _ = Grasshopper.Kernel.GH_Convert.ToPlane(gi, ref p, Grasshopper.Kernel.GH_Conversion.Both);
                        hPlanes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, op.VerticalTolerance));
                    }
                    else
                    {
                        if (Grasshopper.Kernel.GH_Convert.ToCurve(gi, ref curve, Grasshopper.Kernel.GH_Conversion.Both))
                        {
                            // TryGetPlane overwrites p with the curve's own plane, and both
                            // planarity and closure are required; an open rectangle or a twisted
                            // loop is rejected.
                            if (curve.TryGetPlane(out p) && curve.IsClosed)
                                hPlanes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, curve, op.NodeSeekTolerance, op.VerticalTolerance));
                            else
                                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Input Curves need to be Closed planar curves");
                        }
                        else
                            AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Need to provide plane or planar CLOSED curve");
                    }
                }
                op.HorizontalPlanes.AddRange(hPlanes);
            }
            // Projection planes use the plan seek tolerance for both kinds of input, and the curve
            // form receives only that one tolerance, unlike the horizontal and restraint lists.
            if (DA.GetDataList(9, projnPlanes))
            {
                foreach (Grasshopper.Kernel.Types.IGH_Goo gi in projnPlanes)
                {
                    Rhino.Geometry.Plane p = default(Rhino.Geometry.Plane);
                    Rhino.Geometry.Curve curve = null;
                    if (gi.TypeName == "Plane")
                    {
                        _ = Grasshopper.Kernel.GH_Convert.ToPlane(gi, ref p, Grasshopper.Kernel.GH_Conversion.Both);
                        projPlanes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, op.NodeSeekTolerance));
                    }
                    else
                    {
                        if (Grasshopper.Kernel.GH_Convert.ToCurve(gi, ref curve, Grasshopper.Kernel.GH_Conversion.Both))
                        {
                            if (curve.TryGetPlane(out p) && curve.IsClosed)
                                projPlanes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, curve, op.NodeSeekTolerance));
                            else
                                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Input Curves need to be Closed planar curves");
                        }
                        else
                            AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Need to provide plane or planar CLOSED curve");
                    }
                }
                op.ProjectionPlanes.AddRange(projPlanes);
            }
            // Restraint planes take the same tolerance pairing as the horizontal planes: vertical
            // for a bare plane, plan seek and vertical for a curve.
            if (DA.GetDataList(10, restrPlanes))
            {
                foreach (Grasshopper.Kernel.Types.IGH_Goo gi in restrPlanes)
                {
                    Rhino.Geometry.Plane p = default(Rhino.Geometry.Plane);
                    Rhino.Geometry.Curve curve = null;
                    if (gi.TypeName == "Plane")
                    {
                        _ = Grasshopper.Kernel.GH_Convert.ToPlane(gi, ref p, Grasshopper.Kernel.GH_Conversion.Both);
                        restraintPlanes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, op.VerticalTolerance));
                    }
                    else
                    {
                        if (Grasshopper.Kernel.GH_Convert.ToCurve(gi, ref curve, Grasshopper.Kernel.GH_Conversion.Both))
                        {
                            if (curve.TryGetPlane(out p) && curve.IsClosed)
                                restraintPlanes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(p, curve, op.NodeSeekTolerance, op.VerticalTolerance));
                            else
                                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Input Curves need to be Closed planar curves");
                        }
                        else
                            AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Need to provide plane or planar CLOSED curve");
                    }
                }
                op.RestraintPlanes.AddRange(restraintPlanes);
            }
            // op is attached as mDetect, so the tolerances and the three plane lists filled above
            // travel inside the result, and AnalysisMembersOnly is fixed to false.
            IfcStructuralAnalysisModel.ConvertFromIfcOptions result = new IfcStructuralAnalysisModel.ConvertFromIfcOptions(sf) { mDetect = op, AnalysisMembersOnly = false };
            List<Grasshopper.Kernel.Types.IGH_Goo> include = new List<Grasshopper.Kernel.Types.IGH_Goo>();
            string sIfcClass = "IfcBuildingElement";
            // Each include item becomes one filter. A class-filter object copies its class and its
            // type, name, tag and description criteria. Anything convertible to text becomes a
            // filter on that class string. Anything else adds an IfcBuildingElement filter and
            // raises an error.
            if (DA.GetDataList(11, include))
            {
                foreach (Grasshopper.Kernel.Types.IGH_Goo gi in include)
                {
                    if (gi is Structure.GH_ConvertFromIfcClassFilter)
                    {
                        Structure.GH_ConvertFromIfcClassFilter cff = gi as Structure.GH_ConvertFromIfcClassFilter;
                        result.includedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(cff.Value.filterClass, cff.Value.typeContains, cff.Value.nameContains, cff.Value.tagContains, cff.Value.descContains));
                    }
                    else if (!Grasshopper.Kernel.GH_Convert.ToString(gi, out sIfcClass, Grasshopper.Kernel.GH_Conversion.Both))
                    {
                        sIfcClass = "IfcBuildingElement";
                        result.includedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(new ZenviNia.Ifc.ApplicableFilter(sIfcClass)));
                        AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Provide string or class a IfcClassfilter");
                    }
                    else
                        result.includedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(new ZenviNia.Ifc.ApplicableFilter(sIfcClass)));
                }
            }
            else
            {
                // With no include input, a single IfcBuiltElement filter is the default, so the
                // included list is never left empty.
                sIfcClass = "IfcBuiltElement";
                var buildingelem = new ZenviNia.Ifc.ApplicableFilter(sIfcClass);
                result.includedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(buildingelem));
            }
            List<Grasshopper.Kernel.Types.IGH_Goo> exclude = new List<Grasshopper.Kernel.Types.IGH_Goo>();
            // Exclude items follow the same conversion as includes, but there is no default, and
            // an unconvertible item adds nothing.
            if (DA.GetDataList(12, exclude))
            {
                foreach (Grasshopper.Kernel.Types.IGH_Goo gi in exclude)
                {
                    if (gi is Structure.GH_ConvertFromIfcClassFilter)
                    {
                        Structure.GH_ConvertFromIfcClassFilter cff = gi as Structure.GH_ConvertFromIfcClassFilter;
                        result.excludedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(cff.Value.filterClass, cff.Value.typeContains, cff.Value.nameContains, cff.Value.tagContains, cff.Value.descContains));
                    }
                    else if (!Grasshopper.Kernel.GH_Convert.ToString(gi, out sIfcClass, Grasshopper.Kernel.GH_Conversion.Both))
                    {
                        // The class string is cleared, and no exclude filter is added for this
                        // item.
                        sIfcClass = "";
                        AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Provide string or class a IfcClassfilter");
                    }
                    else
                        result.excludedFilterList.Add(new IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter(new ZenviNia.Ifc.ApplicableFilter(sIfcClass)));
                }
            }
            // Both paths default to an empty string, which the checks below treat as no mapping
            // file rather than as a missing one.
            _ = DA.GetData(13, ref matMapPath); _ = DA.GetData(14, ref profMapPath);
            // The checks are chained, so only the first missing file is reported, and the output
            // is left unset for this solve. For example, an empty material path with a nonexistent
            // profile path skips the first test and reports the profile file.
            if (!string.IsNullOrEmpty(matMapPath) && !System.IO.File.Exists(matMapPath))
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Material Mapping file not found : " + matMapPath);
            else if (!string.IsNullOrEmpty(profMapPath) && !System.IO.File.Exists(profMapPath))
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Profile Mapping file not found : " + profMapPath);
            else
            {
                result.MappingMaterialsFilename = matMapPath;
                result.MappingProfilesFilename = profMapPath;
                // The result is wrapped in GH_ConvertFromIfcOptions goo so downstream components
                // receive it as one item.
                DA.SetData(0, new Structure.GH_ConvertFromIfcOptions(result));
            }
        }

        /// <summary>
        /// The output is an options object with no geometry, so baking is turned off.
        /// </summary>
        public override bool IsBakeCapable => false;
        /// <summary>
        /// Grasshopper uses this fixed GUID to find the component in saved definitions, so changing
        /// it would leave existing files unable to resolve it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("e46e2d7e-a9e4-454c-9a07-197a6601ae2b"); }
        }
    }
}
