/*
 * Creates a geometric revolution from a polyline, an angle in radians, an axis line, a panel
 * property name and a division count. Every input must read successfully, in nested order, before
 * ggGHUtil.allocateGeoRevolve is called. That call returns the structural object and fills a
 * Surface by reference for output. Object IDs are kept in mExistData and released through
 * releaseGeoRevolve in ClearData.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class ggCreateRevolve : ggGHCompStructureElement
    {
        public ggCreateRevolve() : base(ggGH.mPref + "CreateRevolution", "ggRev", "Create Geometrical Revolution") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }

        /// <summary>
        /// Releases each revolve object recorded by SolveInstance, so recomputes do not accumulate
        /// allocations.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseGeoRevolve(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "PL", "Polyline to revolve", GH_ParamAccess.item);
            // The default angle of π radians gives a half turn (180°) when no angle is supplied.
            pManager.AddNumberParameter("Ang. Radians", "A", "Angle of revolution in Radians", GH_ParamAccess.item, Math.PI);
            pManager.AddLineParameter("Linear Axis", "X", "Axis of Revolution", GH_ParamAccess.item);
            pManager.AddTextParameter("Prop Name", "N", "Name of Panel Property", GH_ParamAccess.item);
            // Divisions default to 100 and are the only input marked optional.
            pManager.AddIntegerParameter("Divisions", "D", "Number of Divisions", GH_ParamAccess.item, 100);
            pManager[4].Optional = true;
        }
        
        /// <summary>
        /// The output is registered as a surface parameter, matching the GH_Surface set in
        /// SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { pManager.Register_SurfaceParam("GeoRevolve Surface", "S", "GeoRevolv Surface"); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gc = null;
            GH_Number gAng = null;
            GH_Line gLine = null;
            GH_String gName = null; 
            GH_Integer gInt = null;
            // Each nested read must succeed; if any input (including a non-polyline curve) is
            // missing, the solve ends with no output and no message.
            if (DA.GetData(0, ref gc))
            {
                Polyline topology;
                if (gc.Value.TryGetPolyline(out topology))
                {
                    if (DA.GetData(1, ref gAng))
                    {
                        if (DA.GetData(2, ref gLine))
                        {
                            if (DA.GetData(3, ref gName))
                            {
                                if (DA.GetData(4, ref gInt))
                                {
                                    ZenviNia.Structure.IStructObj sPanel = null;
                                    Surface s = null;
                                    // Values are unwrapped from their GH_ wrappers here; the angle
                                    // is passed in radians as given.
                                    sPanel = ggGHUtil.allocateGeoRevolve(topology, gAng.Value, gLine.Value, gName.Value, gInt.Value, ref s);

                                    // The ID is recorded before the output is set so ClearData can
                                    // release the object on the next run.
                                    mExistData.Add(sPanel.ID);
                                    // The surface comes from allocateGeoRevolve by reference, not
                                    // from sPanel.
                                    DA.SetData(0, new GH_Surface(s));
                                }
                            }
                        }
                    }
                }


            }
        }

        /// <summary>
        /// GUID identifies this component in saved definitions.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{2489f632-25f7-4e24-bd83-5fc03c02d749}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.rhinoRevolve; } }
    }
}
