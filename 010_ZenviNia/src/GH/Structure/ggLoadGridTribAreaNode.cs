/*
 * Grasshopper component that turns frame elements and brep surfaces describing load intensity into
 * tributary area loads for each given load case. SolveInstance reads inputs by index in the order
 * RegisterInputParams adds them. It unwraps the Grasshopper goo, drops null entries and wraps each
 * brep with both planes as a tributary load definition. It then calls ggGHUtil.tribAreaLoads,
 * which also fills the area and perimeter lists. Each created load ID is kept in mExistData so
 * ClearData can remove those loads before the next solution.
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
using Grasshopper;
using Grasshopper.Kernel.Parameters;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component for tributory area loads on structural grid
    /// </summary>
    public class ggLoadGridTribAreaNode : ggGHComp
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ggLoadGridTribAreaNode()
          : base(ggGH.mPref + "LoadNetworkTribArea", "ggTAL", "Create Tributory Area Loads for structure grid", ggGH.mGHCat, ggGH.mGHSubCat + "Loads")
        {
        }

        /// <summary>
        /// exposure of component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Reuses the shared TributoryLoad bitmap resource.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.TributoryLoad;

        /// <summary>
        /// called to create component parameters
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs by these same index numbers, so inserting or reordering a
            // parameter means updating every DA.GetData index below.
            pManager.AddGenericParameter("LoadCases", "C", "Load cases", GH_ParamAccess.list);
            pManager.AddGenericParameter("Elements", "E", "Linear Elements in Grid Network", GH_ParamAccess.list);
            // Grafting puts each incoming element on its own branch, so with list access each
            // solve sees the elements of one branch, matched against the other inputs.
            pManager[1].DataMapping = GH_DataMapping.Graft;
            pManager.AddIntegerParameter("FaceEdgeCountMax", "FEM", "Maximum edges acceptable per face, else edges are considered perimeter", GH_ParamAccess.item, 10);
            pManager.AddBrepParameter("Breps Representing Load Intensity Mapping", "B", "Brep Surfaces defining load intensity", GH_ParamAccess.list);
            ParameterPressure parP = new ParameterPressure();
            parP.SetPersistentData(new object[] {(int)Units.Stress.kPa });
            ggGHBasic.setIntParameterWithEnum(parP, Enum.GetNames(typeof(Units.Stress)));
            // The pressure unit is an integer parameter whose persistent data is the kPa enum
            // value, so an unconnected input reads as kPa.
            pManager.AddParameter(parP, "Pressure Unit", "U", "Pressure Unit", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Structure Reference Plane", "S", "Structure Reference/Mapping Plane", GH_ParamAccess.item, Rhino.Geometry.Plane.WorldXY);
            pManager.AddPlaneParameter("Loading Reference Plane", "L", "Loading Reference/Mapping Plane", GH_ParamAccess.item, Rhino.Geometry.Plane.WorldXY);
            pManager.AddVectorParameter("Optional Vector Load Direction", "V", "Vector defining load direction, orthogonal to local plane if not provided", GH_ParamAccess.item);
            // Only the edge limit (index 2) and the direction vector (index 7) are optional; this
            // line must come after index 7 is registered, or the indexer has no such parameter.
            pManager[2].Optional = pManager[7].Optional = true;
            pManager.AddBooleanParameter("Projected Area", "PA", "Projected area orthogonal to load direction", GH_ParamAccess.item, false);
        }
        /// <summary>
        /// called to create component outputs
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Loads", "L", "Loads", GH_ParamAccess.list);
            pManager.AddNumberParameter("Computed Tributary Areas", "A", "Computed Tributary Area", GH_ParamAccess.list);
            pManager.Register_CurveParam("Computed Tributary Area Perimeters", "P", "Computed Tributary Area Perimeters", GH_ParamAccess.list);
        }
        /// <summary>
        /// called to solve component
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_LoadCase> loadCaseGH = new List<GH_LoadCase>();
            List<GH_Beam> elementsGH = new List<GH_Beam>();
            // Missing load cases, elements or breps end the solve with no outputs set.
            if (!DA.GetDataList(0, loadCaseGH))
                return;
            if (!DA.GetDataList(1, elementsGH))
                return;    
            // Matches the registered default, so a failed read still leaves 10.
            int edgeCountMax = 10;
            DA.GetData(2, ref edgeCountMax);
            List<GH_Brep> breps = new List<GH_Brep>();
            if (!DA.GetDataList(3, breps))
                return;

            Units.Stress unitStress = Units.Stress.kPa;
            int iu2 = 0;
            DA.GetData(4, ref iu2);
            try
            {
                unitStress = (Units.Stress)iu2;
            }
            catch (Exception) { }
            // For Pa the factor stays 1; for any other unit it is the reciprocal of that unit's
            // pressure factor and is passed to tribAreaLoads.
            double factor = 1;
            if (unitStress != Units.Stress.Pa)
                factor = 1 / Units.GetPressureUnitFactor(unitStress);

            // Both planes have world XY defaults at registration, so these reads normally set them
            // before the brep loop uses their Value.
            GH_Plane refPlaneGH = null;
            GH_Plane loadingPlaneGH = null;
            DA.GetData(5, ref refPlaneGH);
            DA.GetData(6, ref loadingPlaneGH);
            // Vector3d.Unset is passed on when no direction is supplied.
            Vector3d dVect = Vector3d.Unset;
            GH_Vector dVectGH = null;
            if (DA.GetData(7, ref dVectGH))
                dVect = dVectGH.Value;

            GH_Boolean projecteArea = new GH_Boolean(false);
            DA.GetData(8, ref projecteArea);

            // Null-valued goo is skipped, so this list may be shorter than the input list.
            List<ZenviNia.Structure.Elements.IStructBeam> elements = new List<ZenviNia.Structure.Elements.IStructBeam>(elementsGH.Count);
            for (int i = 0; i < elementsGH.Count; i++)
                if (elementsGH[i].Value != null)
                    elements.Add(elementsGH[i].Value);

            // Each non-null load case is converted with as, keeping input order.
            List<ZenviNia.Structure.StructLoads.StructLoadCase> loadCases = new List<ZenviNia.Structure.StructLoads.StructLoadCase>(loadCaseGH.Count);
            for (int i = 0; i < loadCaseGH.Count; i++)
                if (loadCaseGH[i].Value != null)
                    loadCases.Add(loadCaseGH[i].Value as ZenviNia.Structure.StructLoads.StructLoadCase);

            // Each non-null brep becomes a TribLoadByBrep built with both planes; null breps are
            // dropped.
            List<ZenviNia.Structure.Models.TribLoadDefinition> plates = new List<ZenviNia.Structure.Models.TribLoadDefinition>();
            foreach (GH_Brep brep in breps)
            {
                if (brep.Value != null)
                    plates.Add(new ZenviNia.Structure.Models.TribLoadByBrep(brep.Value, refPlaneGH.Value, loadingPlaneGH.Value));
            }
            
            List<Curve> tribPerimeters = new List<Curve>();
            List<double> tribAreas = new List<double>();
            // tribAreaLoads returns the loads and fills tribAreas and tribPerimeters through the
            // list arguments; the last argument is a tolerance of 0.0001.
            List<ZenviNia.Structure.StructLoads.StructLoad> outs = ggGHUtil.tribAreaLoads(elements, plates, loadCases, edgeCountMax ,factor, dVect, projecteArea.Value, tribAreas, tribPerimeters, 0.0001);
            int iCount = outs.Count;
            List<GH_StructLoad> newOBJs = new List<GH_StructLoad>(iCount);
            for (int i = 0; i < iCount; i++)
            {
                ZenviNia.Structure.StructLoads.StructLoad item = outs[i];
                newOBJs.Add(new GH_StructLoad(item));
                // IDs accumulate in mExistData across solves until ClearData hands them to
                // ggGHUtil.clearLoads.
                mExistData.Add(item.ID);
            }
            DA.SetDataList(0, newOBJs);
            // Null perimeters stay as null entries, so the output has as many items as
            // tribPerimeters.
            List<GH_Curve> lst = new List<GH_Curve>(tribPerimeters.Count);
            for (int i = 0; i < tribPerimeters.Count; i++)
            {
                Curve item = tribPerimeters[i];
                if (item == null)
                    lst.Add(null);
                else
                    lst.Add(new GH_Curve(item));
            }
            DA.SetDataList(2, lst);
            DA.SetDataList(1, tribAreas);
        }

        /// <summary>
        /// returns GUID
        /// </summary>
        public override Guid ComponentGuid => new Guid("{d6f2f575-a32f-459d-9dc2-5e7125155ec6}");

        /// <summary>
        /// Called when component is cleard
        /// </summary>
        public override void ClearData()
        {
            // Registered loads are cleared before the ID list is emptied; emptying first would
            // leave nothing for clearLoads to remove.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
    }
}
