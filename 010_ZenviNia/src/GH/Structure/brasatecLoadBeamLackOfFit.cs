/*
 * Builds a dilation (lack-of-fit) strain load for curve elements under a chosen load case and
 * outputs it as a GH_StructLoad. Input E is accepted either as an element list (a GH_List holding
 * a StructList of type Elements) or as a single valid GH_Beam. Both cases go through
 * ggGHUtil.allocateLoadBeamDilation. The ID of each load made is recorded in mExistData, and
 * ClearData hands those IDs to ggGHUtil.clearLoads before the next solution.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.StructLists;
using ZenviNia.GGRhino;
using ZenviNia.Structure.Elements;

using Rhino.Geometry;

using System.Drawing;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component creating one dilation load per solution from a load case, an element or element
    /// list, a dilation value and an absolute/relative flag.
    /// </summary>
    public class brasatecLoadBeamLackOfFit : ggGHComp
    {
        public brasatecLoadBeamLackOfFit()
         : base(ggGH.mPref + "LoadCrvDilation", "ggCLD", "Create Dilation or Lack of Fit Load for Curve Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.TributoryLoad; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Elements", "E", "Loaded Element or List of Elements", GH_ParamAccess.item);
            pManager.AddNumberParameter("Dilation", "D", "Dilation", GH_ParamAccess.item);
            // Defaults to true, so an unconnected A treats D as a length in Rhino document units.
            pManager.AddBooleanParameter("Absolute", "A", "Absolute dilation if true (Rhino document units), Relative if false. Positive dilatation values indicate an elongation of a bar; negative values indicate shortening of a bar", GH_ParamAccess.item, true);

        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Declared with list access, but each solution sets one load.
            pManager.AddGenericParameter("Curve Element Strain Loads", "L", "Curve Element Strain Loads", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo goo = null;
            GH_LoadCase gk = null;
            // Load case, elements and dilation must all yield values; if any is missing, the
            // method ends with no output and no message.
            if (DA.GetData(0, ref gk))
            {
                if (DA.GetData(1, ref goo))
                {
                    GH_Number gdil = null;
                    if (DA.GetData(2, ref gdil))
                    {
                        GH_Boolean ga = null;
                        DA.GetData(3, ref ga);
                        // The element-list path is tried first; anything else falls through to the
                        // beam check.
                        GH_List gl = goo as GH_List;
                        if (gl != null)
                        {
                            StructList sl = gl.Value as StructList;
                            if (sl != null)
                            {
                                // A list of any other type is rejected here with a warning and
                                // does not fall through to the beam check.
                                if (sl.Type != StructListType.Elements)
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "List must comprise of elements");
                                    return;
                                }
                                // An absolute dilation is a length, multiplied by mScaleFromCAD:
                                // with a scale of 0.001, a dilation of 5 becomes 0.005. A relative
                                // one is a strain and is passed as given.
                                StructLoad ssp = ggGHUtil.allocateLoadBeamDilation(sl, gk.Value as StructLoadCase, (ga.Value ? GGRhino.GGRhino.mScaleFromCAD : 1) * gdil.Value, ga.Value);
                                GH_StructLoad s = new GH_StructLoad(ssp);
                                // The ID is kept so ClearData can remove this load when the
                                // component's data is cleared.
                                mExistData.Add(ssp.ID);
                                DA.SetData(0, s);
                                return;
                            }
                        }
                        // Reached when E is not a GH_List or its Value is not a StructList.
                        GH_Beam gbm = goo as GH_Beam;
                        if (gbm != null)
                        {
                            // An invalid beam falls through to the warning below, the same as any
                            // unrecognised input.
                            if (gbm.IsValid)
                            {
                                StructLoad ssp = ggGHUtil.allocateLoadBeamDilation(gbm.Value, gk.Value as StructLoadCase, (ga.Value ? GGRhino.GGRhino.mScaleFromCAD : 1) * gdil.Value, ga.Value);
                                GH_StructLoad gSsp = new GH_StructLoad(ssp);
                                mExistData.Add(ssp.ID);
                                DA.SetData(0, gSsp);
                                return;
                            }
                        }
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input E  must be of type Element List or Element");
                    }
                }
            }
        }
        /// <summary>
        /// clearLoads must run before mExistData is cleared, because it needs the recorded IDs to
        /// remove the loads built in the last solution.
        /// </summary>
        public override void ClearData()
        {
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("{e8e45f22-3370-4760-8ba5-dffdf44800d4}"); } }
    }
}
