/*
 * Grasshopper components that turn a panel or a set of finite elements plus load cases into result
 * queries, assemble the 2d result options those queries take, and split finished result sets into
 * separate outputs. Each query component reads the case objects, keeps only their IDs, calls a
 * ggGHUtil factory once per case and wraps each result in a GH_ResultsExtract. The options
 * component builds a GH_Results2dOptions, which the query components read at their optional third
 * input; its layer input uses a persistent parameter whose right-click editor can restore the
 * previous value on Escape. The decompose components unwrap a result object and copy its fields to
 * outputs whose indices follow the order in which they were registered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;

using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Results;

using IStructPoint = ZenviNia.Structure.IPoint;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Builds principal stress queries for a single panel, producing one query per case connected
    /// at input 1.
    /// </summary>
    public class ggQueryResult2dPrincipalStressPanel : GH_Component
    {
        public ggQueryResult2dPrincipalStressPanel()
          : base(ggGH.mPref + "Query Principal Stress Panel", "ggQueryPrinStrssPanel", "Query Principal Stress Panel, derived from averaged point values so will not match precisely SAP results", ggGH.mGHCat, ggGH.mGHSubCat + "Solver"){}
        /// <summary>
        /// Senary places both query components in the same toolbar section; the options component
        /// uses quinary and the decompose components septenary, so each group sits in its own
        /// section.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        /// <summary>
        /// SolveInstance reads these inputs by index (0 panel, 1 cases, 2 options), so changing
        /// their order means changing those reads too. Only the options input may be left
        /// unconnected.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Panel", "P", "Panel", GH_ParamAccess.item);
            pManager.AddGenericParameter("Case", "C", "Analysis Case, Load Case or Combination", GH_ParamAccess.list);
            pManager.AddGenericParameter("Options", "O", "Options", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_RobotPanel gh_panel = null;
            // Without a panel nothing is written and no message is raised; the component just
            // produces no output.
            if (DA.GetData<GH_RobotPanel>(0, ref gh_panel))
            {
                List<GH_LoadAggregate> ghCases = new List<GH_LoadAggregate>();
                if (DA.GetDataList<GH_LoadAggregate>(1, ghCases))
                {
                    // Case IDs are added in the same order as ghCases, so sts[i] is the ID of the
                    // i-th case in the loop below.
                    List<int> sts = new List<int>(ghCases.Count);
                    for (int i = 0; i < ghCases.Count; i++)
                        sts.Add(ghCases[i].Value.ID);
                    // The error is reported when the case list arrives but holds no items.
                    if (sts.Count < 1)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No valid cases found!");
                        return;
                    }
                    // A default-constructed options object is created first so that, when nothing
                    // is connected at input 2, the query still gets an options value.
                    GH_Results2dOptions gh_res = new GH_Results2dOptions();
                    DA.GetData<GH_Results2dOptions>(2, ref gh_res);

                    // The same panel ID is paired with each case in turn; with three cases this
                    // yields three queries for one panel, in case order.
                    List<GH_ResultsExtract> values = new List<GH_ResultsExtract>();
                    for (int i = 0; i < ghCases.Count; i++)
                        values.Add(new GH_ResultsExtract(ggGHUtil.createResult2dPanelPrincipalStress(gh_panel.Value.ID, sts[i], gh_res.Value)));
                    DA.SetDataList(0, values);
                }
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
        /// <summary>
        /// Grasshopper uses this GUID to find the component when a definition is reopened, so it
        /// must stay fixed.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{BDC319A5-11D1-4649-BB4B-2C33D6423D1A}"); } }
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.FEpoints; } }
    }

    /// <summary>
    /// Builds principal stress queries for a list of finite elements, producing one query per case
    /// that covers every element.
    /// </summary>
    public class ggQueryResult2dPrincipalStress : GH_Component
    {
        public ggQueryResult2dPrincipalStress()
          : base(ggGH.mPref + "Query2dPrincipalStress", "ggQ2dPrinStrss", "Query 2d Element Principal Stress, derived from averaged point values so will not match precisely SAP results", ggGH.mGHCat, ggGH.mGHSubCat + "Solver"){}
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Finite Elements", "E", "Finite Elements", GH_ParamAccess.list);
            // Flatten gathers elements from all branches into one list, so a single solve sees
            // every element rather than running once per branch.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager.AddGenericParameter("Case", "C", "Analysis Case, Load Case or Combination", GH_ParamAccess.list);
            pManager.AddGenericParameter("Options", "O", "Options", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.item);
        }
        /// <summary>
        /// Follows the same order of steps as the panel query: elements, then cases, then the
        /// optional options, and stops early when either list is missing.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_FiniteElem> gh_finites = new List<GH_FiniteElem>();
            if (DA.GetDataList(0, gh_finites))
            {
                List<GH_LoadAggregate> ghCases = new List<GH_LoadAggregate>();
                if (DA.GetDataList<GH_LoadAggregate>(1, ghCases))
                {
                    List<int> sts = new List<int>(ghCases.Count);
                    for (int i = 0; i < ghCases.Count; i++)
                        sts.Add(ghCases[i].Value.ID);
                    if (sts.Count < 1)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No valid cases found!");
                        return;
                    }
                    GH_Results2dOptions gh_res = new GH_Results2dOptions();
                    DA.GetData<GH_Results2dOptions>(2, ref gh_res);

                    // The ID list is built once and shared by every per-case query; with five
                    // elements and two cases the result is two queries, each naming the same five
                    // element IDs.
                    List<int> IDs = new List<int>(gh_finites.Count);
                    for (int i = 0; i < gh_finites.Count; i++)
                        IDs.Add(gh_finites[i].Value.ID);
                    List<GH_ResultsExtract> values = new List<GH_ResultsExtract>();
                    for (int i = 0; i < ghCases.Count; i++)
                        values.Add(new GH_ResultsExtract(ggGHUtil.createResult2dPrincipalStress(IDs, sts[i], gh_res.Value)));
                    DA.SetDataList(0, values);
                }
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("{119e4e16-6a50-413d-8ffd-caf7606c6b74}"); } }
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.FEpoints; } }
    }
    /// <summary>
    /// Packs a result layer, a layer position, display floor and ceiling, and an absolute-value
    /// flag into one Results2DOption for the query components.
    /// </summary>
    public class ggResult2dOptions : GH_Component
    {
        public ggResult2dOptions()
          : base(ggGH.mPref + "QueryResult2dOptions", "ggQResult2dOpt", "Query Result 2d options", ggGH.mGHCat, ggGH.mGHSubCat + "Solver") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The layer parameter starts with a default GH_Result2dLayer stored as persistent
            // data, so input 0 has a value even when nothing is wired to it.
            ggParamResult2dLayer resultLayer = new ggParamResult2dLayer();
            resultLayer.SetPersistentData(new GH_Result2dLayer());
            pManager.AddParameter(resultLayer, "Layer", "L", "Layer", GH_ParamAccess.item);
            pManager.AddNumberParameter("Arbitrary Layer Position", "A", "Arbitrary Layer Position", GH_ParamAccess.item);
            // Floor defaults to 0 and ceiling to 1; the position input has no default value.
            pManager.AddNumberParameter("Floor for Result Display", "F", "Floor for Result Display", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Ceiling for Result Display", "C", "Ceiling for Result Display", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Absolute Values", "A", "Absolute Values", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Options 2d Result", "O", "Options 2d Result", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Boolean bAbs = null;
            GH_Number dPos = null, ceiling = null, floor = null;
            GH_Result2dLayer layer = new GH_Result2dLayer();
            // The remaining inputs are read only once a layer is obtained; otherwise the component
            // writes nothing.
            if (DA.GetData<GH_Result2dLayer>(0, ref layer))
            {
                DA.GetData<GH_Number>(1, ref dPos);
                DA.GetData<GH_Number>(2, ref floor);
                DA.GetData<GH_Number>(3, ref ceiling);
                DA.GetData<GH_Boolean>(4, ref bAbs);

                // The constructor takes the absolute flag before floor and ceiling, which is not
                // the order the inputs were registered in, so edits must keep these arguments
                // matched by meaning rather than by input index.
                Results2DOption option = new Results2DOption(layer.Value, dPos.Value, bAbs.Value, floor.Value, ceiling.Value);
                GH_Results2dOptions ghOption = new GH_Results2dOptions(option);
                DA.SetData(0, ghOption);
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.FEpoints; } }
        public override Guid ComponentGuid { get { return new Guid("{e8a36cdc-1426-42e7-a022-aaca6895c79b}"); } }
    }
    /// <summary>
    /// Splits a 2d principal stress result set into element IDs, case, result name, unit,
    /// locations, and the maximum and minimum stress magnitudes and directions.
    /// </summary>
    public class ggResult2dPrincipalDecompose : GH_Component
    {
        public ggResult2dPrincipalDecompose()
          : base(ggGH.mPref + "DecomposeResultSet2dPrincipalStress", "ggRDPrincStress", "Decompose 2d Principal Stress Result", ggGH.mGHCat, ggGH.mGHSubCat + "Solver"){}
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager) { pManager.AddGenericParameter("Result Set", "R", "Principal Stress 2d Elements Results Set", GH_ParamAccess.item); }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Element IDs", "I", "Element IDs", GH_ParamAccess.list);
            pManager.AddTextParameter("Case", "C", "Case", GH_ParamAccess.item);
            pManager.AddTextParameter("Result", "R", "Result", GH_ParamAccess.item);
            pManager.AddTextParameter("Unit", "U", "Unit", GH_ParamAccess.item);
            pManager.Register_PointParam("Location", "L", "Location");
            pManager.AddNumberParameter("Max Stress Magnitude", "S1", "Max Stress Magnitude", GH_ParamAccess.item);
            pManager.AddNumberParameter("Min Stress Magnitude", "S2", "Min Stress Magnitude", GH_ParamAccess.item);
            pManager.AddVectorParameter("Max Stress Direction", "D1", "Max Stress Direction", GH_ParamAccess.item);
            pManager.AddVectorParameter("Min Stress Direction", "D2", "Min Stress Direction", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ResultSetPrincipalStress gh = null;
            if (DA.GetData<GH_ResultSetPrincipalStress>(0, ref gh))
            {
                ResultSet2dElementsPrincipalStress rs = gh.Value;
                // A wrapper holding no result set leaves every output empty.
                if (rs != null)
                {
                    // Output indices 0 to 8 match the registration order above; the list fields
                    // presumably run in parallel, so index i describes the same point in each.
                    DA.SetDataList(0, rs.mIDs);
                    DA.SetData(1, rs.mCase);
                    DA.SetData(2, rs.mResult);
                    DA.SetData(3, rs.mUnit);
                    DA.SetDataList(4, rs.mLocations);
                    DA.SetDataList(5, rs.mStressMax);
                    DA.SetDataList(6, rs.mStressMin);
                    DA.SetDataList(7, rs.mDirMax);
                    DA.SetDataList(8, rs.mDirMin);
                }
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("{67CF635E-0943-4bbe-88CA-6FA98E7E7308}"); } }
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.FEpoints; } }
    }
    /// <summary>
    /// Persistent parameter holding a result layer value, edited through a custom control in its
    /// right-click menu. Because m_old_options holds a snapshot of the stored values, Escape can
    /// undo an edit.
    /// </summary>
    public class ggParamResult2dLayer : GH_PersistentParam<GH_Result2dLayer>
    {
        /// <summary>
        /// Snapshot of the persistent data taken when the menu is built or opened; Escape restores
        /// it and closing the menu clears it.
        /// </summary>
        protected List<GH_Result2dLayer> m_old_options = new List<GH_Result2dLayer>();
        public ggParamResult2dLayer() : base(new GH_InstanceDescription("Result 2dLayer", "R", "Result 2dLayer", ggGH.mGHCat, ggGH.mGHSubCat)) { }
        public override Guid ComponentGuid { get { return new Guid("{CD407848-9EE9-4146-B991-1B9E637683A9}"); } }
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.BakeStructure; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>
        /// Builds the menu item that hosts the layer editor and wires the key and close handlers
        /// that commit or undo an edit.
        /// </summary>
        protected override ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            ToolStripMenuItem result = new ToolStripMenuItem("Result2d Layer");
            ZenviNia.Forms.Result2dLayerUI userInterface = new ZenviNia.Forms.Result2dLayerUI();
            // The editor is seeded with the stored layer only when exactly one value is held. With
            // none or several, it falls back to MIDDLE.
            if (PersistentData.DataCount == 1)
                userInterface.setArgs(PersistentData.get_FirstItem(true).Value);
            else
                userInterface.setArgs(Result2dLayer.MIDDLE);
            // Taking the snapshot here and again on DropDownOpening means that Escape always
            // restores the values that were stored when the current menu session started.
            m_old_options = new List<GH_Result2dLayer>();
            foreach (GH_Result2dLayer goo in PersistentData)
                m_old_options.Add(goo);
            Menu_AppendCustomItem(result.DropDown, userInterface, new GH_MenuCustomControl.KeyDownEventHandler(Menu_LoftOptionsKeyDown), true, 150, true);
            result.DropDownClosed += new EventHandler(Menu_LoftOptionsClosed);
            result.DropDownOpening += (s, e) => m_old_options = new List<GH_Result2dLayer>(PersistentData);
            return result;
        }
        /// <summary>
        /// After the menu closes the snapshot is empty, so a later Escape leaves the parameter with
        /// no stored values.
        /// </summary>
        protected void Menu_LoftOptionsClosed(object sender, EventArgs e) { m_old_options.Clear(); }

        /// <summary>
        /// Choosing several values by prompt is refused. Choosing a single value skips any dialog
        /// and stores a default layer.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Result2dLayer> values) { return GH_GetterResult.cancel; }
        protected override GH_GetterResult Prompt_Singular(ref GH_Result2dLayer value) { value = new GH_Result2dLayer(); return GH_GetterResult.success; }
        /// <summary>
        /// Handles keys pressed in the menu editor: Return commits the editor's choice, while
        /// Cancel or Escape put back the snapshot. In both cases the solution expires so downstream
        /// components recompute.
        /// </summary>
        protected void Menu_LoftOptionsKeyDown(GH_MenuCustomControl sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Return:
                    // Clearing first makes the committed layer the only stored value, which also
                    // lets the next menu opening seed the editor from it.
                    PersistentData.Clear();
                    PersistentData.Append(new GH_Result2dLayer(((ZenviNia.Forms.Result2dLayerUI)sender.Control).getArgs()));
                    ExpireSolution(true);
                    break;
                case System.Windows.Forms.Keys.Cancel:
                case System.Windows.Forms.Keys.Escape:
                    PersistentData.Clear();
                    // The snapshot is restored as a whole range, so several stored values come
                    // back unchanged.
                    if (m_old_options != null)
                        PersistentData.AppendRange(m_old_options);
                    this.ExpireSolution(true);
                    break;
            }
        }
    }
    /// <summary>
    /// Splits a node result set into node IDs, case, result name, unit, per-node result vectors and
    /// the set's maximum and minimum vectors.
    /// </summary>
    public class ggResultNodeDecompose : GH_Component
    {
        public ggResultNodeDecompose()
          : base(ggGH.mPref + "DecomposeResultSetNode", "ggRDN", "Decompose Node Set Result", ggGH.mGHCat, ggGH.mGHSubCat + "Solver"){}
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager) { pManager.AddGenericParameter("Result Set", "R", "Node Result Set", GH_ParamAccess.item); }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Node IDs", "I", "Node IDs", GH_ParamAccess.list);
            pManager.AddTextParameter("Case", "C", "Case", GH_ParamAccess.item);
            pManager.AddTextParameter("Result", "R", "Result", GH_ParamAccess.item);
            pManager.AddTextParameter("Unit", "U", "Unit", GH_ParamAccess.item);
            pManager.AddVectorParameter("Result as Vector", "V", "Result as Vector", GH_ParamAccess.item);
            pManager.AddVectorParameter("Max", "M", "Max", GH_ParamAccess.item);
            pManager.AddVectorParameter("Min", "M", "Min", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ResultSetNode gh = null;
            if (DA.GetData<GH_ResultSetNode>(0, ref gh))
            {
                ResultSetNode rs = gh.Value;
                DA.SetDataList(0, rs.mIDs);
                DA.SetData(1, rs.mCase);
                DA.SetData(2, rs.mResult);
                DA.SetData(3, rs.mUnit);
                // Each raw result is wrapped in a GH_Vector, keeping the order of mResults, so
                // output 4 lines up index by index with the IDs at output 0.
                List<GH_Vector> vs = new List<GH_Vector>(rs.mResults.Count);
                for (int i = 0; i < rs.mResults.Count; i++)
                    vs.Add(new GH_Vector(rs.mResults[i]));
                DA.SetDataList(4, vs);
                // Max and Min are single values for the whole set rather than per-node lists.
                DA.SetData(5, rs.mMax);
                DA.SetData(6, rs.mMin);
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("{4057a9ec-4ba5-478d-ba82-9b6127bac187}"); } }
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.NodeAttribute; } }
    }
    /// <summary>
    /// Splits a single node reaction into its node ID, case, result name, unit, force vector and
    /// moment vector.
    /// </summary>
    public class ggResultNodeReactionDecompose : GH_Component
    {
        public ggResultNodeReactionDecompose()
          : base(ggGH.mPref + "DecomposeResultNodeReaction", "ggRDNR", "Decompose Node Reaction", ggGH.mGHCat, ggGH.mGHSubCat + "Solver"){}
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager) { pManager.AddGenericParameter("Result Node Reaction", "R", "Node Reaction Result", GH_ParamAccess.item); }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Node ID", "I", "Node ID", GH_ParamAccess.item);
            pManager.AddTextParameter("Case", "C", "Case", GH_ParamAccess.item);
            pManager.AddTextParameter("Result", "R", "Result", GH_ParamAccess.item);
            pManager.AddTextParameter("Unit", "U", "Unit", GH_ParamAccess.item);
            pManager.AddVectorParameter("Force", "F", "Reaction force as Vector3d", GH_ParamAccess.item);
            pManager.AddVectorParameter("Moment", "M", "Reaction moment as Vector3d", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ResultNodeReaction gh = null;
            if (DA.GetData<GH_ResultNodeReaction>(0, ref gh))
            {
                ResultNodeReaction rs = gh.Value;
                // Only the first ID is output because the reaction describes one node; an empty ID
                // list makes First throw.
                DA.SetData(0, rs.mIDs.First());
                DA.SetData(1, rs.mCase);
                DA.SetData(2, rs.mResult);
                DA.SetData(3, rs.mUnit);
                DA.SetData(4, rs.Force);
                DA.SetData(5, rs.Moment);
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("ef15032e-fdcb-4495-8b99-61ada7f3dc98"); } }
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.NodeAttribute; } }
    }
    /// <summary>
    /// Splits a footfall result set into parallel lists of node ID, acceleration, excitation node,
    /// frequency and the overall, resonant and transient response factors.
    /// </summary>
    public class ggResultFootfallDecompose : GH_Component
    {
        public ggResultFootfallDecompose()
          : base(ggGH.mPref + "DecomposeResultSetFootfall", "ggRDF", "Decompose Set Result Footfall", ggGH.mGHCat, ggGH.mGHSubCat + "Solver"){}
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager) { pManager.AddGenericParameter("Result Set", "R", "Footfall Result Set", GH_ParamAccess.item); }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Node IDs", "I", "Node IDs", GH_ParamAccess.list);
            pManager.AddTextParameter("Case", "C", "Case", GH_ParamAccess.item);
            pManager.AddNumberParameter("Acceleration", "A", "Overall maximum acceleration", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Excitation", "E", "Excitation node", GH_ParamAccess.list);
            pManager.AddNumberParameter("Frequency", "F", "Frequency", GH_ParamAccess.list);
            pManager.AddNumberParameter("RF_Overall", "O", "Maximum (overall) response factor", GH_ParamAccess.list);
            pManager.AddNumberParameter("RF_Resonant", "R", "Maximum (resonant) response factor", GH_ParamAccess.list);
            pManager.AddNumberParameter("RF_Transient", "T", "Maximum (transient) response factor", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ResultSetFootfall gh = null;
            if (DA.GetData<GH_ResultSetFootfall>(0, ref gh))
            {
                ResultSetFootfall rs = gh.Value;
                // Every list is sized to the result count and filled in one pass, so index i in
                // each output list refers to the same ResultFootfall.
                int count = rs.mFootfallResults.Count;
                List<int> nodeIDs = new List<int>(count);
                List<int> excitations = new List<int>(count);
                List<double> accelerations = new List<double>(count);
                List<double> frequencys = new List<double>(count);
                List<double> overalls = new List<double>(count);
                List<double> resonants = new List<double>(count);
                List<double> transients = new List<double>(count);
                // An empty result set produces empty lists, but the case name is still written.
                foreach (ResultFootfall rf in rs.mFootfallResults)
                {
                    nodeIDs.Add(rf.mID);
                    excitations.Add(rf.ExcitationNode);
                    accelerations.Add(rf.A);
                    frequencys.Add(rf.Frequency);
                    overalls.Add(rf.RF_Overall);
                    resonants.Add(rf.RF_Resonant);
                    transients.Add(rf.RF_Transient);
                }
                // Outputs 2 and 3 are acceleration and then excitation, the reverse of the order
                // the lists are filled in, so these indices must follow the registration order
                // rather than the loop.
                DA.SetDataList(0, nodeIDs);
                DA.SetData(1, rs.mCase);
                DA.SetDataList(2, accelerations);
                DA.SetDataList(3, excitations);
                DA.SetDataList(4, frequencys);
                DA.SetDataList(5, overalls);
                DA.SetDataList(6, resonants);
                DA.SetDataList(7, transients);
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("64e5a6a6-352b-4e55-bd2d-42251fc357f4"); } }
        protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.NodeAttribute; } }
    }
}
