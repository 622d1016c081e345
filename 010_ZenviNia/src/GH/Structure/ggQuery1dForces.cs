/*
 * Builds element force queries for curve elements without choosing individual components. The
 * element IDs and each case's ID go to ggGHUtil.createResultForces1d with only the absolute-value
 * option. The result is one GH_ResultsExtract per case, set as a list output. The element input is
 * flattened, so IDs from any tree structure end up in one list per solve.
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
	/// Component to extract 1d element forces
	/// </summary>
	public class ggQuery1dForces : GH_Component
	{
#region Constructor
		public ggQuery1dForces() : base(ggGH.mPref + "Query" + ggGH.mLabelBeam + "Forces", "ggQuery" + ggGH.mLabelBeam + "For", "Query " + ggGH.mLabelBeam + " Element Forces", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")  {   }
#endregion
		public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
#region Properties
		public override Guid ComponentGuid { get { return new Guid("{159DDF29-E0B3-4459-A3F1-17095282B183}"); } }
		protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.BeamAttribute; } }
#endregion
		protected override void RegisterInputParams(GH_InputParamManager pManager) {   
			// Flatten mapping merges all branches of the element input into one list before
			// SolveInstance runs. As a result, a single solve sees every element rather than
			// running once per branch.
			pManager.AddGenericParameter("Curve Elements", "E", "Curve Elements", GH_ParamAccess.list);	pManager[0].DataMapping = GH_DataMapping.Flatten;
			pManager.AddGenericParameter("Case", "C", "Analysis Case, Load Case or Combination", GH_ParamAccess.list);
			pManager.AddBooleanParameter("Absolute Values", "A", "Absolute Values", GH_ParamAccess.item, false);
		}
		protected override void RegisterOutputParams(GH_OutputParamManager pManager) {   pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.list); }
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			List<GH_Beam> beams = new List<GH_Beam>();
			// An empty element or case input ends the solve here with no output set.
			if (!DA.GetDataList(0, beams))	return;
			List<GH_LoadAggregate> aggs = new List<GH_LoadAggregate>();
			if (!DA.GetDataList(1, aggs))	return;
			bool abs = false;
			// If the switch cannot be read, abs keeps its false default.
			DA.GetData(2, ref abs);
			ZenviNia.Structure.Results.Results1DOption opt = new ZenviNia.Structure.Results.Results1DOption(abs);
			List<int> elementIds = beams.ConvertAll(x => x.Value.ID);
			// For example, 4 elements and 3 cases give 3 extracts in case order, each over the
			// same 4 element IDs.
			List<GH_ResultsExtract> results = aggs.ConvertAll(x => new GH_ResultsExtract(ggGHUtil.createResultForces1d(elementIds, x.Value.ID, opt)));
			DA.SetDataList(0, results);
		}
#region IO
		public override bool Write(GH_IWriter writer) {		return base.Write(writer);		}
#endregion
	}
}
