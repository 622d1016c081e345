/*
 * Hidden Grasshopper component that turns six optional boolean fixity flags, three for
 * translations and three for rotations, into a StructNodeRestraint wrapped as GH_NodeRestraint.
 * Every flag defaults to false, so an unwired component yields a fully free restraint. Nothing is
 * registered with a shared store, so the component keeps no IDs to release.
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

namespace ZenviNia.GH.Structure
{
    public class ggNodeRestraint_OBSOLETE : ggGHCompStructureAttributes
    {
        public ggNodeRestraint_OBSOLETE()
            : base(ggGH.mPref + "SupportRestraint", "ggSFC", "Create Fixed Restraint Conditions to Apply to Support Conditions")
        {
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Restraint", "R", "Restraint Conditions to Apply to a Support", GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Fixed X", "X", "Fixed X Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed Y", "Y", "Fixed Y Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed Z", "Z", "Fixed Z Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed XX", "XX", "Fixed XX Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed YY", "YY", "Fixed YY Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Fixed ZZ", "ZZ", "Fixed ZZ Direction", GH_ParamAccess.item, false);
            // Every input, including those with defaults, is marked optional, so missing data
            // never blocks the solve.
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These local defaults repeat the parameter defaults and cover any read that fails.
            bool restrainDx = false, restrainDy = false, restrainDz = false, restrainRx = false, restrainRy = false, restrainRz = false;
            // The read order must match the registration order: indices 0 to 5 are X, Y, Z, XX, YY
            // and ZZ, and the constructor takes them in the same order.
            DA.GetData(0, ref restrainDx); DA.GetData(1, ref restrainDy); DA.GetData(2, ref restrainDz); DA.GetData(3, ref restrainRx); DA.GetData(4, ref restrainRy); DA.GetData(5, ref restrainRz);
            StructNodeRestraint nr = new StructNodeRestraint(restrainDx, restrainDy, restrainDz, restrainRx, restrainRy, restrainRz);
            // A new restraint object is built on every solve and is not recorded anywhere.
            DA.SetData(0, new GH_NodeRestraint(nr));
        }
        public override bool IsBakeCapable => false;
        public override Guid ComponentGuid => new Guid("{5ebaa427-abcd-424d-959c-08d35ec082da}");

        protected override System.Drawing.Bitmap Icon => ggGH.mNodeRestraint;
    }

}
