/*
 * Grasshopper component that creates one patch load on a curve element or a list of elements,
 * running from position 1 to position 2 with a load vector at each end. SolveInstance converts
 * positive positions from Rhino document units by GGRhino.mScaleFromCAD, scales both vectors by
 * the chosen force-per-length unit, and passes everything to ggGHUtil.allocateLoadBeamPatch.
 * Created load IDs are stored in mExistData, and ClearData hands them to ggGHUtil.clearLoads
 * before the component recomputes.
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
using ZenviNia.Structure.StructData;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.Elements;
using ZenviNia.GGRhino;

namespace ZenviNia.GH.Structure
{
    public class ggLoadBeamPatch : ggGHComp
    {
        public ggLoadBeamPatch()
            : base(ggGH.mPref + "LoadCrvPatch", "ggCP", "Create Patch Loads for Curve Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Elements", "E", "Loaded Element or List of Elements", GH_ParamAccess.item);
            // Position inputs follow the sign rule in their descriptions. Pos1 defaults to 0 and
            // Pos2 defaults to -1.
            pManager.AddNumberParameter("Pos1", "A", "Position 1, -ve propotional, +ve distance from start rhino document units", GH_ParamAccess.item, 0);
            pManager.AddVectorParameter("Load1", "L", "Loading Vector at position 1", GH_ParamAccess.item);
            pManager.AddNumberParameter("Pos2", "B", "Position 2, -ve propotional, +ve distance from start rhino document units", GH_ParamAccess.item, -1);
            pManager.AddVectorParameter("Load2", "L", "Loading Vector at position 2, defaults to load at 1", GH_ParamAccess.item);
            // Load2 is optional, and when it is absent SolveInstance reuses Load1, giving equal
            // loads at both ends.
            pManager[5].Optional = true;
            pManager.AddBooleanParameter("Projected", "P", "Projected Loads", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Local Axis", "A", "Local Axis", GH_ParamAccess.item, false);

            // The unit input is preset to 1 and lists the ForcePerLength names, so the integer it
            // carries is read back as a ForcePerLength value.
            ParameterForcePerLength param = new ParameterForcePerLength();
            param.SetPersistentData(new GH_Integer(1));
            ggGHBasic.setIntParameterWithEnum(param, Enum.GetNames(typeof(ZenviNia.Units.ForcePerLength)));
            pManager.AddParameter(param, "Load Units", "U", "Load Unit", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Curve Element Patch Loads", "L", "Curve Element Patch Loads", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo ghG = null;
            GH_LoadCase loadcase = null;
            if (!DA.GetData(0, ref loadcase))
                return;
            if (DA.GetData(1, ref ghG) == false)
                return;
            double pos1 = 0, pos2 = -1;
            if (DA.GetData(2, ref pos1) == false)
                return;
            DA.GetData(4, ref pos2);
            GH_Vector v1 = new GH_Vector(), v2 = new GH_Vector();
            if (DA.GetData(3, ref v1) == false)
                return;
            // Load2 starts as a copy of Load1 and is overwritten only if input 5 supplies a
            // vector.
            v2 = new GH_Vector(v1.Value);
            DA.GetData(5, ref v2);

            // k walks the remaining inputs in registration order: 6 is Projected, 7 is Local Axis
            // and 8 is the unit.
            int k = 6;
            int iUnit = 0;
            bool proj = false, locAx = false;
            DA.GetData(k++, ref proj);
            DA.GetData(k++, ref locAx);
            Units.ForcePerLength un = Units.ForcePerLength.KN_M;
            if (DA.GetData(k++, ref iUnit))
            {
                try
                {
                    un = (Units.ForcePerLength)iUnit;
                }
                catch (Exception) { }
            }
            double factor = 1, scale = GGRhino.GGRhino.mScaleFromCAD;
            // For any unit other than the enum's zero value, both vectors are multiplied by
            // getForcePerLengthUnitFactor. For example, a factor of 2 turns a load of (0,0,-3)
            // into (0,0,-6).
            if( un != default(Units.ForcePerLength))
                factor = Units.getForcePerLengthUnitFactor(un);
            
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
                    // Only positive positions are scaled. With mScaleFromCAD at 0.001, Pos1 = 2500
                    // becomes 2.5, while Pos2 = -1 and a position of 0 pass through unchanged.
                    StructLoad lc = ggGHUtil.allocateLoadBeamPatch(sl, loadcase.Value as StructLoadCase, locAx, pos1 > 0 ? scale * pos1 : pos1, factor * v1.Value, pos2 > 0 ? scale * pos2 : pos2, factor * v2.Value, proj);
                    mExistData.Add(lc.ID);
                    DA.SetData(0, new GH_StructLoad(lc));
                    return;
                }
            }
            // A GH_List that does not wrap a StructList falls through to this check. An invalid
            // beam or any other input reaches the error below.
            GH_Beam ghb = ghG as GH_Beam;
            if (ghb != null)
            {
                if (ghb.IsValid)
                {
                    StructLoad lc = ggGHUtil.allocateLoadBeamPatch(ghb.Value, loadcase.Value as StructLoadCase, locAx, pos1 > 0 ? scale * pos1 : pos1, factor * v1.Value, pos2 > 0 ? scale * pos2 : pos2, factor * v2.Value, proj);
                    GH_StructLoad sh = new GH_StructLoad(lc);
                    mExistData.Add(lc.ID);
                    DA.SetData(0, sh);
                    return;
                }
            }
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input E  must be of type Element List or Element");
        }

        public override void ClearData()
        {
            // Previously created loads are removed and their IDs forgotten before the base class
            // clears its own data.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("{5AE6756A-6AE5-423E-9968-7C5D4BC60DD0}"); } }
    }
}
