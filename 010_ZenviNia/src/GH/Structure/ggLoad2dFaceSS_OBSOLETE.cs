/*
 * Hidden Grasshopper component that builds a single face load for 2d elements from a load case, a
 * panel target and a pressure vector. The pressure is rescaled by the stress unit chosen on a
 * ParameterPressure input. The target is either one GH_RobotPanel or a GH_List holding a panel
 * StructList, and both are handed to ggGHUtil.allocateLoad2dFace. IDs of created loads accumulate
 * in mExistData until ClearData passes them to ggGHUtil.clearLoads.
 */
using System;

using Grasshopper.Kernel.Parameters;

using System.Drawing;
using Grasshopper.Kernel;
using System.Windows.Forms;

using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.ROBOT;
using Grasshopper.Kernel.Types;

namespace ZenviNia.GH.Structure
{
    public class ggLoad2dFaceSS_OBSOLETE : ggGHComp
    {
        public ggLoad2dFaceSS_OBSOLETE()
            : base(ggGH.mPref + "Load2dFace", "ggFL", "Create Face Loads for 2d Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load " + ggGH.mLabelLoadCase, ggGH.mLabelLoadCaseAbr, "Load " + ggGH.mLabelLoadCase, GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Panels", "P", "Loaded Panel or list of Panels", GH_ParamAccess.item);
            pManager.AddVectorParameter("Pressure", "P", "Pressure", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Local Axis", "L", "Local Axis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Projected", "P", "Projected Loads", GH_ParamAccess.item, false);
            // The unit input is a ParameterPressure preset to 1 and given the Stress enum names as
            // its choices. It is added last, so SolveInstance reads it at index 5.
            ParameterPressure param = new ParameterPressure();
            param.SetPersistentData(new GH_Integer(1));
            ggGHBasic.setIntParameterWithEnum(param, Enum.GetNames(typeof(ZenviNia.Units.Stress)));
            pManager.AddParameter(param, "Pressure Unit", "U", "Pressure Unit", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Face Loads", "L", "Face Loads", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo ghG = null;
            GH_LoadCase loadcase = null;
            // The load case, panel input and pressure are required, and without any of them the
            // solve returns before anything is allocated.
            if (!DA.GetData(0, ref loadcase))
                return;
            if (DA.GetData(1, ref ghG) == false)
                return;

            GH_Vector Pressure = null;
            if (DA.GetData(2, ref Pressure) == false)
                return;
            GH_Boolean proj = new GH_Boolean(), locAx = new GH_Boolean(false);
            DA.GetData(3, ref locAx);
            DA.GetData(4, ref proj);
            Units.Stress un = Units.Stress.KN_PER_M2;
            int iUnit = 0;
            DA.GetData(5, ref iUnit);
            try
            {
                un = (Units.Stress)iUnit;
            }
            catch (Exception) { }
            double factor = 1;
            // Only a non-zero Stress value changes the scale. The pressure is then divided by
            // GetPressureUnitFactor, so a factor of 1000 turns a Z pressure of -5 into -0.005,
            // while the enum's zero value keeps factor 1.
            if (un != default(Units.Stress))
                factor = 1 / Units.GetPressureUnitFactor(un);

            Rhino.Geometry.Vector3d p = new Rhino.Geometry.Vector3d(Pressure.Value.X * factor, Pressure.Value.Y * factor, Pressure.Value.Z * factor);

            GH_RobotPanel ghP = ghG as GH_RobotPanel;
            if (ghP == null)
            {
                GH_List ghl = ghG as GH_List;
                if (ghl != null)
                {
                    StructList sl = ghl.Value as StructList;
                    // A GH_List that does not wrap a StructList, or wraps one whose type is not
                    // Panel, is rejected here. An input that is neither a panel nor a GH_List is
                    // rejected below.
                    if (sl == null || sl.Type != StructListType.Panel)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Panels not recognized as panels or list of panels!");
                        return;
                    }
                    StructLoad lc = ggGHUtil.allocateLoad2dFace(sl, loadcase.Value as StructLoadCase, locAx.Value, proj.Value, p);
                    DA.SetData(0, new GH_StructLoad(lc));
                    // The ID is kept so the load can be removed through ClearData on the next
                    // recompute.
                    mExistData.Add(lc.ID);
                    return;
                }
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Panels not recognized as panels or list of panels!");
                return;
            }

            StructLoad loadp = ggGHUtil.allocateLoad2dFace(ghP.Value, loadcase.Value as StructLoadCase, locAx.Value, proj.Value, p);
            DA.SetData(0, new GH_StructLoad(loadp));
            mExistData.Add(loadp.ID);
        }

        public override void ClearData()
        {
            // Existing loads are cleared before the base call, and the list is emptied so each ID
            // is cleared only once.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("{4524956d-92a4-4f77-8d34-b55a076029f5}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }
    }
}
