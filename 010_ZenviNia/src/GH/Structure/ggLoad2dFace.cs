/*
 * Grasshopper component that turns a load case, a panel or panel list, and a pressure vector into
 * one face load for 2d elements. SolveInstance reads the inputs, rescales the pressure by the
 * chosen stress unit, then hands the panel target to ggGHUtil.allocateLoad2dFace and emits the
 * wrapped result. Each created load's ID is kept in mExistData so that ClearData can pass the IDs
 * to ggGHUtil.clearLoads before the next solution.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.ROBOT;
using Grasshopper.Kernel.Types;

namespace ZenviNia.GH.Structure
{
    public class ggLoad2dFace : ggGHComp
    {
        public ggLoad2dFace()
            : base(ggGH.mPref + "Load2dFace", "ggFL", "Create Face Loads for 2d Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load" + ggLoadCase.mName, ggLoadCase.mAbrev, "Load " + ggLoadCase.mName, GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Panels", "P", "Loaded Panel or list of Panels", GH_ParamAccess.item);
            pManager.AddVectorParameter("Pressure", "P", "Pressure", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Local Axis", "L", "Local Axis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Projected", "P", "Projected Loads", GH_ParamAccess.item, false);
            // The Stress enum names drive both the units description and the integer parameter's
            // choices, so the integer the user picks is read back as a Stress value in
            // SolveInstance.
            string[] names = Enum.GetNames(typeof(ZenviNia.Units.Stress));
            pManager.AddIntegerParameter("Units", "U", "Units " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, 1);
            // Index 5 is the units integer added on the previous line, and the cast expects
            // AddIntegerParameter to have produced a Param_Integer.
            ggGHBasic.setIntParameterWithEnum(pManager[5] as Grasshopper.Kernel.Parameters.Param_Integer, names);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Face Loads", "L", "Face Loads", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo ghG = null;
            GH_LoadCase loadcase = null;
            // A missing load case, panel input or pressure ends the solve with no output, while
            // the two booleans and the unit fall back to their registered defaults.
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
            // default(Units.Stress) is the enum's zero value, and for it the pressure is left
            // unscaled. Any other unit divides by GetPressureUnitFactor, so if that returned 1000,
            // a pressure of (0,0,-5) would become (0,0,-0.005).
            if (un != default(Units.Stress))
                factor = 1 / Units.GetPressureUnitFactor(un);

            Rhino.Geometry.Vector3d p = new Rhino.Geometry.Vector3d(Pressure.Value.X * factor, Pressure.Value.Y * factor, Pressure.Value.Z * factor);

            // A single panel goes straight to allocation below. Otherwise the input must be a
            // GH_List wrapping a StructList whose Type is Panel, and anything else raises the same
            // error.
            GH_RobotPanel ghP = ghG as GH_RobotPanel;
            if (ghP == null)
            {
                GH_List ghl = ghG as GH_List;
                if (ghl != null)
                {
                    StructList sl = ghl.Value as StructList;
                    if (sl != null)
                    {
                        if (sl.Type != StructListType.Panel)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Panels not recognized as panels or list of panels!");
                            return;
                        }
                        StructLoad lc = ggGHUtil.allocateLoad2dFace(sl, loadcase.Value as StructLoadCase, locAx.Value, proj.Value, p);
                        DA.SetData(0, new GH_StructLoad(lc));
                        // Recording the ID lets ClearData hand this load to ggGHUtil.clearLoads
                        // when the component recomputes.
                        mExistData.Add(lc.ID);
                        return;
                    }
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
            // Loads from earlier solutions are cleared first, then the ID list is emptied so the
            // same IDs are not passed again.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("{FF4C3A6B-2519-44DF-9B21-E94AC962F99E}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }
    }
}
