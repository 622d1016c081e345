/*
 * Four Grasshopper components that create structural finite elements, each handing the work to
 * ggGHUtil and wrapping its results as GH_FiniteElem and GH_Node goo. One builds a single element
 * from a property and up to four nodes or points. Another only packages tolerance, quad correction
 * and lowest node and element IDs into a GH_FiniteElemOptions value that the brep and mesh
 * converters read. Every element-producing component records the IDs of the elements it allocated
 * in mExistData. ClearData releases those IDs through ggGHUtil.releaseFE before the base clears,
 * so the previous solution's elements are freed before new ones are made.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.GHS;
using ZenviNia.Utilities;
using ZenviNia.Serialization;
using System.Linq;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Builds one finite element from a 2D property and three or four corners. Each corner may be
    /// an integer ID, a GH_Node or anything convertible to a point.
    /// </summary>
    public class ggCreateFE : ggGHCompStructureElement
    {
        public ggCreateFE()
            : base(ggGH.mPref + "CreateFiniteElement", "ggFE", "Create Structural Finite Element from points")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>
        /// Releases each element recorded by earlier solutions before emptying the list, then lets
        /// the base class clear its own data.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseFE(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Struct 2D Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node", "N1", "First Node or Point", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node 2", "N2", "Second Node or Point", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node 3", "N3", "Third Node or Point", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node 4", "N4", "Fourth Node or Point", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle", "A", "Axis orientation Angle (Degrees)", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Quad", "Q", "Split non-compliant Quad Elements", GH_ParamAccess.item, true);
            // Indices 4 and 5 are Node 4 and Angle, so a three-node element is allowed while Node
            // 2 and Node 3 stay required; Quad already has a default.
            pManager[5].Optional = pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Structure Model Finite Element", "E", "Structural Model FE", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo obj = null;
            // Without a property input nothing is output and no message is raised.
            if (DA.GetData(0, ref obj))
            {
                // The property resolves to an ID in priority order: a GH_Struct2dProp's ID, then a
                // GH_Integer, then any goo that casts to int. Anything else is an error.
                int structID = 1;
                GH_Struct2dProp tryProp = obj as GH_Struct2dProp;
                if (tryProp != null)
                    structID = tryProp.Value.ID;
                else if (obj is GH_Integer)
                    structID = ((GH_Integer)obj).Value;
                else
                {
                    int num = 0;
                    if (obj.CastTo<int>(out num))
                        structID = num;
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unrecognized Property!");
                        return;
                    }
                }

                // i walks input indices 1 to 6 in order. Because the post-increment runs whether
                // or not GetData succeeds, a missing Node 4 still leaves i at 5 for Angle.
                int i = 1;
                IGH_Goo goo1 = null, goo2 = null, goo3 = null, goo4 = null;
                Point3d p1 = Point3d.Unset, p2 = Point3d.Unset, p3 = Point3d.Unset, p4 = Point3d.Unset;
                // Each slot starts with a different negative ID and an Unset point. A slot given
                // as a point keeps its negative ID, while one given as an ID keeps its Unset
                // point. With no fourth input, allocateFE receives -4 and Point3d.Unset for that
                // corner.
                int nodeStructID = -1, nodeStructID2 = -2, nodeStructID3 = -3, nodeStructID4 = -4;
                // One scratch point is reused for every slot; each successful conversion is copied
                // into p1..p4 before the next overwrites it.
                Point3d point = new Point3d();
                if (DA.GetData(i++, ref goo1))
                {
                    if (goo1 is GH_Integer)
                        nodeStructID = ((GH_Integer)goo1).Value;
                    else if (goo1 is GH_Node)
                        nodeStructID = ((GH_Node)goo1).Value.ID;
                    else
                    {
                        // If a corner is neither an ID, a node nor convertible to a point, the
                        // solve ends silently with no output and no runtime message.
                        if (!GH_Convert.ToPoint3d(goo1, ref point, GH_Conversion.Both))
                            return;
                        p1 = point;
                    }
                    // The reads are nested, so Node 2 and Node 3 are only read once the previous
                    // corner resolved, and the element is only built when at least three corners
                    // were read.
                    if (DA.GetData(i++, ref goo2))
                    {
                        if (goo2 is GH_Integer)
                            nodeStructID2 = ((GH_Integer)goo2).Value;
                        else if (goo2 is GH_Node)
                            nodeStructID2 = ((GH_Node)goo2).Value.ID;
                        else
                        {
                            // Later corners try primary conversion first and fall back to
                            // secondary conversion before giving up.
                            if (!GH_Convert.ToPoint3d_Primary(goo2, ref point))
                            {
                                if (!GH_Convert.ToPoint3d_Secondary(goo2, ref point))
                                    return;
                            }
                            p2 = point;
                        }
                        if (DA.GetData(i++, ref goo3))
                        {
                            if (goo3 is GH_Integer)
                                nodeStructID3 = ((GH_Integer)goo3).Value;
                            else if (goo3 is GH_Node)
                                nodeStructID3 = ((GH_Node)goo3).Value.ID;
                            else
                            {
                                if (!GH_Convert.ToPoint3d_Primary(goo3, ref point))
                                {
                                    if (!GH_Convert.ToPoint3d_Secondary(goo3, ref point))
                                        return;
                                }
                                p3 = point;
                            }
                            if (DA.GetData(i++, ref goo4))
                            {
                                if (goo4 is GH_Integer)
                                    nodeStructID4 = ((GH_Integer)goo4).Value;
                                else if (goo4 is GH_Node)
                                    nodeStructID4 = ((GH_Node)goo4).Value.ID;
                                else
                                {
                                    if (!GH_Convert.ToPoint3d_Primary(goo4, ref point))
                                    {
                                        if (!GH_Convert.ToPoint3d_Secondary(goo4, ref point))
                                            return;
                                    }
                                    p4 = point;
                                }
                            }
                            // An unconnected Angle becomes 0 degrees.
                            GH_Number angle = null;
                            if (!DA.GetData(i++, ref angle))
                                angle = new GH_Number(0.0);
                            // dummy is always false here, so every element made by this component
                            // has mDummy false.
                            GH_Boolean dummy = new GH_Boolean(false);
                            GH_Boolean CompliantQuads = new GH_Boolean(true);
                            // CompliantQuads starts true, so a failed read leaves quad splitting
                            // on.
                            DA.GetData(i++, ref CompliantQuads);
                            IStructFiniteElement newStructElem2 = null;
                            StructElem.StructFiniteElemAtts attributes = new StructElem.StructFiniteElemAtts() { mDummy = dummy.Value };
                            // Besides the returned element, allocateFE may hand back a second
                            // element through newStructElem2. No normal vector is supplied, only
                            // Vector3d.Unset.
                            IStructFiniteElement elem = ggGHUtil.allocateFE(structID,nodeStructID, nodeStructID2, nodeStructID3, nodeStructID4, p1, p2, p3, p4, null, Vector3d.Unset, angle.Value, ref newStructElem2, attributes, CompliantQuads.Value);
                            // A null result gives empty output without a message.
                            if (elem != null)
                            {
                                List<GH_FiniteElem> elements = new List<GH_FiniteElem>();
                                elements.Add(new GH_FiniteElem(elem));
                                // Recording the ID is what lets ClearData release this element on
                                // the next solution.
                                mExistData.Add(elem.ID);
                                // When a second element came back, both are output together and
                                // both IDs are recorded for release.
                                if (newStructElem2 != null)
                                {
                                    elements.Add(new GH_FiniteElem(newStructElem2));
                                    mExistData.Add(newStructElem2.ID);
                                }
                                DA.SetDataList(0, elements);
                            }
                        }
                    }
                }
            }
        }
        public override Guid ComponentGuid { get { return new Guid("{83cab2a7-27d3-4f02-a76c-e804aec6d113}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddFE; } }
    }
    /// <summary>
    /// Emits a FiniteElementOptions value for the brep and mesh converters; it allocates nothing,
    /// so it has no ClearData.
    /// </summary>
    public class ggFEGenOptions : ggGHCompStructureAttributes
    {
        public ggFEGenOptions()
            : base(ggGH.mPref + "FiniteElementGenerationOption", "ggFEO", "Options for generation of Finite Element")
        {
            this.Hidden = true;
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Tolerance", "T", "Tolerance for locating nodes, negative denotes use Rhino Plugin value", GH_ParamAccess.item, -1.0);
            pManager.AddBooleanParameter("Quads", "Q", "Triangulate Quads with warping or aspect ratios, set to False if you wish to ignore, particularly for membrane form finding", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("LowNodeID", "N", "Lowest acceptable id for generated nodes", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("LowElemID", "E", "Lowest acceptable id for generated elements", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Finite Element generation options", "O", "Finite Element generation options", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The initial values are overwritten by the input defaults (-1.0 and true) whenever
            // GetData succeeds; the return values are not checked.
            double mToleranceMetre = 0.0;
            DA.GetData(0, ref mToleranceMetre);
            bool mCorrection = false;
            DA.GetData(1, ref mCorrection);
            int mLowNode = 1;
            int mLowElem = 1;
            DA.GetData(2, ref mLowNode);
            DA.GetData(3, ref mLowElem);
            // Tolerance is stored multiplied by mScaleFromCAD. The converters multiply it by
            // mScaleToCAD and treat a negative stored value as a request for the Rhino document
            // tolerance.
            GH_FiniteElemOptions options = new GH_FiniteElemOptions(new FiniteElementOptions(mCorrection, mToleranceMetre * ZenviNia.GGRhino.GGRhino.mScaleFromCAD, mLowNode, mLowElem));
            DA.SetData(0, options);
        }
        public override Guid ComponentGuid { get { return new Guid("{1eb1192e-ad66-4e8f-87ec-64bbcd90dc82}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mGenFE; } }
    }
    /// <summary>
    /// Meshes a brep with planar faces into elements of one property, near a target edge length and
    /// passing through optional extra points.
    /// </summary>
    public class ggFEMeshBrep : ggGHCompStructureElement
    {
        public ggFEMeshBrep()
            : base(ggGH.mPref + "BrepConvertFiniteElements", "ggBFE", "Create Structural Finite Elements from brep with plane faces")
        {
            this.Hidden = true;
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseFE(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Struct 2D Property", GH_ParamAccess.item);
            pManager.AddBrepParameter("Brep", "B", "Brep with planar faces", GH_ParamAccess.item);
            pManager.AddNumberParameter("Size", "S", "Target Mesh edge length", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "P", "Points to include in mesh", GH_ParamAccess.list);
            pManager.AddGenericParameter("Options", "O", "Finite Element generation Options", GH_ParamAccess.item);
            // Points and Options are optional; Size has no default, so an unconnected Size
            // produces no output.
            pManager[3].Optional = pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structure Model Finite Elements", "E", "Structural Model FE", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Structure Model Nodes", "N", "Structural Model Nodes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;
            GH_Struct2dProp prop = null;
            // Property, brep and size are read in turn, and output happens only when all three
            // succeed.
            if (DA.GetData(0, ref prop))
            {
                double targetSize = 0.0;
                // A default-constructed FiniteElementOptions is used when no options are
                // connected.
                FiniteElementOptions options = new FiniteElementOptions();
                GH_FiniteElemOptions goo = new GH_FiniteElemOptions();
                List<Point3d> pts = new List<Point3d>();
                // i stays 1 and is passed as the third argument of the attributes constructor.
                int i = 1;
                if (DA.GetData(1, ref brep))
                {
                    if (DA.GetData(2, ref targetSize))
                    {
                        DA.GetDataList(3, pts);
                        if (DA.GetData(4, ref goo))
                            options = goo.Value;
                        List<StructNode> newNodes = new List<StructNode>();
                        // A stored tolerance of 0.5 with mScaleToCAD of 1000 gives 500 in model
                        // units.
                        double tolerance = options.mToleranceMetre * ZenviNia.GGRhino.GGRhino.mScaleToCAD;
                        // A negative option (the generator's default of -1) switches to the active
                        // document's absolute tolerance, or 0.0001 when no document is open.
                        if (options.mToleranceMetre < 0)
                        {
                            RhinoDoc doc = RhinoDoc.ActiveDoc;
                            if (doc != null)
                                tolerance = doc.ModelAbsoluteTolerance;
                            else
                                tolerance = 0.0001;
                        }
                        // The lowest element and node IDs from the options and the resolved
                        // tolerance travel to the mesher inside these attributes.
                        StructElem.StructFiniteElemAtts att = new StructElem.StructFiniteElemAtts(options.mLowElem, "", i, Color.Empty, false, options.mLowNode, null, null, tolerance);
                        // MeshFacetedBrep returns the elements and, through newNodes, the nodes it
                        // created; both lists become outputs.
                        List<IStructFiniteElement> structElements = ggGHUtil.MeshFacetedBrep(prop.Value.ID, brep, att, pts,targetSize, out newNodes, true);
                        List<GH_FiniteElem > elements = new List<GH_FiniteElem >(structElements.Count);
                        foreach (IStructFiniteElement elem in structElements)
                        {
                            // Null entries in the returned list are skipped, so the output can be
                            // shorter than structElements.
                            if (elem != null)
                            {
                                mExistData.Add(elem.ID);
                                elements.Add(new GH_FiniteElem (elem));
                            }
                        }
                        DA.SetDataList(0, elements);

                        List<GH_Node> nodes = newNodes.ConvertAll(x => new GH_Node(x));
                        DA.SetDataList(1, nodes);
                    }
                }
            }
        }
        public override Guid ComponentGuid { get { return new Guid("F979F999-3E65-4D1F-BBF4-2F3A9C9BCA00"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mGenFE; } }
    }
    /// <summary>
    /// Converts a mesh into finite elements and nodes, with optional per-element orientation
    /// vectors and rotation angles. It also outputs a mesh marking faces that fail shape checks.
    /// </summary>
    public class ggFEConvMesh : ggGHCompStructureElement
    {
        public ggFEConvMesh()
            : base(ggGH.mPref + "MeshConvertFiniteElements", "ggMFE", "Create Structural Finite Elements from mesh")
        {
            this.Hidden = true;
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        /// <summary>
        /// Same release-then-clear order as the other element components, iterating with foreach.
        /// </summary>
        public override void ClearData()
        {
            foreach (int num in mExistData)
                ggGHUtil.releaseFE(num);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Prop", "P", "Struct 2D Property", GH_ParamAccess.list);
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddVectorParameter("Orientation", "O", "Orientation Vectors for local axis", GH_ParamAccess.list);
            pManager[2].Optional = true;
            // With Angle unconnected the list holds its single default of 0.
            pManager.AddNumberParameter("Angle", "A", "Local axis rotation angle in DEGREES", GH_ParamAccess.list, 0);
            pManager[3].Optional = true;
            pManager.AddGenericParameter("Options", "O", "Finite Element generation Options", GH_ParamAccess.item);
            pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structure Model Finite Elements", "E", "Structural Model FE", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Structure Model Nodes", "N", "Structural Model Nodes", GH_ParamAccess.list);
            pManager.Register_MeshParam("Mesh identifying faces breaching shape checks", "M", "Mesh identifying faces breaching shape checks");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = null;
            List<GH_Struct2dProp> props = new List<GH_Struct2dProp>();
            // Any null property value aborts the solve with an error, even if others are valid,
            // and the same error is raised for an empty list.
            if (DA.GetDataList(0, props))
            {
                List<int> eids = new List<int>(props.Count);
                if (props.Count < 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one valid property must be agggned");
                    return;
                }
                else
                {
                    for (int i = 0; i < props.Count; i++)
                    {
                        if (props[i].Value == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one valid property must be agggned");
                            return;
                        }
                        // eids keeps the property IDs in input order and is passed whole to
                        // MeshGenFE.
                        eids.Add(props[i].Value.ID);
                    }
                }
                // i1 walks input indices 1 to 4 in order; i2 stays 1 and is passed into the
                // attributes.
                int i1 = 1;
                int i2 = 1;
                if (DA.GetData(i1++, ref mesh))
                {
                    List<GH_Vector> orients = new List<GH_Vector>();
                    DA.GetDataList(i1++, orients);
                    // Orientation and angle goo are unwrapped into plain lists; an unconnected
                    // Orientation input yields an empty list.
                    List<Vector3d> o = orients.ConvertAll(x => x.Value);
                    List<GH_Number> angles = new List<GH_Number>();
                    DA.GetDataList(i1++, angles);
                    List<double> a = angles.ConvertAll(x => x.Value);
                    FiniteElementOptions options = new FiniteElementOptions();
                    GH_FiniteElemOptions goo = new GH_FiniteElemOptions();
                    if (DA.GetData(i1++, ref goo))
                        options = goo.Value;
                    List<StructNode> newNodes = new List<StructNode>();
                    Mesh meshIssues = new Mesh();
                    // Same tolerance rule as the brep component: scale the stored metres to model
                    // units, or fall back to the document tolerance, or 0.0001, when the option is
                    // negative.
                    double tolerance = options.mToleranceMetre * ZenviNia.GGRhino.GGRhino.mScaleToCAD;
                    if (options.mToleranceMetre < 0)
                    {
                        RhinoDoc doc = RhinoDoc.ActiveDoc;
                        if (doc != null)
                            tolerance = doc.ModelAbsoluteTolerance;
                        else
                            tolerance = 0.0001;
                    }
                    StructElem.StructFiniteElemAtts att = new StructElem.StructFiniteElemAtts(options.mLowElem, "", i2, Color.Empty, false, options.mLowNode, null, null, tolerance);
                    // options.mCorrection is the flag set by the Quads input of the options
                    // component. MeshGenFE also fills newNodes and meshIssues through out
                    // parameters.
                    List<IStructFiniteElement> structElements = ggGHUtil.MeshGenFE(eids, mesh, att, out newNodes, options.mCorrection, o, a,null, out meshIssues);
                    List<GH_FiniteElem> elements = new List<GH_FiniteElem>(structElements.Count);
                    for (int i = 0; i < structElements.Count; i++)
                    {
                        IStructFiniteElement elem = structElements[i];
                        // Only non-null elements are recorded for release and output.
                        if (elem != null)
                        {
                            mExistData.Add(elem.ID);
                            elements.Add(new GH_FiniteElem (elem));
                        }
                    }
                    DA.SetDataList(0, elements);

                    List<GH_Node> nodes = new List<GH_Node>(newNodes.Count);
                    for (int i = 0; i < newNodes.Count; i++)
                        nodes.Add(new GH_Node(newNodes[i]));
                    DA.SetDataList(1, nodes);
                    // The issues mesh is output only when MeshGenFE returned one; otherwise the
                    // third output stays empty.
                    if (meshIssues != null)
                        DA.SetData(2, new GH_Mesh(meshIssues));
                }
            }
        }
        public override Guid ComponentGuid { get { return new Guid("{b6bd55cb-b1db-4f08-be3d-574fbe698bc8}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mGenFE; } }
    }
}
