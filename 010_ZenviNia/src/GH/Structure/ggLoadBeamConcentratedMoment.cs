/*
 * Grasshopper component that creates one concentrated moment load on a beam, or on a list of
 * elements, in a given load case. SolveInstance gathers the inputs, rescales the moment by its
 * unit and the position by the model scale, then calls ggGHUtil.allocateLoadBeamPointMoment and
 * outputs the wrapped load. Each new load's ID is kept in mExistData, so that ClearData can delete
 * these loads before the component recomputes.
 */
using System;
using System.Collections.Generic;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ggRhinoRobot;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLists;
using ZenviNia.GGRhino;
using ZenviNia.Properties;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Grasshopper Component Load Beam Concentrated Moment
    /// </summary>
    public class ggLoadBeamConcentratedMoment : ggGHComp
    {
        public ggLoadBeamConcentratedMoment() : base(ggGH.mPref + "LoadCrvCM", "ggCCM", "Create Concentrated Moment Load for Curve Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Elements", "E", "Loaded Element or List of Elements", GH_ParamAccess.item);
            pManager.AddVectorParameter("Moment", "M", "Moment", GH_ParamAccess.item);
            pManager.AddNumberParameter("Position", "P", "Position on beam, either positive absolute length or ratio (negative magnitude)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Local Axis", "A", "Local Axis", GH_ParamAccess.item, false);
            string[] units = Enum.GetNames(typeof(Units.Moment));
            pManager.AddIntegerParameter("Units", "U", "Units " + ggGHBasic.summarizeEnum(units), GH_ParamAccess.item, (int)Units.Moment.kN_m);
            // pManager[5] refers to the Units input registered just above. Reordering the inputs
            // would attach the enum names to another parameter.
            ggGHBasic.setIntParameterWithEnum(pManager[5] as Grasshopper.Kernel.Parameters.Param_Integer, units);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("CurveElementConcentratedLoad", "L", "Curve Element Concentrated Load", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo q0 = null;
            GH_LoadCase lc = null;
            // Without a load case or an element input, nothing is output and no message is raised.
            if (!DA.GetData(0, ref lc))
                return;
            if (!DA.GetData(1, ref q0))
                return;
            // When input M supplies nothing, the moment stays the unit Z vector.
            Vector3d M = Vector3d.ZAxis;
            DA.GetData(2, ref M);
            bool local = false;
            double pos = 0;
            DA.GetData(3, ref pos);
            DA.GetData(4, ref local);
            Units.Moment ustart = Units.Moment.kN_m;
            int u = 0;
            if (DA.GetData(5, ref u))
            {
                try
                {
                    ustart = (Units.Moment)u;
                }
                catch (Exception) { }
            }
            double usf = 1;
            // The moment is divided by the selected unit's factor. The enum's zero value leaves
            // usf at 1. With a factor of f, a moment of (0,0,6) becomes (0,0,6/f).
            if (ustart != default(Units.Moment))
                usf = 1 / Units.getMomentUnitFactor(ustart);
            if (q0 is GH_List)
            {
                // If the wrapper does not hold a StructList, this is null and control falls
                // through to the beam check, ending in the type error.
                StructList fArr0 = ((q0 as GH_List).Value as StructList);
                if (fArr0 != null)
                {
                    if (fArr0.Type != StructListType.Element)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "List must comprise of elements");
                        return;
                    }
                    // A single load covers every element in the list. A positive P is an absolute
                    // length scaled by mScaleFromCAD, while zero or a negative P is passed as a
                    // ratio. If the scale were 0.001, P=1200 would give 1.2.
                    ZenviNia.Structure.StructLoads.StructLoad l = ggGHUtil.allocateLoadBeamPointMoment(fArr0, lc.Value as ZenviNia.Structure.StructLoads.StructLoadCase, local, pos > 0 ? pos * ZenviNia.GGRhino.GGRhino.mScaleFromCAD : pos, M * usf);
                    mExistData.Add(l.ID);
                    GH_StructLoad a = new GH_StructLoad(l);
                    DA.SetData(0, a);
                    return;
                }
            }
            if (q0 is GH_Beam)
            {
                if ((q0 as GH_Beam).IsValid)
                {
                    ZenviNia.Structure.StructLoads.StructLoad l = ggGHUtil.allocateLoadBeamPointMoment((q0 as GH_Beam).Value, lc.Value as ZenviNia.Structure.StructLoads.StructLoadCase, local, pos > 0 ? pos * ZenviNia.GGRhino.GGRhino.mScaleFromCAD : pos, M * usf);
                    GH_StructLoad a = new GH_StructLoad(l);
                    // Storing the ID lets ClearData remove this load on the next reset.
                    mExistData.Add(l.ID);
                    DA.SetData(0, a);
                    return;
                }
            }
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input E  must be of type Element List or Element");
        }
        public override void ClearData()
        {
            // clearLoads reads the IDs before mExistData is emptied. Reversing the order would
            // remove nothing.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// This GUID identifies the component in saved Grasshopper files and must not change.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{3E967163-290F-4376-B7B6-82297CF1F996}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Resources.TributoryLoad; } }
    }
}
