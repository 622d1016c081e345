/*
 * Unpacks a 1d element result set into separate outputs. Element IDs go out as a list, while case,
 * result name and unit each go out as a one-item list. Positions and values go out as trees with
 * one branch per entry, and max and min go out as single numbers. Each branch path is the output's
 * target path plus the entry index, so branch i of the Pos and Values trees follows entry i of
 * mPos and mResults.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace ZenviNia.GH.Structure
{
	/// <summary>
	/// Component to decompse ResultSet1dElements
	/// </summary>
	public class ggResult1dDecompose : GH_Component
	{
#region Constructor
		public ggResult1dDecompose() : base(ggGH.mPref + "DecomposeResultSet" + ggGH.mLabelBeam + "Force", "ggRD1dSet", "Decomposes 1d Element Result Set", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")  {   }
#endregion
		public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
		#region Properties
		public override Guid ComponentGuid { get { return new Guid("{8e7800a5-5b66-42fd-a791-07da982a4656}"); } }
		protected override Bitmap Icon { get { return ZenviNia.Properties.Resources.BeamAttribute; } }
		#endregion
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {	pManager.AddGenericParameter("Results Set", "R", "1d Elements Result Set", GH_ParamAccess.item);	}
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) 
		{	pManager.AddIntegerParameter("Element IDs", "I", "Element IDs", GH_ParamAccess.list);	pManager.AddTextParameter("Case", "C", "Case", GH_ParamAccess.list);
			pManager.AddTextParameter("Result", "R", "Result", GH_ParamAccess.list);	pManager.AddTextParameter("Unit", "U", "Unit", GH_ParamAccess.list);
			// Outputs 4 and 5 use tree access because each entry of mPos and mResults is itself a
			// list of numbers.
			pManager.AddIntegerParameter("Pos", "P", "Position, Start and End node", GH_ParamAccess.tree);	pManager.AddNumberParameter("Values", "V", "Values", GH_ParamAccess.tree);
			pManager.AddNumberParameter("Max", "M", "Max", GH_ParamAccess.item);	pManager.AddNumberParameter("Min", "M", "Min", GH_ParamAccess.item);
		}   
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_ResultSet1dElements goo = null;
			// Without a result set there is nothing to unpack, and no output is set.
			if(!DA.GetData(0, ref goo))	return;
			ZenviNia.Structure.Results.ResultSet1dElements set = goo.Value;
			DA.SetDataList(0, set.mIDs);
			// These single strings are wrapped in one-item lists because the outputs were
			// registered with list access.
			DA.SetDataList(1, new List<GH_String>() { new GH_String(set.mCase) });
			DA.SetDataList(2, new List<GH_String>() { new GH_String(set.mResult) });
			DA.SetDataList(3, new List<GH_String>() { new GH_String(set.mUnit) });
			GH_Structure<GH_Integer> intTree = new GH_Structure<GH_Integer>();
			// The target path is read once here for the position tree, while the value tree
			// fetches its own target path inside its loop.
			GH_Path path = DA.ParameterTargetPath(4);
			for (int i = 0; i < set.mPos.Count; i++)
			{
				List<double> pos = set.mPos[i];
				List<GH_Integer> posInt = new List<GH_Integer>(pos.Count);
				// The cast truncates toward zero, so a stored position of 1.0 becomes 1 and 0.5
				// becomes 0.
				for (int j = 0; j < pos.Count; j++)		posInt.Add(new GH_Integer((int)pos[j]));
				// Entry i is appended under the target path extended by i. For example, with
				// target path {0}, entry 2 lands in branch {0;2}.
				intTree.AppendRange(posInt, path.AppendElement(i));
			}
			DA.SetDataTree(4, intTree);
			GH_Structure<GH_Number> numTree = new GH_Structure<GH_Number>();
			for (int i = 0; i < set.mResults.Count; i++)
			{
				List<double> results = set.mResults[i];
				List<GH_Number> resultsGH = new List<GH_Number>(results.Count);
				for (int j = 0; j < results.Count; j++)	resultsGH.Add(new GH_Number(results[j]));
				// The values use the same branch scheme as the positions, so matching branch
				// indices in the two trees come from the same index in mPos and mResults.
				numTree.AppendRange(resultsGH, DA.ParameterTargetPath(5).AppendElement(i));
			}
			DA.SetDataTree(5, numTree);
			// Max and min are passed through as stored in the set, without being recomputed from
			// the value lists.
			DA.SetData(6, set.mMax);
			DA.SetData(7, set.mMin);
		}
#region IO
		public override bool Write(GH_IO.Serialization.GH_IWriter writer) {		return base.Write(writer);		}
#endregion 
	}
}
