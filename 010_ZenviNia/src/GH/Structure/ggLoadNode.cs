/*
 * Three Grasshopper components that create loads on structural nodes for one load case. One
 * creates a force-and-moment load, a hidden variant creates a force-only load, and the third
 * creates a prescribed displacement and rotation load. Each SolveInstance reads the load case and
 * a target, either a node list wrapped in GH_List or a single GH_Node. It converts the vectors and
 * calls the matching ggGHUtil allocation method for that kind of target. The returned loads are
 * wrapped as GH_StructLoad for output, and their IDs are collected in mExistData so ClearData can
 * pass them to ggGHUtil.clearLoads before the base class clears its data. The two force components
 * register with the same name and nickname.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ZenviNia.Utility;
using ZenviNia.Structure;
using Grasshopper.Kernel.Special;
using Grasshopper;
using Grasshopper.Kernel.Parameters;
using System.Security.Policy;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component for generic node loads
    /// </summary>
    public class ggLoadNode : ggGHComp
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ggLoadNode()
          : base(ggGH.mPref + "LoadNode", "ggNL", "Create Node Load", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        {
        }

        /// <summary>
        /// exposure of component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// called to create component parameters
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads these inputs by number; index 4 is the unit input that
            // setIntParameterWithEnum configures below, so its position must stay fixed.
            pManager.AddGenericParameter("LoadCase", "C", "Load case", GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Nodes", "N", "Loaded Nodes List or individual nodes", GH_ParamAccess.item);
            pManager.AddVectorParameter("Load Direction and Magnitude", "V", "Load Direction and Magnitude", GH_ParamAccess.item);
            pManager.AddVectorParameter("Moment Direction and Magnitude", "M", "Moment Direction and Magnitude", GH_ParamAccess.item);
            // The default unit is kN, or Pound when isActiveRhinoImperial reports an imperial
            // document; the choice is made once, at registration.
            Units.Force df = Units.Force.kN;
            if (isActiveRhinoImperial())
                df = Units.Force.Pound;            
            string[] ss = Enum.GetNames(typeof(Units.Force));
            // The integer default is the enum value of the chosen unit, and summarizeEnum adds the
            // enum names to the description.
            pManager.AddIntegerParameter("Units", "U", "Units" + ggGHBasic.summarizeEnum(ss), GH_ParamAccess.item, (int)df);
            ggGHBasic.setIntParameterWithEnum(pManager[4] as Grasshopper.Kernel.Parameters.Param_Integer, ss);
            // Force and moment are each optional, but SolveInstance rejects a solve where both are
            // missing.
            pManager[3].Optional = pManager[2].Optional = true;
        }
        /// <summary>
        /// called to create component outputs
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Node Loads", "S", "Node Loads", GH_ParamAccess.list);
        }
        /// <summary>
        /// called to solve component
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo objects = null;
            GH_LoadCase loadcase = null;
            if (!DA.GetData<GH_LoadCase>(0, ref loadcase))
                return;
            if (!DA.GetData(1, ref objects))
                return;
            // Unset marks a vector that was not supplied; the IsValid checks below rely on it, so
            // a missing vector skips scaling and reaches allocateLoadNode still as Unset.
            Vector3d vect = Vector3d.Unset, mom = Vector3d.Unset;
            DA.GetData<Vector3d>(2, ref vect);
            DA.GetData<Vector3d>(3, ref mom);
            if (!vect.IsValid && !mom.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Force or moment vector should be defined!");
                return;
            }
            int iu = 0;
            // iu keeps 0 only if the read fails; the registered default normally supplies a value.
            DA.GetData(4, ref iu);
            Units.Force unit = Units.Force.kN;
            try
            {
                unit = (Units.Force)iu;
            }
            catch (Exception) { }
            // Newton values pass through unchanged; for every other unit each supplied vector is
            // divided by that unit's force factor.
            if (unit != Units.Force.N)
            {
                double d = Units.getForceUnitFactor(unit);
                if(vect.IsValid)
                    vect /= d;
                if (mom.IsValid)
                {
                    // The moment is first scaled like a force; the switch below then applies a
                    // length factor.
                    Vector3d mom2 = mom / d;
                    switch (unit)
                    {
                        // Pound and kip moments are multiplied by 0.3048, the metres in one foot.
                        // For example, a moment of 10 after the force scaling becomes 3.048. Other
                        // units keep their length scale.
                        case Units.Force.Pound:
                        case Units.Force.kip:
                            mom = mom2 * 0.3048;
                            break;
                        default:
                            mom = mom2 * 1;
                            break;
                    }
                }
            }
            // A GH_List holding a StructList is tried first; any other input falls through to the
            // single-node branch.
            GH_List list = objects as GH_List;
            if (list != null && list.Value is ZenviNia.Structure.StructLists.StructList SL)
            {
                // A list of any other element type stops the solve with an error before any load
                // is created.
                if (SL.Type != ZenviNia.Structure.StructLists.StructListType.NODE)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Structural List must comprise of nodes");
                    return;
                }
                // Both vectors arrive already converted to N; a vector that was not supplied is
                // passed as Unset.
                List<ZenviNia.Structure.StructLoads.StructLoadNode> newOBJs = ggGHUtil.allocateLoadNode(SL, loadcase.Value as ZenviNia.Structure.StructLoads.StructLoadCase, vect, mom, "");
                List<GH_StructLoad> tmp = new List<GH_StructLoad>(newOBJs.Count);
                for (int i = 0; i < newOBJs.Count; i++)
                {
                    // Each new load's ID is recorded so ClearData can remove it later.
                    mExistData.Add(newOBJs[i].ID);
                    tmp.Add(new GH_StructLoad(newOBJs[i]));
                }
                DA.SetDataList(0, tmp);
            }
            else
            {
                // Input that is neither a node list nor a node ends with an error and no output.
                GH_Node node = objects as GH_Node;
                if (node != null)
                {
                    List<ZenviNia.Structure.StructLoads.StructLoadNode> newOBJs = ggGHUtil.allocateLoadNode(node.Value, loadcase.Value as ZenviNia.Structure.StructLoads.StructLoadCase, vect, mom, "");
                    List<GH_StructLoad> tmp = new List<GH_StructLoad>(newOBJs.Count);
                    for (int i = 0; i < newOBJs.Count; i++)
                    {
                        mExistData.Add(newOBJs[i].ID);
                        tmp.Add(new GH_StructLoad(newOBJs[i]));
                    }
                    DA.SetDataList(0, tmp);
                }
                else AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input must be a structural node or an list of nodes");
            }
        }
        /// <summary>
        /// Called when component is cleard
        /// </summary>
        public override void ClearData()
        {
            // clearLoads must see the IDs before the list is emptied; the base class then clears
            // the component's own data.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// returns GUID
        /// </summary>
        public override Guid ComponentGuid => new Guid("{423B70E2-E1F2-4A64-B813-5C7E30A6FC9C}");
        /// <summary>
        /// Reuses the TributoryLoad bitmap.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.TributoryLoad;
    }
    /// <summary>
    /// Component for generic single node loads SS-OBSOLETE
    /// </summary>
    public class ggLoadNodeSS_OBSOLETE : ggGHComp
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ggLoadNodeSS_OBSOLETE()
          : base(ggGH.mPref + "LoadNode", "ggNL", "Create Node Load", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        {
        }

        /// <summary>
        /// exposure of component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// called to create component parameters
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The first three inputs match ggLoadNode, but there is no moment input and the unit
            // input sits at index 3.
            pManager.AddGenericParameter("LoadCase", "C", "Load case", GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Nodes", "N", "Loaded Nodes List or individual nodes", GH_ParamAccess.item);
            pManager.AddVectorParameter("Load Direction and Magnitude", "V", "Load Direction and Magnitude", GH_ParamAccess.item);
            ParameterForceUnit parFU = new ParameterForceUnit();
            // When nothing is connected, the persistent data sets the unit to enum value 1.
            parFU.SetPersistentData(new object[] { 1 });
            ggGHBasic.setIntParameterWithEnum(parFU, Enum.GetNames(typeof(Units.Force)));
            pManager.AddParameter(parFU, "Load Unit", "U", "Load Unit", GH_ParamAccess.item);
        }
        /// <summary>
        /// called to create component outputs
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Node Loads", "S", "Node Loads", GH_ParamAccess.list);
        }
        /// <summary>
        /// called to solve component
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo objects = null;
            GH_LoadCase loadcase = null;
            if (!DA.GetData<GH_LoadCase>(0, ref loadcase))
                return;
            if (!DA.GetData(1, ref objects))
                return;
            GH_Vector gvect = null;
            // The force vector is required here; without it the solve ends with no output.
            if (!DA.GetData(2, ref gvect))
                return;
            Units.Force unit = Units.Force.kN;
            int iu = 0;
            DA.GetData(3, ref iu);
            try
            {
                unit = (Units.Force)iu;
            }
            catch (Exception) { }
            Vector3d vect = gvect.Value;
            // Each component is divided by the unit's force factor unless the unit is N.
            if (unit != Units.Force.N)
            {
                double d = Units.getForceUnitFactor(unit);
                vect = new Vector3d(vect.X / d, vect.Y / d, vect.Z / d);
            }
            GH_List list = objects as GH_List;
            if (list != null && list.Value is ZenviNia.Structure.StructLists.StructList SL)
            {
                if (SL.Type != ZenviNia.Structure.StructLists.StructListType.NODE)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Structural List must comprise of nodes");
                    return;
                }
                // No moment input exists, so Vector3d.Unset is passed for the moment, as
                // ggLoadNode does for a missing one.
                List<ZenviNia.Structure.StructLoads.StructLoadNode> newOBJs = ggGHUtil.allocateLoadNode(SL, loadcase.Value as ZenviNia.Structure.StructLoads.StructLoadCase, vect, Vector3d.Unset, "");
                List<GH_StructLoad> tmp = new List<GH_StructLoad>(newOBJs.Count);
                for (int i = 0; i < newOBJs.Count; i++)
                {
                    // IDs are kept for ClearData, as in ggLoadNode.
                    mExistData.Add(newOBJs[i].ID);
                    tmp.Add(new GH_StructLoad(newOBJs[i]));
                }
                DA.SetDataList(0, tmp);
            }
            else
            {
                // Anything other than a node list or a node produces an error and no output.
                GH_Node node = objects as GH_Node;
                if (node != null)
                {
                    List<ZenviNia.Structure.StructLoads.StructLoadNode> newOBJs = ggGHUtil.allocateLoadNode(node.Value, loadcase.Value as ZenviNia.Structure.StructLoads.StructLoadCase, vect, Vector3d.Unset, "");
                    List<GH_StructLoad> tmp = new List<GH_StructLoad>(newOBJs.Count);
                    for (int i = 0; i < newOBJs.Count; i++)
                    {
                        mExistData.Add(newOBJs[i].ID);
                        tmp.Add(new GH_StructLoad(newOBJs[i]));
                    }
                    DA.SetDataList(0, tmp);
                }
                else AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input must be a structural node or an list of nodes");
            }
        }
        /// <summary>
        /// Called when component is cleard
        /// </summary>
        public override void ClearData()
        {
            // Same clearing order as ggLoadNode: remove the loads, then empty the ID list, then
            // clear base data.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// returns GUID
        /// </summary>
        public override Guid ComponentGuid => new Guid("{faeebff3-9220-48ce-ba66-cb9766780274}");
        /// <summary>
        /// Reuses the TributoryLoad bitmap.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.TributoryLoad;
    }

    /// <summary>
    /// Component for displacement node load
    /// </summary>
    public class brasatecLoadNodeDisp : ggGHComp
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public brasatecLoadNodeDisp()
          : base(ggGH.mPref + "NodeDisplacmentLoad", "ggNDL", "Create Node Displacement Load, use settlement if node has restraint in applied direction", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        {
        }

        /// <summary>
        /// exposure of component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// Reuses the TributoryLoad bitmap.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.TributoryLoad;

        /// <summary>
        /// called to create component parameters
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // There is no unit input; SolveInstance scales the displacement by a fixed CAD factor
            // instead.
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node or List of Nodes", "N", "Node or List of Nodes", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector representing Displacement Direction and Magnitude", "D", "Vector Displacement Direction and Magnitude", GH_ParamAccess.item);
            // Rotation is optional and defaults to the zero vector.
            pManager.AddVectorParameter("Vector representing Rotation Magnitudes", "R", "Vector representing rotation Magnitudes", GH_ParamAccess.item, new Vector3d(0, 0, 0));
            pManager[3].Optional = true;
        }
        /// <summary>
        /// called to create component outputs
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Node Displacement Loads", "D", "Node Displacement Loads", GH_ParamAccess.list);
        }
        /// <summary>
        /// called to solve component
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo objects = null;
            GH_LoadCase loadcase = null;
            if (!DA.GetData<GH_LoadCase>(0, ref loadcase))
                return;
            if (!DA.GetData(1, ref objects))
                return;
            GH_Vector disp = null;
            // Displacement is required; without it no loads are produced.
            if (!DA.GetData<GH_Vector>(2, ref disp))
                return;
            // The zero vector stays in place if the rotation read fails.
            GH_Vector rot = new GH_Vector(new Vector3d(0, 0, 0));
            DA.GetData<GH_Vector>(3, ref rot);
            // Only the displacement is multiplied by GGRhino.mScaleFromCAD; the rotation vector
            // reaches the allocator unchanged.
            Vector3d v = ZenviNia.GGRhino.GGRhino.mScaleFromCAD * disp.Value;
            GH_List list = objects as GH_List;
            if (list != null && list.Value is ZenviNia.Structure.StructLists.StructList SL)
            {
                // allocateLoadNodeDisplacement returns general StructLoad items rather than
                // StructLoadNode.
                List<ZenviNia.Structure.StructLoads.StructLoad> newOBJs = ggGHUtil.allocateLoadNodeDisplacement(SL, loadcase.Value as ZenviNia.Structure.StructLoads.StructLoadCase, v, rot.Value);
                int iCount = newOBJs.Count;
                List<GH_StructLoad> tmp = new List<GH_StructLoad>(iCount);
                for(int i =0; i<iCount; i++)
                {
                    // IDs are kept for ClearData, as in the force components.
                    mExistData.Add(newOBJs[i].ID);
                    tmp.Add(new GH_StructLoad(newOBJs[i]));
                }
                DA.SetDataList(0, tmp);
            }
            else
            {
                // Anything other than a node list or a node produces an error and no output.
                GH_Node node = objects as GH_Node;
                if (node != null)
                {
                    List<ZenviNia.Structure.StructLoads.StructLoad> newOBJs = ggGHUtil.allocateLoadNodeDisplacement(node.Value, loadcase.Value as ZenviNia.Structure.StructLoads.StructLoadCase, v, rot.Value);
                    int iCount = newOBJs.Count;
                    List<GH_StructLoad> tmp = new List<GH_StructLoad>(iCount);
                    for (int i = 0; i < iCount; i++)
                    {
                        mExistData.Add(newOBJs[i].ID);
                        tmp.Add(new GH_StructLoad(newOBJs[i]));
                    }
                    DA.SetDataList(0, tmp);
                }
                else AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input must be a node or list of nodes");
            }
        }
        /// <summary>
        /// Called when component is cleard
        /// </summary>
        public override void ClearData()
        {
            // Loads are removed before the ID list is emptied, then base data is cleared.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// returns GUID
        /// </summary>
        public override Guid ComponentGuid => new Guid("{BAE7FB6C-EFDC-4912-9E59-5DBAB9C664D0}");
    }
}
