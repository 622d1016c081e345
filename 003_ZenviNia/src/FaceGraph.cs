/*
 * Builds a face-adjacency graph of vertices, edges and faces with loops from an IFC connected face
 * set, an IFC polygonal face set or a Rhino mesh, and turns it back into IFC geometry. Every
 * constructor passes each face boundary to AddFaceLoop. AddFaceLoop resolves vertex keys, merges
 * coincident points through an octree, and links faces that share an edge id through
 * Edge.Face1/Face2 and AdjacentFaces. The shared Vertices, Edges and Faces dictionaries are then
 * read by IsClosed, the export methods and the solid recognition. ConvertToRepresentationItems
 * splits the graph into connected shells with SplitIntoShells and runs ConvertShell on each.
 * ConvertShell tries extrusions through checkIfcExtrudedAreaSolid and finally a swept solid
 * through getSweepSections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.DocObjects;
using Rhino.Collections;
using ZenviNia.Geometry;
using ZenviNia.Ifc;

internal class FaceGraph
{
	/// <summary>
	/// Delegates with the identity transform, so points are matched in their own coordinates.
	/// </summary>
	internal FaceGraph(IfcConnectedFaceSet cfs) : this(cfs, Transform.Identity) { }
	/// <summary>
	/// Set by the IFC constructors; the transform that AddFaceLoop applies for point matching is
	/// passed to it as a separate argument.
	/// </summary>
	private Transform m_transform = Transform.Identity;
	/// <summary>
	/// Keyed by the id from Edge.getId, so a later loop traversing the same vertex pair finds the
	/// edge and records its face in Face2. An edge whose Face2 is still null bounds a single face,
	/// which IsClosed and GetEdgeLines test.
	/// </summary>
	internal Dictionary<string, Edge> Edges = new Dictionary<string, Edge>();
	/// <summary>
	/// Keys are source point ids or indices. When AddFaceLoop merges a point onto an existing one,
	/// the new key maps to the existing Vertex object, so several keys can share one Vertex and
	/// Vertices.Values can hold it more than once.
	/// </summary>
	internal Dictionary<int, Vertex> Vertices = new Dictionary<int, Vertex>();
	/// <summary>
	/// Keyed by the face's step id or a running counter; each Face holds its loops in Contours,
	/// outer boundary first.
	/// </summary>
	internal Dictionary<int, Face> Faces = new Dictionary<int, Face>();
	/// <summary>
	/// Reads each IfcFace: the first bound gives the face plane, and every bound, outer then inner,
	/// is added as a loop. Vertices are keyed by IFC point step ids, so points shared by reference
	/// are reused directly, while distinct points at the same location are merged through the
	/// octree in transformed coordinates.
	/// </summary>
	internal FaceGraph(IfcConnectedFaceSet cfs, Transform t)
	{
		m_transform = t;
		// The unit tolerance, or 0.00001 when no unit is set, serves as the octree matching
		// distance, the polyline approximation tolerance and the plane fitting tolerance.
		double scale = cfs.IfcUnit == null ? 0.00001 : cfs.IfcUnit.Tolerance;
		NodeOctree searchPts = new NodeOctree(scale);
		foreach (IfcFace face in cfs.CfsFaces)
		{
			List<IfcFaceBound> bounds = face.GetBounds();
			// Only the first bound is used for the plane; a face whose first bound is null is
			// skipped entirely.
			IfcLoop loop = bounds[0].Bound;
			if (loop == null)
				continue;
			Polyline pl = bounds[0].Bound.Polyline(scale);
			// Faces whose first bound gives no polyline, or fewer than four polyline points, are
			// skipped before a Face object is made.
			if (pl == null || pl.Count < 4)
				continue;
			Plane pln = CurveApproximation.GetPolylinePlane(pl, scale);
			Face psFc = new Face(this, face.StepId, pln);
			foreach (IfcFaceBound fb in bounds)
			{
				IfcPolyLoop pgn = fb.Bound as IfcPolyLoop;
				if (pgn == null)
				{
					// A bound that is not a poly loop abandons the whole graph: Faces is emptied
					// and the constructor returns, so ConvertToRepresentationItems later returns
					// null. Vertices and edges already added stay in place.
					Faces.Clear();
					return;
				}
				// Each IFC point becomes a Vertex keyed by its step id; AddFaceLoop decides
				// whether it is new, an existing key, or merged onto a nearby point.
				List<Vertex> pts = pgn.Polygon.Select(x => new Vertex(x.StepId, x.Location)).ToList();
				AddFaceLoop(psFc, pts, searchPts, t);
			}
		}
	}
	/// <summary>
	/// Builds the graph from an indexed face set, where faces refer to the shared coordinate list
	/// by one-based indices.
	/// </summary>
	internal FaceGraph(IfcPolygonalFaceSet pfs, Transform t)
	{
		m_transform = t;

		double scale = pfs.IfcUnit == null ? 0.00001 : pfs.IfcUnit.Tolerance;
		NodeOctree searchPts = new NodeOctree(scale);
		List<Point3d> pts = pfs.Coordinates.Points();
		List<Vertex> psPts = new List<Vertex>();
		// Keys start at 1, so a CoordIndex value n maps to key n and to psPts[n - 1]; for example
		// CoordIndex [1, 2, 3] picks the first three coordinates.
		int index = 1;
		foreach (Point3d pt in pts)
		{
			Vertex psPt = new Vertex(index++, pt);
			psPts.Add(psPt);
			// Every coordinate is registered before the faces are read, so AddFaceLoop always
			// finds the key in Vertices and never merges two coordinates, even if they coincide.
			Vertices[psPt.Index] = psPt;
			searchPts.Add(new TreeNode<int, PointLocation>(psPt.Index, new PointLocation(pt)));
		}
		foreach(IfcIndexedPolygonalFace polyFace in pfs.Faces)
		{
			Polyline pl = new Polyline(polyFace.CoordIndex.Select(x => pts[x - 1]));
			// The polyline is closed by repeating its first point, so the count check below
			// rejects faces with fewer than three indices: three corners give four points.
			pl.Add(pl[0]);


			if (pl == null || pl.Count < 4)
				continue;
			Plane pln = CurveApproximation.GetPolylinePlane(pl, scale);
			Face psFc = new Face(this, polyFace.StepId, pln);
			List<Vertex> polylist = polyFace.CoordIndex.ConvertAll(x => psPts[x - 1]);
			AddFaceLoop(psFc, polylist, searchPts, t);
			// Inner coordinate lists become further contours after the outer one, keeping
			// Contours[0] as the outer boundary.
			IfcIndexedPolygonalFaceWithVoids pf = polyFace as IfcIndexedPolygonalFaceWithVoids;
			if (pf != null)
			{
				foreach (List<int> voidlist in pf.InnerCoordIndices)
				{
					polylist = voidlist.ConvertAll(x => psPts[x - 1]);
					AddFaceLoop(psFc, polylist, searchPts, t);
				}
			}
		}
	}
	/// <summary>
	/// Builds the graph from a mesh. Its zero-based vertex indices are the keys, a running counter
	/// is the face index, no transform is applied, and the given scale is the octree matching
	/// distance.
	/// </summary>
	internal FaceGraph(Mesh m, double scale)
	{
		Point3d[] pts = m.Vertices.ToPoint3dArray();
		int index = 0;
		// The indexer key is evaluated before index++ runs, so each key equals the stored Vertex
		// index: 0, 1, 2 and so on.
		foreach (Point3d pt in pts)
			Vertices[index] = new Vertex(index++, pt);

		NodeOctree searchPts = new NodeOctree(scale);
		index = 0;
		// With ngons present, GetNgonAndFacesEnumerable supplies each ngon and each face outside
		// an ngon. Each gets one loop from its boundary vertex list and a plane through its first
		// three boundary points. The method then returns, so the plain face loop below is not run.
		if(m.Ngons.Count>0)
		{
			foreach(MeshNgon ngon in m.GetNgonAndFacesEnumerable())
			{
				List<Vertex> ngonPts = new List<Vertex>();
				foreach(uint ind in ngon.BoundaryVertexIndexList())
					ngonPts.Add(Vertices[(int)ind]);
				Plane pln = new Plane(ngonPts[0].Value, ngonPts[1].Value, ngonPts[2].Value);
				Face psFc = new Face(this, index, pln);
				AddFaceLoop(psFc, ngonPts, searchPts, Transform.Identity);
				index++;
			}
			return;
		}
		// Without ngons, each triangle or quad gives one loop in A, B, C (and D) order, with a
		// plane through its first three corners.
		foreach (MeshFace mf in m.Faces)
		{
			List<Vertex> pf = new List<Vertex>();
			pf.Add(Vertices[mf.A]);
			pf.Add(Vertices[mf.B]);
			pf.Add(Vertices[mf.C]);
			if(mf.IsQuad)
				pf.Add(Vertices[mf.D]);
			Plane pln = new Plane(pf[0].Value, pf[1].Value, pf[2].Value);
			Face psFc = new Face(this, index, pln);
			AddFaceLoop(psFc, pf, searchPts, Transform.Identity);
			index++;
		}
	}
	/// <summary>
	/// Empty graph, filled by SplitIntoShells.
	/// </summary>
	internal FaceGraph() { }
	/// <summary>
	/// True when every edge has a second face; a graph with no edges also counts as closed.
	/// </summary>
	internal bool IsClosed()
	{
		foreach(Edge edge in Edges.Values)
		{
			if(edge.Face2 == null)
				return false;
		}
		return true;
	}
	/// <summary>
	/// Groups faces into connected components by breadth-first traversal. Each Face.disconnectFace
	/// call receives the new graph and the visited set, and the indices it returns are queued until
	/// no unvisited face remains. Each component becomes a new FaceGraph holding its Face objects.
	/// </summary>
	internal List<FaceGraph> SplitIntoShells()
	{
		HashSet<int> connectedFaces = new HashSet<int>();
		HashSet<int> remainingFaces = new HashSet<int>();
		foreach(int key in Faces.Keys)
			remainingFaces.Add(key);
		List<FaceGraph> results = new List<FaceGraph>();
		while(remainingFaces.Count>0)
		{
			FaceGraph ps = new FaceGraph();
			// Seeds a component with whichever remaining face the hash set yields first, so
			// component order follows set order.
			int index = remainingFaces.First();
			connectedFaces.Add(index);
			remainingFaces.Remove(index);
			Face psfc = Faces[index];
			ps.Faces[index] = psfc;
			List<int> faces = psfc.disconnectFace(ps, connectedFaces);
			HashSet<int> fcs = new HashSet<int>();
			foreach(int i in faces)
				fcs.Add(i);
			while(fcs.Count>0)
			{
				index = fcs.First();
				fcs.Remove(index);
				// The visited check means a face reached twice through different neighbours is
				// processed only once.
				if(!connectedFaces.Contains(index))
				{
					psfc = Faces[index];
					connectedFaces.Add(index);
					remainingFaces.Remove(index);
					ps.Faces[index] = psfc;
					faces = psfc.disconnectFace(ps, connectedFaces);
					foreach(int i in faces)
						fcs.Add(i);
				}
			}
			results.Add(ps);
			foreach(int v in faces)
				remainingFaces.Remove(v);
		}
		return results;
	}
	/// <summary>
	/// Draws the graph into a Rhino document: each vertex as a point with a text dot of its key,
	/// each edge as a line named by its id, and each face as its outer polyline named with a
	/// leading underscore. One attribute object is reused, with Name reset before each add; a
	/// merged Vertex is drawn once for each key that maps to it.
	/// </summary>
	internal void AddToDocument(RhinoDoc doc)
	{
		ObjectAttributes oas = doc.CreateDefaultAttributes();
		foreach (Vertex pt in Vertices.Values)
		{
			oas.Name = pt.Index.ToString();
			doc.Objects.AddPoint(pt.Value, oas);
			doc.Objects.AddTextDot(oas.Name, pt.Value, oas);
		}
		foreach(Edge pl in Edges.Values)
		{
			oas.Name = pl.Id;
			doc.Objects.AddLine(pl.Start.Value, pl.End.Value, oas);
		}
		foreach(Face pc in Faces.Values)
		{
			oas.Name = "_"+pc.Index.ToString();
			doc.Objects.AddPolyline(pc.Contours[0].Points, oas);
		}
	}
	/// <summary>
	/// Writes the graph as an IfcPolygonalFaceSet. Vertices are renumbered to consecutive one-based
	/// indices in Vertices enumeration order, and each face's contours become index lists. The
	/// optional entities list collects the step ids of the created entities.
	/// </summary>
	internal IfcPolygonalFaceSet ToPolygonalFaceSet(DatabaseIfc model, List<int> entities)
	{
		Dictionary<int, int> dictIndex = new Dictionary<int, int>();
		List<Point3d> pts = new List<Rhino.Geometry.Point3d>();
		int index = 1;
		foreach(Vertex pt in Vertices.Values)
		{
			pts.Add(pt.Value);
			dictIndex[pt.Index] = index++;
		}
		IfcCartesianPointList3D cpl = new IfcCartesianPointList3D(model, pts);
		int count = Faces.Count;
		List<IfcIndexedPolygonalFace> faces = new List<IfcIndexedPolygonalFace>(count);
		foreach(Face pf in Faces.Values)
		{
			List<List<int>> voids = new List<List<int>>();
			List<int> outer = null;
			foreach(Loop psCn in pf.Contours)
			{
				List<int> contour = new List<int>();
				int last = -1;
				// Consecutive repeats are dropped and a closing repeat is removed. For example,
				// with 3, 5 and 7 mapped to 1, 2 and 3, indices [3, 3, 5, 7, 3] give [1, 2, 3, 1]
				// and then [1, 2, 3].
				foreach (int ind in psCn.PtIndices)
				{
					int newIndex;
					if(dictIndex.TryGetValue(ind, out newIndex))
					{
						if(last!=newIndex)
							contour.Add(newIndex);
					}
					last = newIndex;
				}
				if(contour[contour.Count-1] == contour[0])
					contour.RemoveAt(contour.Count-1);
				// Contours left with fewer than three indices are dropped; the first surviving
				// contour becomes the outer boundary and the rest become voids.
				if(contour.Count<3)
					continue;
				if(outer == null)
					outer = contour;
				else
					voids.Add(contour);
			}
			if(outer != null)
			{
				// Faces with voids use the with-voids entity; a face with no surviving contour is
				// not written.
				if(voids.Count >0)
					faces.Add(new IfcIndexedPolygonalFaceWithVoids(model, outer, voids));
				else if(outer.Count >2)
					faces.Add(new IfcIndexedPolygonalFace(model, outer));
			}
			else if(voids.Count == 1 && voids[0].Count > 2)
				faces.Add(new IfcIndexedPolygonalFace(model, voids[0]));
		}
		IfcPolygonalFaceSet pfs = new IfcPolygonalFaceSet(cpl, faces);
		// The set is flagged closed only when every edge has two faces.
		if(IsClosed())
			pfs.Closed = true;
		if (entities != null)
		{
			// Ids are added in this order: point list, faces, then the face set.
			entities.Add(cpl.StepId);
			entities.AddRange(faces.ConvertAll(x => x.StepId));
			entities.Add(pfs.StepId);
		}
		return pfs;
	}
	/// <summary>
	/// Writes each face as an IfcFace with one IfcCartesianPoint per Vertex key; the outer contour
	/// becomes the outer bound and any further contours become inner bounds.
	/// </summary>
	internal List<IfcFace> ToIfcFaces(DatabaseIfc model)
	{
		Dictionary<int, IfcCartesianPoint> cartPts = new Dictionary<int, IfcCartesianPoint>();
		foreach (Vertex psPt in Vertices.Values)
		{
			IfcCartesianPoint ifcPt = new IfcCartesianPoint(model, psPt.Value);
			cartPts[psPt.Index] = ifcPt;
		}
		List<IfcFace> results = new List<IfcFace>();
		foreach (Face psFc in Faces.Values)
		{
			if (psFc.Contours.Count == 0)
				continue;
			List<IfcCartesianPoint> ifcPts = new List<IfcCartesianPoint>();
			// Starting from the last index means a closing repeat and consecutive duplicates are
			// not counted. For example, [4, 4, 9] counts only 4 and 9, so the face is skipped as
			// having fewer than three distinct corners. The loops themselves are built from the
			// full index lists.
			int last = psFc.Contours[0].PtIndices.Last();
			foreach(int ind in psFc.Contours[0].PtIndices)
			{
				if (last != ind)
				{
					ifcPts.Add(cartPts[ind]);
					last = ind;
				}
			}

			if (ifcPts.Count < 3)
				continue;
			IfcPolyLoop ifcLoop = new IfcPolyLoop(psFc.Contours[0].PtIndices.Select(x => cartPts[x]));
			IfcFaceOuterBound outerBound = new IfcFaceOuterBound(ifcLoop, true);
			IfcFace ifcFace = new IfcFace(outerBound);
			foreach (Loop cn in psFc.Contours.Skip(1))
			{
				ifcLoop = new IfcPolyLoop(cn.PtIndices.Select(x => cartPts[x]));
				IfcFaceBound bound = new IfcFaceBound(ifcLoop, true);
				ifcFace.Bounds.Add(bound);
			}
			results.Add(ifcFace);
		}
		return results;
	}
	/// <summary>
	/// Returns the boundary edges, those with no second face, as lines; a closed graph yields an
	/// empty list.
	/// </summary>
	internal List<Line> GetEdgeLines()
	{
		List<Line> results = new List<Line>();
		foreach(Edge poly in Edges.Values)
		{
			if(poly.Face2 != null)
				continue;
			results.Add(new Line(poly.Start.Value, poly.End.Value));
		}
		return results;
	}
	/// <summary>
	/// Adds one loop to a face and wires up the topology. Each point is resolved in turn: a key
	/// already in Vertices reuses that Vertex; otherwise its transformed position is searched in
	/// the octree. A hit aliases the key to the found Vertex, while a miss registers the point.
	/// Each point then forms an edge with the previous accepted point, starting from the last point
	/// so the loop closes. An edge id already in Edges gets this face as Face2, and both faces
	/// become adjacent.
	/// </summary>
	internal void AddFaceLoop(Face psFc, List<Vertex> points, NodeOctree searchPts, Transform t)
	{
		// Fewer than three points cannot form a loop, so nothing is added.
		if (points.Count < 3)
			return;
		// The last point is resolved first so the first edge runs from the last point to the
		// first.
		Vertex pStart = points[points.Count - 1];
		Vertex v = null;
		if (Vertices.TryGetValue(pStart.Index, out v))
			pStart = v;
		else
		{
			Point3d pt = pStart.Value;
			// Matching uses the transformed position, but a newly registered Vertex keeps its
			// untransformed Value.
			pt.Transform(t);
			TreeNode<int, PointLocation> tn = searchPts.Find(pt);
			if (tn == null)
			{
				Vertices.Add(pStart.Index, pStart);
				searchPts.AddPoint(pStart.Index, pt);
			}
			else
			{
				Vertices.Add(pStart.Index, Vertices[tn.Key]);
				pStart = Vertices[tn.Key];
			}
		}
		List<int> ptIndices = new List<int>();
		List<Edge> psPolys = new List<Edge>();
		Polyline outPl = new Rhino.Geometry.Polyline();
		for(int i = 0; i< points.Count; i++)
		{
			Vertex p1 = points[i];
			Point3d pt = p1.Value;
			pt.Transform(t);
			if (Vertices.TryGetValue(p1.Index, out v))
				p1 = v;
			else
			{
				TreeNode<int, PointLocation> tn = searchPts.Find(pt);
				if (tn == null)
				{
					Vertices.Add(p1.Index, p1);
					searchPts.AddPoint(p1.Index, pt);
				}
				else
				{
					Vertices.Add(p1.Index, Vertices[tn.Key]);
					p1 = Vertices[tn.Key];
				}
			}
			// The index is recorded even when no edge is formed below, so PtIndices can hold
			// repeats that the export methods later drop.
			ptIndices.Add(p1.Index);
			int startIndex = 0;
			int endIndex = 0;
			// getId also returns the edge's start and end keys by reference. An empty id gives no
			// edge: the point is left out of the polyline and pStart stays unchanged.
			string id = Edge.getId(pStart, p1, ref startIndex, ref endIndex);
			if (!string.IsNullOrEmpty(id))
			{
				Edge poly = null;
				if (Edges.TryGetValue(id, out poly))
				{
					poly.Face2 = psFc;
					// Adjacency is added to both faces only once per pair, even when they share
					// several edges.
					if(!psFc.AdjacentFaces.Contains(poly.Face1))
					{
						psFc.AdjacentFaces.Add(poly.Face1);
						poly.Face1.AdjacentFaces.Add(psFc);
					}
				}
				else
					poly = new Edge(psFc, Vertices[startIndex], Vertices[endIndex]);
				psPolys.Add(poly);
				// The polyline collects transformed positions, one per accepted edge end.
				outPl.Add(pt);
				pStart = p1;
			}
		}
		if (outPl.Count <= 0)
			return;
		// Closed by repeating the first point; a loop with no accepted edge adds no contour.
		outPl.Add(outPl[0]);
		psFc.Contours.Add(new Loop(psFc, ptIndices, psPolys, outPl));
	}
	/// <summary>
	/// Converts the graph into one representation item per connected shell, using a 30 degree split
	/// tolerance. The ExtrusionFaceBased and ForceVertical options are carried into useSharedPoints
	/// and useSharedLoops; in ConvertShell these skip the edge-direction search and enable the
	/// vertical-extrusion search. If any shell cannot be converted, the whole call returns null, as
	/// it does for an empty graph.
	/// </summary>
	internal List<IfcRepresentationItem> ConvertToRepresentationItems(DatabaseIfc model, IfcRepresentationItem.GeometryOptimizeOptions options)
	{
		double angleTolerance = RhinoMath.ToRadians(30);
		if (Faces.Count == 0)
			return null;
		List<FaceGraph> surfaces = SplitIntoShells();
		List<IfcRepresentationItem> results = new List<IfcRepresentationItem>();
		IfcRepresentationItem.ExtendedGeometryOptions go = new IfcRepresentationItem.ExtendedGeometryOptions(options){splitTolerance = angleTolerance};
		go.useSharedPoints = options.ExtrusionFaceBased;
		go.useSharedLoops = options.ForceVertical;
		foreach(FaceGraph surf in surfaces)
		{
			IfcRepresentationItem item = surf.ConvertShell(model, go);
			if(item == null)
				return null;
			results.Add(item);
		}
		return results;
	}
	/// <summary>
	/// Tries to represent one shell as an extrusion between two chosen end faces and, failing that,
	/// as a swept solid. Faces are first ordered by number of adjacent faces, most first. Several
	/// branches return null at once instead of moving on to later steps.
	/// </summary>
	internal IfcRepresentationItem ConvertShell(DatabaseIfc model, IfcRepresentationItem.ExtendedGeometryOptions options)
	{
		IfcRepresentationItem.ConvertCurveOptions cco = new IfcRepresentationItem.ConvertCurveOptions(options);
		double scale = options.Tolerance;
		double offsetPercentage = options.DeviationTolerance;
		double angleTolerance = options.AngleTolerance;
		List<Face> edgeAfc = Faces.Values.OrderByDescending(x => x.AdjacentFaces.Count).ToList();
		//1) Check for faces with inner loops
		List<Face> bottomFc = edgeAfc.Where(x => x.Contours.Count > 1).ToList();
		// Faces with holes decide the outcome: exactly two are tried as the ends, and any other
		// count, or a failed try, gives null.
		if(bottomFc.Count>0)
		{
			if(bottomFc.Count ==2)
			{
				IfcRepresentationItem result = checkIfcExtrudedAreaSolid(bottomFc[0], bottomFc[1], edgeAfc, model, options);
				if(result != null)
					return result;
			}
			return null;
		}
		//2) Check vertical extrusion
		if(options.useSharedLoops)
		{
			// Only with useSharedLoops: faces whose normal is parallel or opposite to world Z are
			// sorted by the Z of their first outer point. The lowest and highest are tried as the
			// ends, and with at least two such faces the result or null is returned here.
			edgeAfc = Faces.Values.Where(x => x.Plane.Normal.IsParallelTo(Vector3d.ZAxis, options.AngleTolerance) != 0).OrderBy(x => x.Contours[0].Points[0].Z).ToList();
			if(edgeAfc.Count>1)
			{
				IfcRepresentationItem result = checkIfcExtrudedAreaSolid(edgeAfc[0], edgeAfc[edgeAfc.Count-1], edgeAfc, model, options);
				if(result != null)
					return result;
				return null;
			}
		}

		if(!options.useSharedPoints)
		{
			// Only without useSharedPoints: the three longest edge vectors are tried as extrusion
			// directions. For each, faces are sorted by how far their normal is from that
			// direction, and the two closest are tried as ends. edgeAfc keeps the last such
			// ordering for the next step.
			List<Vector3d> parallel = Edges.Values.Select(x => x.End.Value - x.Start.Value).OrderByDescending(x => x.Length).Take(3).ToList();
			for(int i = 0; i<parallel.Count; i++)
			{
				Vector3d direction = parallel[i];
				edgeAfc = Faces.Values.OrderBy(x => getDeviation(x.Contours[0].Points, direction, options.DeviationTolerance)).ToList();
				if(edgeAfc.Count > 1)
				{
					IfcRepresentationItem result = checkIfcExtrudedAreaSolid(edgeAfc[0], edgeAfc[1], edgeAfc, model, options);
					if(result != null)
						return result;
				}
			}
		}
		//3) Check pairs of non adjacent faces
		for(int i = 0; i<3 && i<edgeAfc.Count; i++)
		{
			// Up to the first three faces are each paired with the next later face that is not
			// adjacent to it; if one has no such partner, the shell is rejected.
			Face current = edgeAfc[i];
			Face next = edgeAfc.Skip(i + 1).Where(x => x.Index != current.Index && !current.AdjacentFaces.Contains(x)).FirstOrDefault();
			if(next == null)
				return null;
			IfcRepresentationItem result = checkIfcExtrudedAreaSolid(current, next, edgeAfc, model, options);
			if(result != null)
				return result;
		}
		//4) Check swept solid
		List<Polyline> sections = getSweepSections(scale);
		if(sections == null || model.Release <= ReleaseVersion.IFC2x3)
			return null;
		// The directrix runs through the first point of every section, approximated as a curve.
		Polyline path = new Polyline(sections.Select(x => x[0]));
		Curve directrix = CurveApproximation.PolylineToCurve(path, scale, offsetPercentage, angleTolerance);
		Vector3d tangent = directrix.TangentAtStart;
		// With a non-vertical tangent, yAxis is horizontal and xAxis lies in the vertical plane
		// through the tangent, so the section plane is perpendicular to the start of the sweep.
		Vector3d yAxis = Vector3d.CrossProduct(tangent, Vector3d.ZAxis);
		Vector3d xAxis = Vector3d.CrossProduct(yAxis, tangent);
		Plane sectionPlane = new Plane(directrix.PointAtStart, xAxis, yAxis);
		Polyline profilePl = sections[0];
		// The first section is flattened onto the section plane and expressed in its coordinates
		// before becoming the profile.
		profilePl.Transform(Transform.PlanarProjection(sectionPlane));
		profilePl.Transform(Transform.ChangeBasis(Plane.WorldXY, sectionPlane));
		IfcProfileDef profile = IfcProfileDef.getIfcShape(model, "", new PolylineCurve(profilePl), cco, new List<int>());
		IfcCurve curve = IfcBoundedCurve.ConvertCurve(model, directrix, new IfcRepresentationItem.ConvertCurveOptions(offsetPercentage, scale, angleTolerance), new List<int>());
		return new IfcFixedReferenceSweptAreaSolid(profile, curve, model.Factory.ZAxis);
	}
	/// <summary>
	/// Tries to build an extrusion with firstFace as the profile end and secondFace as the opposite
	/// end. It returns a plain extrusion, a boolean difference or a CSG solid, or null when the
	/// faces do not fit. Both end planes are fitted with the tight tolerance first and the
	/// deviation tolerance as fallback. The profile plane testPlane is made perpendicular to the
	/// first face's loop normal v, and all profile comparisons happen in its coordinates.
	/// </summary>
	private IfcRepresentationItem checkIfcExtrudedAreaSolid(Face firstFace, Face secondFace, List<Face> faces, DatabaseIfc db, IfcRepresentationItem.ExtendedGeometryOptions options)
	{
		IfcRepresentationItem.ConvertCurveOptions cco = new IfcRepresentationItem.ConvertCurveOptions(options);
		double tolerance = options.Tolerance;
		double angleTolerance = options.AngleTolerance;
		double deviation = options.DeviationTolerance;
		double splitTolerance = options.splitTolerance;
		double maxAngle = options.maxAngleDegrees;
		Polyline top = firstFace.Contours[0].Points;
		Polyline bottom = secondFace.Contours[0].Points;
		Plane plane1 = CurveApproximation.GetPolylinePlane(top, tolerance);
		Plane plane2 = CurveApproximation.GetPolylinePlane(bottom, tolerance);
		if(!plane1.IsValid)
			plane1 = CurveApproximation.GetPolylinePlane(top, deviation);
		if(!plane1.IsValid)
			return null;
		if(!plane2.IsValid)
			plane2 = CurveApproximation.GetPolylinePlane(bottom, deviation);
		if(!plane2.IsValid)
			return null;
		Point3d origin = Point3d.Unset;
		Plane testPlane = plane1;
		Vector3d v = firstFace.Contours[0].getOriginalNormal(deviation);
		if(!v.IsValid)
			return null;
		// IsParallelTo gives 1 for parallel, -1 for opposite and 0 otherwise. A non-parallel
		// fitted plane is replaced by one perpendicular to v, and an opposite one has its Y axis
		// negated so its normal follows v.
		int dotProdNorm1 = v.IsParallelTo(plane1.ZAxis, angleTolerance);
		if(dotProdNorm1 == 0)
		{
			Vector3d vec0 = Vector3d.CrossProduct(v, plane1.YAxis);
			testPlane = new Plane(plane1.Origin, vec0, Vector3d.CrossProduct(v, vec0));
		}
		else if(dotProdNorm1 == -1) //flipped
		{
			testPlane = new Plane(plane1.Origin, plane1.XAxis, -plane1.YAxis);
			plane1 = testPlane;
		}
		// For a horizontal v, the X axis is Z×v and the Y axis is v×(Z×v), which equals world Z
		// scaled by |v|², so the profile's Y direction points up.
		if(v.IsPerpendicularTo(Vector3d.ZAxis))
		{
			Vector3d vec0 = Vector3d.CrossProduct(Vector3d.ZAxis, v);
			testPlane = new Plane(plane1.Origin, vec0, Vector3d.CrossProduct(v, vec0));
		}
		// Projection followed by change of basis expresses points in testPlane coordinates, with Z
		// near zero.
		Transform t2D = Transform.PlanarProjection(testPlane);
		List<Polyline> contoursOut = new List<Polyline>();
		foreach(Loop loop in firstFace.Contours)
		{
			Polyline outPl = new Polyline(loop.Points);
			outPl.Transform(t2D);
			outPl.Transform(Transform.ChangeBasis(Plane.WorldXY, testPlane));
			contoursOut.Add(outPl);
		}
		Polyline bottomOut = new Polyline(bottom);
		bottomOut.Transform(t2D);
		bottomOut.Transform(Transform.ChangeBasis(Plane.WorldXY, testPlane));
		// Either profile curve may be null; later code falls back to the polylines.
		PolyCurve contourTop = CurveApproximation.GetProfileCurve(contoursOut[0], splitTolerance, deviation / 2, maxAngle);
		PolyCurve contourBottom = CurveApproximation.GetProfileCurve(bottomOut, splitTolerance, deviation / 2, maxAngle);
		List<IfcExtrudedAreaSolid> arbitrary = new List<IfcExtrudedAreaSolid>();
		bool closedExtrusion = false;
		bool forcedExtrusion = false;
		// Example: in a box of six faces, each end is adjacent to four sides, and 4 + 2 = 6, so it
		// is a closed extrusion. The second test accepts graphs whose vertex key count equals the
		// number of loop indices on the two ends.
		if(firstFace.AdjacentFaces.Count + 2 == faces.Count && secondFace.AdjacentFaces.Count + 2 == faces.Count)
			closedExtrusion = true;
		else if(Vertices.Count == firstFace.Contours.Sum(x => x.PtIndices.Count) + secondFace.Contours.Sum(x => x.PtIndices.Count))
			closedExtrusion = true;
		else
		{
			// Otherwise, the face reaching lowest along plane1's Z axis replaces the second face
			// as the bottom, and its plane and profile are recomputed.
			BoundingBox encompass = CurveApproximation.GetBoundingBox(bottom, plane1);
			foreach(Face face in faces)
			{
				if(face.Index != firstFace.Index && face.Index != secondFace.Index)
				{
					BoundingBox bbTest = CurveApproximation.GetBoundingBox(face.Contours[0].Points, plane1);
					if(bbTest.Min.Z < encompass.Min.Z)
					{
						encompass = bbTest;
						secondFace = face;
						bottom = face.Contours[0].Points;
						plane2 = CurveApproximation.GetPolylinePlane(bottom, tolerance);
						bottomOut = new Polyline(bottom);
						bottomOut.Transform(t2D);
						bottomOut.Transform(Transform.ChangeBasis(Plane.WorldXY, testPlane));
						contourBottom = CurveApproximation.GetProfileCurve(bottomOut, splitTolerance, deviation / 2, maxAngle);
					}
				}
			}
			// plBottom's normal lies along testPlane's X axis. If any side face with more than
			// five simplified points has a normal within 5 degrees of perpendicular to it, the
			// normal is switched to testPlane's Y axis. If one is still perpendicular, the faces
			// are rejected.
			Plane plBottom = new Plane(testPlane.Origin, testPlane.ZAxis, testPlane.YAxis);
			bool forceVertical = true;
			double angle = RhinoMath.ToRadians(5);
			List<Plane> bottomPlanes = faces.Where(x => x.Index != firstFace.Index && x.Index != secondFace.Index).Select(x => CurveApproximation.SimplifyPolyline(x.Contours[0].Points, deviation)).Where(x => x.Count > 5).Select(x => CurveApproximation.GetPolylinePlane(x, tolerance)).ToList();
			foreach(Plane plBot in bottomPlanes)
			{
				if(plBot.Normal.IsPerpendicularTo(plBottom.ZAxis, angle))
				{
					forceVertical = false;
					break;
				}
			}
			if(!forceVertical)
			{
				plBottom = new Plane(testPlane.Origin, testPlane.ZAxis, testPlane.XAxis);
				foreach(Plane plBot in bottomPlanes)
				{
					if(plBot.Normal.IsPerpendicularTo(plBottom.ZAxis, angle))
						return null;
				}
			}
			// Both octrees deduplicate points within the deviation distance.
			NodeOctree profileNodes = new NodeOctree(deviation);
			NodeOctree topZoneNodes = new NodeOctree(deviation);
			if(CurveApproximation.IsSimilar(contoursOut[0], bottomOut, deviation) || contourTop != null && contourBottom != null && CurveApproximation.IsSimilarCurve(contourTop, contourBottom, deviation))
			{
				closedExtrusion = true;
			}
			else
			{
				// Only a bottom that simplifies to more than six points is examined here;
				// otherwise closedExtrusion stays false and the CSG branch below handles the pair.
				Polyline bp = CurveApproximation.SimplifyPolyline(bottom, deviation);
				if(bp.Count>6)
				{
					Polyline plReference = top;
					Polyline plWalk = bottom;
					Transform t = Transform.PlanarProjection(plane1);
					// The smaller profile is walked against the larger one, so both ends are
					// swapped when the top is smaller.
					if(contoursOut[0].BoundingBox.Diagonal.Length < bottomOut.BoundingBox.Diagonal.Length)
					{
						Polyline swap = plWalk;
						plWalk = plReference;
						plReference = swap;
						t = Transform.PlanarProjection(plane2);
						contoursOut.Clear();
						foreach(Loop loop in secondFace.Contours)
						{
							Polyline outPl = new Polyline(loop.Points);
							outPl.Transform(t2D);
							outPl.Transform(Transform.ChangeBasis(Plane.WorldXY, testPlane));
							contoursOut.Add(outPl);
						}
						contourTop = contourBottom;
					}
					// The loop is closed with its first point repeated, so starting from the
					// second-to-last point makes the first pair the closing segment.
					Point3d other = plWalk[plWalk.Count -2];
					foreach(Point3d pt in plWalk)
					{
						Point3d v0 = pt;
						v0.Transform(t);
						Point3d v1 = other;
						v1.Transform(t);
						Point3d sample = (v1+v0)/2;
						// Segment midpoints farther than deviation from the reference profile, and
						// not on an inner loop of the first face, mark a zone; both segment ends,
						// projected onto plBottom, are recorded there.
						if(plReference.ClosestPoint(sample).DistanceTo(sample)>deviation)
						{
							bool encapsulated = false;
							for(int i1 = 1; i1 < firstFace.Contours.Count; i1++)
							{
								if(firstFace.Contours[i1].Points.ClosestPoint(sample).DistanceTo(sample) < deviation)
								{
									encapsulated = true;
									break;
								}
							}
							if(!encapsulated)
							{
								Point3d pt0 = pt;
								pt0.Transform(Transform.PlanarProjection(plBottom));
								if(topZoneNodes.Find(pt0)==null)
									topZoneNodes.AddPoint(topZoneNodes.Count+1,pt0);
								pt0 = other;
								pt0.Transform(Transform.PlanarProjection(plBottom));
								if(topZoneNodes.Find(pt0)==null)
									topZoneNodes.AddPoint(topZoneNodes.Count+1,pt0);
							}
						}
						other = pt;
					}
					// Fewer than five distinct zone points count as a closed extrusion; more
					// reject the pair.
					if(topZoneNodes.Count<5)
						closedExtrusion = true;
					else
						return null;
				}
			}
			// forcedExtrusion stays true even if a side face with holes later clears
			// closedExtrusion.
			if(closedExtrusion)
			{
				forcedExtrusion = true;
				foreach(Polyline pl in firstFace.Contours.Select(x => x.Points))
					profileNodes.AddPolyline(pl);
				profileNodes.AddPolyline(bottom);
				NodeOctree outsideNodes = new NodeOctree(deviation);
				List<Polyline> sidePolylines = new List<Polyline>();
				foreach(Face face in Faces.Values)
				{
					if(face.Index != firstFace.Index && face.Index != secondFace.Index)
					{
						// A side face with holes sends the pair to the CSG branch.
						if(face.Contours.Count > 1)
						{
							closedExtrusion = false;
							break;
						}
						Polyline simplified = CurveApproximation.SimplifyPolyline(face.Contours[0].Points, tolerance);
						// Vertices farther than deviation from the simplified side polyline are
						// kept as profile points, so detail lost to simplification is still
						// tracked.
						foreach(int index in face.Contours[0].PtIndices)
						{
							Point3d pt = Vertices[index].Value;
							int closest = simplified.ClosestIndex(pt);
							if(simplified[closest].DistanceTo(pt) > deviation && profileNodes.Find(pt) == null)
								profileNodes.AddPoint(profileNodes.Count + 1, pt);
						}
						// The first point is skipped because it repeats as the last point of the
						// closed polyline.
						sidePolylines.Add(new Polyline(simplified.Skip(1)));
					}
				}
				foreach(Polyline pl in sidePolylines)
				{
					foreach(Point3d pt in pl)
					{
						// Each new side point is mapped into testPlane coordinates. Points on an
						// end contour or near the top curve join the profile and the top zone.
						// Other points must lie inside the outer profile, or the pair is rejected,
						// and are collected as outside points.
						if(profileNodes.Find(pt) == null)
						{
							Point3d ps = pt;
							ps.Transform(t2D);
							ps.Transform(Transform.ChangeBasis(Plane.WorldXY, testPlane));
							bool onContour = false;
							foreach(Polyline contour in contoursOut)
							{
								if(contour.ClosestPoint(ps).DistanceTo(ps) < deviation)
								{
									onContour = true;
									break;
								}
							}
							if(!onContour)
							{
								if(CurveApproximation.ClosestPoint(contourTop, ps, deviation).DistanceTo(ps) > deviation)
								{
									if(!CurveApproximation.IsInside(contoursOut[0], ps, deviation))
										return null;
									ps = pt;
									ps.Transform(Transform.PlanarProjection(plBottom));
									if(outsideNodes.Find(ps) == null)
										outsideNodes.AddPoint(outsideNodes.Count + 1, ps);
									continue;
								}
							}
							profileNodes.AddPoint(profileNodes.Count + 1, pt);
							ps = pt;
							ps.Transform(Transform.PlanarProjection(plBottom));
							if(topZoneNodes.Find(ps) == null)
								topZoneNodes.AddPoint(topZoneNodes.Count + 1, ps);
						}
					}
				}
				// When there are more than four outside points, each must coincide with a top zone
				// point.
				if(outsideNodes.Count > 4)
				{
					foreach(Point3d pt in outsideNodes.GetPoints())
					{
						if(topZoneNodes.Find(pt) == null)
							return null;
					}
				}
				if(closedExtrusion && topZoneNodes.Count > 0)
				{
					// A side polyline with at least four points and a length of at least 4 × 500 ×
					// deviation, whose points all fall in the top zone, rejects the pair; with
					// deviation 0.001 that length is 2.
					double maxValue = 500 * deviation;
					foreach(Polyline pl in sidePolylines.ConvertAll(x => CurveApproximation.SimplifyPolyline(x, deviation)))
					{
						if(pl.Count >=4 && !(pl.Length < 4 * maxValue))
						{
							bool abort = true;
							foreach(Point3d pt in pl)
							{
								Point3d projected = pt;
								projected.Transform(Transform.PlanarProjection(plBottom));
								if(topZoneNodes.Find(projected)==null)
								{
									abort = false;
									break;
								}
							}
							if(abort)
								return null;
						}
					}
					// The top zone points become one polyline, cut into pieces wherever a point
					// comes within deviation of the Y limits of the ends' bounding box in plBottom
					// coordinates. Each piece of more than two points becomes a profile, extended
					// and stretched to the box, and extruded along plBottom's normal as a cutter.
					Polyline pln = CurveApproximation.GetRelevantPolyline(topZoneNodes.GetPoints(), deviation);
					if(pln == null || pln.Count < 3)
						return null;
					closedExtrusion = true;

					BoundingBox bb = new PolylineCurve(top).GetBoundingBox(plBottom);
					bb.Union(new PolylineCurve(bottom).GetBoundingBox(plBottom));
					Polyline plIn = new Polyline();
					plIn.Add(pln[0]);
					for(int k = 1; k < pln.Count; k++)
					{
						plIn.Add(pln[k]);
						Point3d evaluation = Point3d.Unset;
						plBottom.RemapToPlaneSpace(pln[k], out evaluation);
						if(k+1 == pln.Count || evaluation.Y < bb.Min.Y + deviation || evaluation.Y > bb.Max.Y - deviation)
						{
							if(plIn.Count > 2)
							{
								PolyCurve pc = CurveApproximation.GetProfileCurve(plIn, splitTolerance, deviation, maxAngle);
								if(pc == null)
									return null;
								pc.Transform(Transform.ChangeBasis(Plane.WorldXY, plBottom));
								pc = CurveApproximation.Extend(pc, CurveEnd.Both, plIn.Length / 20, CurveExtensionStyle.Smooth, tolerance);
								CurveApproximation.ExtendToBoundingBox(pc, Vector3d.XAxis, tolerance, bb);
								IfcProfileDef profile = IfcProfileDef.getIfcShape(db, "", pc, cco, new List<int>());
								// The base is 10% of the box height below its lowest Z, and the
								// depth is 1.2 times the height; for Z from 0 to 10 the cutter
								// spans −1 to 11.
								Point3d basePoint = plBottom.Origin + (bb.Min.Z - (bb.Max.Z - bb.Min.Z) *0.1) * plBottom.ZAxis;
								IfcAxis2Placement3D a3d = new IfcAxis2Placement3D(db, new Plane(basePoint, plBottom.XAxis, plBottom.YAxis));
								arbitrary.Add(new IfcExtrudedAreaSolid(profile, a3d, (bb.Max.Z - bb.Min.Z)*1.2, new List<int>()));
								plIn = new Polyline();
								// The point after a cut starts the next piece, and k advances past
								// it.
								if(k+1 < pln.Count)
									plIn.Add(pln[++k]);
							}
						}
					}
				}
			}
			// Builds the extrusion with a cut. Faces adjacent to the top, or sharing a top vertex,
			// are side faces; the rest are remaining faces. Any such face with holes rejects the
			// pair.
			if(!closedExtrusion)
			{
				HashSet<int> topIndices = new HashSet<int>();
				HashSet<int> sideFaces = new HashSet<int>();
				foreach(Loop loop in firstFace.Contours)
				{
					foreach(int index in loop.PtIndices)
						topIndices.Add(index);
				}
				foreach(Face face in firstFace.AdjacentFaces)
					sideFaces.Add(face.Index);
				List<Face> remaining = new List<Face>();
				foreach(Face face in Faces.Values)
				{
					if(face.Index != firstFace.Index && !sideFaces.Contains(face.Index))
					{
						if(face.Contours.Count > 1)
							return null;
						Loop loop = face.Contours[0];
						bool touches = false;
						foreach(int index in loop.PtIndices)
						{
							if(topIndices.Contains(index))
							{
								touches = true;
								sideFaces.Add(face.Index);
								break;
							}
						}
						if(!touches)
							remaining.Add(face);
					}
				}
				HashSet<int> sideIndices = new HashSet<int>();
				NodeOctree sideNodes = new NodeOctree(deviation);
				foreach(Face face in Faces.Values)
				{
					if(sideFaces.Contains(face.Index))
					{
						// Each side vertex not on the top must, in testPlane coordinates, lie on
						// an end contour or within deviation of the top curve.
						foreach(int index in face.Contours[0].PtIndices)
						{
							if(!sideIndices.Contains(index) && !topIndices.Contains(index))
							{
								Point3d pt = Vertices[index].Value;
								sideIndices.Add(index);
								sideNodes.AddPoint(index, pt);
								pt.Transform(Transform.PlanarProjection(testPlane));
								pt.Transform(Transform.ChangeBasis(Plane.WorldXY, testPlane));
								bool onContour = false;
								foreach(Polyline contour in contoursOut)
								{
									if(contour.ClosestPoint(pt).DistanceTo(pt) < deviation)
									{
										onContour = true;
										break;
									}
								}
								if(!onContour)
								{
									if(contourTop != null && !(CurveApproximation.ClosestPoint(contourTop, pt, deviation).DistanceTo(pt) > deviation))
										continue;
									return null;
								}
							}
						}
					}
				}
				HashSet<string> edgeIds = new HashSet<string>();
				int count = 0;
				List<Line> lines = new List<Line>();
				foreach(Face face in remaining)
				{
					bool adjacent = false;
					foreach(Face adj in face.AdjacentFaces)
					{
						if(sideFaces.Contains(adj.Index))
						{
							adjacent = true;
							break;
						}
					}
					// Remaining faces that touch no side face count once each if they hold a
					// vertex outside the side set. More than max(2, sideIndices.Count / 20)
					// rejects the pair; for example, the limit is 5 with 100 side indices.
					if(!adjacent)
					{
						foreach(int index in face.Contours[0].PtIndices)
						{
							if(!sideIndices.Contains(index))
							{
								count++;
								break;
							}
						}
						if(count > Math.Max(2, sideIndices.Count / 20d))
							return null;
					}
					// Each edge of a remaining face is kept once as a line, and its ends join the
					// side points.
					foreach(Edge edge in face.Contours[0].Edges)
					{
						if(!edgeIds.Contains(edge.Id))
						{
							edgeIds.Add(edge.Id);
							lines.Add(new Line(edge.Start.Value, edge.End.Value));
							if(!sideIndices.Contains(edge.Start.Index))
							{
								sideIndices.Add(edge.Start.Index);
								sideNodes.AddPoint(edge.Start.Index, edge.Start.Value);
							}
							if(!sideIndices.Contains(edge.End.Index))
							{
								sideIndices.Add(edge.End.Index);
								sideNodes.AddPoint(edge.End.Index, edge.End.Value);
							}
						}
					}
				}
				List<Point3d> sectionPoints = new List<Point3d>();
				Plane sectionPlane = Plane.Unset;
				double depth = 0;
				// The longest quarter of the lines are tried as section directions, so fewer than
				// four lines give no section. Each builds a plane perpendicular to the line and
				// projects the side points into it. The line giving the fewest distinct projected
				// points wins. Depth is the largest height of side points above testPlane, never
				// below zero.
				foreach(Line line in lines.OrderByDescending(x => x.Length).Take(lines.Count / 4).ToList())
				{
					Vector3d direction = line.To - line.From;
					Vector3d yAxis = Vector3d.CrossProduct(testPlane.ZAxis, direction);
					Vector3d xAxis = Vector3d.CrossProduct(direction, yAxis);
					Plane plane = new Plane(line.From, xAxis, yAxis);
					NodeOctree sectionNodes = new NodeOctree(deviation);
					Point3d mapped = Point3d.Unset;
					double maxZ = 0;
					foreach(Point3d pt in sideNodes.GetPoints())
					{
						if(testPlane.RemapToPlaneSpace(pt, out mapped) && mapped.Z > maxZ)
							maxZ = mapped.Z;
						if(plane.RemapToPlaneSpace(pt, out mapped))
						{
							mapped = plane.PointAt(mapped.X, mapped.Y);
							if(sectionNodes.Find(mapped) == null)
								sectionNodes.AddPoint(sectionNodes.Count + 1, mapped);
						}
					}
					if(sectionPoints.Count == 0 || sectionNodes.Count < sectionPoints.Count)
					{
						sectionPoints = sectionNodes.GetPoints();
						sectionPlane = plane;
						depth = maxZ;
					}
				}
				if(sectionPoints.Count > 0)
				{
					// The winning points form a section polyline. When the profile has a single
					// segment, an arc fit gives a circular cutter and a straight segment gives a
					// half-space through it.
					Polyline section = CurveApproximation.GetRelevantPolyline(sectionPoints, deviation);
					if(section != null && section.Count > 3)
					{
						PolyCurve pc = CurveApproximation.GetProfileCurve(section, splitTolerance, deviation, 10);
						BoundingBox bbox = BoundingBox.Empty;
						Arc arc = Arc.Unset;
						IfcBooleanOperand cutter = null;
						if(pc != null && pc.SegmentCount == 1)
						{
							Curve segment = pc.SegmentCurve(0);
							if(CurveApproximation.TryFitArc(segment, tolerance, out arc))
							{
								Point3d center = Point3d.Unset;
								testPlane.RemapToPlaneSpace(arc.Center, out center);
								bbox = new ArcCurve(arc).GetBoundingBox(sectionPlane);
								// The arc is dropped when its box in the section plane starts
								// above its centre's height, or when its centre's height in
								// testPlane exceeds ten times the depth.
								if(bbox.Min.Z > center.Z || Math.Abs(center.Z) > 10 * depth)
									arc = Arc.Unset;
							}
							else if(segment.IsLinear(deviation))
							{
								Point3d start = segment.PointAtStart;
								Vector3d dir = segment.PointAtEnd - start;
								Plane halfPlane = new Plane(start, dir, sectionPlane.Normal);
								// The half-space side is picked by which offset from the segment
								// start lies nearer plane1's origin.
								cutter = new IfcHalfSpaceSolid(db, halfPlane, (start + halfPlane.Normal).DistanceTo(plane1.Origin) < (start - halfPlane.Normal).DistanceTo(plane1.Origin));
							}
						}
						if(cutter == null)
						{
							bbox = new PolylineCurve(top).GetBoundingBox(sectionPlane);
							if(arc.IsValid)
							{
								Point3d center = arc.Plane.Origin + sectionPlane.Normal * (bbox.Min.Z - 0.1 * (bbox.Max.Z - bbox.Min.Z));
								IfcCircleProfileDef circle = new IfcCircleProfileDef(db, "", arc.Radius);
								IfcAxis2Placement3D placement = new IfcAxis2Placement3D(db, new Plane(center, sectionPlane.Normal));
								// The cylinder is offset along the section normal to 10% of the
								// top's extent below its lowest point, and runs 1.2 times that
								// extent. Unless forced, depth grows by a quarter of the radius.
								cutter = new IfcExtrudedAreaSolid(circle, placement, (bbox.Max.Z - bbox.Min.Z) * 1.2);
								if(!forcedExtrusion)
									depth += arc.Radius / 4;
							}
							else if(pc != null)
							{
								// A general section is extended by a tenth of its length at both
								// ends and closed with three lines pushed out along the section X
								// axis by the box diagonal, then extruded like the cylinder.
								double extension = section.Length / 10;
								pc = CurveApproximation.Extend(pc, CurveEnd.Both, extension, CurveExtensionStyle.Smooth, tolerance);
								BoundingBox bbSection = pc.GetBoundingBox(sectionPlane);
								BoundingBox bbProfile = pc.GetBoundingBox(testPlane);
								depth = bbProfile.Max.Z + bbSection.Diagonal.Length / 5;
								Point3d end = pc.PointAtEnd + bbSection.Diagonal.Length * sectionPlane.XAxis;
								Point3d start = pc.PointAtStart + bbSection.Diagonal.Length * sectionPlane.XAxis;
								pc.Append(new Line(pc.PointAtEnd, end));
								pc.Append(new Line(end, start));
								pc.Append(new Line(start, pc.PointAtStart));
								pc.Transform(Transform.ChangeBasis(Plane.WorldXY, sectionPlane));
								Point3d basePoint = sectionPlane.Origin + sectionPlane.Normal * (bbox.Min.Z - 0.1 * (bbox.Max.Z - bbox.Min.Z));
								IfcProfileDef profile = IfcProfileDef.getIfcShape(db, "", pc, cco, new List<int>());
								IfcAxis2Placement3D placement = new IfcAxis2Placement3D(db, new Plane(basePoint, sectionPlane.XAxis, sectionPlane.YAxis));
								cutter = new IfcExtrudedAreaSolid(profile, placement, 1.2 * (bbox.Max.Z - bbox.Min.Z));
							}
						}
						if(cutter != null)
						{
							IfcProfileDef profileDef = null;
							if(contourTop != null)
								profileDef = IfcProfileDef.getIfcShape(db, "", contourTop, cco, new List<int>());
							else
								profileDef = IfcProfileDef.getIfcShape(db, "", new PolylineCurve(contoursOut[0]), cco, new List<int>());
							if(profileDef != null)
							{
								// When the fitted top plane is not parallel to v, the profile
								// origin drops along testPlane Z to the top's lowest point less a
								// tenth of |v|, so the extrusion starts below the sloped top.
								Point3d profileOrigin = testPlane.Origin;
								if(plane1.Normal.IsParallelTo(v, angleTolerance) == 0)
								{
									BoundingBox bbTop = new PolylineCurve(top).GetBoundingBox(testPlane);
									profileOrigin = profileOrigin + testPlane.ZAxis * (bbTop.Min.Z - 0.1 * v.Length);
								}
								Plane profilePlane = new Plane(profileOrigin, testPlane.XAxis, testPlane.YAxis);
								// The extrusion depth is the height of the point at depth above
								// testPlane's origin, measured along the normal of the shifted
								// profile plane.
								profilePlane.RemapToPlaneSpace(testPlane.PointAt(0, 0, depth), out origin);
								IfcAxis2Placement3D profileAxis = new IfcAxis2Placement3D(db, profilePlane);
								IfcExtrudedAreaSolid extrudedSolid = new IfcExtrudedAreaSolid(profileDef, profileAxis, origin.Z);
								IfcBooleanResult booleanResult = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, extrudedSolid, cutter);
								return new IfcCsgSolid(booleanResult);
							}
						}
					}
				}
			}
		}
		// Without a closed or forced extrusion, both ends need the same number of loops.
		if(!(closedExtrusion || forcedExtrusion) && firstFace.Contours.Count != secondFace.Contours.Count)
			return null;
		if(forcedExtrusion || CurveApproximation.IsSimilar(top, bottom, deviation) || contourTop != null && contourBottom != null && CurveApproximation.IsSimilarCurve(contourTop, contourBottom, deviation))
		{
			List<Curve> voids = new List<Curve>();
			// Bottom inner loops are matched to top inner loops by nearness to the first projected
			// top point; a matched loop is removed so it is used only once.
			List<Loop> bottomLoops = secondFace.Contours.Skip(1).ToList();
			for(int k = 1; k < firstFace.Contours.Count; k++)
			{
				Loop loop = firstFace.Contours[k];
				Plane loopPlane = testPlane;
				Vector3d normal = loop.getOriginalNormal(tolerance);
				Polyline loopPl = new Polyline(loop.Points);
				if(!normal.IsValid)
					normal = v;
				else if(normal.IsParallelTo(testPlane.ZAxis, angleTolerance) == 0)
				{
					Vector3d vec0 = Vector3d.CrossProduct(normal, testPlane.YAxis);
					loopPlane = new Plane(testPlane.Origin, vec0, Vector3d.CrossProduct(normal, vec0));
				}
				t2D = Transform.PlanarProjection(loopPlane);
				loopPl.Transform(t2D);
				Loop match = null;
				Polyline matchPl = null;
				for(int n = 0; n < bottomLoops.Count; n++)
				{
					Polyline candidate = new Polyline(bottomLoops[n].Points);
					candidate.Transform(t2D);
					if(candidate.ClosestPoint(loopPl[0]).DistanceTo(loopPl[0]) < deviation)
					{
						match = bottomLoops[n];
						bottomLoops.RemoveAt(n);
						matchPl = candidate;
						break;
					}
				}
				loopPl.Transform(Transform.ChangeBasis(Plane.WorldXY, loopPlane));
				PolyCurve loopCurve = CurveApproximation.GetProfileCurve(loopPl, splitTolerance, deviation, maxAngle);
				// An unmatched top hole is kept as a void only for a forced extrusion.
				if(match == null)
				{
					if(!forcedExtrusion)
						return null;
					if(loopCurve != null)
						voids.Add(loopCurve);
					else
						voids.Add(new PolylineCurve(loopPl));
				}
				else
				{
					matchPl.Transform(Transform.ChangeBasis(Plane.WorldXY, loopPlane));
					PolyCurve matchCurve = CurveApproximation.GetProfileCurve(matchPl, splitTolerance, deviation, maxAngle);
					if(CurveApproximation.IsSimilar(loopPl, matchPl, deviation) || loopCurve != null && matchCurve != null && CurveApproximation.IsSimilarCurve(loopCurve, matchCurve, deviation))
					{
						// A matched hole tilted against v becomes its own extruded cutter, running
						// from the top's lowest to the bottom's highest point in the loop plane;
						// otherwise it becomes a profile void.
						if(v.IsParallelTo(normal, angleTolerance) == 0)
						{
							Curve curve = loopCurve;
							if(curve == null)
								curve = new PolylineCurve(loopPl);
							BoundingBox bbLoopTop = new PolylineCurve(top).GetBoundingBox(loopPlane);
							BoundingBox bbLoopBottom = new PolylineCurve(bottom).GetBoundingBox(loopPlane);
							IfcAxis2Placement3D placement = new IfcAxis2Placement3D(db, new Plane(loopPlane.Origin + bbLoopTop.Min.Z * loopPlane.ZAxis, loopPlane.XAxis, loopPlane.YAxis));
							arbitrary.Add(new IfcExtrudedAreaSolid(IfcProfileDef.getIfcShape(db, "", curve, cco, new List<int>()), placement, bbLoopBottom.Max.Z - bbLoopTop.Min.Z));
						}
						else if(loopCurve != null)
							voids.Add(loopCurve);
						else
							voids.Add(new PolylineCurve(loopPl));
					}
					else
						return null;
				}
			}
			Curve outer = contourTop;
			if(outer == null)
				outer = new PolylineCurve(contoursOut[0]);
			// With voids, a profile with voids is built, converting lines and arcs; otherwise the
			// outer curve alone is converted.
			IfcRepresentationItem.ConvertCurveOptions convertOptions = new IfcRepresentationItem.ConvertCurveOptions(options.DeviationTolerance, options.Tolerance, angleTolerance){ConvertLines = true, ConvertArcs = true};
			IfcProfileDef profile = null;
			if(voids.Count > 0)
				profile = new IfcArbitraryProfileDefWithVoids("", IfcBoundedCurve.ConvertBoundedCurve(db, outer, convertOptions), voids.ConvertAll(x => IfcCurve.Convert(db, x, convertOptions, new List<int>())));
			else
				profile = IfcProfileDef.getIfcShape(db, "", outer, cco, new List<int>());
			Point3d profileOrigin = testPlane.Origin;
			if(plane1.Normal.IsParallelTo(v, angleTolerance) == 0)
			{
				BoundingBox bbTop = new PolylineCurve(top).GetBoundingBox(testPlane);
				profileOrigin = profileOrigin + testPlane.ZAxis * (bbTop.Min.Z - 0.1 * v.Length);
			}
			Plane profilePlane = new Plane(profileOrigin, testPlane.XAxis, testPlane.YAxis);
			IfcAxis2Placement3D profileAxis = new IfcAxis2Placement3D(db, profilePlane);
			// Depth is the bottom's highest point measured along the profile plane's normal.
			BoundingBox bbBottom = new PolylineCurve(bottom).GetBoundingBox(profilePlane);
			IfcExtrudedAreaSolid extrudedSolid = new IfcExtrudedAreaSolid(profile, profileAxis, bbBottom.Max.Z);
			IfcBooleanResult boolFin = null;
			if(plane1.Normal.IsParallelTo(v, angleTolerance) == 0)
			{
				// A sloped top is cut off by a half-space on its fitted plane, with the side
				// chosen from the angle between its normal and testPlane's.
				boolFin = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, extrudedSolid, new IfcHalfSpaceSolid(db, plane1, BasicOpenNurbs.calcAngleBetweenVectors(plane1.Normal, testPlane.Normal) < Math.PI / 2));
			}
			if(plane2.Normal.IsParallelTo(v, angleTolerance) == 0)
			{
				// A sloped bottom lengthens the extrusion by 10% before its own half-space cut.
				extrudedSolid.Depth = extrudedSolid.Depth * 1.1;
				if(boolFin == null)
					boolFin = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, extrudedSolid, new IfcHalfSpaceSolid(db, plane2, BasicOpenNurbs.calcAngleBetweenVectors(plane2.Normal, testPlane.Normal) > Math.PI / 2));
				else
					boolFin = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, boolFin, new IfcHalfSpaceSolid(db, plane2, BasicOpenNurbs.calcAngleBetweenVectors(plane2.Normal, testPlane.Normal) > Math.PI / 2));
			}
			// Without separate cutters, the plain or trimmed extrusion is returned; otherwise each
			// cutter is subtracted in turn and the result is wrapped as a CSG solid.
			if(arbitrary.Count == 0)
			{
				if(boolFin == null)
					return extrudedSolid;
				return boolFin;
			}
			if(boolFin == null)
				boolFin = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, extrudedSolid, arbitrary[0]);
			else
				boolFin = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, boolFin, arbitrary[0]);
			for(int k = 1; k<arbitrary.Count; k++)
				boolFin = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, boolFin, arbitrary[k]);
			return new IfcCsgSolid(boolFin);
		}
		return null;
	}
	/// <summary>
	/// Reads a swept tube as a series of cross-section polylines. The two faces with the most
	/// neighbours are the ends, and the start loop's order gives the first section. Each further
	/// section is reached by crossing the ring of four-sided faces to their opposite edges until
	/// the end face is reached. Returns null when the counts do not fit.
	/// </summary>
	private List<Polyline> getSweepSections(double tolerance)
	{
		List<Face> faces = Faces.Values.OrderByDescending(x => x.AdjacentFaces.Count).ToList();
		Face start = faces[0];
		Face end = faces[1];
		List<Edge> startEdges = start.Contours[0].Edges;
		List<Edge> endEdges = end.Contours[0].Edges;
		// Example: a tube of eight-sided sections with three segments has 2 + 24 faces, and 24 is
		// a multiple of 8.
		int remainder = (faces.Count - 2) % startEdges.Count;
		if(remainder != 0 || startEdges.Count != end.Contours[0].Edges.Count || start.AdjacentFaces.Count != startEdges.Count || end.AdjacentFaces.Count != endEdges.Count)
			return null;
		foreach(Face face in faces.Skip(2))
		{
			if(face.AdjacentFaces.Count != 4)
				return null;
		}
		Loop loop = start.Contours[0];
		List<Face> ring = new List<Face>();
		List<Edge> edges = loop.Edges;
		// The ring is the face on the other side of each start edge.
		foreach(Edge edge in edges)
			ring.Add(edge.Face1 == start ? edge.Face2 : edge.Face1);
		Edge edge0 = edges[0];
		Edge edge1 = edges[1];
		int index0 = edge0.Start.Index;
		int index1 = edge0.End.Index;
		Vertex current = null;
		List<int> indices = new List<int>();
		// The first edge is oriented so it ends at the vertex shared with the second edge. Each
		// later edge adds its other end, and the last index, a repeat of the first, is removed.
		if(index0 == edge1.Start.Index || index0 == edge1.End.Index)
		{
			current = edge0.Start;
			indices.Add(index1);
			indices.Add(index0);
		}
		else
		{
			current = edge0.End;
			indices.Add(index0);
			indices.Add(index1);
		}
		foreach(Edge edge in edges.Skip(1))
		{
			current = edge.End == current ? edge.Start : edge.End;
			indices.Add(current.Index);
		}
		indices.RemoveAt(indices.Count - 1);
		List<Polyline> results = new List<Polyline>();
		Polyline pl = new Polyline(indices.Select(x => indexToPoint(x)));
		pl.Add(pl[0]);
		results.Add(pl);
		bool finished = false;
		while(!finished)
		{
			List<Face> nextRing = new List<Face>();
			List<Edge> nextEdges = new List<Edge>();
			List<int> nextIndices = new List<int>();
			Face previous = ring.Last();
			pl = new Polyline();
			// For each ring face, the edge shared with the previous ring face gives the next
			// section vertex, as its end opposite the current index.
			for(int i = 0; i < indices.Count; i++)
			{
				Face face = ring[i];
				Loop faceLoop = face.Contours[0];
				Edge edge = edges[i];
				int index = indices[i];
				Edge shared = null;
				foreach(Edge e in faceLoop.Edges)
				{
					if(e.Face1 == previous && e.Face2 == face)
					{
						shared = e;
						break;
					}
					if(e.Face1 == face && e.Face2 == previous)
					{
						shared = e;
						break;
					}
				}
				if(shared == null)
					return null;
				Vertex next = shared.Start.Index == index ? shared.End : shared.Start;
				nextIndices.Add(next.Index);
				pl.Add(next.Value);
				Edge opposite = null;
				// Loops are taken as four-edged, so the edge two positions on is the opposite one
				// and leads to the next ring face.
				if(faceLoop.Edges[0] == edge)
					opposite = faceLoop.Edges[2];
				else if(faceLoop.Edges[1] == edge)
					opposite = faceLoop.Edges[3];
				else if(faceLoop.Edges[2] == edge)
					opposite = faceLoop.Edges[0];
				else if(faceLoop.Edges[3] == edge)
					opposite = faceLoop.Edges[1];
				nextRing.Add(opposite.Face1 == face ? opposite.Face2 : opposite.Face1);
				nextEdges.Add(opposite);
				previous = face;
			}
			// The walk stops once the face beyond the first opposite edge is the end face.
			if(nextRing[0] == end)
				finished = true;
			ring = nextRing;
			edges = nextEdges;
			indices = nextIndices;
			pl.Add(pl[0]);
			results.Add(pl);
		}
		return results;
	}

	/// <summary>
	/// Returns the smaller angle between the face's fitted normal, taken either way, and v. A
	/// result of 0 means the face is perpendicular to the direction, as an extrusion end would be.
	/// </summary>
	private static double getDeviation(Polyline points, Vector3d v, double tolerance)
	{
		Plane pln = CurveApproximation.GetPolylinePlane(points, tolerance);
		return Math.Min(BasicOpenNurbs.calcAngleBetweenVectors(pln.Normal, v), BasicOpenNurbs.calcAngleBetweenVectors(-pln.Normal, v));
	}

	/// <summary>
	/// Position of the Vertex stored under key i.
	/// </summary>
	private Point3d indexToPoint(int i)
	{
		return Vertices[i].Value;
	}
}
