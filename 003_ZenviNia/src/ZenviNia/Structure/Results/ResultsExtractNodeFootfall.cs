/*
 * Gathers footfall results for a set of nodes. The set is made of the listed nodes plus every node
 * of the listed panels, read from their Robot objects. All ids are queried with FootfallValue for
 * the result case, and those that return nothing are dropped. The rest go into one footfall result
 * set labelled with the case number.
 */
using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;
using Rhino.Geometry;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.StructLists;
using RobotOM;

namespace ZenviNia.Structure.Results
{
	public class ResultsExtractNodeFootfall : ResultsExtract
	{
		internal List<int> FootfallPanelIds = new List<int>();
		public ResultsExtractNodeFootfall(List<int> nodeIds, List<int> panelIds, int resultcase, StructureAnalysisModel mb) : base(nodeIds, resultcase, mb)
		{ FootfallPanelIds.AddRange(panelIds); }
		internal override List<object> extractResult(IRobotApplication a, RobotResultServer b, RobotObjObjectServer c)
		{
			List<int> ids = new List<int>();
			foreach (int i in indices)
			{
				StructNode nd = model.robM.Nodes[i];
				// Node indices are turned into Robot node numbers here, so they share one
				// numbering with the panel node ids added below.
				ids.Add(nd.Number);
			}
			List<ResultFootfall> footData = new List<ResultFootfall>();
			foreach (int i in FootfallPanelIds)
			{
				RobotPanel pan = model.robM.Panels[i];
				RobotObjObject robObj = (RobotObjObject)c.Get(pan.Number);
				if (robObj != null)
				{
					string nds = robObj.Nodes;
					// The panel's node list string is expanded into node numbers and appended
					// without checking for repeats, so a node given directly and through a panel
					// is queried twice.
					StructList sl = new StructList(0, "", StructListType.NODE, nds);
					List<int> tmp = sl.GetMembers(null);
					ids.AddRange(tmp);
				}
			}
			foreach (int id in ids)
			{
				RobotFootfallResults res = b.Advanced.FootfallValue(id, mResultCase);
				if (res != null)
				{
					ResultFootfall rf = new ResultFootfall(id, mResultCase, res);
					footData.Add(rf);
				}
			}
			// The case number is stored as a string, and the list holds this one set even when no
			// node had footfall results.
			return new List<object>() { new ResultSetFootfall(footData) { mCase = mResultCase.ToString() } };
		}
	}
}
