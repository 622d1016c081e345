/*
 * Builds node reaction force queries. Nodes from a flattened input are reduced to their IDs, and
 * each case gets one GH_ResultsExtract from ggGHUtil.createResultNodeReactionF over the full ID
 * list. Results are collected in the order the cases arrive and set as a list output.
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
	/// Component to extract Node Reaction Force
	/// </summary>
	public class ggQueryNodeReactF : GH_Component
	{
#region Constructor
		public ggQueryNodeReactF() : base(ggGH.mPref + "QueryNodeReactionForce", "ggQNodeReactF", "Query Node Reaction Force", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")  {   }
#endregion
		public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
#region Properties
		public override Guid ComponentGuid { get { return new Guid("{0317caed-aab7-4866-adbe-891de83fb912}"); } }
		protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.NodeAttribute; } }
#endregion
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			// Flattening merges every branch of the node input into one list, so a single solve
			// covers all nodes.
			pManager.AddGenericParameter("Nodes", "N", "Nodes", GH_ParamAccess.list);	pManager[0].DataMapping = GH_DataMapping.Flatten;
			pManager.AddGenericParameter("Case", "C", "Analysis Case, Load Case or Combination", GH_ParamAccess.list);
		}
		protected override void RegisterOutputParams(GH_OutputParamManager pManager) {   pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.list); }
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			List<GH_Node> nodes = new List<GH_Node>();
			// The solve needs both nodes and cases, and returns with no output if either list
			// yields nothing.
			if (!DA.GetDataList(0, nodes))	return;
			List<GH_LoadAggregate> allAggs = new List<GH_LoadAggregate>();
			if (!DA.GetDataList(1, allAggs))	return;
			List<int> nodeIds = nodes.ConvertAll(x => x.Value.ID);
			// The capacity equals the case count because the loop adds exactly one result per
			// case.
			List<GH_ResultsExtract> results = new List<GH_ResultsExtract>(allAggs.Count);
			for (int i = 0; i < allAggs.Count; i++)
			{
				ZenviNia.Structure.StructLoads.StructLoadAggregate agg = allAggs[i].Value;
				// For example, nodes 5 and 9 with two combinations give two extracts, both over
				// IDs 5 and 9, in the order the combinations were supplied.
				results.Add(new GH_ResultsExtract(ggGHUtil.createResultNodeReactionF(nodeIds, allAggs[i].Value.ID)));
			}
			DA.SetDataList(0, results);
		}
#region IO
		public override bool Write(GH_IWriter writer) {		return base.Write(writer);		}
#endregion
	}
}
