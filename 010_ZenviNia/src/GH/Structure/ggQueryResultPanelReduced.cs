/*
 * Grasshopper component that builds reduced panel-result queries, one for each supplied case.
 * Panels are flattened into a single ID list and each case contributes its ID. The Position
 * integer becomes a PanelResultReducedCutPosition by adding one to it. For every case the
 * component calls ggGHUtil.createResultPanelReduced with the same panel list and cut position,
 * then outputs the wrapped extracts as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.FEM;

namespace ZenviNia.GH.Structure
{
    public class ggQueryResultPanelReduced : ggGHComp
    {
        public ggQueryResultPanelReduced()
          : base(ggGH.mPref + "QueryPanelReduced", "ggQueryPanelRed", "Query Panel Reduced Results", ggGH.mGHCat, ggGH.mGHSubCat+"Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Panels", "P", "Robot Panels", GH_ParamAccess.list);
            // Flattening merges every branch of the panel input into one list, so each query gets
            // all the panels instead of splitting them across solve iterations.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            // List access means one solve handles all the cases and emits one query per case.
            pManager.AddGenericParameter("Case", "C", "Analysis Case, Load Case or Combination", GH_ParamAccess.list);
            string[] cutOptions = Enum.GetNames(typeof(ResultPanelReduced.PanelResultReducedCutPosition));
            // Position is an integer input offered with the enum names. Its default is the position
            // of HORIZONTAL_TOP, one less than its value.
            pManager.AddIntegerParameter("Position", "P", "Position" + ggGHBasic.summarizeEnum(cutOptions), GH_ParamAccess.item, (int)ResultPanelReduced.PanelResultReducedCutPosition.HORIZONTAL_TOP - 1);
            ggGHBasic.setIntParameterWithEnum(pManager[2] as Grasshopper.Kernel.Parameters.Param_Integer, cutOptions);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
             pManager.AddGenericParameter("ResultQuery", "Q", "ResultQuery", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_RobotPanel> ghPanels = new List<GH_RobotPanel>();
            // Both list reads must succeed; if either input has no data, the component sets no
            // output.
            if (DA.GetDataList(0, ghPanels))
            {
                List<GH_LoadAggregate> loadCases = new List<GH_LoadAggregate>();
                if (DA.GetDataList(1, loadCases))
                {
                    List<int> caseIDs = new List<int>(loadCases.Count);
                    for (int i = 0; i < loadCases.Count; i++)
                        caseIDs.Add(loadCases[i].Value.ID);
                    // caseIDs holds one entry per item in loadCases, so this error fires only when
                    // the case list is empty.
                    if (caseIDs.Count < 1)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No valid cases found!");
                        return;
                    }
                    // HORIZONTAL_MIDDLE applies only when input 2 yields no value.
                    ResultPanelReduced.PanelResultReducedCutPosition cutPosition = ResultPanelReduced.PanelResultReducedCutPosition.HORIZONTAL_MIDDLE;
                    // The input is a zero-based position, and adding 1 turns it into the enum
                    // value: index 0 gives the member whose value is 1, and index 2 gives the
                    // member whose value is 3.
                    int index = 0;
                    if (DA.GetData(2, ref index))
                    {
                        try
                        {
                            cutPosition = (ResultPanelReduced.PanelResultReducedCutPosition)(1 + index);
                        }
                        catch(Exception)
                        {
                        }
                    }
                    // Panel IDs are gathered once, and every query created below shares the same
                    // list.
                    List<int> panels = new List<int>(ghPanels.Count);
                    for( int i = 0; i < ghPanels.Count; i++)
                        panels.Add(ghPanels[i].Value.ID);
                    List<GH_ResultsExtract> extracts = new List<GH_ResultsExtract>();
                    for (int i = 0; i < loadCases.Count; i++)
                    {
                        // caseIDs[i] matches loadCases[i] because both lists were filled in the
                        // same order.
                        ResultExtract2dPanelReduced ex = ggGHUtil.createResultPanelReduced(panels, caseIDs[i], cutPosition);
                        extracts.Add(new GH_ResultsExtract(ex));
                    }
                    DA.SetDataList(0, extracts);
                }
            }
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("{D67A0A51-B27F-4D5F-A9C4-A2E8FC966BE0}"); } }
        protected override System.Drawing.Bitmap Icon { get { return (ZenviNia.Properties.Resources.FEpoints); } }
    }
}
