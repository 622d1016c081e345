/*
 * Grasshopper components that turn inputs into structural model objects and output wrappers for
 * them. One builds a single finite element from a 2D property and up to four nodes or points; four
 * convert a mesh into finite elements and nodes, or into one panel; one reads orientation planes
 * for a list of elements. Each creating component stores the ID of every object it makes in
 * mExistData, and its ClearData override passes each stored ID to a ggGHUtil release call before
 * emptying the list. The property input is resolved to an integer ID first, and if that fails
 * SolveInstance returns without setting any output. The mesh components share one tolerance rule:
 * a negative value is replaced by the active Rhino document's absolute tolerance, or by 1e-4 when
 * no document is open.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Builds one finite element from a property and three or four corners, where each corner is
    /// either an existing node (by ID or node wrapper) or a point.
    /// </summary>
    public class ggCreateFESS2_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreateFESS2_OBSOLETE()
          : base(ggGH.mPref + "CreateFiniteElement", "ggFE", "Create Structural Finite Element from points")
        {
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, but it still loads in existing
        /// definitions.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>
        /// Grasshopper calls ClearData before a new solution, so every element made last time is
        /// released here first. The base call comes last, after the IDs have been handed back and
        /// the list emptied.
        /// </summary>
        public override void ClearData()
        {
            for (int a = 0; a < mExistData.Count; a++)
                ggGHUtil.releaseFE(mExistData[a]);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// Input order is fixed: SolveInstance reads these inputs with a counter that starts at 1
        /// after the property, so the angle must stay at index 5.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Struct 2D Property", GH_ParamAccess.item);//p++
            pManager.AddGenericParameter("Node", "N1", "First Node or Point", GH_ParamAccess.item);//p++
            pManager.AddGenericParameter("Node 2", "N2", "Second Node or Point", GH_ParamAccess.item);//p++
            pManager.AddGenericParameter("Node 3", "N3", "Third Node or Point", GH_ParamAccess.item);//p++
            pManager.AddGenericParameter("Node 4", "N4", "Fourth Node or Point", GH_ParamAccess.item);//p++
            pManager.AddNumberParameter("Angle", "A", "Axis orientation Angle (Degrees)", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Structure Model Finite Element", "E", "Structural Model FE", GH_ParamAccess.item);
        }
        /// <summary>
        /// Corner inputs are read in a nested chain. N2 is read only if N1 arrived, N3 only if N2
        /// arrived, and the element is built only inside the N3 branch, so at least three corners
        /// are required while N4 is optional.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo tempObjW = null;
            if (DA.GetData<IGH_Goo>(0, ref tempObjW))
            {
                int iProp = 1;
                // The property may be a property wrapper (its ID is used), a plain integer, or
                // anything that casts to int. Any other input ends the solution with no output.
                if (tempObjW is GH_Struct2dProp)
                    iProp = (tempObjW as GH_Struct2dProp).Value.ID;
                else if (tempObjW is GH_Integer)
                    iProp = (tempObjW as GH_Integer).Value;
                else
                {
                    int j = 0;
                    if (tempObjW.CastTo<int>(out j))
                        iProp = j;
                    else
                        return;
                }
                // p is incremented inside each GetData call even when that call fails. After the
                // four corner reads p is therefore 5, so the angle is still read from its own
                // input when N4 is empty.
                int p = 1;
                IGH_Goo G1 = null, G2 = null, G3 = null, G4 = null;
                Point3d P1 = Point3d.Unset, P2 = Point3d.Unset, P3 = Point3d.Unset, P4 = Point3d.Unset;
                // Each corner keeps its starting value when a point is given instead of a node. In
                // that case the matching P variable carries the location, and the other one stays
                // Point3d.Unset.
                int iNode1 = -1, iNode2 = -2, iNode3 = -3, iNode4 = -4;
                // One scratch point is reused for every conversion; its value is copied into P1 to
                // P4 right after each successful conversion.
                Point3d tempPt = new Point3d();
                if (DA.GetData(p++, ref G1))
                {
                    // An integer or node wrapper sets the node ID. Otherwise the goo must convert
                    // to a point, or the whole solution stops with no output.
                    if (G1 is GH_Integer)
                        iNode1 = (G1 as GH_Integer).Value;
                    else if (G1 is GH_Node)
                        iNode1 = (G1 as GH_Node).Value.ID;
                    else if (!GH_Convert.ToPoint3d(G1, ref tempPt, GH_Conversion.Both))
                        return;
                    else
                        P1 = tempPt;
                    if (DA.GetData(p++, ref G2))
                    {
                        if (G2 is GH_Integer)
                            iNode2 = (G2 as GH_Integer).Value;
                        else if (G2 is GH_Node)
                            iNode2 = (G2 as GH_Node).Value.ID;
                        else
                        {
                            // Primary conversion is tried first and secondary conversion only if
                            // that fails. If both fail the component returns without building
                            // anything.
                            if (!GH_Convert.ToPoint3d_Primary(G2, ref tempPt))
                            {
                                if (!GH_Convert.ToPoint3d_Secondary(G2, ref tempPt))
                                    return;
                            }
                            P2 = tempPt;
                        }

                        if (DA.GetData(p++, ref G3))
                        {
                            if (G3 is GH_Integer)
                                iNode3 = (G3 as GH_Integer).Value;
                            else if (G3 is GH_Node)
                                iNode3 = (G3 as GH_Node).Value.ID;
                            else
                            {
                                if (!GH_Convert.ToPoint3d_Primary(G3, ref tempPt))
                                {
                                    if (!GH_Convert.ToPoint3d_Secondary(G3, ref tempPt))
                                        return;
                                }
                                P3 = tempPt;
                            }
                            // If N4 is missing, iNode4 stays -4 and P4 stays unset, and both are
                            // still passed to allocateFE below.
                            if (DA.GetData(p++, ref G4))
                            {
                                if (G4 is GH_Integer)
                                    iNode4 = (G4 as GH_Integer).Value;
                                else if (G4 is GH_Node)
                                    iNode4 = (G4 as GH_Node).Value.ID;
                                else
                                {
                                    if (!GH_Convert.ToPoint3d_Primary(G4, ref tempPt))
                                    {
                                        if (!GH_Convert.ToPoint3d_Secondary(G4, ref tempPt))
                                            return;
                                    }
                                    P4 = tempPt;
                                }
                            }
                            // A missing angle becomes 0 degrees, so the element is still built.
                            GH_Number GHAngle = null;
                            if (!DA.GetData<GH_Number>(p++, ref GHAngle))
                                GHAngle = new GH_Number(0);
                            bool bDummy = false;
                            IStructFiniteElement SS2_Extra = null;
                            // The element attributes carry only the dummy flag, which is fixed at
                            // false here.
                            StructElem.StructFiniteElemAtts attExtra = new StructElem.StructFiniteElemAtts() { mDummy = bDummy };
                            // allocateFE returns the element and may also return a second element
                            // through SS2_Extra. Each one that is non-null is wrapped for output
                            // and has its ID recorded for release.
                            IStructFiniteElement SS = ggGHUtil.allocateFE(iProp, iNode1, iNode2, iNode3, iNode4, P1, P2, P3, P4, null, Vector3d.Unset, GHAngle.Value, ref SS2_Extra, attExtra, true);
                            if (SS != null)
                            {
                                DA.SetData(0, new GH_FiniteElem(SS));
                                mExistData.Add(SS.ID);
                            }
                            // When an extra element is returned, it is also written to output 0
                            // and its ID is stored, so ClearData releases both elements.
                            if (SS2_Extra != null)
                            {
                                DA.SetData(0, new GH_FiniteElem(SS2_Extra));
                                mExistData.Add(SS2_Extra.ID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The GUID identifies this component in saved definitions, so changing it stops existing
        /// files from finding the component.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get { return new Guid("{790f853c-1a82-4868-82ca-da7eeeeb8172}"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddFE; } }
    }

    /// <summary>
    /// Converts one mesh into finite elements plus the nodes they use, with a user tolerance and a
    /// switch for warped or badly shaped quads.
    /// </summary>
    public class ggFEConvMeshSS_OBSOLETE : ggGHCompStructureElement
    {
        public ggFEConvMeshSS_OBSOLETE()
          : base(ggGH.mPref + "MeshConvertFiniteElements", "ggMFE", "Create Structural Finite Elements from mesh")
        {
            // Hidden turns off the component's viewport preview.
            Hidden = true;
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override void ClearData()
        {
            for (int a = 0; a < mExistData.Count; a++)
                ggGHUtil.releaseFE(mExistData[a]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Struct 2D Property", GH_ParamAccess.item);//p++
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);//p++
            // The default of -1 selects the document tolerance below. For example, with a document
            // tolerance of 0.001 the nodes are merged at 0.001.
            pManager.AddNumberParameter("Tolerance", "T", "Tolerance for locating nodes, negative denotes use Rhino Plugin value", GH_ParamAccess.item, -1);
            // The boolean is passed straight to MeshGenFE as its quad-handling flag; its default
            // is true.
            pManager.AddBooleanParameter("Quads", "Q", "Ignore Quads with warping or aspect ratios, set to False if you wish to ignore, particularly for membrane form finding", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structure Model Finite Elements", "E", "Structural Model FE", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Structure Model Nodes", "N", "Structural Model Nodes", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo tempObjW = null;
            if (DA.GetData<IGH_Goo>(0, ref tempObjW))
            {
                // Here the property is either a property wrapper or anything that casts to int; a
                // failed cast ends the solution.
                int iProp = 0;
                if (tempObjW is GH_Struct2dProp)
                    iProp = (tempObjW as GH_Struct2dProp).Value.ID;
                else if (!tempObjW.CastTo<int>(out iProp))
                    return;

                int p = 1;
                // Every generated element is placed in group 1 and marked as not dummy through
                // these fixed wrapper values.
                GH_Integer GH_Group = new GH_Integer(1);
                GH_Mesh GHM = null;
                if (DA.GetData<GH_Mesh>(p++, ref GHM))
                {
                    GH_Number GHC = null;
                    // The GetData return values are not checked; the tolerance and quad inputs
                    // rely on their registered defaults to supply a value.
                    DA.GetData<GH_Number>(p++, ref GHC);
                    GH_Boolean ghcq = null;
                    DA.GetData<GH_Boolean>(p++, ref ghcq);
                    List<StructNode> nodes = null;
                    IStructNode ns = null;
                    GH_Boolean ghDummy = new GH_Boolean(false);

                    // A non-negative tolerance is used as given. A negative one falls back to the
                    // active document's ModelAbsoluteTolerance, or to 1e-4 with no document open.
                    double dTol = GHC.Value;
                    if (GHC.Value < 0)
                    {
                        Rhino.RhinoDoc actDoc = Rhino.RhinoDoc.ActiveDoc;
                        if (actDoc != null)
                            dTol = actDoc.ModelAbsoluteTolerance;
                        else
                            dTol = 1e-4;
                    }
                    Mesh mDisc = new Mesh();
                    StructElem.StructFiniteElemAtts att = new StructElem.StructFiniteElemAtts() { mGroup = GH_Group.Value, mDummy = ghDummy.Value, mCoincTol = dTol };
                    // MeshGenFE receives the single property ID as a one-item list, plus the
                    // attributes that carry group, dummy flag and coincidence tolerance. It
                    // returns the elements and, through out parameters, the nodes and a mesh.
                    List<IStructFiniteElement> SSs = ggGHUtil.MeshGenFE(new List<int>() { iProp }, GHM.Value, att, out nodes, ghcq.Value, null, null, ns, out mDisc);
                    List<GH_FiniteElem> SSGH = new List<GH_FiniteElem>(SSs.Count);
                    // Null entries in the generated list are skipped. Only the elements that are
                    // kept are recorded in mExistData and written to output 0, so the output can
                    // be shorter than the list.
                    for (int a = 0; a < SSs.Count; a++)
                    {
                        IStructFiniteElement s = SSs[a];
                        if (s != null)
                        {
                            mExistData.Add(s.ID);
                            SSGH.Add(new GH_FiniteElem(s));
                        }
                    }
                    DA.SetDataList(0, SSGH);
                    // Each returned node is wrapped and written to output 1, with no filtering.
                    List<GH_Node> nGH = new List<GH_Node>(nodes.Count);
                    for (int a = 0; a < nodes.Count; a++)
                        nGH.Add(new GH_Node(nodes[a]));
                    DA.SetDataList(1, nGH);
                }
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("{4d6e72de-412d-4b63-8569-e21f4375f72e}"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mGenFE; } }
    }
    /// <summary>
    /// Converts one mesh into a single panel object, using a panel type and optional generation
    /// options.
    /// </summary>
    public class ggFEConvMeshPanel : ggGHCompStructureElement
    {
        public ggFEConvMeshPanel()
          : base(ggGH.mPref + "MeshConvertPanel", "ggMP", "Create Structural Panel from mesh")
        {
            Hidden = true;
        }
        /// <summary>
        /// Unlike the other components in this file, this one is placed in the quinary toolbar
        /// section rather than hidden.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        public override void ClearData()
        {
            // Panels are released through releasePanel, not releaseFE, because mExistData here
            // holds panel IDs.
            for (int a = 0; a < mExistData.Count; a++)
                ggGHUtil.releasePanel(mExistData[a]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Struct 2D Property", GH_ParamAccess.item);//p++
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);//p++

            // The panel-type input gets a default panel-type value as persistent data, so it has a
            // value even when nothing is connected.
            ggStructPanelType panelType = new ggStructPanelType();
            panelType.SetPersistentData(new GH_StructPanelType());
            pManager.AddParameter(panelType, "Panel Type", "T", "Panel Type", GH_ParamAccess.item);
            pManager.AddGenericParameter("Options", "O", "Finite Element generation Options", GH_ParamAccess.item);
            // Index 3 is the options input, which is the only optional input.
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Panel", "P", "Panel", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Mesh GHM = null;
            GH_Struct2dProp pp = null;
            // The property must arrive as a property wrapper; unlike the other components,
            // integers are not accepted.
            if (DA.GetData<GH_Struct2dProp>(0, ref pp))
            {
                if (DA.GetData<GH_Mesh>(1, ref GHM))
                {
                    GH_StructPanelType PP = new GH_StructPanelType();
                    // PP starts as a default panel type, so PP.Value still holds a value if
                    // GetData does not replace it.
                    DA.GetData<GH_StructPanelType>(2, ref PP);
                    FiniteElementOptions ops = new FiniteElementOptions();
                    GH_FiniteElemOptions ghOps = new GH_FiniteElemOptions();
                    // Without connected options, a default FiniteElementOptions supplies the
                    // tolerance, node and element numbers, and correction setting.
                    if (DA.GetData<GH_FiniteElemOptions>(3, ref ghOps))
                        ops = ghOps.Value;
                    List<IStructNode> nodes = new List<IStructNode>();
                    Mesh mDisc = new Mesh();
                    // The options tolerance follows the same negative-value fallback as the
                    // tolerance inputs of the other components.
                    double dTol = ops.mToleranceMetre;
                    if (dTol < 0)
                    {
                        Rhino.RhinoDoc actDoc = Rhino.RhinoDoc.ActiveDoc;
                        if (actDoc != null)
                            dTol = actDoc.ModelAbsoluteTolerance;
                        else
                            dTol = 1e-4;
                    }

                    // This MeshGenFE overload takes the property ID, mesh, panel type, the low
                    // node and element values from the options, the tolerance and the correction
                    // setting, and returns one panel.
                    ZenviNia.Structure.ROBOT.RobotPanel panel = ggGHUtil.MeshGenFE(pp.Value.ID, GHM.Value, PP.Value, ops.mLowNode, ops.mLowElem, dTol, ops.mCorrection, out mDisc);
                    // The panel ID is recorded right away so that ClearData can release the panel
                    // before the next solution.
                    mExistData.Add(panel.ID);
                    DA.SetData(0, new GH_RobotPanel(panel));
                }
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("{571E9145-6E3E-48ee-8C44-D04D10AB6473}"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mGenFE; } }

    }
    /// <summary>
    /// Same mesh-to-elements conversion as ggFEConvMeshSS_OBSOLETE, but with only a tolerance
    /// input. Quads are always handled with the flag set to true, and default attributes are used
    /// apart from the tolerance.
    /// </summary>
    public class ggFEConvMeshSS3_OBSOLETE : ggGHCompStructureElement
    {
        public ggFEConvMeshSS3_OBSOLETE()
          : base(ggGH.mPref + "MeshConvertFiniteElements", "ggMFE", "Create Structural Finite Elements from mesh")
        {
            Hidden = true;
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override void ClearData()
        {
            for (int a = 0; a < mExistData.Count; a++)
                ggGHUtil.releaseFE(mExistData[a]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Struct 2D Property", GH_ParamAccess.item);//p++
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);//p++
            // The registered default of -1 means an unconnected tolerance input takes the document
            // tolerance.
            pManager.AddNumberParameter("Tolerance", "T", "Tolerance for locating nodes, negative denotes use Rhino Plugin value", GH_ParamAccess.item, -1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structure Model Finite Elements", "E", "Structural Model FE", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Structure Model Nodes", "N", "Structural Model Nodes", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo tempObjW = null;
            if (DA.GetData<IGH_Goo>(0, ref tempObjW))
            {
                int iProp = 0;
                if (tempObjW is GH_Struct2dProp)
                    iProp = (tempObjW as GH_Struct2dProp).Value.ID;
                else if (!tempObjW.CastTo<int>(out iProp))
                    return;

                int p = 1;
                GH_Mesh GHM = null;
                if (DA.GetData<GH_Mesh>(p++, ref GHM))
                {
                    GH_Number GHC = null;
                    DA.GetData<GH_Number>(p++, ref GHC);
                    // This list is replaced by the out argument of MeshGenFE, so output 1 lists
                    // whatever nodes the call returns.
                    List<StructNode> nodes = new List<StructNode>();

                    double dTol = GHC.Value;
                    if (GHC.Value < 0)
                    {
                        Rhino.RhinoDoc actDoc = Rhino.RhinoDoc.ActiveDoc;
                        if (actDoc != null)
                            dTol = actDoc.ModelAbsoluteTolerance;
                        else
                            dTol = 1e-4;
                    }
                    Mesh mDisc = new Mesh();
                    // Only the coincidence tolerance is set; group and dummy flag keep their
                    // default attribute values.
                    StructElem.StructFiniteElemAtts att = new StructElem.StructFiniteElemAtts() { mCoincTol = dTol };
                    // The quad flag is fixed at true, and the remaining optional arguments,
                    // including the node argument, are passed as null.
                    List<IStructFiniteElement> SSs = ggGHUtil.MeshGenFE(new List<int>() { iProp }, GHM.Value, att, out nodes, true, null, null, null, out mDisc);
                    List<GH_FiniteElem> SSGH = new List<GH_FiniteElem>(SSs.Count);
                    for (int a = 0; a < SSs.Count; a++)
                    {
                        IStructFiniteElement s = SSs[a];
                        if (s != null)
                        {
                            mExistData.Add(s.ID);
                            SSGH.Add(new GH_FiniteElem(s));
                        }
                    }
                    DA.SetDataList(0, SSGH);
                    List<GH_Node> nGH = new List<GH_Node>(nodes.Count);
                    for (int a = 0; a < nodes.Count; a++)
                        nGH.Add(new GH_Node(nodes[a]));
                    DA.SetDataList(1, nGH);
                }
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("{6e91b783-c969-4723-b65b-310adbeecc50}"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mGenFE; } }
    }
    /// <summary>
    /// Mesh-to-elements conversion with no tolerance input at all: the tolerance comes from the
    /// document alone.
    /// </summary>
    public class ggFEConvMeshSS2_OBSOLETE : ggGHCompStructureElement
    {
        public ggFEConvMeshSS2_OBSOLETE()
          : base(ggGH.mPref + "MeshConvertFiniteElements", "ggMFE", "Create Structural Finite Elements from mesh")
        {
            Hidden = true;
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override void ClearData()
        {
            for (int a = 0; a < mExistData.Count; a++)
                ggGHUtil.releaseFE(mExistData[a]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Struct 2D Property", GH_ParamAccess.item);//p++
            // Only the property and mesh are registered, so no tolerance or quad option can be
            // given here.
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);//p++
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structure Model Finite Elements", "E", "Structural Model FE", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Structure Model Nodes", "N", "Structural Model Nodes", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo tempObjW = null;
            if (DA.GetData<IGH_Goo>(0, ref tempObjW))
            {
                int iProp = 0;
                if (tempObjW is GH_Struct2dProp)
                    iProp = (tempObjW as GH_Struct2dProp).Value.ID;
                else if (!tempObjW.CastTo<int>(out iProp))
                    return;

                int p = 1;
                GH_Mesh GHM = null;
                if (DA.GetData<GH_Mesh>(p++, ref GHM))
                {
                    List<StructNode> nodes = null;
                    // Starts at 1e-4 and is replaced by the active document's absolute tolerance
                    // whenever a document is open.
                    double dTol = 0.0001;
                    Rhino.RhinoDoc actDoc = Rhino.RhinoDoc.ActiveDoc;
                    if (actDoc != null)
                        dTol = actDoc.ModelAbsoluteTolerance;
                    Mesh mDisc = new Mesh();
                    StructElem.StructFiniteElemAtts att = new StructElem.StructFiniteElemAtts() { mCoincTol = dTol };
                    // The call matches the three-input version: one property in a list, the quad
                    // flag set to true, and null for the optional arguments.
                    List<IStructFiniteElement> SSs = ggGHUtil.MeshGenFE(new List<int>() { iProp }, GHM.Value, att, out nodes, true, null, null, null, out mDisc);
                    List<GH_FiniteElem> SSGH = new List<GH_FiniteElem>(SSs.Count);
                    for (int a = 0; a < SSs.Count; a++)
                    {
                        IStructFiniteElement s = SSs[a];
                        if (s != null)
                        {
                            mExistData.Add(s.ID);
                            SSGH.Add(new GH_FiniteElem(s));
                        }
                    }
                    DA.SetDataList(0, SSGH);
                    List<GH_Node> nGH = new List<GH_Node>(nodes.Count);
                    for (int a = 0; a < nodes.Count; a++)
                        nGH.Add(new GH_Node(nodes[a]));
                    DA.SetDataList(1, nGH);
                }
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("{16ab6cbd-2198-44fa-ba65-9de8142e79c8}"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mGenFE; } }
    }
    /// <summary>
    /// Takes a list of finite elements and outputs orientation planes computed from their IDs by
    /// ggGHUtil.getOrientations.
    /// </summary>
    public class ggElementOrientation : ggGHCompStructureAttributes
    {
        public ggElementOrientation()
          : base(ggGH.mPref + "Element Orientation", "ggEO", "Element Orientations")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Elements", "E", "Elements", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PlaneParam("Orientation Planes", "P", "Orientation Planes");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_FiniteElem> elements = new List<GH_FiniteElem>();
            // The input is read as finite-element wrappers, and nothing is output if the list
            // cannot be read.
            if (DA.GetDataList(0, elements))
            {
                List<int> ids = new List<int>(elements.Count);
                // Only the element IDs are passed on; getOrientations looks the elements up from
                // those IDs.
                for (int a = 0; a < elements.Count; a++)
                    ids.Add(elements[a].Value.ID);
                // Each returned plane is wrapped as it is and output in the order the call returns
                // it.
                List<Plane> planes = ggGHUtil.getOrientations(ids);
                List<GH_Plane> planesGH = new List<GH_Plane>(planes.Count);
                for (int a = 0; a < planes.Count; a++)
                    planesGH.Add(new GH_Plane(planes[a]));
                DA.SetDataList(0, planesGH);
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("{972e4509-f0db-4c60-a719-c1217ae78d55}"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddFE; } }
    }
}
