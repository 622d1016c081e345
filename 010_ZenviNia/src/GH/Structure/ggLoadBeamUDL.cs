/*
 * Grasshopper component that creates one uniform distributed load on a curve element or on a
 * StructList of elements. SolveInstance scales the force vector by the chosen force-per-length
 * unit and sends it, with the projected and local-axis flags, to ggGHUtil.allocateLoadBeamUDL.
 * Each created load's ID is added to mExistData, which ClearData passes to ggGHUtil.clearLoads and
 * then empties.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel.Parameters;

using System.Drawing;
using Grasshopper.Kernel;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    public class ggLoadBeamUDL : ggGHComp
    {
        public ggLoadBeamUDL()
            : base(ggGH.mPref + "LoadCrvUDL", "ggCUDL", "Create Uniform Distributed Loads for Curve Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Elements", "E", "Loaded Element or List of Elements", GH_ParamAccess.item);
            pManager.AddVectorParameter("Force", "F", "Force", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Projected", "P", "Projected Loads", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Local Axis", "A", "Local Axis", GH_ParamAccess.item, false);

            ParameterForcePerLength param = new ParameterForcePerLength();
            // The unit input defaults to 5 when the active Rhino document is imperial and to 1
            // otherwise. The ForcePerLength names become its choices, so the stored integer maps
            // back to that enum in SolveInstance.
            param.SetPersistentData(new GH_Integer(isActiveRhinoImperial() ? 5 : 1));
            ggGHBasic.setIntParameterWithEnum(param, Enum.GetNames(typeof(ZenviNia.Units.ForcePerLength)));
            pManager.AddParameter(param, "Load Units", "U", "Load Unit", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Curve Element Uniform Loads", "L", "Curve Element Uniform Loads", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo ghG = null;
            GH_LoadCase loadcase = null;
            // The load case and the loaded target must be present, or the solve stops with no
            // output.
            if (!DA.GetData(0, ref loadcase))
                return;
            if (DA.GetData(1, ref ghG) == false)
                return;

            GH_Vector Force = null;
            DA.GetData(2, ref Force);
            GH_Boolean proj = null, locAx = null;
            DA.GetData(3, ref proj);
            DA.GetData(4, ref locAx);

            // iUnit starts at the integer value of KN_M, so the unit stays KN_M if input 5
            // supplies nothing.
            Units.ForcePerLength un = Units.ForcePerLength.KN_M;
            int iUnit = (int)Units.ForcePerLength.KN_M;
            if (DA.GetData(5, ref iUnit))
            {
                try
                {
                    un = (Units.ForcePerLength)iUnit;
                }
                catch (Exception) { }
            }
            double factor = 1;
            // Any unit other than the enum's zero value multiplies each component by
            // getForcePerLengthUnitFactor. With a factor of 2, a force of (0,0,-4) becomes
            // (0,0,-8).
            if( un != default(Units.ForcePerLength))
                factor = Units.getForcePerLengthUnitFactor(un);
            Vector3d force = new Vector3d(factor * Force.Value.X, factor * Force.Value.Y, factor * Force.Value.Z);

            // A StructList target must hold elements, and a GH_List without a StructList is tried
            // as a beam next.
            GH_List ghl = ghG as GH_List;
            if (ghl != null)
            {
                StructList sl = ghl.Value as StructList;
                if (sl != null)
                {
                    if (sl.Type != StructListType.Element)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "List must comprise of elements");
                        return;
                    }
                    StructLoad lc = ggGHUtil.allocateLoadBeamUDL(sl, loadcase.Value as StructLoadCase, locAx.Value, proj.Value, force);
                    mExistData.Add(lc.ID);
                    GH_StructLoad sh = new GH_StructLoad(lc);
                    DA.SetData(0, sh);
                    return;
                }
            }
            // Only a valid GH_Beam gets a load. An invalid beam or any other input ends at the
            // error message below.
            GH_Beam ghb = ghG as GH_Beam;
            if (ghb != null)
            {
                if (ghb.IsValid)
                {
                    StructLoad lc = ggGHUtil.allocateLoadBeamUDL(ghb.Value, loadcase.Value as StructLoadCase, locAx.Value, proj.Value, force);
                    GH_StructLoad sh = new GH_StructLoad(lc);
                    // Storing the ID lets ClearData remove this load when the component
                    // recomputes.
                    mExistData.Add(lc.ID);
                    DA.SetData(0, sh);
                    return;
                }
            }
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input E  must be of type Element List or Element");
        }

        public override void ClearData()
        {
            // The recorded loads are cleared before the base call, and the list is then emptied so
            // the same IDs are not cleared twice.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("{f117f63f-4f43-432b-8deb-aebf8faf3bfd}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }
    }
}
