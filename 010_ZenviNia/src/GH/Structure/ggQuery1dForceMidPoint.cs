/*
 * Builds result queries for bar element forces at the element mid point. Bar IDs and each selected
 * case ID are passed to ggGHUtil.createResultForce1d, together with six component switches and a
 * Results1DOption whose mMidPointOnly flag is set. The steps match ggQuery1dForce except for that
 * flag, so the two components differ only in the option object they pass. Inputs are read by
 * position, so registration order and the indices in SolveInstance must match.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;

namespace ZenviNia.GH.Structure
{
	/// <summary>
	/// Component to extract 1d Element Bar Force at Mid Point
	/// </summary>
	public class ggQuery1dForceMidPoint : GH_Component
	{
#region Constructor
		public ggQuery1dForceMidPoint() : base(ggGH.mPref + "Query" + ggGH.mLabelBeam + "ForceMid", "ggQuery" + ggGH.mLabelBeam + "ForceMid", "Query " + ggGH.mLabelBeam + " Element Forces at midpoint", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")  {   }
#endregion
		public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
#region Properties
		public override Guid ComponentGuid { get { return new Guid("{f62996b2-f444-4b69-adfa-5570fca1e483}"); } }
		protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.BeamAttribute; } }
#endregion
		/// <summary>
		/// SolveInstance reads inputs by these indices: 0 is bars, 1 is cases, 2 to 7 are the Fx to
		/// Mzz switches, and 8 is the absolute-value switch.
		/// </summary>
		protected override void RegisterInputParams(GH_InputParamManager pManager) {   
			pManager.AddGenericParameter("Bars", "B", "Bar Elements", GH_ParamAccess.list);
			pManager.AddGenericParameter("Case", "C", "Analysis Case, Load Case or Combination", GH_ParamAccess.list);
			pManager.AddBooleanParameter("Fx", "Fx", "Fx", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("Fy", "Fy", "Fy", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("Fz", "Fz", "Fz", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("Mxx", "Mxx", "Mxx", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("Myy", "Myy", "Myy", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("Mzz", "Mzz", "Mzz", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("Absolute Values", "A", "Absolute Values", GH_ParamAccess.item, false);
		}
		protected override void RegisterOutputParams(GH_OutputParamManager pManager) {   pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.item); }
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			List<GH_Beam> beams = new List<GH_Beam>();
			// If either the bar list or the case list yields no data, the solve ends here without
			// setting any output.
			if (!DA.GetDataList(0, beams))	return;
			List<GH_LoadAggregate> aggs = new List<GH_LoadAggregate>();
			if (!DA.GetDataList(1, aggs))	return;

			bool fx = false, fy = false, fz = false, mxx = false, myy = false, mzz = false;
			// The return values are ignored, so a switch that cannot be read stays false.
			DA.GetData(2, ref fx);		DA.GetData(3, ref fy);		DA.GetData(4, ref fz);
			DA.GetData(5, ref mxx);		DA.GetData(6, ref myy);		DA.GetData(7, ref mzz);
			bool abs = false;
			DA.GetData(8, ref abs);
			List<int> els = beams.ConvertAll(x => x.Value.ID);
			ZenviNia.Structure.Results.Results1DOption opt = new ZenviNia.Structure.Results.Results1DOption(abs);
			// The constructor takes only the absolute flag, so the mid-point restriction must be
			// set on the instance before it is handed on. This single instance is shared by the
			// queries of every case.
			opt.mMidPointOnly = true;
			// Produces one extract per case over all bar IDs. For example, 4 bars and 3 cases give
			// 3 extracts, each over the same 4 IDs.
			List<GH_ResultsExtract> results = aggs.ConvertAll(x => new GH_ResultsExtract(ggGHUtil.createResultForce1d(els, x.Value.ID, fx, fy, fz, mxx, myy, mzz, opt)));
			DA.SetDataList(0, results);
		}
#region IO
		public override bool Write(GH_IWriter writer) {		return base.Write(writer);		}
#endregion
	}
}
