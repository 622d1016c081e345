/*
 * Builds a Robot panel from a polyline perimeter and a set of optional structural inputs, and
 * records each panel it creates so it can be released again. SolveInstance checks the perimeter
 * and the property name first. It then gathers type, openings, edge supports, per-edge releases,
 * area support, local X axis, meshing parameters and calculation model, and calls
 * ggGHUtil.allocatePanel last. The new panel's ID is stored in mExistData. ClearData hands each
 * stored ID to ggGHUtil.releasePanel before the base class clears the outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure;
using Drawing = System.Drawing;
using Grasshopper.Kernel;
using ZenviNia.Structure.Elements;
using ZenviNia.GGRhino;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Collections;
using GH_IO.Serialization;
using Rhino.DocObjects;
using Rhino;
using Grasshopper.Kernel.Attributes;
using System.Windows.Forms;
using ROBOT = ZenviNia.Structure.ROBOT;
namespace ZenviNia.GH.Structure
{
    public class ggCreatePanel : ggGHCompStructureElement 
    {
        public ggCreatePanel() : base(ggGH.mPref + "CreatePanel", "ggPanel", "Create Panel") { }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }

        /// <summary>
        /// Releases panels from the previous solution before recomputation; the list is emptied so
        /// the same IDs are not released again on the next call.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releasePanel(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Panel Property, can be text nominating existing property name if baking into a template file", GH_ParamAccess.item);
            string[] types = Enum.GetNames(typeof(ROBOT.RobotPanel.Type));
            pManager.AddIntegerParameter("Type", "T", "Type " + ggGHBasic.summarizeEnum(types), GH_ParamAccess.item, 2);
            ggGHBasic.setIntParameterWithEnum(pManager[1] as Grasshopper.Kernel.Parameters.Param_Integer, types);
            pManager.AddCurveParameter("Perimeter", "P", "Polyline for Panel Perimeter", GH_ParamAccess.item);
            pManager.AddCurveParameter("Openings", "O", "Polyline Opening perimeters", GH_ParamAccess.list);
            pManager.AddGenericParameter("Edge Supports", "S", "Edge Supports", GH_ParamAccess.list);
            pManager.AddGenericParameter("Edge Releases", "R", "Edge Releases", GH_ParamAccess.list);
            pManager.AddGenericParameter("Panel Support", "S", "Support to be Applied to Panel as Area", GH_ParamAccess.item);
            pManager.AddVectorParameter("XAxis", "X", "Local X Axis for element", GH_ParamAccess.item);
            pManager.AddGenericParameter("Meshing", "M", "Meshing Parameters", GH_ParamAccess.item);
            pManager.AddTextParameter("Calculation", "C", "Panel Calculation Model", GH_ParamAccess.item, "");
            // Inputs 3 to 9 (Openings through Calculation) are optional; Prop and Perimeter have
            // no default, so SolveInstance produces nothing until both are supplied.
            for (int i = 3; i < 10; i++)
                pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Panel", "P", "Robot Panel", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve cvPerim = null;
            if (DA.GetData(2, ref cvPerim))
            {
                Polyline perimeter = null;
                Polyline plCurve = null;
                // Only curves that convert to a polyline are accepted; other curves fall through
                // to the error at the end.
                if (cvPerim.TryGetPolyline(out perimeter))
                {
                    string name = null;
                    IGH_Goo prop = null;
                    if (DA.GetData(0, ref prop))
                    {
                        // A property object supplies its own name; any other value, such as text,
                        // is used through ToString as the name of a property expected to exist in
                        // the target template.
                        if (prop is GH_Struct2dProp)
                            name = (prop as GH_Struct2dProp).Value.Name;
                        else
                        {
                            name = prop.ToString();
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Existing Property named " + name+" must existing in template rtd file model is imported into");
                        }
                    }
                    // Returns before any panel is allocated, so nothing needs releasing.
                    if (string.IsNullOrEmpty(name))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No recognized property");
                        return;
                    }
                    ROBOT.RobotPanel.Type type = (ROBOT.RobotPanel.Type)2;
                    int index = 0;
                    DA.GetData(1, ref index);
                    try
                    {
                        // Unlike the meshing components, the index is cast directly with no +1
                        // shift, so the default 2 selects enum value 2.
                        type = (ROBOT.RobotPanel.Type)index;
                    }
                    catch (Exception) { }
                    List<Curve> cvOpenings = new List<Curve>();
                    DA.GetDataList(3, cvOpenings);
                    // edgeSupports stays null when no edge supports are connected, rather than
                    // becoming an empty list.
                    List<ROBOT.RobotPanel.RobotEdgeSupport> edgeSupports = null;
                    List<GH_EdgeSupport> ghSupports = new List<GH_EdgeSupport>();
                    if (DA.GetDataList(4, ghSupports))
                        edgeSupports = ghSupports.ConvertAll(x => x.Value);
                    List<StructElementRelease> edgeReleases = null;
                    List<GH_EdgeRelease> ghReleases = new List<GH_EdgeRelease>();
                    if (DA.GetDataList(5, ghReleases))
                    {
                        // One release per perimeter edge: a closed polyline of N points has N − 1
                        // segments, e.g. a rectangle stored as 5 points gets 4 entries, each
                        // starting from six false flags.
                        edgeReleases = new List<StructElementRelease>(perimeter.Count - 1);
                        for (int i = 0; i < perimeter.Count - 1; i++)
                            edgeReleases.Add(new StructElementRelease(false, false, false, false, false, false));
                        for (int i = 0; i < ghReleases.Count; i++)
                        {
                            GH_EdgeRelease gr = ghReleases[i];
                            // Each GH_EdgeRelease names the edge indexes it applies to; indexes
                            // outside 0..N−2 are ignored, and when two inputs name the same edge
                            // the later one wins.
                            for (int j = 0; j < gr.mEdges.Count; j++)
                                if ((gr.mEdges[j] < edgeReleases.Count)&&(gr.mEdges[j]>=0))
                                    edgeReleases[gr.mEdges[j]] = gr.Value;
                        }
                    }
                    GH_Support ghSupport = new GH_Support();
                    ROBOT.RobotSupport support = null;
                    if(DA.GetData(6, ref ghSupport))
                    {
                        support = ghSupport.Value;
                    }
                    // xDir stays Vector3d.Unset when no axis is given and is passed to
                    // allocatePanel as is.
                    Vector3d xDir = Vector3d.Unset;
                    DA.GetData(7, ref xDir);
                    GH_MeshingParameters ghMesh = null;
                    DA.GetData(8, ref ghMesh);
                    List<Polyline> openings = new List<Polyline>();
                    for (int i = 0; i < cvOpenings.Count; i++)
                    {
                        // Null entries in the openings list are skipped; any non-polyline opening
                        // aborts the whole panel before allocation.
                        if (cvOpenings[i] == null)
                            continue;
                        if (cvOpenings[i].TryGetPolyline(out plCurve))
                            openings.Add(plCurve);
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Opening edge " + i.ToString() + " must be a polyline!");
                            return;
                        }
                    }
                    ROBOT.RobotPanel pp = ggGHUtil.allocatePanel(perimeter, name, openings, type, edgeSupports, edgeReleases, support, xDir, ghMesh == null ? null : ghMesh.Value);
                    string calculationModel = "";
                    // The calculation model is applied only to an allocated panel; when the input
                    // keeps its default, the empty text is still assigned.
                    if (DA.GetData(9, ref calculationModel) && pp != null)
                        pp.PanelCalculationModel = calculationModel;
                    if (pp != null)
                    {
                        // Recording the ID here lets ClearData release this panel on the next
                        // solution; a null result leaves the output empty and records nothing.
                        mExistData.Add(pp.ID);
                        DA.SetData(0, new GH_RobotPanel(pp));
                    }
                }
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Polyline must be used for perimeter");
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("57cab46d-69f3-441e-a2e9-7cb004390822"); }
        }
        protected override Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.robotClad;
            }
        }
    }
}
