/*
 * Hidden Grasshopper component that builds a Robot support from an optional label, an optional
 * restraint and six spring stiffnesses. For each direction (X, Y, Z, XX, YY and ZZ) it fills a
 * RobotSupportDirParams with the restraint's fixity flag and the scaled stiffness, then allocates
 * the support through ggGHUtil.allocateSupport. The support's ID is kept in mExistData, so
 * ClearData releases it before the next solution.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Display;
using ZenviNia.Structure;
using Robot = ZenviNia.Structure.ROBOT;

namespace ZenviNia.GH.Structure
{
    public class ggROBOTNodeSupportElastic_OBSOLETE : ggGHCompStructureAttributes
    {
        public ggROBOTNodeSupportElastic_OBSOLETE()
            : base(ggGH.mPref + "SupportElastic", "ggSE", "Create Elastic Support for Nodal, Linear or Planar Element")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Optional Support Label", GH_ParamAccess.item);
            // Only the restraint is marked optional; the stiffness inputs fall back to their
            // defaults of 0.
            pManager.AddGenericParameter("Restraint", "R", "Support Restraint Condition. Restraint Fixity takes Precedence. Default is all Free", GH_ParamAccess.item);
            pManager.AddNumberParameter("Support X", "X", "Support X Direction kN/m", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support Y", "Y", "Support Y Direction kN/m", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support Z", "Z", "Support Z Direction kN/m", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support XX", "XX", "Support XX Direction kNm/deg", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support YY", "YY", "Support YY Direction kNm/deg", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support ZZ", "ZZ", "Support ZZ Direction kNm/deg", GH_ParamAccess.item, 0);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "S", "Nodal, Linear or Planar Support", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double springX = 0, springY = 0, springZ = 0, springXX = 0, springYY = 0, springZZ = 0;
            string name = "";
            // Without a restraint input, this all-false restraint leaves every direction free.
            GH_NodeRestraint restraint = new GH_NodeRestraint(); StructNodeRestraint nr = new StructNodeRestraint(false, false, false, false, false, false);
            Robot.RobotSupport.RobotSupportDirParams sdx = new Robot.RobotSupport.RobotSupportDirParams(), sdy = new Robot.RobotSupport.RobotSupportDirParams(), sdz = new Robot.RobotSupport.RobotSupportDirParams()
                , sdxx = new Robot.RobotSupport.RobotSupportDirParams(), sdyy = new Robot.RobotSupport.RobotSupportDirParams(), sdzz = new Robot.RobotSupport.RobotSupportDirParams();
            DA.GetData(0, ref name);
            if(DA.GetData(1, ref restraint))
                nr = restraint.Value;
            // Translational stiffness is multiplied by 1000 (kN/m to N/m) and rotational stiffness
            // by 180000/π (kNm/deg to Nm/rad); for example, 2 kNm/deg becomes about 114591.6.
            double forcedisp = 1000, moment = 180000 / Math.PI;
            // The fixity flags are copied direction by direction, and the stiffness below is still
            // set for directions that are fixed.
            sdx.mDirectionFixed = nr.X;
            sdy.mDirectionFixed = nr.Y;
            sdz.mDirectionFixed = nr.Z;
            sdxx.mDirectionFixed = nr.XX;
            sdyy.mDirectionFixed = nr.YY;
            sdzz.mDirectionFixed = nr.ZZ;
            // Each index is read and stored right away, following the registration order 2 to 7
            // for X to ZZ.
            DA.GetData(2, ref springX);
            sdx.mElasticStiffness = springX * forcedisp;
            DA.GetData(3, ref springY);
            sdy.mElasticStiffness = springY * forcedisp;
            DA.GetData(4, ref springZ);
            sdz.mElasticStiffness = springZ * forcedisp;
            DA.GetData(5, ref springXX);
            sdxx.mElasticStiffness = springXX * moment;
            DA.GetData(6, ref springYY);
            sdyy.mElasticStiffness = springYY * moment;
            DA.GetData(7, ref springZZ);
            sdzz.mElasticStiffness = springZZ * moment;
            // The support is allocated with the argument 1, the label, the six direction records
            // in X to ZZ order, and Plane.Unset.
            Robot.RobotSupport support = ggGHUtil.allocateSupport(1, name, sdx, sdy, sdz, sdxx, sdyy, sdzz, Plane.Unset);
            // Recording the ID lets ClearData release this support when the component is
            // recomputed.
            mExistData.Add(support.ID);
            DA.SetData(0, new GH_Support(support));
        }
        /// <summary>
        /// Releases every support allocated by earlier solves and empties the list before the base
        /// clear.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseSupport(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        public override bool IsBakeCapable => false;
        public override Guid ComponentGuid => new Guid("{AC59D6A5-B3A5-41AD-82AB-C48E2FDDF0C7}");

        protected override System.Drawing.Bitmap Icon => ggGH.mNodeSupport;


    }

}
