/*
 * Models an IFC connected face set: a set of faces that it reads and writes as STEP, JSON and XML,
 * compares, duplicates and disposes, and that it converts to and from Rhino breps and meshes.
 * CreateFacesFromBrep turns a brep into advanced faces, while CreateFacesFromBrepWithPoints and
 * CreateFacesFromMesh build faces from point loops. ConvertBrep, parseTrim and parseEdge fill a
 * BrepCache with merged vertices and subdivided edges. These three share an octree, a vertex map,
 * an edge-use cache and a running vertex index across all faces. CollectLoopVerticesCore and
 * CreateProjectedMesh triangulate single faces from such loops. OptimizeWorker and OptimizeFaces
 * merge coplanar polygon faces; mOptimized keeps that merge from running again until
 * ToBrepWithCache clears it on its second build attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Ifc
{
    /// <summary>
    /// IFC4 EXPRESS DEFINITION
    /// ENTITY IfcConnectedFaceSet
	/// SUPERTYPE OF (ONEOF (IfcClosedShell, IfcOpenShell))
	/// SUBTYPE OF IfcTopologicalRepresentationItem 
	/// ;
	///   CfsFaces : SET [1:?] OF IfcFace;
	/// END_ENTITY;
    /// </summary>
    [global::System.Serializable]
    public partial class IfcConnectedFaceSet : IfcTopologicalRepresentationItem
    {
        /// <summary>
        /// Snapshot of the face set taken by OptimizeWorker on its first run, before any face
        /// merging. It is only assigned while still null, so later runs keep the first snapshot.
        /// </summary>
        internal BrepCache mOriginalBrep = null;
        /// <summary>
        /// Copy of the face list taken together with mOriginalBrep, so the unmerged faces stay
        /// reachable after mCfsFaces is replaced.
        /// </summary>
        internal STEP.SET<IfcFace> mOriginalFaces = null;
        /// <summary>
        /// Set by OptimizeFaces on entry and never reset there, even when merging fails, so later
        /// calls return null at once. ToBrepWithCache is the only method here that clears it.
        /// </summary>
        internal bool mOptimized = false;
        public STEP.SET<IfcFace> CfsFaces { get { return mCfsFaces; } }
        /// <summary>
        /// Backing set for CfsFaces. OptimizeWorker assigns a new set instance, so a reference to
        /// the old set taken earlier no longer tracks this item's faces.
        /// </summary>
        internal STEP.SET<IfcFace> mCfsFaces = new STEP.SET<IfcFace>();
        internal IfcConnectedFaceSet() { }
        /// <summary>
        /// Copy constructor for cross-database duplication. Each face is duplicated through the
        /// target database's factory with the same options, so the new set only references faces
        /// that live in db.
        /// </summary>
        internal IfcConnectedFaceSet(DatabaseIfc db, IfcConnectedFaceSet i, DuplicateOptions options) : base(db, i, options) { CfsFaces.AddRange(i.CfsFaces.ConvertAll(ent=> db.Factory.Duplicate<IfcFace>(ent, options)) ); }
        /// <summary>Constructor that accepts faces</summary>
        public IfcConnectedFaceSet(IEnumerable<IfcFace> faces) : base(faces.First().mDatabase) { mCfsFaces.AddRange(faces); }

        /// <summary>
        /// Gathers every T found on this item through the base class, then appends what each face
        /// yields, in face order. Entities reachable from more than one face are not de-duplicated.
        /// </summary>
        protected override List<T> Extract<T>(Type type)
        {
            List<T> result = base.Extract<T>(type);
            foreach(IfcFace f in CfsFaces)
                result.AddRange(f.Extract<T>());
            return result;
        }

        internal override void parseJSON(Newtonsoft.Json.Linq.JObject jSection)
        {
            base.parseJSON(jSection);
            // Resolves the "CfsFaces" JSON array into face entities through the database and
            // appends them to whatever the set already holds.
            CfsFaces.AddRange(mDatabase.extractJArray<IfcFace>(jSection["CfsFaces"] as Newtonsoft.Json.Linq.JArray));
        }

        protected override void setJSON(Newtonsoft.Json.Linq.JObject obj, BaseClassIfc host, BaseClassIfc.SetJsonOptions options)
        {
            base.setJSON(obj, host, options);
            // Writes the faces as the "CfsFaces" array, passing this item as host so the shared
            // helper can nest or reference each face.
            createArray(obj, "CfsFaces", CfsFaces, this, options);
        }
        /// <summary>
        /// STEP attribute text is a parenthesised list of entity references; faces #12 and #15 give
        /// "(#12,#15)". An empty set yields an empty string rather than "()".
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return (CfsFaces.Count == 0 ? "" : "(" + string.Join(",", CfsFaces.ConvertAll(x => "#" + x.StepId.ToString())) + ")"); }

        /// <summary>
        /// The face list is this entity's only attribute here. StripListLink reads the reference
        /// list and advances lineIndex past it, and each id is then looked up in dict, which throws
        /// KeyNotFoundException for an id that is absent. An entity that is not a face becomes null
        /// through the cast and is still added.
        /// </summary>
        internal override void ParseStep(string lines, ref int lineIndex, ReleaseVersion schema, int trailer, System.Collections.Concurrent.ConcurrentDictionary<int, BaseClassIfc> dict)
        {
            List<int> lst = STEP.ParserSTEP.StripListLink(lines, ref lineIndex, trailer);
            CfsFaces.AddRange(lst.ConvertAll(x => (dict[x] as IfcFace)));
        }

        internal override void ReadXml(System.Xml.XmlElement ele)
        {
            base.ReadXml(ele);
            foreach (System.Xml.XmlNode n in ele.ChildNodes)
            {
                string str = n.Name;
                // Only children named exactly "CfsFaces" are read. Every child element inside is
                // parsed as a face, and entries that parse to null are skipped.
                if (string.Compare(str, "CfsFaces") == 0)
                {
                    foreach (System.Xml.XmlNode cn in n.ChildNodes)
                    {
                        IfcFace f = mDatabase.ParseXml<IfcFace>(cn as System.Xml.XmlElement);
                        if (f != null)
                            CfsFaces.Add(f);
                    }
                }
            }
        }

        internal override void WriteXml(System.Xml.XmlElement parent, BaseClassIfc host, Dictionary<string, System.Xml.XmlElement> dict)
        {
            base.WriteXml(parent, host, dict);
            // The CfsFaces container element is always created in the database's XML namespace and
            // appended, even when the set is empty.
            System.Xml.XmlElement faces = parent.OwnerDocument.CreateElement("CfsFaces", mDatabase.mXmlNamespace);
            parent.AppendChild(faces);
            foreach (IfcFace f in CfsFaces)
                faces.AppendChild(f.CreateXMLElement(parent.OwnerDocument, "", host, dict));
        }

        /// <summary>
        /// Order-insensitive comparison: the counts must match, and each face of this set must
        /// match a distinct face of the other within tolerance. Only after that do the base-class
        /// checks run.
        /// </summary>
        internal override bool acceptElementForComparison(BaseClassIfc obj, double tolerance)
        {
            IfcConnectedFaceSet cfs = obj as IfcConnectedFaceSet;
            if (cfs == null || mCfsFaces.Count != cfs.mCfsFaces.Count)
                return false;
            // Working copy of the other set's faces. A matched face is removed so it cannot match
            // twice. Example: for {A, B} against {B', A'}, A matches A' at index 1, which is
            // removed, and B then matches B'.
            List<IfcFace> lst = cfs.CfsFaces.ToList();
            foreach (IfcFace f in CfsFaces)
            {
                bool found = false;
                // Takes the first acceptable candidate in list order, so the match is greedy. The
                // cost grows with the product of the two face counts.
                for (int i = 0; i < lst.Count; i++)
                {
                    if (f.acceptElementForComparison(lst[i], tolerance))
                    {
                        found = true;
                        lst.RemoveAt(i);
                        break;
                    }
                }
                if (!found)
                    return false;
            }
            return base.acceptElementForComparison(obj, tolerance);
        }

        internal override IfcRepresentationItem ToTessellatedFaceSet(IfcRoot.TessellationOptions options)
        {
            double tol = mDatabase.Tolerance;
            STEP.SET<IfcFace> cfsFaces = CfsFaces;
            // The closed flag of the tessellation follows the subtype: a closed shell gives TRUE,
            // an open shell gives FALSE and a plain connected face set gives UNKNOWN.
            IfcTessellatedFaceSet tfs = IfcRepresentationItem.CreateTessellatedFaceSet(mDatabase, cfsFaces, (this is IfcClosedShell ? IfcLogicalEnum.TRUE : (this is IfcOpenShell? IfcLogicalEnum.FALSE : IfcLogicalEnum.UNKNOWN)), tol);
            // When tessellation fails, null is returned and this item is not passed to
            // ReplaceDatabase.
            if (tfs != null)
            {
                ReplaceDatabase(tfs);
                return tfs;
            }
            return null;
        }

        /// <summary>
        /// Reuses one copy of identical face sets when duplicating with CommonGeometry. Styled or
        /// layer-assigned items, and calls without CommonGeometry, get null back instead of a
        /// shared instance.
        /// </summary>
        internal override BaseClassIfc CreateDuplicate(DatabaseIfc target, DuplicateOptions options)
        {
            bool common = options.CommonGeometry, wasStyled = StyledByItem != null, wasLayered =LayerAssignment!=null;
            if (!common || wasStyled || wasLayered)
                return null;
            IfcConnectedFaceSet res = target.Factory.Duplicate(this, options) as IfcConnectedFaceSet;
            // Cache key is the target StepIds of the duplicated faces joined by "-"; faces #10,
            // #11 and #12 give "10-11-12". Two sets therefore share a copy only when their faces
            // duplicated to the same ids in the same order.
            string fStr = string.Join("-", res.mCfsFaces.Select(x => x.StepId));
            IfcConnectedFaceSet retVal;
            // On a hit the freshly duplicated copy's slot in the target database is set to null
            // and the cached set is returned, so only one copy stays registered. On a miss this
            // copy becomes the cached one.
            if (options.DuplicateCache.UniqueGeometry.TryGetValue(fStr, out retVal))
            {
                target[res.StepId] = null;
                return retVal;
            }
            else
                options.DuplicateCache.UniqueGeometry[fStr] = res;
            return res;
        }

        /// <summary>
        /// Uses the id resolved for the last face, so the set resolves to whatever that face
        /// resolves to. An empty set falls back to its own StepId.
        /// </summary>
        internal override int ResolveStepId()
        {
            IfcFace face = mCfsFaces.LastOrDefault();
            if (face != null)
                return face.ResolveStepId();
            return StepId;
        }

        protected override bool DisposeWorker(bool children)
        {
            if(children)
                foreach (IfcFace f in mCfsFaces.ToList())
                    if (f!= null)
                        f.Dispose(children);
            return base.DisposeWorker(children);
        }

        /// <summary>
        /// Collects the cartesian points of every bound of every face, keyed by StepId. A point
        /// entity reached through several bounds appears once. Distinct entities at the same
        /// coordinates are all kept, since only ids are compared.
        /// </summary>
        internal IEnumerable<IfcCartesianPoint> GetUniqueCartesianPoints()
        {
            Dictionary<int, IfcCartesianPoint> dictPts = new Dictionary<int, IfcCartesianPoint>();
            IfcCartesianPoint cp = null;
            foreach (IfcFace f in CfsFaces)
            {
                foreach(IfcFaceBound b in f.Bounds)
                {
                    foreach(IfcCartesianPoint p in b.Bound.Extract<IfcCartesianPoint>())
                    {
                        // The first occurrence of an id is stored and later ones are ignored.
                        if(!dictPts.TryGetValue(p.StepId,out cp))
                            dictPts[p.StepId] = p;
                    }
                }
            }
            return dictPts.Values;
        }
        internal IfcConnectedFaceSet(DatabaseIfc db, Rhino.Geometry.Mesh mesh) : base(db)
        {
            // Uses default conversion options built from the database tolerance.
            CfsFaces.AddRange(CreateFacesFromMesh(db, mesh, new IfcRepresentationItem.GeometryToIfcOptions(db.Tolerance, db)));
        }
        internal IfcConnectedFaceSet(DatabaseIfc db, Rhino.Geometry.Mesh mesh, IfcRepresentationItem.GeometryToIfcOptions options) : base(db)
        {
            CfsFaces.AddRange(CreateFacesFromMesh(db, mesh, options));
        }

        /// <summary>
        /// Converts a brep into advanced faces. A single-face brep is handled by chaining its edges
        /// in adjacency order. Any other brep first gets merged vertices and per-edge curves, and
        /// then one face per brep face with an outer loop, with edges shared through dictBrepEdges.
        /// </summary>
        internal static List<IfcFace> CreateFacesFromBrep(DatabaseIfc db, Rhino.Geometry.Brep brep, IfcRepresentationItem.GeometryToIfcOptions options)
        {
            double tol = options.Tolerance;
            Rhino.Geometry.Brep mb = brep;
            IfcRepresentationItem.GeometryToIfcOptions convertOptions = new IfcRepresentationItem.GeometryToIfcOptions(options);
            // Both octrees use the conversion tolerance, so points closer than tol are treated as
            // the same vertex or edge location.
            ZenviNia.Geometry.NodeOctree ocTreeVertex = new ZenviNia.Geometry.NodeOctree(tol);
            ZenviNia.Geometry.NodeOctree ocTreeEdge = new ZenviNia.Geometry.NodeOctree(tol);
            List<IfcFace> result = new List<IfcFace>();
            if (mb.Faces.Count == 1)
            {
                Rhino.Geometry.BrepFace brepFace = mb.Faces[0];

                // The face's adjacent edges are copied as free curves in adjacency order. The loop
                // below assumes consecutive curves touch end to start in some direction.
                List<Rhino.Geometry.Curve> edgs = brepFace.AdjacentEdges().ToList().ConvertAll(x => mb.Edges[x].DuplicateCurve());
                List<IfcOrientedEdge> lst = new List<IfcOrientedEdge>();
                Rhino.Geometry.Point3d pt = Rhino.Geometry.Point3d.Unset;
                for (int i = 0; i < edgs.Count; i++)
                {
                    Rhino.Geometry.Curve edge = edgs[i];
                    bool ori = true;
                    if (i == 0)
                    {
                        Rhino.Geometry.Curve cn = edgs[edgs.Count - 1];
                        Rhino.Geometry.Point3d start = edge.PointAtStart, end = edge.PointAtEnd, sn = cn.PointAtStart, en = cn.PointAtEnd;
                        // For the first edge, the end nearer to the last edge of the loop is taken
                        // as its start. Example: if the last edge touches (0,0,0) and this edge
                        // runs from (0,0,0) to (1,0,0), the start distance is 0 against 1, so ori
                        // is true.
                        ori = Math.Min(start.DistanceTo(sn), start.DistanceTo(en)) < Math.Min(end.DistanceTo(sn), end.DistanceTo(en));
                    }
                    else
                        ori = edge.PointAtStart.DistanceTo(pt) < edge.PointAtEnd.DistanceTo(pt);
                    // The far end of this edge becomes the point the next edge must connect to.
                    pt = ori ? edge.PointAtEnd : edge.PointAtStart;
                    IfcEdgeCurve ic = IfcEdgeCurve.CreateFromCurve(db, edge, ocTreeVertex, ori, tol, convertOptions.AngleTolerance, ocTreeEdge);
                    // The direction is already passed into CreateFromCurve through ori, so the
                    // oriented edge always uses the edge curve's own sense.
                    IfcOrientedEdge oe = new IfcOrientedEdge(ic, true);
                    lst.Add(oe);
                }
                IfcEdgeLoop loop = new IfcEdgeLoop(lst);
                IfcFaceOuterBound fob = new IfcFaceOuterBound(loop, true);
                // The surface is converted from the brep face itself, and the face's sense is the
                // opposite of OrientationIsReversed.
                IfcSurface surface = IfcSurface.convert(db, brepFace, convertOptions, new List<int>());
                IfcAdvancedFace aface = new IfcAdvancedFace(fob, surface, !brepFace.OrientationIsReversed);
                result.Add(aface);
                return result;
            }
            Rhino.Geometry.Point3d[] pts = mb.DuplicateVertices();
            List<IfcVertexPoint> ifcPoints = new List<IfcVertexPoint>();
            foreach (Rhino.Geometry.Point3d p in pts)
            {
                // Brep vertices closer than tol to one already added reuse that one. The octree
                // stores the vertex point's StepId, so later db[nodeIndex] lookups give back the
                // vertex entity.
                ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> ptN = ocTreeVertex.checkDuplicate(p);
                if (ptN == null)
                {
                    IfcVertexPoint vs = new IfcVertexPoint(db, p);
                    ifcPoints.Add(vs);
                    ocTreeVertex.add(vs.StepId, p);
                }
            }
            Dictionary<int, IfcEdgeCurve> dictBrepEdges = new Dictionary<int, IfcEdgeCurve>();
            // Edge curves are created with arcs converted and polylines left unconverted.
            IfcRepresentationItem.ConvertCurveOptions ifcEdgeOptions = new IfcRepresentationItem.ConvertCurveOptions(convertOptions) { ConvertArcs=true, ConvertPolylines=false };
            // A brep with exactly one 3D curve is handled separately from the per-edge loop below.
            if (mb.Curves3D.Count == 1)
            {
                Rhino.Geometry.Curve curv = mb.Curves3D[0];
                Rhino.Geometry.PolyCurve polyC = curv as Rhino.Geometry.PolyCurve;
                if (polyC != null)
                {
                    // The polycurve's start is merged with an existing vertex when one lies within
                    // tolerance, or else a new vertex is created.
                    ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> locBrepS = ocTreeVertex.checkDuplicate(polyC.PointAtStart);
                    if (locBrepS == null)
                    {
                        IfcVertexPoint ifcV = new IfcVertexPoint(db, polyC.PointAtStart);
                        ifcPoints.Add(ifcV);
                        locBrepS = ocTreeVertex.add(ifcV.StepId, polyC.PointAtStart);
                    }
                    IfcVertexPoint start = db[locBrepS.nodeIndex] as IfcVertexPoint;
                    for (int i = 0; i < polyC.SegmentCount; i++)
                    {
                        Rhino.Geometry.Curve seg = polyC.SegmentCurve(i);
                        // Each segment's end becomes a vertex in the same way and then serves as
                        // the start of the next segment, so the vertices are shared along the
                        // chain.
                        locBrepS = ocTreeVertex.checkDuplicate(seg.PointAtEnd);
                        if (locBrepS == null)
                        {
                            IfcVertexPoint ifcV = new IfcVertexPoint(db, seg.PointAtEnd);
                            ifcPoints.Add(ifcV);
                            locBrepS = ocTreeVertex.add(ifcV.StepId, seg.PointAtEnd);
                        }
                        IfcVertexPoint end = db[locBrepS.nodeIndex] as IfcVertexPoint;
                        // Segments are keyed by the StepId of their end vertex instead of a brep
                        // edge index.
                        dictBrepEdges[end.StepId] = new IfcEdgeCurve(start, end, seg, ifcEdgeOptions);
                        start = end;
                    }
                }
                else
                {
                    IfcVertexPoint start = null, end = null;
                    ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> locBrep = ocTreeVertex.checkDuplicate(curv.PointAtStart);
                    if (locBrep == null)
                    {
                        start = new IfcVertexPoint(db, curv.PointAtStart);
                        ifcPoints.Add(start);
                        locBrep = ocTreeVertex.add(start.StepId, curv.PointAtStart);
                    }
                    else
                        start = db[locBrep.nodeIndex] as IfcVertexPoint;
                    locBrep = ocTreeVertex.checkDuplicate(curv.PointAtEnd);
                    if (locBrep == null)
                    {
                        end = new IfcVertexPoint(db, curv.PointAtEnd);
                        ifcPoints.Add(end);
                        locBrep = ocTreeVertex.add(end.StepId, curv.PointAtEnd);
                    }
                    else
                        end = db[locBrep.nodeIndex] as IfcVertexPoint;
                    // A single non-polycurve curve is stored under key 0, the index the face loops
                    // below use for a brep's first edge.
                    dictBrepEdges[0] = new IfcEdgeCurve(start, end, curv, ifcEdgeOptions);
                }
            }
            else
                foreach (Rhino.Geometry.BrepEdge curv in mb.Edges)
                if (!(curv == null || curv.GetLength() < tol))
                {
                    ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> startN = ocTreeVertex.checkDuplicate(curv.PointAtStart);
                    // Both ends are looked up before either is added, so a closed edge whose ends
                    // coincide is treated as one vertex when that vertex already exists.
                    ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> endN = ocTreeVertex.checkDuplicate(curv.PointAtEnd);
                    if (startN == null)
                    {
                        IfcVertexPoint ifcV = new IfcVertexPoint(db, curv.PointAtStart);
                        startN = ocTreeVertex.add(ifcV.StepId, curv.PointAtStart);
                    }
                    if(endN==null)
                    {
                        IfcVertexPoint ifcV = new IfcVertexPoint(db, curv.PointAtEnd);
                        endN = ocTreeVertex.add(ifcV.StepId, curv.PointAtEnd);
                    }
                    // The node index is a vertex StepId, so indexing the database returns the
                    // vertex point.
                    IfcVertexPoint startIfc = db[startN.nodeIndex] as IfcVertexPoint;
                    IfcVertexPoint endIfc = db[endN.nodeIndex] as IfcVertexPoint;
                    if(curv.Tolerance > 1e-8 && curv.Tolerance < tol) //suggests edge was converted to a line using another tolerance and may now be out of tolerance
                        ifcEdgeOptions.Tolerance = curv.Tolerance;
                    dictBrepEdges[curv.EdgeIndex] = new IfcEdgeCurve(startIfc, endIfc, curv, ifcEdgeOptions);
                    // The tolerance is restored after each edge, so a narrowed tolerance only
                    // affects the edge that triggered it.
                    ifcEdgeOptions.Tolerance = tol;
                }
            foreach (Rhino.Geometry.BrepFace face in mb.Faces)
            {
                Rhino.Geometry.BrepLoop outerLoop = face.OuterLoop;
                // Faces without an outer loop produce nothing.
                if (outerLoop != null)
                {
                    List<IfcOrientedEdge> ieOuter = new List<IfcOrientedEdge>();
                    foreach (Rhino.Geometry.BrepTrim trim in outerLoop.Trims)
                    {
                        Rhino.Geometry.BrepEdge edge = trim.Edge;
                        IfcEdgeCurve ec;
                        // A trim whose edge was skipped above is left out. The oriented edge
                        // follows the edge curve unless the trim runs against it.
                        if (edge != null && dictBrepEdges.TryGetValue(edge.EdgeIndex, out ec))
                            ieOuter.Add(new IfcOrientedEdge(ec, !trim.IsReversed()));
                    }
                    // A face whose outer loop yields no edges is dropped entirely, together with
                    // its inner loops.
                    if (ieOuter.Count != 0)
                    {
                        IfcEdgeLoop loop = new IfcEdgeLoop(ieOuter);
                        IfcFaceOuterBound bound = new IfcFaceOuterBound(loop, true);
                        List<IfcFaceBound> bnds = new List<IfcFaceBound>() { bound };
                        foreach (Rhino.Geometry.BrepLoop loopOther in face.Loops)
                        {
                            // Every loop except the outer one becomes an inner bound, built the
                            // same way. Inner loops that end up empty are left out.
                            if (loopOther.LoopIndex != outerLoop.LoopIndex)
                            {
                                ieOuter = new List<IfcOrientedEdge>();
                                foreach (Rhino.Geometry.BrepTrim trim in loopOther.Trims)
                                {
                                    Rhino.Geometry.BrepEdge edge = trim.Edge;
                                    IfcEdgeCurve ec;
                                    if (edge != null && dictBrepEdges.TryGetValue(edge.EdgeIndex, out ec))
                                        ieOuter.Add(new IfcOrientedEdge(ec, !trim.IsReversed()));
                                }
                                if (ieOuter.Count != 0)
                                {
                                    loop = new IfcEdgeLoop(ieOuter);
                                    IfcFaceBound otherBounds = new IfcFaceBound(loop, true);
                                    bnds.Add(otherBounds);
                                }
                            }
                        }
                        if (bnds.Count > 0)
                        {
                            // The underlying surface is taken by index from the brep's surface
                            // list, not from the trimmed face, and the bounds supply the trimming.
                            Rhino.Geometry.Surface surf = mb.Surfaces[face.SurfaceIndex];
                            IfcSurface surface = IfcSurface.convert(db, surf, convertOptions, new List<int>());
                            IfcAdvancedFace af = new IfcAdvancedFace(bnds, surface, !face.OrientationIsReversed);
                            result.Add(af);
                        }
                    }
                }
            }
            return result;
        }
        internal override bool IsWithinTolerance(double dim)
        {
            IfcFace firstFace = mCfsFaces.FirstOrDefault();
            if (firstFace != null && !firstFace.IsWithinTolerance(dim))
                return false;
            return base.IsWithinTolerance(dim);
        }
        public override Rhino.Geometry.BoundingBox GetBoundingBox(bool accurate, double tol)
        {
            Rhino.Geometry.BoundingBox box = Rhino.Geometry.BoundingBox.Empty;
            if (!accurate && mCfsFaces.Count > 20)  //use every nth face
            {
                List<IfcFace> lst = mCfsFaces.ToList();
                int count2 = Math.Max(1, (int)(mCfsFaces.Count / 20.0));
                for (int i = 0; i < mCfsFaces.Count; i = i + count2)
                {
                    IfcFace f = lst[i];
                    if(f != null)
                        box.Union(f.GetBoundingBox(false,tol));
                }
                return box;
            }
            foreach (IfcFace ifcFace in CfsFaces)
                box.Union(ifcFace.GetBoundingBox(accurate, tol));
            return box;
        }

        /// <summary>
        /// One cartesian point is made per brep vertex, and the search tree index equals its
        /// position in pts. Loop points come from each trim's start (its edge's end when reversed). Every entity created has
        /// its StepId appended to resultingEntities.
        /// </summary>
        internal static List<IfcFace> CreateFacesFromBrepWithPoints(DatabaseIfc db, Rhino.Geometry.Brep brep, List<int> resultingEntities)
        {
            List<IfcFace> result = new List<IfcFace>();
            Rhino.Geometry.Brep mb = brep;
            Rhino.Geometry.Point3d[] coords = mb.DuplicateVertices();
            // Points are created in brep vertex order, so pts[i] corresponds to coords[i] and to
            // tree index i.
            List<IfcCartesianPoint> pts = new List<IfcCartesianPoint>(coords.Length);
            ZenviNia.Geometry.NodeOctree searchTree = new ZenviNia.Geometry.NodeOctree(db.Tolerance);
            for (int i = 0; i < coords.Length; i++)
            {
                Rhino.Geometry.Point3d coord = coords[i];
                pts.Add(new IfcCartesianPoint(db, coord, resultingEntities));
                searchTree.add(i, coord);
            }
            foreach (Rhino.Geometry.BrepFace f in mb.Faces)
            {
                int lc = f.Loops.Count;
                List<IfcFaceBound> boundaries = new List<IfcFaceBound>(lc);
                for (int i = 0; i < lc; i++)
                {
                    Rhino.Geometry.BrepLoop l = f.Loops[i];
                    int tc = l.Trims.Count;
                    // Loops with fewer than three trims cannot form a polygon and are skipped.
                    if (tc >= 3)
                    {
                        List<IfcCartesianPoint> loopPts = new List<IfcCartesianPoint>();
                        for (int j = 0; j < tc; j++)
                        {
                            Rhino.Geometry.BrepEdge edge = l.Trims[j].Edge;
                            if (edge != null)
                                loopPts.Add(pts[searchTree.checkDuplicate(l.Trims[j].IsReversed() ? edge.PointAtEnd : edge.PointAtStart).nodeIndex]);
                        }
                        IfcPolyLoop loop = new IfcPolyLoop(loopPts);
                        resultingEntities.Add(loop.StepId);
                        if (loop != null)
                        {
                            // Outer loops become outer bounds and every other loop type becomes a
                            // plain bound.
                            if (l.LoopType == Rhino.Geometry.BrepLoopType.Outer)
                            {
                                IfcFaceOuterBound ob = new IfcFaceOuterBound(loop, true);
                                resultingEntities.Add(ob.StepId);
                                boundaries.Add(ob);
                            }
                            else
                            {
                                IfcFaceBound ifb = new IfcFaceBound(loop, true);
                                resultingEntities.Add(ifb.StepId);
                                boundaries.Add(ifb);
                            }
                        }
                    }
                }
                // A face none of whose loops produced a bound is left out of the result.
                if (boundaries.Count > 0)
                {
                    IfcFace face = new IfcFace(boundaries);
                    resultingEntities.Add(face.StepId);
                    result.Add(face);
                }
            }
            return result;
        }
        /// <summary>
        /// Produces a copy of the brep whose faces are all planar, or null. Kinked faces are split
        /// first, and then each non-linear edge is split at its domain midpoint with a recursive
        /// call until every edge is linear within tolerance.
        /// </summary>
        internal static Rhino.Geometry.Brep SplitBrepPlanarFaces(Rhino.Geometry.Brep brep, double planarityTol, double tol)
        {
            Rhino.Geometry.Brep temp = brep.DuplicateBrep();
            temp.Faces.SplitKinkyFaces();
            for (int i = 0; i < temp.Edges.Count; i++)
            {
                Rhino.Geometry.BrepEdge curv = temp.Edges[i];
                // Only the first non-linear edge is split per call, on a fresh copy. For an arc
                // edge this halves it, and the recursion keeps halving the pieces until each one
                // passes IsLinear.
                if (!curv.IsLinear(tol))
                {
                    Rhino.Geometry.Brep temp2 = temp.DuplicateBrep();
                    temp2.Edges.SplitEdgeAtParameters(curv.EdgeIndex, new List<double>() { curv.Domain.Mid });
                    return SplitBrepPlanarFaces(temp2, planarityTol, planarityTol);
                }
            }
            for (int i = 0; i < temp.Faces.Count; i++)
            {
                Rhino.Geometry.BrepFace face = temp.Faces[i];
                // Straight edges are not enough: one face outside planarityTol rejects the whole
                // brep.
                if (!face.IsPlanar(planarityTol))
                    return null;
            }
            return temp;
        }

        internal Rhino.Geometry.Mesh GetMesh(IfcRepresentationItem.GeometryGenerateOptions options)
        {
            return CreateMeshFromFaces(CfsFaces, options);
        }
        /// <summary>
        /// Builds a BrepCache from a brep: coincident vertices are merged, every face needs a
        /// fitted plane, and its loops become vertex-indexed polylines with edges subdivided once
        /// and shared between faces. It returns null for a single-face solid, for any face without
        /// a valid plane or with an empty outer loop, when no faces survive, and on any exception.
        /// </summary>
        internal static BrepCache ConvertBrep(Rhino.Geometry.Brep brep, IfcRepresentationItem.GeometryOptions options)
        {
            try
            {
                BrepCache result = new BrepCache();
                if (brep.IsSolid && brep.Faces.Count == 1)
                    return null;
                double tol = options.DeviationTolerance;
                double totalTol = options.Tolerance;
                // The effective deviation tolerance is never below the overall tolerance.
                if (tol < totalTol)
                    tol = totalTol;
                Dictionary<int, List<EdgeSegment>> edgeUses = new Dictionary<int, List<EdgeSegment>>();
                Dictionary<int, CacheVertex> cpVertices = new Dictionary<int, CacheVertex>();
                ZenviNia.Geometry.NodeOctree searchTree = new ZenviNia.Geometry.NodeOctree(options.DeviationTolerance, brep.GetBoundingBox(false));
                // Tracks one past the largest brep vertex index, so vertices created later while
                // subdividing edges get fresh indices. Example: vertices 0 to 7 leave it at 8. It
                // starts at 1 even for an empty vertex list.
                int maxVertexIndex = 1;
                foreach (Rhino.Geometry.BrepVertex v in brep.Vertices)
                {
                    maxVertexIndex = Math.Max(maxVertexIndex, v.VertexIndex + 1);
                    ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> dup = searchTree.checkDuplicate(v.Location);
                    if (dup == null)
                    {
                        CacheVertex cp = new CacheVertex(v.VertexIndex, v.Location);
                        result.Vertices[v.VertexIndex] = cp;
                        cpVertices[v.VertexIndex] = cp;
                        searchTree.add(v.VertexIndex, v.Location);
                    }
                    else
                        cpVertices[v.VertexIndex] = cpVertices[dup.nodeIndex];
                }
                Dictionary<int, Rhino.Geometry.BrepFace> unusedFaces = new Dictionary<int, Rhino.Geometry.BrepFace>();
                // Faces are processed largest outer-loop diagonal first. parseEdge subdivides an
                // edge once and projects its points onto the plane of the first face that uses it,
                // so larger faces set the shared edge geometry for smaller neighbours.
                List<Rhino.Geometry.BrepFace> fcs = brep.Faces.Where(x => x.OuterLoop != null).OrderByDescending(x => x.OuterLoop.GetBoundingBox(true).Diagonal.Length).ToList();
                foreach (Rhino.Geometry.BrepFace face in fcs)
                {
                    Rhino.Geometry.Plane bfPlane = PlaneFinder.GetFacePlane(face, options.DeviationTolerance, totalTol);
                    if (!bfPlane.IsValid)
                    {
                        // Faces without a usable plane are only noted here, and the loop goes on.
                        // Any such face makes the whole conversion return null after all faces are
                        // tried.
                        unusedFaces[face.FaceIndex] = face;
                        continue;
                    }
                    Rhino.Geometry.BrepLoop loop = face.OuterLoop;
                    if (loop == null)
                        return null;
                    FaceContext faceContext = new FaceContext(result, result.Faces.Count, bfPlane);
                    // The outer loop is parsed with the face plane available, so new points from
                    // edge subdivision are projected onto it.
                    LoopRecord openLoop = parseTrim(loop, result, faceContext, face.OrientationIsReversed, options, searchTree, cpVertices, edgeUses, ref maxVertexIndex);
                    if (openLoop == null)
                    {
                        // A face whose outer loop yields fewer than three segments is removed from
                        // the result entry registered under its index and skipped.
                        result.Faces.Remove(faceContext.Index);
                        continue;
                    }
                    Rhino.Geometry.Polyline plOut = openLoop.Polyline;
                    Rhino.Geometry.Plane pl = CurveApproximation.GetPolylinePlane(plOut, tol);
                    if (pl.IsValid)
                    {
                        double ang = ZenviNia.Geometry.BasicOpenNurbs.calcAngleBetweenVectors(pl.Normal, bfPlane.Normal);
                        // When the loop's winding normal differs from the fitted face plane by
                        // more than 45 degrees, the plane is flipped to agree with the loop.
                        // Example: opposite normals give an angle of pi, so the plane flips.
                        if (ang > Math.PI / 4)
                            faceContext.Plane.Flip();
                    }
                    faceContext.Loops.Add(openLoop);
                    foreach (Rhino.Geometry.BrepLoop l in face.Loops)
                    {
                        if (l.LoopIndex != loop.LoopIndex)
                        {
                            // Inner loops that fail to parse are dropped quietly, so the face
                            // keeps only its outer boundary and the holes that parsed.
                            openLoop = parseTrim(l, result, faceContext, face.OrientationIsReversed, options, searchTree, cpVertices, edgeUses, ref maxVertexIndex);
                            if (openLoop != null)
                                faceContext.Loops.Add(openLoop);
                        }
                    }
                }
                if (unusedFaces.Count > 0)
                    return null;
                if (result.Faces.Count > 0)
                    return result;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Same as CollectLoopVerticesCore with seam trims included.
        /// </summary>
        internal static IfcRepresentationItem.PointLoop CollectLoopVerticesWithPlane(Rhino.Geometry.BrepFace face, Rhino.Geometry.BrepLoop loop, BrepCache cache, IfcRepresentationItem.GeometryOptions options, int conversion, ZenviNia.Geometry.NodeOctree searchTree, Dictionary<int, List<EdgeSegment>> edgeUses, Dictionary<int, CacheVertex> cpVertices, Dictionary<string, EdgeSegment> edgeLookup, List<List<PointRecord>> loopRecords, ref double maxTolerance, ref List<CacheVertex> loopVertices, ref int maxVertexIndex, ref Rhino.Geometry.Plane singularPlane, ref IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature nature)
        {
            return CollectLoopVerticesCore(face, loop, cache, options, conversion, searchTree, edgeUses, cpVertices, edgeLookup, true, loopRecords, ref maxTolerance, ref loopVertices, ref maxVertexIndex, ref singularPlane, ref nature);
        }

        /// <summary>
        /// Walks a loop's trims and produces, for each kept vertex, its 3D position and its surface
        /// parameters. Along the way it records the edge segments used, the largest edge tolerance
        /// and the loop vertices. Singular trims produce no points and only set singularPlane.
        /// </summary>
        internal static IfcRepresentationItem.PointLoop CollectLoopVerticesCore(Rhino.Geometry.BrepFace face, Rhino.Geometry.BrepLoop loop, BrepCache cache, IfcRepresentationItem.GeometryOptions options, int conversion, ZenviNia.Geometry.NodeOctree searchTree, Dictionary<int, List<EdgeSegment>> edgeUses, Dictionary<int, CacheVertex> cpVertices, Dictionary<string, EdgeSegment> edgeLookup, bool includeSeams, List<List<PointRecord>> loopRecords, ref double maxTolerance, ref List<CacheVertex> loopVertices, ref int maxVertexIndex, ref Rhino.Geometry.Plane singularPlane, ref IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature nature)
        {
            // The face context has no cache and an unset plane, so parseEdge does not project
            // subdivision points onto any plane for these loops.
            FaceContext faceContext = new FaceContext(null, -1, Rhino.Geometry.Plane.Unset);
            List<Rhino.Geometry.BrepTrim> trims = loop.Trims.ToList();
            IfcRepresentationItem.PointLoop result = new IfcRepresentationItem.PointLoop();
            bool closedU = face.IsClosed(0), closedV = face.IsClosed(1);
            Rhino.Geometry.Interval domainU = face.Domain(0), domainV = face.Domain(1);
            // Parameter-space tolerance of one thousandth of each domain, used to decide whether a
            // trim lies on a seam. Example: a domain of length 6.28 gives 0.00628.
            double tolU = domainU.Length / 1000.0, tolV = domainV.Length / 1000.0;
            int degreeU = face.Degree(0), degreeV = face.Degree(1);
            // When no nature is passed in, it is derived from the surface: closed in U gives
            // NorthSouthFocus, closed in V gives EastWestFocus, degree 1 in U gives EastWestFocus
            // and degree 1 in V gives NorthSouthFocus. A caller's value is kept unchanged.
            if (nature == IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature.None)
            {
                if (closedU)
                    nature = IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature.NorthSouthFocus;
                else if (closedV)
                    nature = IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature.EastWestFocus;
                else if (degreeU == 1)
                    nature = IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature.EastWestFocus;
                else if (degreeV == 1)
                    nature = IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature.NorthSouthFocus;
            }
            // Reset on each call, so singularPlane only reports a singular trim from this loop.
            // When several exist, the last one wins.
            singularPlane = Rhino.Geometry.Plane.Unset;
            foreach (Rhino.Geometry.BrepTrim trim in trims)
            {
                if (trim.TrimType == Rhino.Geometry.BrepTrimType.Singular)
                {
                    double u = trim.PointAtStart.X, v = trim.PointAtStart.Y;
                    Rhino.Geometry.Point3d origin = face.PointAt(u, v);
                    Rhino.Geometry.Vector3d normal = face.NormalAt(u, v);
                    singularPlane = new Rhino.Geometry.Plane(origin, normal);
                    if (face.OrientationIsReversed)
                        singularPlane = new Rhino.Geometry.Plane(singularPlane.Origin, singularPlane.XAxis, -singularPlane.YAxis);
                    continue;
                }
                if (!includeSeams && trim.TrimType == Rhino.Geometry.BrepTrimType.Seam)
                    continue;
                Rhino.Geometry.BrepEdge edge = trim.Edge;
                if (edge == null)
                    continue;
                // Edge tolerance is gathered before the length check, so very short edges still
                // raise maxTolerance.
                maxTolerance = Math.Max(maxTolerance, edge.Tolerance);
                double length = edge.EdgeCurve.GetLength();
                if (length < options.Tolerance)
                    continue;
                bool reversed = trim.IsReversed();
                List<EdgeSegment> segments = parseEdge(edge, cache, faceContext, options, conversion, searchTree, cpVertices, edgeUses, ref maxVertexIndex);
                if (segments == null || segments.Count == 0)
                    continue;
                List<PointRecord> records = segments.ConvertAll(x => new PointRecord(x, reversed));
                Rhino.Geometry.Curve trimCurve = trim.TrimCurve;
                bool atMinU = false, atMaxU = false, atMinV = false, atMaxV = false;
                if (closedU)
                {
                    Rhino.Geometry.BoundingBox trimBox = trimCurve.GetBoundingBox(true);
                    // On a closed direction, a trim lying entirely on the minimum or maximum seam
                    // is noted. A point on a seam has two valid parameters, so points from such
                    // trims are later pinned to this trim's side of the domain.
                    if (Math.Abs(trimBox.Max.X - domainU.Min) < tolU)
                        atMinU = true;
                    else if (Math.Abs(trimBox.Min.X - domainU.Max) < tolU)
                        atMaxU = true;
                }
                if (closedV)
                {
                    Rhino.Geometry.BoundingBox trimBox = trimCurve.GetBoundingBox(true);
                    if (Math.Abs(trimBox.Max.Y - domainV.Min) < tolV)
                        atMinV = true;
                    else if (Math.Abs(trimBox.Min.Y - domainV.Max) < tolV)
                        atMaxV = true;
                }
                int count = records.Count;
                if (count <= 0)
                    continue;
                // Reversed trims have their records reversed so the points follow the loop
                // direction.
                if (reversed)
                    records.Reverse();
                for (int j = 0; j < count; j++)
                {
                    PointRecord record = records[j];
                    edgeLookup[record.Edge.Key] = record.Edge;
                    CacheVertex vertex = record.Vertex;
                    double u = 0, v = 0;
                    if (j == 0)
                    {
                        // The first point of each trim takes the trim's own start parameters
                        // exactly. Later points are found by closest-point projection and then
                        // pinned to the seam when needed.
                        u = trim.PointAtStart.X;
                        v = trim.PointAtStart.Y;
                    }
                    else
                    {
                        face.ClosestPoint(vertex.Position, out u, out v);
                        if (atMinU)
                            u = domainU.Min;
                        else if (atMaxU)
                            u = domainU.Max;
                        if (atMinV)
                            v = domainV.Min;
                        else if (atMaxV)
                            v = domainV.Max;
                    }
                    loopVertices.Add(vertex);
                    IfcRepresentationItem.LoopPoint loopPoint = new IfcRepresentationItem.LoopPoint(vertex.Position) { Point2D = new Rhino.Geometry.Point2d(u, v) };
                    // On an outer loop, the first point of each trim is left without a face
                    // nature. Every point of other loops, and every later point of outer-loop
                    // trims, carries the nature.
                    if (loop.LoopType != Rhino.Geometry.BrepLoopType.Outer || j > 0)
                        loopPoint.faceNature = nature;
                    result.Add(loopPoint);
                    // Every loop vertex is inserted into the search tree under its vertex index,
                    // even if it is already present.
                    ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> node = new ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation>(-1, new ZenviNia.Geometry.PointLocation(vertex.Position));
                    searchTree.insert(node);
                    node.nodeIndex = vertex.Index;
                }
                loopRecords.Add(records);
            }
            return result;
        }

        internal static Rhino.Geometry.Mesh CreateMeshForFace(IfcRepresentationItem.PointLoop outer, List<IfcRepresentationItem.PointLoop> inner, Rhino.Geometry.BrepFace face, Rhino.Geometry.Plane facePlane, ZenviNia.Geometry.NodeOctree searchTree, Dictionary<int, CacheVertex> cpVertices, ref int maxVertexIndex, BrepCache cache, ref List<int> resultingEntities, IfcRepresentationItem.GeometryOptions options, double tolerance, IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature nature)
        {
            IfcTessellatedFaceSet.TessellationContext context = null;
            Rhino.Geometry.Plane plane = Rhino.Geometry.Plane.Unset;
            // Forwards to CreateFaceMesh without interior points, starting from a fresh context
            // and an unset plane.
            return CreateFaceMesh(face, outer, inner, null, facePlane, ref context, ref plane, options, nature);
        }

        internal static Rhino.Geometry.Mesh CreateFaceMesh(Rhino.Geometry.BrepFace face, IfcRepresentationItem.PointLoop outer, List<IfcRepresentationItem.PointLoop> inner, List<Rhino.Geometry.Point3d> interior, Rhino.Geometry.Plane facePlane, ref IfcTessellatedFaceSet.TessellationContext context, ref Rhino.Geometry.Plane plane, IfcRepresentationItem.GeometryOptions options, IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature nature)
        {
            // Uses the deviation tolerance as the point spacing in both directions.
            return CreateProjectedMesh(face, outer, inner, interior, facePlane, ref context, ref plane, options, options.DeviationTolerance, options.DeviationTolerance, nature);
        }

        /// <summary>
        /// Triangulates one face from its loops. It first tries a 2D projection onto a plane and,
        /// when that is missing or fails, triangulates in surface parameter space using each
        /// point's stored Point2D. It returns null when both fail, and on return plane holds the
        /// plane used or Unset.
        /// </summary>
        internal static Rhino.Geometry.Mesh CreateProjectedMesh(Rhino.Geometry.BrepFace face, IfcRepresentationItem.PointLoop outer, List<IfcRepresentationItem.PointLoop> inner, List<Rhino.Geometry.Point3d> interior, Rhino.Geometry.Plane facePlane, ref IfcTessellatedFaceSet.TessellationContext context, ref Rhino.Geometry.Plane plane, IfcRepresentationItem.GeometryOptions options, double spacingU, double spacingV, IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature nature)
        {
            double tol = options.Tolerance;
            double deviation = options.DeviationTolerance;
            plane = facePlane;
            Rhino.Geometry.Polyline polyline = new Rhino.Geometry.Polyline(outer.Select(x => x.Point3D));
            // The polyline is closed by repeating the first point. Only the first outer.Count
            // points are turned into vertices, so the closing duplicate never enters the mesh.
            polyline.Add(polyline[0]);
            if (!plane.IsValid)
                plane = CurveApproximation.GetPolylinePlane(polyline, deviation);
            Rhino.Geometry.Polyline planar = null;
            // With no plane and no surface nature, a best-fit plane is accepted only for thin
            // faces: 25 times the height must not exceed the diagonal of the in-plane extent.
            // Example: an extent of 10 by 0 allows a height up to 0.4, so 0.3 passes and 0.5 is
            // rejected.
            if (!plane.IsValid && nature == IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature.None)
            {
                plane = CurveApproximation.FindPolylinePlane(polyline, deviation, -1);
                Rhino.Geometry.BoundingBox box = face.GetBoundingBox(plane);
                double height = box.Max.Z - box.Min.Z;
                Rhino.Geometry.Vector2d extent = new Rhino.Geometry.Vector2d(box.Max.X - box.Min.X, box.Max.Y - box.Min.Y);
                if (25 * height > extent.Length)
                    plane = Rhino.Geometry.Plane.Unset;
                else
                    planar = new Rhino.Geometry.Polyline();
            }
            context = new IfcTessellatedFaceSet.TessellationContext();
            List<Tuple<int, int, int>> triangles = new List<Tuple<int, int, int>>();
            Rhino.Geometry.Mesh mesh = new Rhino.Geometry.Mesh();
            int count = outer.Count;
            if (plane.IsValid)
            {
                List<IfcTessellatedFaceSet.TessellationContext.TessVertex> vertices = new List<IfcTessellatedFaceSet.TessellationContext.TessVertex>();
                bool usePlane = true;
                int index = 0;
                for (int i = 0; i < count; i++)
                {
                    Rhino.Geometry.Point3d pt = polyline[i];
                    // Mesh vertices are added in the same order as TessVertex indices, which is
                    // what lets triangle indices address the mesh directly.
                    mesh.Vertices.Add(pt);
                    Rhino.Geometry.Point3d local;
                    plane.RemapToPlaneSpace(pt, out local);
                    vertices.Add(new IfcTessellatedFaceSet.TessellationContext.TessVertex(index++, new Rhino.Geometry.Point2d(local.X, local.Y)) { Position = pt });
                    if (planar != null)
                        planar.Add(new Rhino.Geometry.Point3d(local.X, local.Y, 0));
                }
                if (planar != null)
                {
                    planar.Add(planar[0]);
                    // For a fitted plane, an outline that crosses itself once projected cannot be
                    // triangulated in the plane, so the plane path is abandoned.
                    if (CurveApproximation.HasSelfIntersection(planar, tol))
                        usePlane = false;
                }
                if (usePlane)
                {
                    IfcTessellatedFaceSet.TessellationContext.TessPolygon polygon = new IfcTessellatedFaceSet.TessellationContext.TessPolygon(vertices, tol);
                    if (inner.Count > 0)
                    {
                        List<IfcTessellatedFaceSet.TessellationContext.TessLoop> holes = new List<IfcTessellatedFaceSet.TessellationContext.TessLoop>();
                        foreach (IfcRepresentationItem.PointLoop hole in inner)
                        {
                            List<IfcTessellatedFaceSet.TessellationContext.TessVertex> holeVertices = new List<IfcTessellatedFaceSet.TessellationContext.TessVertex>();
                            for (int j = 0; j < hole.Count; j++)
                            {
                                Rhino.Geometry.Point3d pt = hole[j].Point3D;
                                mesh.Vertices.Add(pt);
                                Rhino.Geometry.Point3d local;
                                plane.RemapToPlaneSpace(pt, out local);
                                holeVertices.Add(new IfcTessellatedFaceSet.TessellationContext.TessVertex(index++, new Rhino.Geometry.Point2d(local.X, local.Y)) { Position = pt });
                            }
                            holes.Add(new IfcTessellatedFaceSet.TessellationContext.TessLoop(holeVertices, tol));
                        }
                        List<IfcTessellatedFaceSet.TessellationContext.TessLoop> failed = new List<IfcTessellatedFaceSet.TessellationContext.TessLoop>();
                        // If any hole cannot be inserted into the projected polygon, the whole
                        // plane path is abandoned for the parameter-space fallback.
                        polygon.AddHoles(holes, tol, ref failed);
                        if (failed.Count > 0)
                            usePlane = false;
                    }
                    if (usePlane && interior != null && interior.Count > 0)
                    {
                        List<IfcRepresentationItem.LoopPoint> points = new List<IfcRepresentationItem.LoopPoint>();
                        foreach (Rhino.Geometry.Point3d pt in interior)
                        {
                            mesh.Vertices.Add(pt);
                            Rhino.Geometry.Point3d local;
                            plane.RemapToPlaneSpace(pt, out local);
                            points.Add(new IfcRepresentationItem.LoopPoint(new Rhino.Geometry.Point2d(local.X, local.Y)));
                        }
                        polygon.AddPoints(points, nature, spacingU, spacingU, tol, ref index);
                    }
                    if (usePlane)
                    {
                        context = new IfcTessellatedFaceSet.TessellationContext();
                        triangles = context.Triangulate(polygon, tol);
                        // A failed planar triangulation clears the triangles and the plane, which
                        // sends control into the fallback below.
                        if (context.Failed)
                        {
                            triangles.Clear();
                            plane = Rhino.Geometry.Plane.Unset;
                        }
                    }
                    else
                        plane = Rhino.Geometry.Plane.Unset;
                }
            }
            // The fallback starts a new mesh, so vertices added during the plane attempt are
            // discarded and indices begin at 0 again.
            if (triangles.Count == 0)
            {
                List<IfcTessellatedFaceSet.TessellationContext.TessVertex> vertices = new List<IfcTessellatedFaceSet.TessellationContext.TessVertex>();
                mesh = new Rhino.Geometry.Mesh();
                int index = 0;
                for (; index < count; index++)
                {
                    IfcRepresentationItem.LoopPoint loopPoint = outer[index];
                    mesh.Vertices.Add(loopPoint.Point3D);
                    // Vertices carry their stored surface parameters and face nature instead of
                    // projected coordinates.
                    vertices.Add(new IfcTessellatedFaceSet.TessellationContext.TessVertex(index, loopPoint.Point2D, loopPoint.faceNature) { Position = loopPoint.Point3D });
                }
                IfcTessellatedFaceSet.TessellationContext.TessPolygon polygon = new IfcTessellatedFaceSet.TessellationContext.TessPolygon(vertices, tol);
                context = new IfcTessellatedFaceSet.TessellationContext();
                if (inner.Count > 0)
                {
                    List<IfcTessellatedFaceSet.TessellationContext.TessLoop> holes = new List<IfcTessellatedFaceSet.TessellationContext.TessLoop>();
                    foreach (IfcRepresentationItem.PointLoop hole in inner)
                    {
                        List<IfcTessellatedFaceSet.TessellationContext.TessVertex> holeVertices = new List<IfcTessellatedFaceSet.TessellationContext.TessVertex>();
                        for (int j = 0; j < hole.Count; j++)
                        {
                            IfcRepresentationItem.LoopPoint loopPoint = hole[j];
                            mesh.Vertices.Add(loopPoint.Point3D);
                            holeVertices.Add(new IfcTessellatedFaceSet.TessellationContext.TessVertex(index++, loopPoint.Point2D, loopPoint.faceNature) { Position = loopPoint.Point3D });
                        }
                        holes.Add(new IfcTessellatedFaceSet.TessellationContext.TessLoop(holeVertices, tol));
                    }
                    List<IfcTessellatedFaceSet.TessellationContext.TessLoop> failed = new List<IfcTessellatedFaceSet.TessellationContext.TessLoop>();
                    // Holes are added with an east-west focus only for EastWestFocus faces, and
                    // with no focus otherwise.
                    IfcTessellatedFaceSet.TessellationContext.FocusFlag focus = nature == IfcTessellatedFaceSet.TessellationContext.TessVertex.Nature.EastWestFocus ? IfcTessellatedFaceSet.TessellationContext.FocusFlag.EastWest : IfcTessellatedFaceSet.TessellationContext.FocusFlag.None;
                    polygon.AddHolesWithFocus(holes, focus, tol, ref failed);
                    // There is no further fallback: a hole that fails in parameter space makes the
                    // whole face return null.
                    if (failed.Count > 0)
                        return null;
                    if (interior != null && interior.Count > 0)
                    {
                        List<IfcRepresentationItem.LoopPoint> points = new List<IfcRepresentationItem.LoopPoint>();
                        foreach (Rhino.Geometry.Point3d pt in interior)
                        {
                            mesh.Vertices.Add(pt);
                            double u, v;
                            // Interior points are mapped to parameter space by closest-point
                            // projection, matching the coordinates of the loop vertices.
                            face.ClosestPoint(pt, out u, out v);
                            points.Add(new IfcRepresentationItem.LoopPoint(new Rhino.Geometry.Point2d(u, v)));
                        }
                        polygon.AddPoints(points, nature, options.DeviationTolerance, options.DeviationTolerance, tol, ref index);
                    }
                }
                triangles = context.Triangulate(polygon, tol);
                if (context.Failed)
                    return null;
            }
            // An empty triangulation is reported as null rather than as a mesh with no faces.
            if (triangles.Count == 0)
                return null;
            foreach (Tuple<int, int, int> triangle in triangles)
                mesh.Faces.AddFace(triangle.Item1, triangle.Item2, triangle.Item3);
            return mesh;
        }

        /// <summary>
        /// Creates a new cache vertex with the next free index and registers it in cpVertices, the
        /// search tree and the cache. The index is then recorded in resultingEntities when a list
        /// is supplied. maxVertexIndex is advanced by one.
        /// </summary>
        private static CacheVertex createVertexPoint(Rhino.Geometry.Point3d pt, ZenviNia.Geometry.NodeOctree searchTree, Dictionary<int, CacheVertex> cpVertices, BrepCache cache, ref List<int> resultingEntities, ref int maxVertexIndex)
        {
            CacheVertex vertex = new CacheVertex(maxVertexIndex, pt);
            cpVertices[maxVertexIndex] = vertex;
            maxVertexIndex = maxVertexIndex + 1;
            ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> node = new ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation>(-1, new ZenviNia.Geometry.PointLocation(pt));
            searchTree.insert(node);
            cache.Vertices[vertex.Index] = vertex;
            node.nodeIndex = vertex.Index;
            if (resultingEntities != null)
                resultingEntities.Add(node.nodeIndex);
            return vertex;
        }

        private static CacheVertex addVertexPoint(Rhino.Geometry.Point3d pt, ZenviNia.Geometry.NodeOctree searchTree, Dictionary<int, CacheVertex> cpVertices, BrepCache cache, ref List<int> resultingEntities, ref int maxVertexIndex)
        {
            // A point within tolerance of an existing tree node reuses that node's vertex, so the
            // lookup relies on every tree index having an entry in cpVertices.
            ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> dup = searchTree.checkDuplicate(pt);
            if (dup == null)
                return createVertexPoint(pt, searchTree, cpVertices, cache, ref resultingEntities, ref maxVertexIndex);
            if (resultingEntities != null)
                resultingEntities.Add(dup.nodeIndex);
            return cpVertices[dup.nodeIndex];
        }

        /// <summary>
        /// Returns the chain of segments for a brep edge. The chain is built once per edge index
        /// and cached in edgeUses, so both faces of a shared edge use the same vertices. Callers
        /// get a copy of the list, so reversing it leaves the cache unchanged.
        /// </summary>
        static List<EdgeSegment> parseEdge(Rhino.Geometry.BrepEdge edge, BrepCache cache, FaceContext face, IfcRepresentationItem.GeometryOptions options, int conversion, ZenviNia.Geometry.NodeOctree searchTree, Dictionary<int, CacheVertex> cpVertices, Dictionary<int, List<EdgeSegment>> edgeUses, ref int maxVertexIndex )
        {
            int iStart = edge.StartVertex.VertexIndex, iEnd = edge.EndVertex.VertexIndex;
            double tol = options.DeviationTolerance, totalTol = options.Tolerance;
            List<EdgeSegment> lst;
            if (edgeUses.TryGetValue(edge.EdgeIndex, out lst))
            {
                foreach (EdgeSegment el in lst)
                    el.Parent = face;
                List<EdgeSegment> temp = new List<EdgeSegment>();
                temp.AddRange(lst);
                return temp;
            }
            List<EdgeSegment> newLst = new List<EdgeSegment>();
            Rhino.Geometry.Curve crv = edge;
            if (crv == null)
                return null;
            double divisionLength = CurveApproximation.GetLength(crv, totalTol);
            // Edges shorter than the overall tolerance produce no segments and are not cached.
            if (divisionLength < options.Tolerance)
                return null;
            Rhino.Geometry.Polyline ptsPolyline = null;
            Rhino.Geometry.PolylineCurve pline = crv as Rhino.Geometry.PolylineCurve;
            // Polyline curves keep their own points, nearly straight curves are reduced to their
            // two ends, and other curves are divided with half the deviation tolerance.
            if (pline != null)
                ptsPolyline = pline.ToPolyline();
            else if (CurveApproximation.IsNearlyLinear(crv, options.DeviationTolerance))
            {
                Rhino.Geometry.Polyline p = new Rhino.Geometry.Polyline();
                p.Add(crv.PointAtStart);
                p.Add(crv.PointAtEnd);
                ptsPolyline = p;
            }
            else
                ptsPolyline = CurveApproximation.DivideCurve(crv, tol / 2, totalTol, options.ShortLineLength, conversion, options.AngleTolerance);
            if (ptsPolyline == null)
                return null;
            // Chain ends come from cpVertices by brep vertex index, so merged duplicate vertices
            // share a single record.
            CacheVertex start = cpVertices[iStart];
            Rhino.Geometry.Plane bfPlane = face.Plane;
            CacheVertex end = cpVertices[iEnd];
            for (int i = 1; i < ptsPolyline.Count - 1; i++)
            {
                Rhino.Geometry.Point3d pt = ptsPolyline[i];
                // Interior points are pulled onto the face plane when the face has one, keeping
                // the subdivided edge in the plane of the face that first uses it.
                if (bfPlane.IsValid)
                    pt = bfPlane.ClosestPoint(pt);
                List<int> resultingEntities = null;
                CacheVertex cpVertex = addVertexPoint(pt, searchTree, cpVertices, cache, ref resultingEntities, ref maxVertexIndex);
                // Points that merge into the chain's current start or its end vertex add no
                // segment. Example: for A, P1, P2, B with P1 merging into A, the segments become
                // A-P2 and P2-B.
                if (start.Index != cpVertex.Index && end.Index != cpVertex.Index)
                {
                    newLst.Add(new EdgeSegment(face, start, cpVertex));
                    start = cpVertex;
                }
            }
            // A closed edge whose subdivision adds no points would be a zero-length segment, so it
            // yields null.
            if (newLst.Count == 0 && start.Index == end.Index)
                return null;
            newLst.Add(new EdgeSegment(face, start, end));
            // Only successful chains are cached, so a later face retries an edge that yielded
            // null.
            edgeUses[edge.EdgeIndex] = newLst;
            List<EdgeSegment> temp2 = new List<EdgeSegment>();
            temp2.AddRange(newLst);
            return temp2;
        }

        /// <summary>
        /// Turns a brep loop into a LoopRecord of vertex indices, segments and a closed polyline.
        /// Inner loops whose edges together form one circle shared with a single other face get a
        /// dedicated path. All other loops concatenate the segment chains from parseEdge in trim
        /// order.
        /// </summary>
        static LoopRecord parseTrim(Rhino.Geometry.BrepLoop loop, BrepCache cache, FaceContext face, bool reversed, IfcRepresentationItem.GeometryOptions options, ZenviNia.Geometry.NodeOctree searchTree, Dictionary<int, CacheVertex> cpVertices, Dictionary<int, List<EdgeSegment>> edgeUses, ref int maxVertexIndex)
        {
            List<Rhino.Geometry.BrepTrim> trims = loop.Trims.ToList();
            double tol = options.DeviationTolerance, totalTol = options.Tolerance, angTol = options.AngleTolerance;
            List<int> indices = new List<int>();
            Rhino.Geometry.Polyline polyline = new Rhino.Geometry.Polyline();
            List<EdgeSegment> segments = new List<EdgeSegment>();
            if (loop.LoopType == Rhino.Geometry.BrepLoopType.Inner)
            {
                int first = 0;
                Rhino.Geometry.BrepEdge firstEdge = trims[first].Edge;
                // Trims without an edge are skipped to find the first real edge.
                while (firstEdge == null)
                    firstEdge = trims[++first].Edge;
                // The circle path is tried only for inner loops with more than one trim whose
                // first edge is curved.
                if (trims.Count > 1 && !firstEdge.IsLinear(totalTol))
                {
                    Rhino.Geometry.Arc arc = Rhino.Geometry.Arc.Unset, otherArc = Rhino.Geometry.Arc.Unset;
                    // The first edge counts as an arc when it is an exact arc or an arc can be
                    // fitted within the tolerances.
                    if (firstEdge.TryGetArc(out arc, tol) || CurveApproximation.TryFitArc(firstEdge.ToNurbsCurve(), tol, totalTol, angTol, out arc))
                    {
                        int[] adjacentFaces = firstEdge.AdjacentFaces();
                        // The first edge must border exactly two faces, this one and the face
                        // across the hole.
                        if (adjacentFaces.Length == 2)
                        {
                            int otherFaceIndex = adjacentFaces[0] == loop.Face.FaceIndex ? adjacentFaces[1] : adjacentFaces[0];
                            bool isCircle = true;
                            List<Rhino.Geometry.BrepEdge> edges = trims.Select(x => x.Edge).ToList();
                            foreach (Rhino.Geometry.BrepEdge edge in edges.Skip(first + 1))
                            {
                                if (edge == null)
                                    continue;
                                if (!(edge.TryGetArc(out otherArc, tol) || CurveApproximation.TryFitArc(edge, tol, totalTol, angTol, out otherArc)))
                                {
                                    isCircle = false;
                                    break;
                                }
                                // Every further edge must be an arc with the same center and
                                // radius within tol, and may only border this face or the other
                                // face. Example: two half-circle edges of a round hole through a
                                // plate, both shared with the hole's cylinder face.
                                if (arc.Center.DistanceTo(otherArc.Center) > tol || Math.Abs(arc.Radius - otherArc.Radius) > tol)
                                {
                                    isCircle = false;
                                    break;
                                }
                                foreach (int faceIndex in edge.AdjacentFaces())
                                {
                                    if (faceIndex != otherFaceIndex && faceIndex != loop.Face.FaceIndex)
                                    {
                                        isCircle = false;
                                        break;
                                    }
                                }
                            }
                            if (isCircle)
                            {
                                segments = new List<EdgeSegment>();
                                Rhino.Geometry.Polyline circle = new Rhino.Geometry.Polyline();
                                List<int> circleIndices = new List<int>();
                                // If the other face has already processed the circle, its stored
                                // segments are reused so both faces share the same vertices.
                                if (edgeUses.ContainsKey(firstEdge.EdgeIndex))
                                {
                                    foreach (Rhino.Geometry.BrepTrim trim in trims)
                                    {
                                        Rhino.Geometry.BrepEdge edge = trim.Edge;
                                        if (edge == null)
                                            continue;
                                        List<EdgeSegment> used = edgeUses[edge.EdgeIndex];
                                        // Edges stored with an empty list contribute no points,
                                        // since their part of the circle is already inside the
                                        // first edge's segments.
                                        if (used.Count == 0)
                                            continue;
                                        bool rev = trim.IsReversed();
                                        // The walking direction combines the trim's reversal with
                                        // the face's reversal. Going backwards uses segment ends
                                        // in reverse order, going forwards uses segment starts.
                                        if (reversed)
                                            rev = !rev;
                                        if (rev)
                                        {
                                            foreach (EdgeSegment segment in Enumerable.Reverse(used))
                                            {
                                                circleIndices.Add(segment.End.Index);
                                                circle.Add(segment.End.Position);
                                                segment.Parent = face;
                                                segments.Add(segment);
                                            }
                                        }
                                        else
                                        {
                                            foreach (EdgeSegment segment in used)
                                            {
                                                circleIndices.Add(segment.Start.Index);
                                                circle.Add(segment.Start.Position);
                                                segment.Parent = face;
                                                segments.Add(segment);
                                            }
                                        }
                                    }
                                    if (edges.Count > 0)
                                    {
                                        circle.Add(circle[0]);
                                        return new LoopRecord(face, circleIndices, segments, circle);
                                    }
                                }
                                // Otherwise the circle is rebuilt from the other face's seam: the
                                // seam end nearer the arc center lies on the circle and becomes
                                // the polygon's start, so circle and seam share that vertex.
                                Rhino.Geometry.BrepFace otherFace = loop.Brep.Faces[otherFaceIndex];
                                foreach (Rhino.Geometry.BrepTrim trim in otherFace.OuterLoop.Trims)
                                {
                                    if (trim.TrimType != Rhino.Geometry.BrepTrimType.Seam)
                                        continue;
                                    Rhino.Geometry.BrepEdge seam = trim.Edge;
                                    if (seam == null)
                                        continue;
                                    bool atStart = seam.PointAtStart.DistanceTo(arc.Center) < seam.PointAtEnd.DistanceTo(arc.Center);
                                    Rhino.Geometry.Vector3d xAxis = (atStart ? seam.PointAtStart : seam.PointAtEnd) - arc.Center;
                                    Rhino.Geometry.Plane arcPlane = new Rhino.Geometry.Plane(arc.Center, xAxis, Rhino.Geometry.Vector3d.CrossProduct(arc.Plane.Normal, xAxis));
                                    // A full circle in a plane whose X axis points at that seam
                                    // vertex, polygonised within half the deviation tolerance.
                                    circle = CurveApproximation.ArcToPolyline(new Rhino.Geometry.Arc(new Rhino.Geometry.Circle(arcPlane, arc.Radius), ggBasic.TWOPI), 1, tol / 2);
                                    int startIndex = atStart ? seam.StartVertex.VertexIndex : seam.EndVertex.VertexIndex;
                                    CacheVertex previous = cache.Vertices[startIndex];
                                    circleIndices.Add(startIndex);
                                    // The intermediate polygon points become new cache vertices
                                    // with fresh indices. The closing segment returns to the seam
                                    // vertex, so the first and last polygon points are not
                                    // duplicated as vertices.
                                    for (int i = 1; i < circle.Count - 1; i++)
                                    {
                                        CacheVertex vertex = new CacheVertex(maxVertexIndex++, circle[i]);
                                        cache.Vertices[vertex.Index] = vertex;
                                        segments.Add(new EdgeSegment(face, previous, vertex));
                                        circleIndices.Add(vertex.Index);
                                        previous = vertex;
                                    }
                                    segments.Add(new EdgeSegment(face, previous, cache.Vertices[startIndex]));
                                    // All circle segments are stored under the first edge, and the
                                    // remaining edges get empty lists, so a later visit from the
                                    // other face reproduces exactly this polygon.
                                    edgeUses[firstEdge.EdgeIndex] = segments;
                                    foreach (Rhino.Geometry.BrepEdge edge in edges.Skip(first + 1))
                                    {
                                        if (edge != null)
                                            edgeUses[edge.EdgeIndex] = new List<EdgeSegment>();
                                    }
                                    // The whole circle is reversed when the first trim runs
                                    // against its edge. The method returns after the first seam
                                    // trim, and if no seam trim exists it falls through to the
                                    // general path.
                                    if (trims[0].IsReversed())
                                    {
                                        circle.Reverse();
                                        circleIndices.Reverse();
                                    }
                                    return new LoopRecord(face, circleIndices, segments, circle);
                                }
                            }
                        }
                    }
                }
            }
            foreach (Rhino.Geometry.BrepTrim trim in trims)
            {
                Rhino.Geometry.BrepEdge edge = trim.Edge;
                // Missing and too-short edges add nothing to the loop.
                if (edge == null || edge.EdgeCurve.GetLength() < options.Tolerance)
                    continue;
                List<EdgeSegment> edgeSegments = parseEdge(edge, cache, face, options, 1, searchTree, cpVertices, edgeUses, ref maxVertexIndex);
                if (edgeSegments == null)
                    continue;
                if (trim.IsReversed())
                {
                    // Each segment contributes the point where it begins in loop direction, and
                    // the next segment supplies the rest. Example: segments A-B and B-C give A, B
                    // going forward and C, B going backward.
                    foreach (EdgeSegment segment in Enumerable.Reverse(edgeSegments))
                    {
                        polyline.Add(segment.End.Position);
                        indices.Add(segment.End.Index);
                        segments.Add(segment);
                    }
                }
                else
                {
                    foreach (EdgeSegment segment in edgeSegments)
                    {
                        polyline.Add(segment.Start.Position);
                        indices.Add(segment.Start.Index);
                        segments.Add(segment);
                    }
                }
            }
            // Fewer than three segments cannot enclose an area, so the loop is rejected. For an
            // outer loop the caller then drops the face.
            if (segments.Count < 3)
                return null;
            // The polyline is closed by repeating its first point. indices and segments are not
            // closed this way.
            polyline.Add(polyline[0]);
            if (reversed)
            {
                polyline.Reverse();
                indices.Reverse();
                segments.Reverse();
            }
            return new LoopRecord(face, indices, segments, polyline);
        }

        /// <summary>
        /// Appends each face point that is not within tolerance of one already collected. The
        /// octree index equals the point's position in lst. Example: with three points already in
        /// lst, the next new point is stored at index 3.
        /// </summary>
        internal void CollectVertices(List<Rhino.Geometry.Point3d> lst, ZenviNia.Geometry.NodeOctree ocTree)
        {
            double tol = mDatabase.Tolerance;
            foreach(IfcFace f in CfsFaces)
            {
                foreach (Rhino.Geometry.Point3d pt in f.getPoints(tol))
                {
                    ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> dup = ocTree.checkDuplicate(pt);
                    if (dup == null)
                    {
                        ocTree.add(lst.Count, pt);
                        lst.Add(pt);
                    }
                }
            }
        }

        internal override List<IfcRepresentationItem> OptimizeWorker(IfcRepresentationItem.GeometryOptimizeOptions options)
        {
            // Meshing parameters take their tolerance from the deviation tolerance of the options.
            ConvertToBrepMesh(new Rhino.Geometry.MeshingParameters() { Tolerance = options.DeviationTolerance });
            // The snapshot is taken only on the first run, so repeated optimisation keeps the
            // faces as they were before any merge.
            if (mOriginalBrep == null)
            {
                mOriginalBrep = new BrepCache(this);
                mOriginalFaces = new STEP.SET<IfcFace>(CfsFaces.ToList());
            }
            ZenviNia.Geometry.NodeOctree ocTree = new ZenviNia.Geometry.NodeOctree(mDatabase.Tolerance);
            List<IfcFace> faces = OptimizeFaces(options, ocTree);
            if (faces == null)
                return null;
            // Faces are replaced only when merging produced a list. The method returns null in
            // every case.
            mCfsFaces = new STEP.SET<IfcFace>(faces);
            return null;
        }
        /// <summary>
        /// Merges adjacent coplanar polygon faces into fewer faces. Shared corner points are
        /// indexed, every edge is tied to the faces that use it and each face gets a fitted plane
        /// before FaceMerger.SplitFaces runs. It returns null, leaving the faces as they were, when
        /// already run, when a face is not planar, when an edge borders three faces, when merging
        /// fails or when merging saves nothing.
        /// </summary>
        internal List<IfcFace> OptimizeFaces(IfcRepresentationItem.GeometryOptimizeOptions options, ZenviNia.Geometry.NodeOctree ocTree)
        {
            // The flag is set before any work, so a failed merge is not retried on later calls.
            if (mOptimized)
                return null;
            mOptimized = true;
            List<IfcFace> simpleFaces = new List<IfcFace>();
            foreach (IfcFace face in CfsFaces)
            {
                if (face != null)
                {
                    face.bolsterBounds(options, ocTree);
                    IfcFaceBound fb = face.GetBounds()[0];
                    IfcPolyLoop pl = fb.Bound as IfcPolyLoop;
                    // Faces whose first bound is a poly loop with fewer than three points are left
                    // out of the merge input.
                    if (pl != null && pl.Polygon.Count < 3)
                        continue;
                    simpleFaces.Add(face);
                }
            }
            double tol = mDatabase.Tolerance;
            BrepCache bc = new BrepCache(this);
            Dictionary<string, FaceMerger.EdgeRecord> edgeLookup = new Dictionary<string, FaceMerger.EdgeRecord>();
            List<Rhino.Geometry.Point3d> points = new List<Rhino.Geometry.Point3d>();
            List<FaceMerger.EdgeKey> edges = new List<FaceMerger.EdgeKey>();
            List<List<int>> loops = new List<List<int>>();
            List<HashSet<int>> faceEdges = new List<HashSet<int>>();
            List<Rhino.Geometry.Plane> facePlanes = new List<Rhino.Geometry.Plane>();
            // Vertex indices start at 1 and points gets a placeholder at position 0, so
            // points[index] always gives the location of vertex index.
            int maxVertexIndex = 1;
            Rhino.Geometry.BoundingBox box = GetBoundingBox(false, tol);
            ZenviNia.Geometry.NodeOctree octree = new ZenviNia.Geometry.NodeOctree(tol, box);
            points.Add(new Rhino.Geometry.Point3d(0,0,0));
            List<IfcFace> gRules = new List<IfcFace>();
            HashSet<int> setGRules = new HashSet<int>();
            for (int i = 0; i < simpleFaces.Count; i++)
            {
                IfcFace face = simpleFaces[i];
                Rhino.Geometry.Polyline loop = face.Bounds.First().Bound.Polyline(tol);
                if (loop != null)
                {
                    // Every face's outer loop must fit a plane within tolerance, otherwise the
                    // whole merge is abandoned.
                    Rhino.Geometry.Plane pl = CurveApproximation.GetPolylinePlane(loop, tol);
                    if ( !pl.IsValid)
                        return null;
                    facePlanes.Add(pl);
                    HashSet<int> faceEdgeList = new HashSet<int>();
                    List<int> loopList = new List<int>(loop.Count);
                    // Loop points are merged through the octree, so corners shared by neighbouring
                    // faces get one index.
                    ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> dup = octree.checkDuplicate(loop[0]);
                    if (dup == null)
                    {
                        dup = octree.add(maxVertexIndex++, loop[0]);
                        points.Add(loop[0]);
                    }
                    loopList.Add(dup.nodeIndex);
                    for (int j = 1; j < loop.Count; j++)
                    {
                        ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> next = octree.checkDuplicate(loop[j]);
                        if (next == null)
                        {
                            next = octree.add(maxVertexIndex++, loop[j]);
                            points.Add(loop[j]);
                        }
                        loopList.Add(next.nodeIndex);
                        FaceMerger.EdgeKey ecp = new FaceMerger.EdgeKey(dup.nodeIndex, next.nodeIndex);
                        FaceMerger.EdgeRecord es;
                        if (edgeLookup.TryGetValue(ecp.key, out es))
                        {
                            // An edge that already borders two faces signals a non-manifold
                            // junction, so the merge is abandoned.
                            if (es.faces.Count > 1)
                                return null;
                            es.faces.Add(i);
                            faceEdgeList.Add(es.index);
                        }
                        else
                        {
                            // A new edge record holds its length, its position in edges and the
                            // first face using it.
                            edgeLookup[ecp.key] = new FaceMerger.EdgeRecord(dup.location.Location.DistanceTo(next.location.Location), edges.Count, i);
                            faceEdgeList.Add(edges.Count);
                            edges.Add(ecp);
                        }
                        dup = next;
                    }
                    // Faces with holes are passed to SplitFaces by position and are rebuilt
                    // unchanged afterwards, not merged.
                    if (face.Bounds.Count > 1)
                    {
                        gRules.Add(face);
                        setGRules.Add(faceEdges.Count);
                    }
                    faceEdges.Add(faceEdgeList);
                    loops.Add(loopList);
                }
            }
            List< List<Rhino.Geometry.Polyline>> newFaces = null;
            if(loops.Count == 0)
                return null;
            // Any exception from SplitFaces is swallowed, which leaves newFaces null so the method
            // returns null.
            try
            {
                newFaces = FaceMerger.SplitFaces(edgeLookup, points, edges, loops, faceEdges, facePlanes, setGRules, box, options.DeviationTolerance, options.Tolerance);
            }
            catch (Exception)
            {

            }
            // The result is accepted only when it has fewer faces than the input. Example: a box
            // of 12 triangles merging into 6 quads, with no faces with holes, gives 6 < 12.
            if (newFaces != null && newFaces.Count + gRules.Count < simpleFaces.Count)
            {
                List<IfcFace> result = new List<IfcFace>();
                
                // One point tree is shared by all rebuilt loops, so faces that touch reuse the
                // same point entities.
                ZenviNia.Geometry.NodeOctree kdPts = new ZenviNia.Geometry.NodeOctree(tol);
                foreach(IfcFace face2 in gRules)
                {
                    List<IfcFaceBound> fbs = face2.GetBounds();
                    List<IfcFaceBound> bnds = new List<IfcFaceBound>();
                    List<IfcPolyLoop> lst = IfcPolyLoop.convert(mDatabase, fbs[0].Bound.Polyline(tol), kdPts, tol, null);
                    // The outer bound of a face with holes must convert to exactly one poly loop,
                    // otherwise the merge is abandoned.
                    if (lst.Count != 1)
                        return null;
                    bnds.Add(new IfcFaceOuterBound(lst[0], true));
                    foreach(IfcFaceBound bound in fbs.Skip(1))
                    {
                        lst = IfcPolyLoop.convert(mDatabase, bound.Bound.Polyline(tol), kdPts, tol, null);
                        foreach (IfcPolyLoop pl in lst)
                            bnds.Add(new IfcFaceBound(pl, true));
                    }
                    result.Add(new IfcFace(bnds));
                }
                foreach (List<Rhino.Geometry.Polyline> newFace in newFaces)
                {
                    List<IfcPolyLoop> pls = IfcPolyLoop.convert(mDatabase, newFace[0], kdPts, tol, null);
                    // A merged outline that converts into several loops is accepted only without
                    // holes, and then each loop becomes its own face.
                    if (pls.Count > 1)
                    {
                        if (newFace.Count > 1)
                            return null;
                        result.AddRange(pls.ConvertAll(x => new IfcFace(new IfcFaceOuterBound(x, true))));
                    }
                    else if (pls.Count == 1)
                    {
                        IfcFaceOuterBound fob = new IfcFaceOuterBound(pls[0], true);
                        if (newFace.Count == 1)
                            result.Add(new IfcFace(fob));
                        else
                        {
                            List<IfcFaceBound> ifBounds = new List<IfcFaceBound>() { fob };
                            foreach (Rhino.Geometry.Polyline pl in newFace.Skip(1))
                            {
                                List<IfcPolyLoop> bnds = IfcPolyLoop.convert(mDatabase, pl, kdPts, tol, null);
                                foreach (IfcPolyLoop bnd in bnds)
                                    ifBounds.Add(new IfcFaceBound(bnd, true));
                            }
                            result.Add(new IfcFace(ifBounds));
                        }
                    }
                }
                // The set is refilled in place, and OptimizeWorker then also wraps the returned
                // list in a new set.
                CfsFaces.Clear();
                CfsFaces.AddRange(result);

                return result;
            }
            return null;
        }
        /// <summary>
        /// Appends every face to the caller's mesh, with the shared octree welding vertices within
        /// tol across faces.
        /// </summary>
        public void setMesh(ref Rhino.Geometry.Mesh mesh, double tol, ZenviNia.Geometry.NodeOctree ocTree)
        {
            foreach (IfcFace f in CfsFaces)
                f.AddMesh(mesh, tol, ocTree);
        }
        internal List<List<Rhino.Geometry.Curve>> GetBoundaryCurves(double tol)
        {
            // One list per face, one curve per bound, in set and bound order.
            List<List<Rhino.Geometry.Curve>> result = new List<List<Rhino.Geometry.Curve>>(mCfsFaces.Count);
            foreach (IfcFace f in CfsFaces)
                result.Add(f.Bounds.ToList().ConvertAll(x => x.Bound.ToCurve(tol)));
            return result;
        }
        protected override Rhino.Geometry.Mesh getMeshWorker(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            Rhino.Geometry.Mesh mesh = new Rhino.Geometry.Mesh();
            double tol= options.Tolerance;
            ZenviNia.Geometry.NodeOctree octPoints = new ZenviNia.Geometry.NodeOctree(tol);
            // Faces are welded into a single mesh through a shared octree.
            foreach (IfcFace f in CfsFaces)
                f.AddMesh(mesh, tol, octPoints);
            if (mesh.Faces.Count == 0)
                return null;
            Rhino.Geometry.Mesh res = mesh.DuplicateMesh();
            // Planar n-gons are tried on a copy. The copy is returned only if at least one n-gon
            // was added and it stays valid, otherwise the plain mesh is returned.
            if (res.Ngons.AddPlanarNgons(tol) > 0  && res.IsValid)
                return res;
            return mesh;
        }
        /// <summary>
        /// Converts a mesh into poly-loop faces. It first tries merging coplanar regions into faces
        /// with holes when requested, and otherwise, or on failure, makes one face per mesh face,
        /// splitting non-planar quads when asked.
        /// </summary>
        internal static List<IfcFace> CreateFacesFromMesh(DatabaseIfc db, Rhino.Geometry.Mesh nakedMesh, IfcRepresentationItem.GeometryToIfcOptions options)
        {
            
            List<IfcFace> res = new List<IfcFace>();
            bool special = options.MergeMeshCoPlanarFaces;
            if (special)
            {
                try
                {
                    // The second tolerance is never above 1e-7; with a database tolerance of 0.001
                    // it is 1e-7.
                    List<List<Rhino.Geometry.Polyline>> nPolys = FaceMerger.CreateConnectedFaces(nakedMesh, true, db.Tolerance, Math.Min(db.Tolerance, 0.0000001));
                    if (nPolys != null)
                    {
                        ZenviNia.Geometry.NodeOctree ocTree = new ZenviNia.Geometry.NodeOctree(db.Tolerance);
                        foreach (List<Rhino.Geometry.Polyline> connectedLoops in nPolys)
                        {
                            Rhino.Geometry.Polyline outer = connectedLoops[0];
                            List<IfcPolyLoop> loops = IfcPolyLoop.convert(db, outer, ocTree, options.DeviationTolerance, null);
                            // An outline that converts into several loops gives one face per loop,
                            // and the region's holes are not added to them.
                            if (loops.Count > 1)
                                res.AddRange(loops.Select(x => new IfcFace(new IfcFaceOuterBound(x, true))));
                            else if (loops.Count == 1)
                            {
                                IfcFaceOuterBound fob = new IfcFaceOuterBound(loops[0], true);
                                if (connectedLoops.Count == 1)
                                    res.Add(new IfcFace(fob));
                                else
                                {
                                    List<IfcFaceBound> bnds = new List<IfcFaceBound>() { fob };
                                    foreach (Rhino.Geometry.Polyline other in connectedLoops.Skip(1))
                                    {
                                        List<IfcPolyLoop> lstOther = IfcPolyLoop.convert(db, other, ocTree, options.DeviationTolerance, null);
                                        foreach (IfcPolyLoop l in lstOther)
                                            bnds.Add(new IfcFaceBound(l, true));
                                    }
                                    res.Add(new IfcFace(bnds));
                                }
                            }
                        }
                        // A successful merge returns here. A null result or an exception falls
                        // through to the per-face conversion.
                        return res;
                    }
                }
                catch (Exception)
                {

                }
            }
            // The mesh is duplicated so culling unused vertices does not change the caller's mesh.
            nakedMesh = nakedMesh.DuplicateMesh();
            nakedMesh.Vertices.CullUnused();
            List<IfcCartesianPoint> pts = new List<IfcCartesianPoint>(nakedMesh.Vertices.Count);
            Rhino.Geometry.Point3d[] vertices = nakedMesh.Vertices.ToPoint3dArray();
            double tol = db.Tolerance;
            // One point entity per remaining mesh vertex with no merging, so pts[i] matches mesh
            // vertex i.
            foreach (Rhino.Geometry.Point3d v in vertices)
                pts.Add(new IfcCartesianPoint(db, v));
            for (int i = 0; i < nakedMesh.Faces.Count; i++)
            {
                Rhino.Geometry.MeshFace face = nakedMesh.Faces.GetFace(i);
                IfcPolyLoop loop = null;
                if (face.IsQuad)
                {
                    // Quads are kept whole unless TriangulateNonPlanarQuads is set.
                    if (!options.TriangulateNonPlanarQuads)
                        loop = new IfcPolyLoop(pts[face.A], pts[face.B], pts[face.C], pts[face.D]);
                    else
                    {
                        Rhino.Geometry.Point3d pt0 = vertices[face.A], pt1 = vertices[face.B], pt2 = vertices[face.C], pt3 = vertices[face.D];
                        Rhino.Geometry.Plane bfPlane = new Rhino.Geometry.Plane(pt0, pt1, pt2);
                        // A quad stays whole when D lies within tol of the plane through A, B and
                        // C. Otherwise it is cut into two triangles. Example: with AC shorter than
                        // BD, it becomes ABD and BCD, which share BD; otherwise it becomes ABC and
                        // CDA, which share AC.
                        if (pt3.DistanceTo(bfPlane.ClosestPoint(pt3)) < tol)
                            loop = new IfcPolyLoop(pts[face.A], pts[face.B], pts[face.C], pts[face.D]);
                        else if (pt0.DistanceTo(pt2) < pt1.DistanceTo(pt3))
                        {
                            IfcPolyLoop loop1 = new IfcPolyLoop(pts[face.A], pts[face.B], pts[face.D]);
                            IfcFaceOuterBound fob1 = new IfcFaceOuterBound(loop1, true);
                            res.Add(new IfcFace(fob1));
                            loop = new IfcPolyLoop(pts[face.B], pts[face.C], pts[face.D]);
                        }
                        else
                        {
                            IfcPolyLoop loop1 = new IfcPolyLoop(pts[face.A], pts[face.B], pts[face.C]);
                            IfcFaceOuterBound fob1 = new IfcFaceOuterBound(loop1, true);
                            res.Add(new IfcFace(fob1));
                            loop = new IfcPolyLoop(pts[face.C], pts[face.D], pts[face.A]);
                        }
                    }
                }
                else
                    loop = new IfcPolyLoop(pts[face.A], pts[face.B], pts[face.C]);
                // Every mesh face, or the second triangle of a split quad, becomes a face with a
                // single outer bound.
                IfcFaceOuterBound fob = new IfcFaceOuterBound(loop, true);
                res.Add(new IfcFace(fob));
            }
            return res;
        }
        internal Rhino.Geometry.Brep ToBrep(int maxFaceFaceted, bool convertToOpenShell, double tol, double shortSegmentLength)
        {
            // The same tolerance is used as both the deviation and the overall tolerance.
            return ToBrepWithCache(new IfcRepresentationItem.GeometryGenerateOptions(tol, tol, shortSegmentLength) {MaxFacesFacetedAsBrep= maxFaceFaceted }, convertToOpenShell, null);
        }
        /// <summary>
        /// Builds a brep for the face set, using and filling the geometry cache when one is given.
        /// A cache hit returns the cached brep itself, while a fresh build is stored in the cache
        /// and a duplicate is returned.
        /// </summary>
        internal Rhino.Geometry.Brep ToBrepWithCache(IfcRepresentationItem.GeometryGenerateOptions options, bool convertToOpenShell, IfcProduct.GeometryCache cache)
        {
            if (cache != null)
            {
                List<Rhino.Geometry.GeometryBase> existing = cache.GetGeometry(this);
                if (existing != null)
                {
                    Rhino.Geometry.Brep result = existing.First() as Rhino.Geometry.Brep;
                    if (result != null)
                        return result;
                }
            }
            Rhino.Geometry.Brep res = null;
            // Sets with more faces than a positive MaxFacesFacetedAsBrep are refused with a
            // message and return null.
            if (options.MaxFacesFacetedAsBrep > 0 && mCfsFaces.Count > options.MaxFacesFacetedAsBrep)
            {
                ggBasic.printMessage("Excluding geometry parsing:IfcConnectedFaceSet."+ CfsFaces.Count.ToString() + " faces over " + options.MaxFacesFacetedAsBrep.ToString()+" geometry id: "+this.StepId.ToString());
                return null;
            }
            // A warning is printed for more than 1000 faces unless the limit is int.MaxValue.
            if (options.MaxFacesFacetedAsBrep < int.MaxValue && mCfsFaces.Count > 1000)
                ggBasic.printMessage("Large overfaces:IfcConnectedFaceSet graphes are slow. " + CfsFaces.Count.ToString() + " faces. geometry id:" + this.StepId.ToString() +" to abort set MaxFacesFacetedAsBrep option");
            res = constructBrep(options, convertToOpenShell, cache);
            // An invalid first result goes on to a second construction attempt instead of being
            // cached.
            if (res != null && res.IsValid)
            {
                if (cache != null)
                    cache.SetGeometry(this, new List<Rhino.Geometry.GeometryBase>() { res });
                return res.DuplicateBrep();
            }
            // The brep is built again from the same faces. Afterwards the face set is restored
            // from the captured list and mOptimized is cleared, so a later optimisation can run
            // again. This second result is cached and duplicated even if invalid.
            List<IfcFace> faces = CfsFaces.ToList();
            res = constructBrep(options, convertToOpenShell, cache);
            mOptimized = false;
            CfsFaces.Clear();
            CfsFaces.AddRange(faces);
            if (res == null)
                return null;
            if (cache != null)
                cache.SetGeometry(this, new List<Rhino.Geometry.GeometryBase>() { res });
            return res.DuplicateBrep();
        }
        /// <summary>
        /// Builds one brep per face, joins them within the deviation tolerance and flips any solid
        /// facing inward. A single joined piece is returned as is. Several pieces are merged only
        /// when there are not too many of them, and null is returned otherwise.
        /// </summary>
        Rhino.Geometry.Brep constructBrep(IfcRepresentationItem.GeometryGenerateOptions options, bool convertToOpenShell, IfcProduct.GeometryCache cache)
        {
            List<Rhino.Geometry.Brep> breps = new List<Rhino.Geometry.Brep>(mCfsFaces.Count);
            List<IfcFace> fs = CfsFaces.ToList();
            foreach (IfcFace face in fs)
            {
                Rhino.Geometry.Brep b = face.CreateBrep(options, cache);
                if (b != null)
                    breps.Add(b);
            }
            // No face produced a brep, so there is nothing to join.
            if (breps.Count == 0)
                return null;
            Rhino.Geometry.Brep[] res = Rhino.Geometry.Brep.JoinBreps(breps, options.DeviationTolerance);
            if (res != null && res.Length > 0)
            {
                for (int i = 0; i < res.Length; i++)
                {
                    Rhino.Geometry.Brep br = res[i];
                    if (br.IsSolid && br.SolidOrientation == Rhino.Geometry.BrepSolidOrientation.Inward)
                        br.Flip();
                }
                if (res.Length == 1)
                    return res[0];
                // Merging is tried only when there are fewer pieces than the larger of 10 and one
                // twentieth of the face count. Example: 400 faces allow up to 19 pieces. The
                // deviation tolerance is tried first and must give a valid brep, then the overall
                // tolerance is accepted without a validity check.
                if (res.Length < Math.Max(10, mCfsFaces.Count / 20))
                {
                    Rhino.Geometry.Brep br = Rhino.Geometry.Brep.MergeBreps(res, options.DeviationTolerance);
                    if (br != null && br.IsValid)
                        return br;
                    br = Rhino.Geometry.Brep.MergeBreps(res, options.Tolerance);
                    if (br != null)
                        return br;
                }
            }
            return null;
        }
    }
}
