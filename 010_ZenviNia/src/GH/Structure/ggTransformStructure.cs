/*
 * Applies a Grasshopper transform to a single structural beam or node and outputs the resulting
 * beam or node. SolveInstance reads the transform, the object and the lowest acceptable element
 * and node IDs, then calls ggGHUtil.TransformBeam or ggGHUtil.TransformNode with a tolerance taken
 * from the active Rhino document. Beam IDs go into this class's own mExistElements list, which
 * ClearData releases through ggGHUtil.releaseElement; node IDs go into the inherited mExistData.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ZenviNia.GGRhino;


namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Class providing Grasshopper Component functionality for ggTransformStructure
    /// </summary>
    public class ggTransformStructure : ggGHCompStructureElement
    {
        /// <summary>
        /// IDs of beams produced by SolveInstance, released as elements in ClearData.
        /// </summary>
        private List<int> mExistElements = new List<int>();
        /// <summary>Default Constructor</summary>
        public ggTransformStructure()
          : base(ggGH.mPref+"Transform Structure", "ggTransform", "Transform Structure") { }

        /// <summary>Exposure level of this component</summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        /// <summary>Cleanup code once complete</summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistElements.Count; i++)
                ggGHUtil.releaseElement(mExistElements[i]);
            mExistElements.Clear();
            base.ClearData();
        }
        /// <summary>Registers all the input parameters for this component. for code clarity</summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transform", "T", "Transform to be applied to Structure", GH_ParamAccess.item);
            pManager.AddGenericParameter("Structure", "S", "Structure", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Element ID", "E", "Lowest acceptable Element ID", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Node ID", "N", "Lowest acceptable Node ID", GH_ParamAccess.item, 1);
        }

        /// <summary>Registers all the output parameters for this component. for code clarity</summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Transformed Structure", "S", "Transformed Structure", GH_ParamAccess.item);
        }
        /// <summary>Function body for this component</summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Transform ght = null;

            // level is always 0 here and is only passed to TransformBeam.
            int elemID = 1, nodeID = 1, level = 0;
            // Fallback tolerance when no Rhino document is active; otherwise the document's
            // absolute tolerance is scaled by mScaleFromCAD, e.g. 0.001 times that factor.
            double tol = 0.0001;
            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            if (doc != null)
                tol = doc.ModelAbsoluteTolerance * ZenviNia.GGRhino.GGRhino.mScaleFromCAD;
            if (DA.GetData(0, ref ght))
            {
                // Both ID inputs default to 1, so a missing or failed read leaves 1.
                DA.GetData(2, ref elemID);
                DA.GetData(3, ref nodeID);
                IGH_GeometricGoo ggo = null;
                if (DA.GetData(1, ref ggo))
                {
                    // A beam is tried first, then a node; any other geometric goo produces no
                    // output.
                    GH_Beam gb = ggo as GH_Beam;
                    if (gb != null)
                    {
                        // The beam is passed by its ID, while a node is passed as its value.
                        global::ZenviNia.Structure.Elements.IStructBeam beam = ggGHUtil.TransformBeam(gb.Value.ID, elemID, nodeID, level, ght.Value, tol);
                        // A null result yields no output and nothing to release.
                        if (beam != null)
                        {
                            DA.SetData(0, new GH_Beam(beam));
                            mExistElements.Add(beam.ID);
                        }
                    }
                    else
                    {
                        GH_Node gn = ggo as GH_Node;
                        if (gn != null)
                        {
                            global::ZenviNia.Structure.StructNode newNode = ggGHUtil.TransformNode(gn.Value, nodeID, ght.Value, tol);
                            DA.SetData(0, new GH_Node(newNode));
                            // Node IDs go into the inherited mExistData rather than
                            // mExistElements.
                            mExistData.Add(newNode.ID);
                        }
                    }
                }
            }
        }

        /// <summary>Unique identifier for the component.</summary>
        public override Guid ComponentGuid { get { return new Guid("{8B62576C-6C60-48cb-A8B8-FEF0F078EB87}"); } }
        /// <summary>Provides an Icon for the component.</summary>
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.rhRotate; } }
    }
}
