/*
 * Builds a beam attribute object, a StructCurveElemAtts wrapped in GH_BeamAtts, from Grasshopper
 * inputs and sends it out through a single output. Each of the two components registers its inputs
 * in a fixed order, and SolveInstance reads them back with a running index, so the two orders must
 * stay aligned. Offsets and the coincident-node tolerance are multiplied by the CAD scale factor
 * before the attribute object is built, while the node and beam ID bases are passed unscaled. Bar
 * type and shear deformation are written onto the built object afterwards rather than passed to
 * its constructor. The second component takes separate end releases and a custom bar-type
 * parameter instead of an integer.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using GH_IO.Serialization;
using System.Windows.Forms;
using ZenviNia.Structure;
using ROBOT = ZenviNia.Structure.ROBOT;
using C = ZenviNia.Structure.Elements.StructElem.StructCurveElemAtts;
using GH = Grasshopper.Instances;
using Grasshopper.Kernel.Parameters;

namespace ZenviNia.GH.Structure
{
    public class ggBeamAtts : ggGHCompStructureAttributes
    {   public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mBeamAtt; } }
        public ggBeamAtts() : base(ggGH.mPref + ggGH.mLabelBeam + "Atts", "ggBA", "Create " + ggGH.mLabelBeam + " Attributes") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Release", "R", ggGH.mLabelBeam + " End Releases", GH_ParamAccess.item);
            pManager.AddVectorParameter("OffsetA", "OA", ggGH.mLabelBeam + " offset end A", GH_ParamAccess.item);
            pManager.AddVectorParameter("OffsetB", "OB", ggGH.mLabelBeam + " offset end B", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Low Node ID", "NID", "Generated node id lowest number", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Low Beam ID", "BID", "Generated beam id lowest number", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Coincident Node Tol", "T", "Generated nodes coincidence tolerance for existing, negative to force creation, zero rhino plugin default", GH_ParamAccess.item, 0);
            // The same names array goes to the tooltip summary and to setIntParameterWithEnum, so
            // both come from the enum rather than from a hand-written list.
            string[] names = Enum.GetNames(typeof(ZenviNia.Structure.ROBOT.RobotBar.BARTYPE));
            pManager.AddIntegerParameter("BarType", "T", "Bar Type " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)ZenviNia.Structure.ROBOT.RobotBar.BARTYPE.FLEXURE);
            // Index 6 is the BarType input just added; inserting an input before it would shift
            // the index and attach the enum list to the wrong parameter.
            ggGHBasic.setIntParameterWithEnum(pManager[6] as Param_Integer, names);
            pManager.AddBooleanParameter("ShearDeformation", "S", "Shear Deformation", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Dummy", "D", "Dummy Element", GH_ParamAccess.item, false);
            // Only the release, both offsets and both ID inputs are flagged optional; the
            // tolerance, bar type and the two boolean inputs have registered defaults instead.
            pManager[0].Optional = pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(ggGH.mLabelBeam + "Atts", "A", "Attributes of " + ggGH.mLabelBeam + " Part", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string label = "";
            Grasshopper.Kernel.Types.GH_Colour col = new Grasshopper.Kernel.Types.GH_Colour(System.Drawing.Color.Empty);
            // j walks the inputs in registration order, and every GetData below increments it, so
            // reading out of order or dropping an increment would pull data from the wrong input.
            int j = 0;
            GH_ElemRelease rA = new GH_ElemRelease(), rB = new GH_ElemRelease();
            DA.GetData(j++, ref rA);
            Vector3d ooA = new Vector3d(), ooB = new Vector3d();
            DA.GetData(j++, ref ooA);
            DA.GetData(j++, ref ooB);
            bool dummy = false;
            int ind = 1;
            int beamInd = 1;
            DA.GetData(j++, ref ind);
            DA.GetData(j++, ref beamInd);
            double coincidentTol = 0;
            DA.GetData(j++, ref coincidentTol);
            int i_bar = 0;
            ZenviNia.Structure.ROBOT.RobotBar.BARTYPE barType = ZenviNia.Structure.ROBOT.RobotBar.BARTYPE.FLEXURE;
            // barType stays FLEXURE when no integer is supplied.
            if (DA.GetData(j++, ref i_bar))
            { try { barType = (ZenviNia.Structure.ROBOT.RobotBar.BARTYPE)i_bar; } catch { } }
            Grasshopper.Kernel.Types.GH_Boolean shear = new Grasshopper.Kernel.Types.GH_Boolean(false);
            DA.GetData(j++, ref shear);
            DA.GetData(j++, ref dummy);
            // Offsets and tolerance are multiplied by this factor; with a factor of 0.001 an
            // offset of (250, 0, 0) becomes (0.25, 0, 0), and a zero tolerance stays zero, so its
            // plugin-default meaning survives the scaling.
            double scale = ZenviNia.GGRhino.GGRhino.mScaleFromCAD;
            // The constructor takes the beam ID base first, then the empty label, the empty
            // colour, the dummy flag and the node ID base, so its argument order differs from the
            // input order; the releases and scaled offsets follow.
            GH_BeamAtts ba = new GH_BeamAtts(new C(beamInd, label, col.Value, dummy, ind, rA.Value, rB.Value, ooA * scale, ooB * scale, coincidentTol * scale));
            // Bar type and shear flag are set on the wrapped value after construction because this
            // constructor call does not pass them.
            ba.Value.mBarType = barType;
            ba.Value.mShearForDeformation = shear.Value;
            DA.SetData(0, ba);
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        /// <summary>
        /// Grasshopper identifies this component in saved documents by this GUID, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("1c3847d9-2497-4900-bb77-548a50733f2b"); } }
    }
    public class ggBeamAtts_OBSOLETE : ggGHCompStructureAttributes
    {   public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mBeamAtt; } }
        public ggBeamAtts_OBSOLETE() : base(ggGH.mPref + ggGH.mLabelBeam + "Atts", "ggBA", "Create " + ggGH.mLabelBeam + " Attributes") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Each release parameter gets a default GH_ElemRelease as persistent data, so an
            // unconnected end still supplies a release.
            ggParamBeamRelease pB1 = new ggParamBeamRelease();
            pB1.SetPersistentData(new GH_ElemRelease());
            ggParamBeamRelease pB2 = new ggParamBeamRelease();
            pB2.SetPersistentData(new GH_ElemRelease());
            pManager.AddParameter(pB1, "ReleaseA", "RA", ggGH.mLabelBeam + " End Release end A", GH_ParamAccess.item);
            pManager.AddParameter(pB2, "ReleaseB", "RB", ggGH.mLabelBeam + " End Release end B", GH_ParamAccess.item);
            pManager.AddVectorParameter("OffsetA", "OA", ggGH.mLabelBeam + " offset end A", GH_ParamAccess.item);
            pManager.AddVectorParameter("OffsetB", "OB", ggGH.mLabelBeam + " offset end B", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Low Node ID", "NID", "Generated node id lowest number", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Low Beam ID", "BID", "Generated beam id lowest number", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Coincident Node Tol", "T", "Generated nodes coincidence tolerance for existing, negative to force creation, zero rhino plugin default", GH_ParamAccess.item, 0);
            ggParamBarType pBar = new ggParamBarType();
            pManager.AddParameter(pBar, "Bar Type", "B", "Bar Type", GH_ParamAccess.item);
            pManager.AddBooleanParameter("ShearDeformation", "S", "Shear Deformation", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Dummy", "D", "Dummy Element", GH_ParamAccess.item, false);
            // Six inputs are optional here: both releases, both offsets and both ID bases.
            pManager[0].Optional = pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(ggGH.mLabelBeam + "Atts", "A", "Attributes of " + ggGH.mLabelBeam + " Part", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string label = "";
            Grasshopper.Kernel.Types.GH_Colour col = new Grasshopper.Kernel.Types.GH_Colour(System.Drawing.Color.Empty);
            // Inputs are read at indices 0 to 9: release A, release B, both offsets, node and beam
            // ID bases, tolerance, bar type, shear and dummy.
            int index = 0;
            GH_ElemRelease rA = new GH_ElemRelease(), rB = new GH_ElemRelease();
            DA.GetData(index++, ref rA);
            DA.GetData(index++, ref rB);
            Vector3d ooA = new Vector3d(), ooB = new Vector3d();
            DA.GetData(index++, ref ooA);
            DA.GetData(index++, ref ooB);
            int ind = 1;
            int beamInd = 1;
            bool dummy = false;
            DA.GetData(index++, ref ind);
            DA.GetData(index++, ref beamInd);
            double coincidentTol = 0;
            DA.GetData(index++, ref coincidentTol);
            // gBar starts as a default GH_BarType, and its Value is copied onto the attribute
            // object as the bar type.
            GH_BarType gBar = new GH_BarType();
            Grasshopper.Kernel.Types.GH_Boolean shear = new Grasshopper.Kernel.Types.GH_Boolean(false);
            DA.GetData(index++, ref gBar);
            DA.GetData(index++, ref shear);
            DA.GetData(index++, ref dummy);
            double scale = ZenviNia.GGRhino.GGRhino.mScaleFromCAD;
            GH_BeamAtts ba = new GH_BeamAtts(new C(beamInd, label, col.Value, dummy, ind, rA.Value, rB.Value, ooA * scale, ooB * scale, coincidentTol * scale));
            ba.Value.mBarType = gBar.Value;
            ba.Value.mShearForDeformation = shear.Value;
            DA.SetData(0, ba);
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        /// <summary>
        /// This GUID, not the shared name and nickname "ggBA", is what tells this component apart
        /// from ggBeamAtts.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{0DFD74FE-F6B9-481B-9CE6-A90DF2E744C3}"); } }
    }
}
