/*
 * Builds an edge support from a node restraint's six fixity flags: X, Y, Z translations and XX,
 * YY, ZZ rotations. Each flag is copied into its own RobotSupportDirParams, and
 * ggGHUtil.allocateSupport creates a new Robot support from the six. The new support's ID and the
 * edge indices form the output RobotEdgeSupport. Allocated support IDs are stored in mExistData
 * and released through ggGHUtil.releaseSupport in ClearData.
 */
using ZenviNia.GGRhino;
using ZenviNia.GH.Types;
using ZenviNia.Structure;
using ZenviNia.Structure.Karamba;
using ZenviNia.Structure.ROBOT;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using KarambaCommon;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace ZenviNia.GH.Structure
{
    public class ggCreateEdgeSupportSS_OBSOLETE : ggGHCompStructureAttributes
    {
        public ggCreateEdgeSupportSS_OBSOLETE() : base(ggGH.mPref + "EdgeSupport", "ggEdgeSupport", "Create Edge Support") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The restraint input has no persistent default, so a wire must be connected for the
            // component to solve.
            ggParamNodeRestraint support = new ggParamNodeRestraint();
            pManager.AddParameter(support, "Restraint", "R", "Restraint", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Edge Indices", "E", "Edge Indices for Restraint application, zero to (n-1) edge ", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("EdgeRestraint", "R", "Edge Restraint", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Pre-constructed so goo is not null before GetData overwrites it.
            GH_NodeRestraint goo = new GH_NodeRestraint();
            if (DA.GetData(0, ref goo))
            {
                // Three translational and three rotational direction parameters, one per degree of
                // freedom, each starting at its default.
                RobotSupport.RobotSupportDirParams dir = new RobotSupport.RobotSupportDirParams();
                RobotSupport.RobotSupportDirParams dir2 = new RobotSupport.RobotSupportDirParams();
                RobotSupport.RobotSupportDirParams dir3 = new RobotSupport.RobotSupportDirParams();
                RobotSupport.RobotSupportDirParams rot1 = new RobotSupport.RobotSupportDirParams();
                RobotSupport.RobotSupportDirParams rot2 = new RobotSupport.RobotSupportDirParams();
                RobotSupport.RobotSupportDirParams rot3 = new RobotSupport.RobotSupportDirParams();
                // Each flag maps one to one: X, Y, Z fix the translations and XX, YY, ZZ fix the
                // rotations.
                dir.mDirectionFixed = goo.Value.X;
                dir2.mDirectionFixed = goo.Value.Y;
                dir3.mDirectionFixed = goo.Value.Z;
                rot1.mDirectionFixed = goo.Value.XX;
                rot2.mDirectionFixed = goo.Value.YY;
                rot3.mDirectionFixed = goo.Value.ZZ;

                List<int> indices = new List<int>();
                // Allocation happens only when the index list is read, so a missing indices input
                // creates no support to release.
                if (DA.GetDataList(1, indices))
                {
                    // The arguments 1, "" and Plane.Unset are passed as literals; only the six
                    // direction parameters come from the input.
                    RobotSupport sSupport = ggGHUtil.allocateSupport(1, "", dir, dir2, dir3, rot1, rot2, rot3, Plane.Unset);
                    // Recording the ID lets ClearData release this support on the next recompute.
                    mExistData.Add(sSupport.ID);
                    // The edge support holds the new support's ID, not the support object.
                    DA.SetData(0, new GH_EdgeSupport(new RobotPanel.RobotEdgeSupport(sSupport.ID, indices)));
                }
            }
        }

        /// <summary>
        /// Releases each support allocated in earlier solves via releaseSupport, then clears the
        /// list and calls the base.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseSupport(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        /// <summary>
        /// GUID identifies this component in saved definitions.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{342F4AAA-0956-4AEB-80AE-E1582E42022D}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.NodeRestraint; } }
    }
}
