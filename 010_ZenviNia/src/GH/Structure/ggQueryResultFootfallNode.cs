/*
 * Grasshopper component that turns a load case and optional node and panel lists into a footfall
 * results query. It reads the case from input 0 and rejects any value that is not a
 * StructLoadCase. It then collects the IDs of the supplied nodes and panels and hands them, with
 * the case ID, to ggGHUtil.createResultFootfall. The returned extract is wrapped in
 * GH_ResultsExtract so that a downstream component can run the query, and no results are computed
 * here.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.ROBOT;
using Rhino.UI;
using System.Windows.Forms;
using ggRhinoRobot.Helpers;
using Rhino;
using Grasshopper.Kernel.Data;
using System.Drawing;
using ZenviNia.Structure.Limits;
using Grasshopper.Kernel.Types.Transforms;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.InteropWrappers;
using GH_IO.Serialization;
using Grasshopper.GUI;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.FEM;

namespace ZenviNia.GH.Structure
{
    public class ggQueryResultFootfallNode : GH_Component
    {
        public ggQueryResultFootfallNode()
          : base(ggGH.mPref + "Query Footfall", "ggQueryFootfall", "Query Footfall", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Case", "C", "Modal Case", GH_ParamAccess.item);
            pManager.AddGenericParameter("Panels", "P", "Panels", GH_ParamAccess.list);
            pManager.AddGenericParameter("Nodes", "N", "Nodes", GH_ParamAccess.list);
            // Each list is optional on its own, but SolveInstance still requires at least one of
            // them to hold items.
            pManager[1].Optional = pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase ghlc = null;
            // Without a case nothing is set, so the output stays empty for this iteration.
            if ((DA.GetData(0, ref ghlc)))
            {
                // The type test turns any other value, including a null Value, into null, which
                // triggers the error below.
                StructLoadCase loadCase = ghlc.Value is StructLoadCase ? ghlc.Value as StructLoadCase : null;
                if (loadCase == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Case must be a load case");
                    return;
                }
                List<GH_RobotPanel> ghPanels = new List<GH_RobotPanel>();
                List<GH_Node> ghNodes = new List<GH_Node>();
                DA.GetDataList(1, ghPanels);
                DA.GetDataList(2, ghNodes);
                // An unconnected optional input leaves its list empty instead of failing, so this
                // check catches the case where neither lists holds anything.
                if (ghPanels.Count == 0 && ghNodes.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No nodes or panels provided");
                    return;
                }
                // Only IDs are passed on: node IDs first, then panel IDs, then the case ID.
                ResultsExtractNodeFootfall ex = ggGHUtil.createResultFootfall(ghNodes.ConvertAll(x => x.Value.ID), ghPanels.ConvertAll(x => x.Value.ID), loadCase.ID);
                DA.SetData(0, new GH_ResultsExtract(ex));
            }
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("0a21e097-55f8-485a-8d41-470ae210c970"); } }
        protected override System.Drawing.Bitmap Icon { get { return (ZenviNia.Properties.Resources.FEpoints); } }
    }
}
