/*
 * A hidden variant of the panel component with its own GUID and without the Calculation input. It
 * validates a polyline perimeter and a property name first. It then gathers panel type, openings,
 * edge supports, per-edge releases, an area support, a local X axis and meshing parameters, and
 * calls ggGHUtil.allocatePanel. Each created panel's ID goes into mExistData, and ClearData passes
 * every recorded ID to ggGHUtil.releasePanel before clearing the list and calling the base
 * implementation.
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
using ROBOT = ZenviNia.Structure.ROBOT;
namespace ZenviNia.GH.Structure
{
    public class ggCreatePanelSS7_OBSOLETE : ggGHCompStructureElement
    {
        /// <summary>
        /// Registered with the same name and nickname as ggCreatePanel; the GUID distinguishes the
        /// two.
        /// </summary>
        public ggCreatePanelSS7_OBSOLETE() : base(ggGH.mPref + "CreatePanel", "ggPanel", "Create Panel") { }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Releasing before the base clear frees the panels allocated in the last solution before
        /// new ones are created; clearing the list keeps a later call from releasing them again.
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
            // Inputs 3 to 8 (Openings through Meshing) are optional; Type has a default, leaving
            // Prop and Perimeter as the values a panel cannot be built without.
            for (int i = 3; i < 9; i++)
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
                if (cvPerim.TryGetPolyline(out perimeter))
                {
                    string name = null;
                    IGH_Goo prop = null;
                    // A GH_Struct2dProp contributes its Value.Name; anything else is converted
                    // with ToString and flagged with a blank-level message as a name to look up in
                    // the template model.
                    if (DA.GetData(0, ref prop))
                    {
                        if (prop is GH_Struct2dProp)
                            name = (prop as GH_Struct2dProp).Value.Name;
                        else
                        {
                            name = prop.ToString();
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Existing Property named " + name + " must existing in template rtd file model is imported into");
                        }
                    }
                    if (string.IsNullOrEmpty(name))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No recognized property");
                        return;
                    }
                    // The input index is used directly as the enum value, so the default 2 gives
                    // value 2.
                    ROBOT.RobotPanel.Type type = (ROBOT.RobotPanel.Type)2;
                    int index = 0;
                    DA.GetData(1, ref index);
                    try
                    {
                        type = (ROBOT.RobotPanel.Type)index;
                    }
                    catch (Exception) { }
                    List<Curve> cvOpenings = new List<Curve>();
                    DA.GetDataList(3, cvOpenings);
                    // When no edge supports arrive, edgeSupports stays null instead of becoming an
                    // empty list.
                    List<ROBOT.RobotPanel.RobotEdgeSupport> edgeSupports = null;
                    List<GH_EdgeSupport> ghSupports = new List<GH_EdgeSupport>();
                    if (DA.GetDataList(4, ghSupports))
                        edgeSupports = ghSupports.ConvertAll(x => x.Value);
                    List<StructElementRelease> edgeReleases = null;
                    List<GH_EdgeRelease> ghReleases = new List<GH_EdgeRelease>();
                    if (DA.GetDataList(5, ghReleases))
                    {
                        // Releases are laid out one per perimeter segment, Count − 1 for a closed
                        // polyline; a triangle of 4 points gets 3 entries, each starting from six
                        // false flags.
                        edgeReleases = new List<StructElementRelease>(perimeter.Count - 1);
                        for (int i = 0; i < perimeter.Count - 1; i++)
                            edgeReleases.Add(new StructElementRelease(false, false, false, false, false, false));
                        for (int i = 0; i < ghReleases.Count; i++)
                        {
                            GH_EdgeRelease gr = ghReleases[i];
                            // Edge indexes outside the range are dropped; a later GH_EdgeRelease
                            // overrides an earlier one for the same edge.
                            for (int j = 0; j < gr.mEdges.Count; j++)
                                if ((gr.mEdges[j] < edgeReleases.Count)&&(gr.mEdges[j]>=0))
                                    edgeReleases[gr.mEdges[j]] = gr.Value;
                        }
                    }
                    GH_Support ghSupport = new GH_Support();
                    ROBOT.RobotSupport support = null;
                    // support is assigned only when data is read, so an unconnected input leaves
                    // it null rather than using the empty GH_Support.
                    if(DA.GetData(6, ref ghSupport))
                    {
                        support = ghSupport.Value;
                    }
                    Vector3d xDir = Vector3d.Unset;
                    DA.GetData(7, ref xDir);
                    GH_MeshingParameters ghMesh = null;
                    DA.GetData(8, ref ghMesh);
                    List<Polyline> openings = new List<Polyline>();
                    // Every opening must convert to a polyline; the first one that fails reports
                    // its list index and stops before anything is allocated.
                    for (int i = 0; i < cvOpenings.Count; i++)
                    {
                        if (cvOpenings[i].TryGetPolyline(out plCurve))
                            openings.Add(plCurve);
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Opening edge " + i.ToString() + " must be a polyline!");
                            return;
                        }
                    }
                    // Meshing is optional; without it allocatePanel receives null for the meshing
                    // argument.
                    ROBOT.RobotPanel pp = ggGHUtil.allocatePanel(perimeter, name, openings, type, edgeSupports, edgeReleases, support, xDir, ghMesh == null ? null : ghMesh.Value);
                    if (pp != null)
                    {
                        // Only a non-null panel is recorded and output, so mExistData holds only
                        // IDs that allocatePanel actually returned.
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
            get { return new Guid("{3A71461F-C0DE-44DD-B302-745F48422A89}"); }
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
