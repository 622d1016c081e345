/*
 * Converts Rhino geometry picked by the user into ROBOT structural records: curves and points
 * become nodes and bars, points get node numbers written onto their attributes, two matched rows
 * of points become quadrilateral faces, and a mesh becomes surface elements. Each command prompts
 * with a Rhino GetObject and converts coordinates with the shared from-CAD transform. Most
 * commands look up an existing node in analysisModel.robotModel before creating a new one. Each
 * command appends the text of the records it touches to a log string that it copies to the
 * clipboard at the end. Snap tolerance and default property and group are read from
 * StructureModel.mConfig and written back, so the next run starts with the last values entered.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using RC = Rhino.Commands;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

using ZenviNia;
using SolviFen = ZenviNia.GGRhino.GGRhino;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Ifc;

/// <summary>
/// Holds one analysis model and the running id counters used while numbering the nodes, bars and
/// faces that its command methods create.
/// </summary>
internal class RobotExporter
{
	/// <summary>
	/// Target model whose robotModel tables receive new nodes and bars; set once by the
	/// constructor.
	/// </summary>
	internal StructureAnalysisModel analysisModel;
	internal string lookupKey;

	/// <summary>
	/// Next id to hand out. Each use is followed by an increment, so ids stay distinct within one
	/// run.
	/// </summary>
	internal int nextNodeId = 1;
	internal int nextSectionId = 1;
	internal int nextMaterialId = 1;
	internal int nextSurfaceId = 1;
	internal int nextBarId = 1;

	internal double scaledTolerance = 0.001;
	internal double lengthTolerance = 0.001;
	/// <summary>
	/// Degrees-to-radians factor, π/180; for example 90 × radiansPerDegree ≈ 1.5708.
	/// </summary>
	internal double radiansPerDegree = (Math.PI / 180D);
	internal int nextCaseId = 1;

	/// <summary>
	/// Seeds the counters by asking the model's tables for a free index starting the search at 1.
	/// </summary>
	internal RobotExporter(StructureAnalysisModel model)
	{
		analysisModel = model;
		nextNodeId = analysisModel.robotModel.nodes.NextFreeIndex(1);
		nextSectionId = analysisModel.robotModel.nodes.NextFreeIndex(1);
		nextMaterialId = analysisModel.robotModel.materials.NextFreeIndex(1);
		nextSurfaceId = analysisModel.robotModel.surfaces.NextFreeIndex(1);
		nextBarId = analysisModel.robotModel.elements.NextFreeIndex(1);
	}

	/// <summary>
	/// Splits each selected curve where it meets the other selected curves, any extra curves and
	/// any selected points. It then creates one bar per piece between nodes that are found or
	/// created at the split locations. Returns a Rhino command result cast to int, and Failure when
	/// the licence check does not pass.
	/// </summary>
	internal int ExportBarsToClipboard(RhinoDoc doc)
	{
		string errors = "";

		if (LicenseManager.Instance.Validate(ref errors) != LicenseManager.VALIDATE.VALID)
			return (int)RC.Result.Failure;
		// Config values are stored in model units. They are multiplied by ToCAD for display in the
		// prompts and by FromCAD when written back; for example, dNodeTol 0.01 with ToCAD 1000
		// shows as 10.
		double ToCAD = SolviFen.mScaleToCAD;
		double FromCAD = SolviFen.mScaleFromCAD;
		Transform xformToCAD = SolviFen.mXformToCAD;
		Transform xformFromCAD = SolviFen.mXformFromCAD;
		// TolAngle is a length taken from dLenTol. It is the value shown for the collinearity
		// option, not an angle.
		double TolLen = StructureModel.mConfig.dNodeTol * ToCAD, TolAngle = StructureModel.mConfig.dLenTol * ToCAD;
		int defaultProperty = StructureModel.mConfig.defaultProperty, defaultGroup = StructureModel.mConfig.defaultGroup;
		// Reseeded here so that repeated calls on one exporter start above the bars and nodes
		// added since construction.
		nextBarId = analysisModel.robotModel.elements.NextFreeIndex(1);
		nextNodeId = analysisModel.robotModel.nodes.NextFreeIndex(1);
		// iFaceIndex holds the starting node number, not a face number.
		OptionInteger iBarIndex = new OptionInteger(nextBarId), iFaceIndex = new OptionInteger(nextNodeId), iPropertyIndex = new OptionInteger(defaultProperty), iGroupIndex = new OptionInteger(defaultGroup);
		OptionDouble iAngleTol = new OptionDouble(TolAngle), iNodeTol = new OptionDouble(TolLen);
		GetObject go = new GetObject();
		go.SubObjectSelect = false;
		go.GeometryFilter = ObjectType.Point | ObjectType.Curve;
		go.SetCommandPrompt("Select curves to sync with ROBOT");
		int iTolNodes = go.AddOptionDouble("Snap_length_tolerance", ref iNodeTol, "Nodes near lines that are within this distance will be snapped onto the line");
		int iPropertyFace = go.AddOptionInteger("Default_bar_property", ref iPropertyIndex, "Index of bar property for newly created bars");
		int iIndexBar = go.AddOptionInteger("Starting_ROBOT_bar_number", ref iBarIndex, "Starting number for ROBOT bars generated");
		int iIndexFace = go.AddOptionInteger("Starting_ROBOT_node_number", ref iFaceIndex, "Starting number for ROBOT nodes generated");
		int iTolAngle = go.AddOptionDouble("Colineaarity_length_tolerance", ref iAngleTol, "Nodes near lines that are within this distance will be snapped onto the line");
		OptionToggle iCurves = new OptionToggle(StructureModel.mConfig.bConnCurves, "No", "Yes");
		int iTranslate = go.AddOptionToggle("Connect_Rhino_curves_to_linear_elements", ref iCurves);
		// GetMultiple(0, 0) accepts any number of objects. Each option click returns Option, so
		// the loop re-prompts until the user selects or cancels.
		Rhino.Input.GetResult rc = go.GetMultiple(0, 0);
		while (rc == Rhino.Input.GetResult.Option)
		{
			rc = go.GetMultiple(0, 0);
		}
		// The edited values are saved before the result is checked, so they persist even when the
		// command is cancelled.
		StructureModel.mConfig.dNodeTol = iNodeTol.CurrentValue * FromCAD;
		StructureModel.mConfig.defaultProperty = iPropertyIndex.CurrentValue;
		// The group has no prompt option, so this stores back the configured default unchanged.
		StructureModel.mConfig.defaultGroup = iGroupIndex.CurrentValue;
		StructureModel.mConfig.dLenTol = iAngleTol.CurrentValue * FromCAD;
		StructureModel.mConfig.bConnCurves = iCurves.CurrentValue;
		nextBarId = iBarIndex.CurrentValue;
		nextNodeId = iFaceIndex.CurrentValue;
		if (go.CommandResult() != Rhino.Commands.Result.Success)
			return (int)go.CommandResult();
		List<Curve> otherCurves = new List<Curve>();
		int otherCount = 0;
		// The extra curves picked here only supply split locations; no bars are made from them.
		if (StructureModel.mConfig.bConnCurves)
		{
			Rhino.Input.Custom.GetObject goOut = new Rhino.Input.Custom.GetObject();
			goOut.SetCommandPrompt("Select other curves to intersect");
			goOut.GeometryFilter = ObjectType.Curve;
			goOut.DisablePreSelect();
			Rhino.Input.GetResult grOut = goOut.GetMultiple(0, 0);
			for (int i = 0; i < goOut.ObjectCount; i++)
			{
				Curve c = goOut.Object(i).Curve();
				c.Transform(xformFromCAD);
				otherCurves.Add(c);
			}
			otherCount = otherCurves.Count;
		}
		// Paired with the Resume call just before the successful return.
		GGRhinoUtil.Instance.eventWatcher.Suspend();
		// The tolerance is converted to model units so that it matches the curves and points moved
		// by xformFromCAD.
		TolLen = iNodeTol.CurrentValue * FromCAD;
		double AbsTol = doc.ModelAbsoluteTolerance;
		string sLog = analysisModel.GetSecondaryCategory();
		StructureModel.mStructureDisplay.AddModelAttributes(doc, analysisModel, true, true);
		int linesIndex = StructureModel.mStructureDisplay.lines.LayerIndex, surfaceIndex = StructureModel.mStructureDisplay.surfaces.LayerIndex;
		List<Curve> curves = new List<Curve>(); List<ObjRef> curveIDs = new List<ObjRef>();
		List<Point3d> points = new List<Point3d>(); List<ObjRef> ptIDs = new List<ObjRef>();
		int objCount = go.ObjectCount;
		// Each selected object is sorted into a curve or a point. Curves are duplicated before
		// being transformed. A point gets a node immediately when none exists at its location.
		for (int i = 0; i < objCount; i++)
		{
			RhinoObject ri = doc.Objects.Find(go.Object(i).ObjectId);
			CurveObject co = ri as CurveObject;
			if (co != null)
			{
				Curve c = co.CurveGeometry.DuplicateCurve();
				if (c != null)
				{
					c.Transform(xformFromCAD);
					curves.Add(c);
					curveIDs.Add(go.Object(i));
				}
				continue;
			}
			PointObject po = ri as PointObject;
			if (po != null)
			{
				Point3d pt = po.PointGeometry.Location;
				pt.Transform(xformFromCAD);
				points.Add(pt);
				ptIDs.Add(go.Object(i));
				//This is a point
				ROBOTNode tmpNode = analysisModel.robotModel.FindNode(pt);
				if (tmpNode == null)
				{
					tmpNode = new ROBOTNode(nextNodeId++, pt);
					analysisModel.robotModel.addNode(tmpNode);
					tmpNode.AddToDocument(doc);
					sLog += tmpNode.ToString() + System.Environment.NewLine;
				}
			}
		}
		// For each curve, collect the curve parameters where it must be split, then walk them in
		// order, creating a bar between each pair of consecutive nodes.
		int cCount = curves.Count, pCount = points.Count;
		for (int i = 0; i < cCount; i++)
		{
			Curve c = curves[i];
			List<double> locs = new List<double>();
			Point3d loc = c.PointAtStart;
			double param = 0;
			ROBOTNode curNode = analysisModel.robotModel.FindNode(loc);
			if (curNode == null)
			{
				curNode = new ROBOTNode(nextNodeId++, loc);
				analysisModel.robotModel.addNode(curNode);
				curNode.AddToDocument(doc);
				sLog += curNode.ToString() + System.Environment.NewLine;
			}
			for (int j = 0; j < cCount; j++)
			{
				if (j == i)
					continue;
				Curve other = curves[j];
				// A point intersection adds one parameter. An overlap adds both ends of the
				// overlap interval on this curve (OverlapA).
				CurveIntersections xset = Intersection.CurveCurve(c, other, AbsTol, AbsTol);
				int xCount = xset.Count;
				for (int k = 0; k < xCount; k++)
				{
					IntersectionEvent xEvent = xset[k];
					if (xEvent.IsPoint)
						locs.Add(xEvent.ParameterA);
					else
					{
						locs.Add(xEvent.OverlapA.Min);
						locs.Add(xEvent.OverlapA.Max);
					}
				}
			}
			for (int j = 0; j < otherCount; j++)
			{
				Curve other = otherCurves[j];
				CurveIntersections xset = Intersection.CurveCurve(c, other, AbsTol, AbsTol);
				int xCount = xset.Count;
				for (int k = 0; k < xCount; k++)
				{
					IntersectionEvent xEvent = xset[k];
					if (xEvent.IsPoint)
						locs.Add(xEvent.ParameterA);
					else
					{
						locs.Add(xEvent.OverlapA.Min);
						locs.Add(xEvent.OverlapA.Max);
					}
				}
			}
			for (int j = 0; j < pCount; j++)
			{
				// ClosestPoint with a maximum distance succeeds only when the point lies within
				// TolLen, so points farther off the curve do not split it.
				if (c.ClosestPoint(points[j], out param, TolLen))
					locs.Add(param);
			}
			// Ascending order makes the pieces follow the curve direction. Duplicate parameters
			// stay in the list, but they resolve to the same node and the index check below then
			// skips the zero-length bar.
			locs.Sort();
			int seg = 0;
			loc = c.PointAtStart;
			// A split exactly at the domain start would repeat the start node, so the walk begins
			// at the second parameter. A parameter only near the start is handled by the index
			// check instead.
			if (locs.Count > 0 && locs[0] == c.Domain.Min)
				seg = 1;
			curNode = analysisModel.robotModel.FindNode(loc);
			if (curNode == null)
			{
				curNode = new ROBOTNode(nextNodeId++, loc);
				analysisModel.robotModel.addNode(curNode);
				curNode.AddToDocument(doc);
				sLog += curNode.ToString() + System.Environment.NewLine;
			}
			int prop = iPropertyIndex.CurrentValue, group = iGroupIndex.CurrentValue;
			double rotate = 0;
			int orientNode = 0;
			// When the curve carries an element user string that parses as a RobotElement, its
			// property, group, rotation and orientation node replace the defaults for every bar
			// made from this curve.
			string nUserStr = curveIDs[i].Object().Attributes.GetUserString(StructureAnalysisModel.ElementKey);
			if (!String.IsNullOrEmpty(nUserStr))
			{
				RobotElement other = RobotElement.Parse(nUserStr, analysisModel);
				if (other != null)
				{
					prop = other.nProperty;
					group = other.nGroup;
					rotate = other.rFiOffset;
					orientNode = other.nOrientNode;
					
				}
			}
			// Example: on a curve with domain 0..10 and locs {0, 4, 7}, seg starts at 1 and gives
			// bars start→P(4) and P(4)→P(7). The block below then adds P(7)→end.
			while (seg < locs.Count)
			{
				loc = c.PointAt(locs[seg]);
				ROBOTNode curNode2 = analysisModel.robotModel.FindNode(loc);
				if (curNode2 == null)
				{
					curNode2 = new ROBOTNode(nextNodeId++, loc);
					analysisModel.robotModel.addNode(curNode2);
					curNode2.AddToDocument(doc);
					sLog += curNode2.ToString() + System.Environment.NewLine;
				}
				// Two locations that resolve to the same node would give a zero-length bar, so
				// none is made.
				if (curNode2.Index != curNode.Index)
				{
					RobotBar rb = new RobotBar(nextBarId++, prop, curNode.Index, curNode2.Index);
					rb.nGroup = group;
					rb.OrientNode = orientNode;	
					rb.RotationAngle = rotate;	
					analysisModel.robotModel.addBar(rb);
					rb.DrawObject(doc, surfaceIndex);
					sLog += rb.ToString() + System.Environment.NewLine;
				}
				curNode = curNode2;
				seg++;
			}
			Point3d end = c.PointAtEnd;
			// The closing piece is added only when the end is more than TolLen from the last node
			// location. A closed curve with no split points therefore yields no bar, because its
			// end coincides with its start.
			if (end.DistanceTo(loc) > TolLen)
			{
				loc = end;
				ROBOTNode curNode2 = analysisModel.robotModel.FindNode(loc);
				if (curNode2 == null)
				{
					curNode2 = new ROBOTNode(nextNodeId++, loc);
					analysisModel.robotModel.addNode(curNode2);
					curNode2.AddToDocument(doc);
					sLog += curNode2.ToString() + System.Environment.NewLine;
				}
				if (curNode.Index != curNode2.Index)
				{
					RobotBar rb = new RobotBar(nextBarId++, prop, curNode.Index, curNode2.Index);
					rb.nGroup = group;
					rb.OrientNode = orientNode;
					rb.RotationAngle = rotate; 
					analysisModel.robotModel.addBar(rb);
					rb.DrawObject(doc, surfaceIndex);
					rb.DrawElement(doc);
					sLog += rb.ToString() + System.Environment.NewLine;
				}
			}
		}
		// Every created node and bar was appended as a line of text, and the whole log replaces
		// the clipboard contents.
		Clipboard.SetText(sLog);
		ggBasic.printMessage("Log of changes written to system clipboard");
		doc.Views.Redraw();
		GGRhinoUtil.Instance.eventWatcher.Resume(false);
		return (int)Rhino.Commands.Result.Success;
	}

	/// <summary>
	/// Gives each selected point a ROBOT node number and writes it back as the element user string
	/// and as the object name. An existing number from the user string or from a name like
	/// "&lt;LayerName&gt; Node 12" is kept; otherwise the next unused number from the prompted
	/// start is taken.
	/// </summary>
	internal int AssignNodeNumbers(RhinoDoc doc)
	{
		Transform xformFromCAD = SolviFen.mXformFromCAD;
		GetObject go = new GetObject();
		go.GeometryFilter = ObjectType.Point;
		go.SetCommandPrompt("Select points to sync with ROBOT");
		// At least one point must be picked.
		if (go.GetMultiple(1, 0) != Rhino.Input.GetResult.Object)
			return (int)go.CommandResult();
		// Numbers are checked against the node table of this separately constructed model. Each
		// point's node is added to that table as the point is processed, so later points skip the
		// numbers already given out in this call.
		StructureAnalysisModel _structModel = new StructureAnalysisModel();
		GetInteger gi = new GetInteger();
		gi.SetCommandPrompt("Starting_number");
		gi.SetDefaultInteger(_structModel.robotModel.nodes.Last + 1);
		gi.Get();
		string sLog = "";
		int baseIndex = gi.Number();
		for (int i = 0; i < go.ObjectCount; i++)
		{
			PointObject po = doc.Objects.Find(go.Object(i).ObjectId) as PointObject;
			// One object that is not a point ends the command with Failure. Points processed
			// before it have already been renamed.
			if (po == null)
				return (int)Rhino.Commands.Result.Failure;

			Point3d pt = po.PointGeometry.Location;
			pt.Transform(xformFromCAD);
			ObjectAttributes attr = po.Attributes;
			ROBOTNode curNode = null;
			string nUserStr = attr.GetUserString(StructureAnalysisModel.ElementKey);
			if (!String.IsNullOrEmpty(nUserStr))
			{
				// The stored string may hold several '|'-separated fields; only the first is
				// parsed as the node.
				string[] parts = nUserStr.Split('|');
				nUserStr = parts[0];
				curNode = ROBOTNode.Parse(_structModel, nUserStr);
			}
			if (curNode == null)
			{
				nUserStr = attr.GetUserString(StructureAnalysisModel.ElementKey);
				if (!String.IsNullOrEmpty(nUserStr))
				{
					string[] parts = nUserStr.Split('|');
					nUserStr = parts[0];
					curNode = ROBOTNode.Parse(_structModel, nUserStr);
				}
			}
			// The name match ignores case. If the text after the prefix is not an integer,
			// TryParse leaves ind at 0.
			if (curNode == null && attr.Name.StartsWith(StructureAnalysisModel.LayerName + " Node ", true, System.Globalization.CultureInfo.CurrentCulture))
			{
				int ind = 0;
				int.TryParse(attr.Name.Substring((StructureAnalysisModel.LayerName + " Node ").Length), out ind);
				curNode = new ROBOTNode(ind, pt);
			}
			if (curNode == null)
			{
				// Occupied numbers are skipped. For example, with baseIndex 5 and nodes 5 and 6
				// taken, this point gets 7 and the next candidate is 8.
				while (_structModel.robotModel.nodes[baseIndex] != null)
					baseIndex++;
				curNode = new ROBOTNode(baseIndex++, pt);
			}
			// The updated string and name are applied through ModifyAttributes so that they are
			// stored on the document object.
			curNode.Guid = po.Id;
			nUserStr = curNode.ToString();
			attr.SetUserString(StructureAnalysisModel.ElementKey, nUserStr);
			attr.Name = StructureAnalysisModel.LayerName + " Node " + curNode.Index.ToString();
			// Log entries here are separated by '|' rather than by newlines.
			sLog += nUserStr + "|";
			_structModel.robotModel.addNode(curNode);
			doc.Objects.ModifyAttributes(po.Id, attr, true);
		}
		ggBasic.printMessage("Log of changes written to system clipboard");
		Clipboard.SetText(sLog);
		doc.Views.Redraw();
		return (int)Rhino.Commands.Result.Success;
	}

	/// <summary>
	/// Builds a strip of quadrilateral faces between two selections holding the same number of
	/// points. Face i uses left i, left i+1, right i+1 and right i. Nodes are added to the model,
	/// while the faces are only written to the clipboard log.
	/// </summary>
	internal Rhino.Commands.Result ImportQuadElements()
	{
		GetObject go = new GetObject();
		go.GeometryFilter = ObjectType.Point;
		go.SetCommandPrompt("Select nodes to sync with ROBOT");
		int i;
		go.GetMultiple(1, 0);
		if (go.CommandResult() != Rhino.Commands.Result.Success)
			return go.CommandResult();
		List<PointObject> pointsLeft = new List<PointObject>(go.ObjectCount);
		for (i = 0; i < go.ObjectCount; i++)
		{
			PointObject po = go.Object(i).Object() as PointObject;
			if (po != null)
				pointsLeft.Add(po);
		}
		// Both selections are turned into ordered point lists through PointSequence.getPoints,
		// using the node tolerance in CAD units.
		PointSequence ptCloudLeft = new PointSequence(pointsLeft);
		int propIndex = 1, groupIndex = 1, faceIndex = analysisModel.robotModel.elements.Last + 1;
		GetObject gop = new GetObject();
		gop.GeometryFilter = ObjectType.Point;
		gop.SetCommandPrompt("Select other corresponding points like the perimeter, for fourth point, pick a point that is collinear");
		gop.DisablePreSelect();
		OptionInteger iFaceIndex = new OptionInteger(faceIndex), iPropertyIndex = new OptionInteger(propIndex), iGroupIndex = new OptionInteger(groupIndex);
		int iFace = gop.AddOptionInteger("Starting face index", ref iFaceIndex, "Index for first face");
		int iProperty = gop.AddOptionInteger("Property", ref iPropertyIndex, "Index of property for new faces");
		int iLevel = gop.AddOptionInteger("Level", ref iGroupIndex, "Index of level for new faces");
		Rhino.Input.GetResult rOut = gop.GetMultiple(1, 0);
		// Option values are copied into the local indices only when that option is the one just
		// changed.
		while (rOut == Rhino.Input.GetResult.Option)
		{
			int i2 = (gop).Option().Index;
			if (i2 == iFace) faceIndex = iFaceIndex.CurrentValue;
			if (i2 == iProperty) propIndex = iPropertyIndex.CurrentValue;
			if (i2 == iLevel) groupIndex = iGroupIndex.CurrentValue;
			gop.EnablePreSelect(true, true);
			rOut = gop.GetMultiple(0, 0);
		}
		if (gop.CommandResult() != Rhino.Commands.Result.Success)
			return gop.CommandResult();
		List<PointObject> ptsRight = new List<PointObject>(gop.ObjectCount);
		for (i = 0; i < gop.ObjectCount; i++)
		{
			PointObject po = gop.Object(i).Object() as PointObject;
			if (po != null)
				ptsRight.Add(po);
		}
		PointSequence ptCloudRight = new PointSequence(ptsRight);
		List<Point3d> ptsA = ptCloudLeft.getPoints(StructureModel.mConfig.dNodeTol * SolviFen.mScaleToCAD), ptsB = ptCloudRight.getPoints(StructureModel.mConfig.dNodeTol * SolviFen.mScaleToCAD);
		if (ptsA.Count != ptsB.Count)
		{
			ggBasic.printMessage("Select the same number of points in second selection, must match the first selection");
			return Rhino.Commands.Result.Failure;
		}
		// Aligns the second row with the first. If the first left point is closer to the last
		// right point (for example d1 = 5, d2 = 1), the right row is reversed so both rows run the
		// same way.
		double d1 = ptsA[0].DistanceTo(ptsB[0]);
		double d2 = ptsA[0].DistanceTo(ptsB[ptsB.Count - 1]);
		if (d2 < d1)
			ptsB.Reverse();
		// New nodes are numbered upward from the last node index. The counter is shared by both
		// rows so that their numbers never repeat.
		int nodeIndex = analysisModel.robotModel.nodes.Last + 1;
		int localNodeIndex = nodeIndex;
		ROBOTNode prev = null;
		string sLog = "";
		List<ROBOTNode> nodesLeft = new List<ROBOTNode>(), nodesRight = new List<ROBOTNode>();
		string sKey = StructureAnalysisModel.ElementKey;
		string nUserStr = "";
		PointObject tmpPoint;
		for (i = 0; i < ptsA.Count; i++)
		{
			prev = null;
			// findInPoints maps the ordered coordinate back to the selected object, so that a node
			// already stored in its user string is reused.
			tmpPoint = ptCloudLeft.findInPoints(ptsA[i]);
			nUserStr = tmpPoint.Attributes.GetUserString(sKey);
			if (!String.IsNullOrEmpty(nUserStr))
				prev = ROBOTNode.Parse(analysisModel, nUserStr);
			if (prev == null)
			{
				// Point3d is a struct, so only this copy is moved into model coordinates while
				// ptsA keeps its CAD values.
				Point3d ptA = ptsA[i];
				ptA.Transform(SolviFen.mXformFromCAD);
				prev = new ROBOTNode(localNodeIndex++, ptA);
				analysisModel.robotModel.addNode(prev);
				sLog += prev.ToString() + System.Environment.NewLine;
			}
			nodesLeft.Add(prev);
		}
		for (i = 0; i < ptsB.Count; i++)
		{
			prev = null;
			tmpPoint = ptCloudRight.findInPoints(ptsB[i]);
			nUserStr = tmpPoint.Attributes.GetUserString(sKey);
			if (!String.IsNullOrEmpty(nUserStr))
				prev = ROBOTNode.Parse(analysisModel, nUserStr);
			if (prev == null)
			{
				Point3d ptB = ptsB[i];
				ptB.Transform(SolviFen.mXformFromCAD);
				prev = new ROBOTNode(localNodeIndex++, ptB);
				analysisModel.robotModel.addNode(prev);
				sLog += prev.ToString() + System.Environment.NewLine;
			}
			nodesRight.Add(prev);
		}

		// N points per row give N−1 faces; for example 4 points give 3 faces numbered from
		// faceIndex upward.
		for (i = 0; (i < nodesLeft.Count - 1); i++)
		{
			// The order left i, left i+1, right i+1, right i runs around the quad's perimeter
			// without crossing its diagonals.
			SurfaceElement f = new SurfaceElement(faceIndex++, propIndex, new int[] { nodesLeft[i].Index, nodesLeft[i + 1].Index, nodesRight[i + 1].Index, nodesRight[i].Index });
			f.nGroup = groupIndex;
			sLog += f.ToString() + System.Environment.NewLine;
		}
		Clipboard.SetText(sLog);

		ggBasic.printMessage("Log of changes written to system clipboard");
		return Rhino.Commands.Result.Success;
	}

	/// <summary>
	/// Converts one selected mesh into ROBOT nodes and surface elements. Vertices map to existing
	/// nodes where FindNode matches, and each face becomes one element. A quad whose fourth corner
	/// leaves the plane of the other three is split into two triangles instead.
	/// </summary>
	internal int ImportMeshElements(RhinoDoc doc)
	{
		double ToCAD = SolviFen.mScaleToCAD;
		double FromCAD = SolviFen.mScaleFromCAD;
		Transform xformToCAD = SolviFen.mXformToCAD;
		Transform xformFromCAD = SolviFen.mXformFromCAD;
		double TolLen = StructureModel.mConfig.dNodeTol * ToCAD;
		int defaultProperty = StructureModel.mConfig.defaultProperty, defaultGroup = StructureModel.mConfig.defaultGroup;			
		OptionInteger iPropertyIndex = new OptionInteger(defaultProperty), iGroupIndex = new OptionInteger(defaultGroup);
		OptionDouble iNodeTol = new OptionDouble(TolLen);
		GetObject go = new GetObject();
		go.EnablePreSelect(true, true);
		go.GeometryFilter = ObjectType.Mesh;
		go.SetCommandPrompt("Select mesh to sync with ROBOT");
		go.AddOptionDouble("Snap_length_tolerance", ref iNodeTol, "Nodes near mesh vertices that are within this distance will be snapped onto the mesh");
		go.AddOptionInteger("Default_face_property", ref iPropertyIndex, "Index of property for new faces");
		go.AddOptionInteger("Default_face_group", ref iGroupIndex, "Index of group for new faces");
		
		Rhino.Input.GetResult rc = go.Get();
		while (rc == Rhino.Input.GetResult.Option)
		{
			rc = go.Get();
		}
		if (go.CommandResult() != Rhino.Commands.Result.Success)
			return (int)go.CommandResult();
		// The tolerance is entered in CAD units and stored in model units.
		TolLen = iNodeTol.CurrentValue;
		StructureModel.mConfig.dNodeTol = TolLen * FromCAD;
		defaultProperty = iPropertyIndex.CurrentValue;
		StructureModel.mConfig.defaultProperty = defaultProperty;
		defaultGroup = iGroupIndex.CurrentValue;
		StructureModel.mConfig.defaultGroup = defaultGroup;
		// The current number format is saved in ni and restored before returning, so the switch to
		// niCOMMA lasts only for this export.
		System.Globalization.NumberFormatInfo ni = ggBasic.ni;
		if (!ApplicationState.Instance.rgUserSettings.bDOT)
			ggBasic.ni = ggBasic.niCOMMA;
		TolLen *= FromCAD;
		Mesh m = go.Object(0).Object().Geometry as Mesh;
		m.Transform(SolviFen.mXformFromCAD);
		int vCount = m.Vertices.Count;
		int curIndex = analysisModel.robotModel.nodes.NextFreeIndex(1);
		string sLog = "";
		// indexMap translates a mesh vertex index into a ROBOT node index. Faces read through it,
		// so coincident vertices that FindNode matches share one node.
		List<int> indexMap = new List<int>(vCount);
		for (int i = 0; i < vCount; i++)
		{
			Point3f pt = m.Vertices[i];
			Point3d p = new Point3d(pt.X, pt.Y, pt.Z);
			ROBOTNode nd = analysisModel.robotModel.FindNode(p);
			if (nd == null)
			{
				nd = new ROBOTNode(curIndex, p);
				analysisModel.robotModel.addNode(nd);
				// Moves to the next free node index above the one just used, skipping numbers
				// already taken.
				curIndex = analysisModel.robotModel.nodes.NextFreeIndex(curIndex + 1);
			}
			// Reused nodes are logged as well as new ones.
			sLog += nd.ToString() + System.Environment.NewLine;
			indexMap.Add(nd.Index);
		}
		curIndex = analysisModel.robotModel.elements.NextFreeIndex(1);
		for (int i = 0; i < m.Faces.Count; i++)
		{
			MeshFace mf = m.Faces.GetFace(i);
			if (mf.IsQuad)
			{
				int[] indices = new int[4]{indexMap[mf.A], indexMap[mf.B], indexMap[mf.C], indexMap[mf.D]};
				Point3d A = new Point3d(m.Vertices[mf.A ]), B = new Point3d(m.Vertices[mf.B ]), C = new Point3d(m.Vertices[mf.C ]), D = new Point3d(m.Vertices[mf.D]);
				// residual becomes the longest edge of the quad. It scales the out-of-plane
				// distance so the planarity test does not depend on element size.
				double residual = A.DistanceTo(B);
				double tryResidual = B.DistanceTo(C);
				if (tryResidual > residual)
					residual = tryResidual;
				tryResidual = C.DistanceTo(D);
				if (tryResidual > residual)
					residual = tryResidual;
				tryResidual = D.DistanceTo(A);
				if (tryResidual > residual)
					residual = tryResidual;
				Plane p1 = new Plane(A, B, C);
				Vector3d v = p1.ZAxis;
				Point3d pOnPlane = p1.ClosestPoint(D);
				// Example: with a longest edge of 2.0 and D lying 0.03 off the plane through A, B
				// and C, dRes = 0.015, which exceeds 0.01, so the quad is split.
				double dRes = D.DistanceTo(pOnPlane) / residual;
				if (dRes > 0.01)//non-planar, find out which triangulation is better and go with that
				{
					SurfaceElement rf;
					// The shorter diagonal is used as the split. If BD is shorter, the triangles
					// are ABD and BCD; otherwise they are ABC and CDA.
					if (B.DistanceTo(D) < A.DistanceTo(C))
					{
						rf = new SurfaceElement(curIndex, defaultProperty, new int[] { indices[0], indices[1], indices[3] });
						rf.nGroup = defaultGroup;
						sLog += rf.ToString() + System.Environment.NewLine;
						curIndex = analysisModel.robotModel.elements.NextFreeIndex(curIndex + 1);
						rf = new SurfaceElement(curIndex, defaultProperty, new int[] { indices[1], indices[2], indices[3] });
						rf.nGroup = defaultGroup;
						sLog += rf.ToString() + System.Environment.NewLine;
						curIndex = analysisModel.robotModel.elements.NextFreeIndex(curIndex + 1);
					}
					else
					{
						rf = new SurfaceElement(curIndex, defaultProperty, new int[] { indices[0], indices[1], indices[2] });
						rf.nGroup = defaultGroup;
						sLog += rf.ToString() + System.Environment.NewLine;
						curIndex = analysisModel.robotModel.elements.NextFreeIndex(curIndex + 1);
						rf = new SurfaceElement(curIndex, defaultProperty, new int[] { indices[2], indices[3], indices[0] });
						rf.nGroup = defaultGroup;
						sLog += rf.ToString() + System.Environment.NewLine;
						curIndex = analysisModel.robotModel.elements.NextFreeIndex(curIndex + 1);
					}
				}
				else
				{	
					// A planar quad keeps its four node indices in mesh order as a single element.
					SurfaceElement rf = new SurfaceElement(curIndex, defaultProperty, indices);
					rf.nGroup = defaultGroup;
					curIndex = analysisModel.robotModel.elements.NextFreeIndex(curIndex + 1);
					sLog += rf.ToString() + System.Environment.NewLine;
				}
				
			}
			else
			{
				// A triangular face uses only its first three vertices, A, B and C.
				int[] indices = new int[3] { indexMap[mf.A], indexMap[mf.B], indexMap[mf.C] };	
				SurfaceElement rf = new SurfaceElement(curIndex, defaultProperty, indices);
				rf.nGroup = defaultGroup;
				curIndex = analysisModel.robotModel.elements.NextFreeIndex(curIndex + 1);
				sLog += rf.ToString() + System.Environment.NewLine;
			}
		}
		Clipboard.SetText(sLog);
		ggBasic.printMessage("Log of changes written to system clipboard");
		doc.Views.Redraw();
		GGRhinoUtil.Instance.eventWatcher.Resume(false);
		ggBasic.ni = ni;
		return (int)Rhino.Commands.Result.Success;
	}
}
