/*
 * Reads six optional boolean fixity flags and outputs them as a StructNodeRestraint wrapped in
 * GH_Constraint. The flags are the translations X, Y, Z and the rotations XX, YY, ZZ.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using ZenviNia.Structure;


#pragma warning disable 1591

namespace ZenviNia.GH.Structure
{
    public class ggConstraint : ggGHCompStructureElement
    {
        public ggConstraint() : base(ggGH.mPref + "RigidLinkConstraint", "ggRLC", "Create Constraint for Rigid Link") { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Restraint", "R", "Restraint Conditions to Apply to a Support", GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Fixed X", "X", "Fixed X Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed Y", "Y", "Fixed Y Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed Z", "Z", "Fixed Z Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed XX", "XX", "Fixed XX Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed YY", "YY", "Fixed YY Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed ZZ", "ZZ", "Fixed ZZ Direction", GH_ParamAccess.item, false);

            // All six inputs are optional and default to false, so an unconnected component gives
            // a restraint with no direction fixed.
            for (int i = 0; i < 6; i++)
                pManager[i].Optional = true;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each local starts false, so a failed read leaves that direction unfixed.
            bool fixedX = false;
            bool fixedY = false;
            bool fixedZ = false;
            bool fixedXX = false;
            bool fixedYY = false;
            bool fixedZZ = false;
            // Each read uses the input index of its direction, 0 to 5.
            DA.GetData(0, ref fixedX);
            DA.GetData(1, ref fixedY);
            DA.GetData(2, ref fixedZ);
            DA.GetData(3, ref fixedXX);
            DA.GetData(4, ref fixedYY);
            DA.GetData(5, ref fixedZZ);
            // The argument order must match input indices 0 to 5: translations first, then
            // rotations. Swapping two arguments would fix the wrong direction.
            StructNodeRestraint restraint = new StructNodeRestraint(fixedX, fixedY, fixedZ, fixedXX, fixedYY, fixedZZ);
            DA.SetData(0, new GH_Constraint(restraint));
        }
        /// <summary>
        /// Baking is disabled, so the component offers no bake action.
        /// </summary>
        public override bool IsBakeCapable { get { return false; } }
        public override Guid ComponentGuid { get { return new Guid("6affacac-72f6-4a1b-b5b9-38646815af79"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mNodeRestraint; } }
    }
}
