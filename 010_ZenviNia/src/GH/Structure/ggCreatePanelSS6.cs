/*
 * Defines five hidden Grasshopper components that each build a structural panel from a polyline
 * perimeter and a 2D section property. They differ only in which extra inputs they accept and pass
 * on. SolveInstance reads the perimeter, the property and any optional inputs, turns opening
 * curves into polylines, and hands everything to ggGHUtil.allocatePanel. Each created panel's ID
 * is appended to the inherited mExistData list, and the panel is output wrapped in a
 * GH_RobotPanel. ClearData walks that list and frees every recorded panel through
 * ggGHUtil.releasePanel before emptying it, so the panels made by one solution are released when
 * Grasshopper clears the component's data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ROBOT = ZenviNia.Structure.ROBOT;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// This variant takes the panel type as a plain integer mapped onto RobotPanel.Type, and it is
    /// the only one of the five that accepts per-edge releases.
    /// </summary>
    public class ggCreatePanelSS6_OBSOLETE : ggGHCompStructureElement
    {
        /// <summary>
        /// All five variants register the same name, nickname and description, so only
        /// ComponentGuid tells them apart.
        /// </summary>
        public ggCreatePanelSS6_OBSOLETE() : base(ggGH.mPref + "CreatePanel", "ggPanel", "Create Panel") { }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while saved definitions that
        /// already contain it can still load and solve.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Releases every panel this instance allocated, in the order the IDs were recorded. It
        /// then empties the list so a later ClearData cannot release the same IDs twice.
        /// base.ClearData runs only after that.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releasePanel(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Panel Property", GH_ParamAccess.item);
            // The enum names drive both the description text and the value list attached to the
            // integer input, so adding a RobotPanel.Type member changes what the Type input
            // offers.
            string[] names = Enum.GetNames(typeof(ROBOT.RobotPanel.Type));
            // The default is UNDEFINED cast to int, so the input has a value even when nothing is
            // connected.
            pManager.AddIntegerParameter("Type", "T", "Type " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)ROBOT.RobotPanel.Type.UNDEFINED);
            // pManager[1] must be the Type input registered just above; the cast to Param_Integer
            // is what lets the enum names attach to it.
            ggGHBasic.setIntParameterWithEnum(pManager[1] as Param_Integer, names);
            pManager.AddCurveParameter("Perimeter", "P", "Polyline for Panel Perimeter", GH_ParamAccess.item);
            pManager.AddCurveParameter("Openings", "O", "Polyline Opening perimeters", GH_ParamAccess.list);
            pManager.AddGenericParameter("Edge Restraints", "R", "Edge Restraints", GH_ParamAccess.list);
            pManager.AddGenericParameter("Edge Releases", "R", "Edge Releases", GH_ParamAccess.list);
            pManager.AddVectorParameter("XAxis", "X", "Local X Axis for element", GH_ParamAccess.item);
            pManager.AddGenericParameter("Meshing", "M", "Meshing Parameters", GH_ParamAccess.item);

            // Openings, restraints, releases, X axis and meshing (inputs 3 to 7) may be left
            // empty; Prop and Perimeter are required.
            pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = pManager[6].Optional = pManager[7].Optional = true;
        }

        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One panel per solve iteration, output as the GH_RobotPanel wrapper built at the end
            // of SolveInstance.
            pManager.AddGeometryParameter("Panel", "P", "Robot Panel", GH_ParamAccess.item);
        }

        /// <summary>
        /// The checks are nested, so no panel is made unless the perimeter is read, the perimeter
        /// is a polyline and the property is read. A missing property ends the solve without a
        /// warning of its own.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            // Input 2 is read first; if it is absent the method returns with no output and no
            // message.
            if (DA.GetData(2, ref crv))
            {
                Polyline perim = null, ply;
                // TryGetPolyline succeeds only for curves that are exact polylines. Arcs or smooth
                // curves fail and produce the warning in the else branch.
                if (crv.TryGetPolyline(out perim))
                {
                    GH_Struct2dProp prop = null;
                    if (DA.GetData(0, ref prop))
                    {
                        ROBOT.RobotPanel.Type type = ROBOT.RobotPanel.Type.UNDEFINED;
                        // itype stays 0 if no value is read, and that 0 is then cast to the enum.
                        int itype = 0;
                        DA.GetData(1, ref itype);
                        try
                        {
                            // The integer maps straight onto the enum member with the same numeric
                            // value.
                            type = (ROBOT.RobotPanel.Type)itype;
                        }
                        catch(Exception) { }
                        List<Curve> crvOpenings = new List<Curve>();
                        // The return value is ignored; when nothing is connected the list simply
                        // stays empty.
                        DA.GetDataList(3, crvOpenings);
                        List<ROBOT.RobotPanel.RobotEdgeSupport> restraints = null;
                        List<GH_EdgeSupport> g_restraints = new List<GH_EdgeSupport>();
                        // restraints stays null unless the list read succeeds, so allocatePanel
                        // can receive null rather than an empty list.
                        if (DA.GetDataList(4, g_restraints))
                            restraints = g_restraints.ConvertAll(x => x.Value);
                        List<StructElementRelease> releases = null;
                        List<GH_EdgeRelease> g_releases = new List<GH_EdgeRelease>();
                        if (DA.GetDataList(5, g_releases))
                        {
                            // There is one release slot per perimeter segment. A closed polyline
                            // repeats its first point, so a square stored as 5 points gives 4
                            // slots, indices 0 to 3. Every slot starts with all six flags set to
                            // false.
                            releases = new List<StructElementRelease>(perim.Count - 1);
                            for (int j = 0; j < perim.Count - 1; j++)
                                releases.Add(new StructElementRelease(false, false, false, false, false, false));
                            // Each GH_EdgeRelease applies its Value to every edge index in its
                            // mEdges list. When two entries name the same edge, the later one in
                            // the input list wins.
                            for (int i = 0; i < g_releases.Count; i++)
                            {
                                GH_EdgeRelease rl = g_releases[i];
                                for (int j = 0; j < rl.mEdges.Count; j++)
                                {
                                    // Indices outside 0 to releases.Count-1 are skipped without a
                                    // warning. With 4 slots, an index of 4 or -1 is ignored.
                                    if (rl.mEdges[j] < releases.Count && rl.mEdges[j] >= 0)
                                        releases[rl.mEdges[j]] = rl.Value;
                                }
                            }
                        }
                        // Stays Vector3d.Unset when no axis is connected and is passed on
                        // unchanged.
                        Vector3d xaxis = Vector3d.Unset;
                        DA.GetData(6, ref xaxis);
                        GH_MeshingParameters meshing = null;
                        // meshing stays null when not supplied, and the conditional in the
                        // allocatePanel call then passes null instead of reading Value.
                        DA.GetData(7, ref meshing);

                        List<Polyline> perimOpenings = new List<Polyline>();
                        // Openings are converted in input order, so the index in the warning
                        // matches the item's position in the Openings list.
                        for (int i = 0; i < crvOpenings.Count; i++)
                        {
                            if (crvOpenings[i].TryGetPolyline(out ply))
                                perimOpenings.Add(ply);
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Opening edge " + i.ToString() + " must be a polyline!");
                                // A single non-polyline opening abandons the whole solve: no panel
                                // is allocated, nothing is output, and any openings already
                                // converted are discarded.
                                return;
                            }
                        }
                        // Only the property's Name is passed, not the property object. The
                        // arguments are the perimeter, property name, openings, type, restraints,
                        // releases, a null, the X axis and the meshing values.
                        ROBOT.RobotPanel panel = ggGHUtil.allocatePanel(perim, prop.Value.Name, perimOpenings, type, restraints, releases, null, xaxis, meshing == null ? null : meshing.Value);
                        // A null result leaves the output empty and records no ID, so ClearData
                        // has nothing to release for this iteration.
                        if (panel != null)
                        {
                            // Recording the ID before output is what lets ClearData release this
                            // panel later.
                            mExistData.Add(panel.ID);
                            DA.SetData(0, new GH_RobotPanel(panel));
                        }
                    }
                }
                else 
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polyline must be used for perimeter");
            }
        }

        /// <summary>
        /// Grasshopper matches saved component instances by this GUID, so changing it stops
        /// documents containing this variant from loading it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{C8BE0BE9-FA31-4CA0-9C75-B9A854EE8908}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // All five variants share the same icon resource.
                return Properties.Resources.robotClad;
            }
        }
    }

    /// <summary>
    /// This variant reads the panel type through the custom ggStructPanelType parameter instead of
    /// an integer. It has no edge-release input, and its X axis and meshing inputs sit at indices 5
    /// and 6.
    /// </summary>
    public class ggCreatePanelSS5_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreatePanelSS5_OBSOLETE() : base(ggGH.mPref + "CreatePanel", "ggPanel", "Create Panel") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releasePanel(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Panel Property", GH_ParamAccess.item);
            // The panel-type parameter gets a default GH_StructPanelType as persistent data, so
            // the input carries a value when nothing is wired to it.
            ggStructPanelType pt = new ggStructPanelType();
            pt.SetPersistentData(new GH_StructPanelType());
            pManager.AddParameter(pt, "Panel Type", "T", "Panel Type", GH_ParamAccess.item);
            pManager.AddCurveParameter("Perimeter", "P", "Polyline for Panel Perimeter", GH_ParamAccess.item);
            pManager.AddCurveParameter("Openings", "O", "Polyline Opening perimeters", GH_ParamAccess.list);
            pManager.AddGenericParameter("Edge Restraint", "R", "Edge Restraint", GH_ParamAccess.list);
            pManager.AddVectorParameter("XAxis", "X", "Local X Axis for element", GH_ParamAccess.item);
            pManager.AddGenericParameter("Meshing", "M", "Meshing Parameters", GH_ParamAccess.item);

            // Openings, restraints, X axis and meshing (inputs 3 to 6) are optional.
            pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = pManager[6].Optional = true;
        }

        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Panel", "P", "Robot Panel", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (DA.GetData(2, ref crv))
            {
                Polyline perim = null, ply;
                if (crv.TryGetPolyline(out perim))
                {
                    GH_Struct2dProp prop = null;
                    if (DA.GetData(0, ref prop))
                    {
                        // Because panelType starts as a default object, a failed read still passes
                        // that default's Value on instead of dereferencing null.
                        GH_StructPanelType panelType = new GH_StructPanelType();
                        DA.GetData(1, ref panelType);
                        List<Curve> crvOpenings = new List<Curve>();
                        DA.GetDataList(3, crvOpenings);
                        List<ROBOT.RobotPanel.RobotEdgeSupport> restraints = null;
                        List<GH_EdgeSupport> g_restraints = new List<GH_EdgeSupport>();
                        if (DA.GetDataList(4, g_restraints))
                            restraints = g_restraints.ConvertAll(x => x.Value);
                        // v stays Unset when no axis is supplied.
                        Vector3d v = Vector3d.Unset;
                        DA.GetData(5, ref v);
                        GH_MeshingParameters meshing = null;
                        DA.GetData(6, ref meshing);

                        // Same rule as the newer variant: the first opening that is not a polyline
                        // stops the solve with a warning.
                        List<Polyline> perimOpenings = new List<Polyline>();
                        for (int i = 0; i < crvOpenings.Count; i++)
                        {
                            if (crvOpenings[i].TryGetPolyline(out ply))
                                perimOpenings.Add(ply);
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Opening edge " + i.ToString() + " must be a polyline!");
                                return;
                            }
                        }
                        // Releases are passed as null because this variant has no release input.
                        ROBOT.RobotPanel panel = ggGHUtil.allocatePanel(perim, prop.Value.Name, perimOpenings, panelType.Value, restraints, null, null, v, meshing == null ? null : meshing.Value);
                        if (panel != null)
                        {
                            mExistData.Add(panel.ID);
                            DA.SetData(0, new GH_RobotPanel(panel));
                        }
                    }
                }
                else 
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polyline must be used for perimeter");
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{0DCC02C1-953F-4CB8-90A1-F8621F83517B}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.robotClad;
            }
        }
    }

    /// <summary>
    /// Same as the previous variant but without a meshing input. The perimeter and openings are
    /// read as GH_Curve wrappers and unwrapped through Value.
    /// </summary>
    public class ggCreatePanelSS4_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreatePanelSS4_OBSOLETE() : base(ggGH.mPref + "CreatePanel", "ggPanel", "Create Panel") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releasePanel(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Panel Property", GH_ParamAccess.item);
            // Same default panel-type setup as above, giving input 1 a value when unconnected.
            ggStructPanelType pt = new ggStructPanelType();
            pt.SetPersistentData(new GH_StructPanelType());
            pManager.AddParameter(pt, "Panel Type", "T", "Panel Type", GH_ParamAccess.item);
            pManager.AddCurveParameter("Perimeter", "P", "Polyline for Panel Perimeter", GH_ParamAccess.item);
            pManager.AddCurveParameter("Openings", "O", "Polyline Opening perimeters", GH_ParamAccess.list);
            pManager.AddGenericParameter("Edge Restraint", "R", "Edge Restraint", GH_ParamAccess.list);
            pManager.AddVectorParameter("XAxis", "X", "Local X Axis for element", GH_ParamAccess.item);

            // Openings, restraints and X axis (inputs 3 to 5) are optional.
            pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = true;
        }

        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Panel", "P", "Robot Panel", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The curve itself is held in the wrapper's Value.
            Grasshopper.Kernel.Types.GH_Curve gc = null;
            if (DA.GetData(2, ref gc))
            {
                Polyline perim, ply;
                if (gc.Value.TryGetPolyline(out perim))
                {
                    GH_Struct2dProp prop = null;
                    if (DA.GetData(0, ref prop))
                    {
                        // A default object, so a failed read still yields a usable Value.
                        GH_StructPanelType panelType = new GH_StructPanelType();
                        DA.GetData(1, ref panelType);
                        List<Grasshopper.Kernel.Types.GH_Curve> gc_oa = new List<Grasshopper.Kernel.Types.GH_Curve>();
                        DA.GetDataList(3, gc_oa);
                        List<ROBOT.RobotPanel.RobotEdgeSupport> restraints = null;
                        List<GH_EdgeSupport> g_restraints = new List<GH_EdgeSupport>();
                        if (DA.GetDataList(4, g_restraints))
                            restraints = g_restraints.ConvertAll(x => x.Value);
                        Vector3d v = Vector3d.Unset;
                        DA.GetData(5, ref v);
                        List<Polyline> openings = new List<Polyline>();
                        for (int i = 0; i < gc_oa.Count; i++)
                        {
                            // gc is reused for each opening. The perimeter has already been copied
                            // into perim, so overwriting gc does not change it.
                            gc = gc_oa[i];
                            if (gc.Value.TryGetPolyline(out ply))
                                openings.Add(ply);
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Opening edge " + i.ToString() + " must be a polyline!");
                                return;
                            }
                        }
                        // Releases and meshing are null here; the X axis comes from input 5.
                        ROBOT.RobotPanel panel = ggGHUtil.allocatePanel(perim, prop.Value.Name, openings, panelType.Value, restraints, null, null, v, null);
                        if (panel != null)
                        {
                            mExistData.Add(panel.ID);
                            DA.SetData(0, new GH_RobotPanel(panel));
                        }
                    }
                }
                else 
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polyline must be used for perimeter");
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{837B3E57-ACC3-48CE-A6C6-7CCF4D10248D}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.robotClad;
            }
        }
    }

    /// <summary>
    /// This variant drops the X axis input as well, leaving the property, type, perimeter, openings
    /// and restraints.
    /// </summary>
    public class ggCreatePanelSS3_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreatePanelSS3_OBSOLETE() : base(ggGH.mPref + "CreatePanel", "ggPanel", "Create Panel") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releasePanel(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Panel Property", GH_ParamAccess.item);
            ggStructPanelType pt = new ggStructPanelType();
            pt.SetPersistentData(new GH_StructPanelType());
            pManager.AddParameter(pt, "Panel Type", "T", "Panel Type", GH_ParamAccess.item);
            pManager.AddCurveParameter("Perimeter", "P", "Polyline for Panel Perimeter", GH_ParamAccess.item);
            pManager.AddCurveParameter("Openings", "O", "Polyline Opening perimeters", GH_ParamAccess.list);
            pManager.AddGenericParameter("Edge Restraint", "R", "Edge Restraint", GH_ParamAccess.list);

            // Only openings and restraints are optional.
            pManager[3].Optional = pManager[4].Optional = true;
        }

        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Panel", "P", "Robot Panel", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_Curve gc = null;
            if (DA.GetData(2, ref gc))
            {
                Polyline perim, ply;
                if (gc.Value.TryGetPolyline(out perim))
                {
                    GH_Struct2dProp prop = null;
                    if (DA.GetData(0, ref prop))
                    {
                        GH_StructPanelType panelType = new GH_StructPanelType();
                        DA.GetData(1, ref panelType);
                        List<Grasshopper.Kernel.Types.GH_Curve> gc_oa = new List<Grasshopper.Kernel.Types.GH_Curve>();
                        DA.GetDataList(3, gc_oa);
                        List<ROBOT.RobotPanel.RobotEdgeSupport> restraints = null;
                        List<GH_EdgeSupport> g_restraints = new List<GH_EdgeSupport>();
                        // As in the other variants, restraints stays null unless the list read
                        // succeeds.
                        if (DA.GetDataList(4, g_restraints))
                            restraints = g_restraints.ConvertAll(x => x.Value);
                        List<Polyline> openings = new List<Polyline>();
                        for (int i = 0; i < gc_oa.Count; i++)
                        {
                            gc = gc_oa[i];
                            if (gc.Value.TryGetPolyline(out ply))
                                openings.Add(ply);
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Opening edge " + i.ToString() + " must be a polyline!");
                                return;
                            }
                        }
                        // The axis is always Vector3d.Unset here, and releases and meshing are
                        // null.
                        ROBOT.RobotPanel panel = ggGHUtil.allocatePanel(perim, prop.Value.Name, openings, panelType.Value, restraints, null, null, Vector3d.Unset, null);
                        if (panel != null)
                        {
                            mExistData.Add(panel.ID);
                            DA.SetData(0, new GH_RobotPanel(panel));
                        }
                    }
                }
                else 
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polyline must be used for perimeter");
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{B652E615-225A-44AE-B966-805C09F7BB00}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.robotClad;
            }
        }
    }

    /// <summary>
    /// The smallest variant: it takes only the property, panel type, perimeter and openings.
    /// </summary>
    public class ggCreatePanelSS2_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreatePanelSS2_OBSOLETE() : base(ggGH.mPref + "CreatePanel", "ggPanel", "Create Panel") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releasePanel(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Panel Property", GH_ParamAccess.item);
            ggStructPanelType pt = new ggStructPanelType();
            pt.SetPersistentData(new GH_StructPanelType());
            pManager.AddParameter(pt, "Panel Type", "T", "Panel Type", GH_ParamAccess.item);
            pManager.AddCurveParameter("Perimeter", "P", "Polyline for Panel Perimeter", GH_ParamAccess.item);
            pManager.AddCurveParameter("Openings", "O", "Polyline Opening perimeters", GH_ParamAccess.list);

            // Only the openings input is optional.
            pManager[3].Optional = true;
        }

        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Panel", "P", "Robot Panel", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_Curve gc = null;
            if (DA.GetData(2, ref gc))
            {
                Polyline perim, ply;
                if (gc.Value.TryGetPolyline(out perim))
                {
                    GH_Struct2dProp prop = null;
                    if (DA.GetData(0, ref prop))
                    {
                        GH_StructPanelType panelType = new GH_StructPanelType();
                        DA.GetData(1, ref panelType);
                        List<Grasshopper.Kernel.Types.GH_Curve> gc_oa = new List<Grasshopper.Kernel.Types.GH_Curve>();
                        DA.GetDataList(3, gc_oa);
                        // Openings are collected in input order; a failure reports the failing
                        // index and stops the solve.
                        List<Polyline> openings = new List<Polyline>();
                        for (int i = 0; i < gc_oa.Count; i++)
                        {
                            gc = gc_oa[i];
                            if (gc.Value.TryGetPolyline(out ply))
                                openings.Add(ply);
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Opening edge " + i.ToString() + " must be a polyline!");
                                return;
                            }
                        }
                        // Restraints, releases and meshing are all null and the axis is Unset, so
                        // only the geometry, property name and type reach allocatePanel.
                        ROBOT.RobotPanel panel = ggGHUtil.allocatePanel(perim, prop.Value.Name, openings, panelType.Value,null,  null, null, Vector3d.Unset, null);
                        if (panel != null)
                        {
                            // The ID is recorded so ClearData can release this panel as in the
                            // other variants.
                            mExistData.Add(panel.ID);
                            DA.SetData(0, new GH_RobotPanel(panel));
                        }
                    }
                }
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polyline must be used for perimeter");
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{BEBBCACD-98C7-4855-BD79-6902EA574EF1}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.robotClad;
            }
        }
    }
}
