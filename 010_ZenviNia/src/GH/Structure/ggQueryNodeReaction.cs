using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
#if GH_BAKE
using GH_IO.Serialization;
#endif

namespace ZenviNia.GH.Structure
{
	/// <summary>
	/// Component to extract Node Reaction Force
	/// </summary>
	public class ggQueryNodeReaction : GH_Component
	{
#region Constructor
		public ggQueryNodeReaction() : base(ggGH.mPref + "QueryNodeReaction", "ggQNodeReaction", "Query Node Reaction Force and Moment", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")  {   }
#endregion
		public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
#region Properties
		public override Guid ComponentGuid { get { return new Guid("30367a16-3bc8-4169-b0ed-c6008ef3d715"); } }
		protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.NodeAttribute; } }
#endregion
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddGenericParameter("Node", "N", "Node", GH_ParamAccess.item);
			pManager.AddGenericParameter("Case", "C", "Analysis Case, Load Case or Combination", GH_ParamAccess.item);
		}
		protected override void RegisterOutputParams(GH_OutputParamManager pManager) {   pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.item); }
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Node node = null;
			if (!DA.GetData(0, ref node))	return;
			GH_LoadAggregate agg = null;
			if (!DA.GetData(1, ref agg))	return;
			GH_ResultsExtract result = new GH_ResultsExtract(ggGHUtil.createResultNodeReaction(node.Value.ID, agg.Value.ID));
			DA.SetData(0, result);
		}
	}
}
