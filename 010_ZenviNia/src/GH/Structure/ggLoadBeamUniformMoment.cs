/*
 * Grasshopper component that turns a load case, a curve element or a list of 1d elements, and a
 * moment vector into one uniform distributed moment load. SolveInstance reads the inputs and
 * converts the moment from the chosen unit. It then tries the list path before the single-beam
 * path, and both paths hand the work to ggGHUtil.allocateLoadBeamUniformMoment. Each created
 * load's ID is kept in mExistData so that ClearData can remove those loads through
 * ggGHUtil.clearLoads before the next solution creates new ones.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.GGRhino;
using StructLoads = ZenviNia.Structure.StructLoads;
using StructLists = ZenviNia.Structure.StructLists;

namespace ZenviNia.GH.Structure
{
    public class ggLoadBeamUniformMoment : ggGHComp
    {
        public ggLoadBeamUniformMoment() : base(ggGH.mPref + "LoadCrvUDM", "ggCUDM", "Create Uniform Distributed Moment Loads for Curve Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Elements", "E", "Loaded Element or List of Elements", GH_ParamAccess.item);
            pManager.AddVectorParameter("Moment", "M", "Moment", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Projected", "P", "Projected Loads", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Local Axis", "A", "Local Axis", GH_ParamAccess.item, false);
            string[] names = Enum.GetNames(typeof(Units.MomentPerLength));
            pManager.AddIntegerParameter("Units", "U", "Units for Force " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, 2);
            // Passes the enum names to the Units parameter at index 5, the one registered on the
            // line above; this index has to change if inputs are added or reordered before it.
            ggGHBasic.setIntParameterWithEnum(pManager[5] as Param_Integer, names);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Curve Element Uniform Loads", "L", "Curve Element Uniform Loads", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo structGoo = null;
            GH_LoadCase lc = null;
            // Nothing is produced unless both the load case (input 0) and the element input (input
            // 1) supply data; the remaining inputs are read only after both succeed.
            if (DA.GetData(0, ref lc))
                if (DA.GetData(1, ref structGoo))
                {
                    GH_Vector v = null;
                    DA.GetData(2, ref v);
                    GH_Boolean bProj = null;
                    GH_Boolean bLocal = null;
                    DA.GetData(3, ref bProj);
                    DA.GetData(4, ref bLocal);
                    // This value is used only when input 5 gives no value; the input's registered
                    // default is 2.
                    Units.MomentPerLength u = Units.MomentPerLength.NEWTON_METRE_PER_METRE;
                    int i = 0;
                    if (DA.GetData(5, ref i))
                    {
                        try { u = (Units.MomentPerLength)i; }
                        catch (Exception) { }
                    }
                    // The enum member with value 0 is treated as the base unit and left unscaled;
                    // any other unit divides the moment by its factor. For example, a unit factor
                    // of 1000 turns a moment component of 5 into 0.005.
                    double factor = u == default(Units.MomentPerLength) ? 1 : 1.0 / Units.getMomentPerLengthUnitFactor(u);
                    Vector3d moment = new Vector3d(factor * v.Value.X, factor * v.Value.Y, factor * v.Value.Z);
                    // A GH_List whose value is a StructList is tried first; a GH_List holding
                    // anything else falls through to the beam test below.
                    GH_List gList = structGoo as GH_List;
                    if (gList != null)
                    {
                        StructLists.StructList sl = gList.Value as StructLists.StructList;
                        if (sl != null)
                        {
                            // Only lists of 1d elements can carry this load; any other list type
                            // stops with an error and no output.
                            if (sl.Type != StructLists.StructListType.Elements1d)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "List must comprise of elements");
                                return;
                            }
                            StructLoads.StructLoad sta = ggGHUtil.allocateLoadBeamUniformMoment(sl, lc.Value as StructLoads.StructLoadCase, bLocal.Value, bProj.Value, moment);
                            // Recording the ID lets ClearData delete this load when the component
                            // recomputes.
                            mExistData.Add(sta.ID);
                            GH_StructLoad sa = new GH_StructLoad(sta);
                            DA.SetData(0, sa);
                            return;
                        }
                    }
                    // Single element path: only a valid GH_Beam is accepted, and an invalid one
                    // falls through to the error below.
                    GH_Beam pgoo = structGoo as GH_Beam;
                    if (pgoo != null)
                    {
                        if (pgoo.IsValid)
                        {
                            StructLoads.StructLoad sta = ggGHUtil.allocateLoadBeamUniformMoment(pgoo.Value, lc.Value as StructLoads.StructLoadCase, bLocal.Value, bProj.Value, moment);
                            GH_StructLoad sa = new GH_StructLoad(sta);
                            mExistData.Add(sta.ID);
                            DA.SetData(0, sa);
                            return;
                        }
                    }
                    // Reached when E is neither a StructList inside a GH_List nor a valid GH_Beam.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input E  must be of type Element List or Element");
                }
        }
        /// <summary>
        /// Loads are removed through their stored IDs before the ID list is emptied; emptying it
        /// first would leave nothing for clearLoads to remove.
        /// </summary>
        public override void ClearData() { ggGHUtil.clearLoads(mExistData); mExistData.Clear(); base.ClearData(); }
        public override Guid ComponentGuid { get { return new Guid("{94441DE7-FDE0-4434-8304-9FCB6E40AB0C}"); } }
    }
}
