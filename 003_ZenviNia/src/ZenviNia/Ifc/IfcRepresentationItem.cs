/*
 * Provides the shared base for IFC geometric representation items, plus the option classes that
 * steer geometry work on them. Each item keeps at most one presentation layer assignment and one
 * styled item, along with the set of shape models it belongs to. Those links are carried through
 * duplication, JSON and XML reading and writing, disposal and geometry optimization. Geometry
 * requests flow from GetBrep and GetGeometry, which check the licence, through CollectGeometry and
 * its optional cache, into the virtual geometryWorker, CreateBrep and getMeshWorker hooks that
 * subclasses override; built meshes are then tidied by adjustMesh. TransformGeometry moves an item
 * in place according to its concrete type, and CreateTessellatedFaceSet rebuilds poly-loop faces
 * as indexed face sets, with PointIndexer merging points that lie within tolerance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZenviNia.STEP;
using ZenviNia.Geometry;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
    /// <summary>
    /// Abstract base for every representation item. Concrete geometry comes from subclasses
    /// overriding the virtual hooks below; the members here that return null or this are only
    /// defaults.
    /// </summary>
    [Serializable]
    public abstract class IfcRepresentationItem : BaseClassIfc, IfcLayeredItem
    {
        /// <summary>
        /// Single layer assignment for this item. Readers of JSON and XML never set this field
        /// directly; they add the item to the assignment's AssignedItems instead.
        /// </summary>
        private IfcPresentationLayerAssignment mLayerAssignment = null; public IfcPresentationLayerAssignment LayerAssignment { get { return mLayerAssignment; } set { mLayerAssignment = value; } }
        /// <summary>
        /// Assigning a non-null styled item does not write mStyledByItem here. It sets value.Item
        /// to this item, so the link is made from the styled item's side. Assigning null only
        /// clears the local field.
        /// </summary>
        internal IfcStyledItem mStyledByItem = null; public IfcStyledItem StyledByItem { get { return mStyledByItem; } set { if (value != null) value.Item = this; else mStyledByItem = null; } }

        /// <summary>
        /// Shape models that list this item. The set is exposed read-only and is never replaced, so
        /// callers add and remove entries through the returned set.
        /// </summary>
        private HashSet<IfcShapeModel> mRepresents = new HashSet<IfcShapeModel>(); public HashSet<IfcShapeModel> Represents { get { return mRepresents; } }

        protected IfcRepresentationItem() { }
        /// <summary>
        /// Copy constructor used by the database factory. The layer assignment and styling are
        /// copied only when options.DuplicatePresentationStyling is set. The copied layer
        /// assignment gets this new item added to its AssignedItems, and the copied styled item is
        /// pointed at this item.
        /// </summary>
        protected IfcRepresentationItem(DatabaseIfc db, IfcRepresentationItem i, DuplicateOptions options) : base(db, i)
        {
            if (options.DuplicatePresentationStyling)
            {
                if (i.mLayerAssignment != null)
                {
                    IfcPresentationLayerAssignment la = db.Factory.Duplicate(i.mLayerAssignment, new DuplicateOptions(db.Tolerance) { DuplicateDownstream = false }) as IfcPresentationLayerAssignment;//to avoid circular reference
                    la.AssignedItems.Add(this);
                }
            }
            // The styled item is duplicated with the caller's options, unlike the layer assignment
            // above, which is copied with a fresh set of options.
            if (options.DuplicatePresentationStyling && i.mStyledByItem != null) { IfcStyledItem s = db.Factory.Duplicate(i.mStyledByItem, options) as IfcStyledItem; s.Item = this; }
        }
        protected IfcRepresentationItem(DatabaseIfc db) : base(db)
        { }

        /// <summary>
        /// Returns true only when other is a representation item, both items have matching styling,
        /// and the base comparison passes. Styling matches when both styled items are null, or both
        /// are present and compare equal within tol. The loop body runs at most once because every
        /// path inside it returns.
        /// </summary>
        internal override bool CompareTo(BaseClassIfc other, double tol)
        {
            IfcRepresentationItem rep = other as IfcRepresentationItem;
            while (rep != null)
            {
                if (mStyledByItem != null)
                {
                    if (rep.mStyledByItem == null || !mStyledByItem.CompareTo(rep.mStyledByItem, tol))
                        return false;
                }
                else if (rep.mStyledByItem != null)
                    return false;
                return base.CompareTo(other, tol);
            }
            return false;
        }

        /// <summary>
        /// Tries the subclass-specific DuplicateWorker first. When that yields an item, the styled
        /// item is copied with default duplicate options and attached to the copy. When it yields
        /// null, the whole item goes through the factory with the caller's options instead.
        /// </summary>
        internal IfcRepresentationItem DuplicateItem(DatabaseIfc m, DuplicateOptions options)
        {
            IfcRepresentationItem rep = DuplicateWorker(m, options);
            while (rep != null)
            {
                if (mStyledByItem != null)
                    (m.Factory.Duplicate(mStyledByItem) as IfcStyledItem).Item = rep;
                return rep;
            }
            // This path is reached only when DuplicateWorker returned null, which is the base
            // behaviour.
            return (m.Factory.Duplicate(this, options) as IfcRepresentationItem);
        }

        /// <summary>
        /// Hook for subclasses that can copy themselves more directly. Returning null makes
        /// DuplicateItem fall back to the generic factory copy.
        /// </summary>
        protected virtual IfcRepresentationItem DuplicateWorker(DatabaseIfc db, DuplicateOptions options) { return null; }

        /// <summary>
        /// Reads the base attributes first, so that the Database this item now belongs to is
        /// available to the ListFromArray and ParseJsonObject calls that follow.
        /// </summary>
        internal override void ParseJObject(JObject job)
        {
            base.ParseJObject(job);
            // The layer assignments arrive as a JSON array. Each resolved assignment gets this
            // item added, so with several entries the item ends up in each of their AssignedItems
            // lists.
            List<IfcPresentationLayerAssignment> layerAssigns = Database.ListFromArray<IfcPresentationLayerAssignment>(job[sAssignedToLayer] as JArray);
            if (layerAssigns != null)
                foreach (IfcPresentationLayerAssignment la in layerAssigns)
                    la.AssignedItems.Add(this);
            JObject styledByItemObj = job[sStyledByItem] as JObject;
            if (styledByItemObj != null)
                StyledByItem = Database.ParseJsonObject<IfcStyledItem>(styledByItemObj);
        }
        /// <summary>
        /// Writes the single layer assignment as a one-element array under sAssignedToLayer, which
        /// matches the array form that ParseJObject reads. Each nested object is produced with this
        /// item passed as its host.
        /// </summary>
        protected override void setJSON(JObject obj, BaseClassIfc host, SetJsonOptions options)
        {
            base.setJSON(obj, host, options);
            if (mLayerAssignment != null)
                obj[sAssignedToLayer] = new JArray(mLayerAssignment.getJson(this, options));
            if (mStyledByItem != null)
                obj[sStyledByItem] = mStyledByItem.getJson(this, options);
        }

        /// <summary>
        /// Scans the direct children for the two wrapper elements that WriteXml produces. Every
        /// element inside the layer wrapper is resolved through Database.GetObject and given this
        /// item. Every element inside the style wrapper becomes a styled item whose Item is set to
        /// this. Nodes that cannot be resolved are skipped.
        /// </summary>
        internal override void ReadXml(XmlElement xml)
        {
            base.ReadXml(xml);
            foreach (XmlNode child in xml.ChildNodes)
            {
                string childName = child.Name;
                // string.Compare returning 0 is an exact, culture-sensitive match on the element
                // name, including the namespace prefix if one is present.
                if (string.Compare(childName, sAssignedToLayer) == 0)
                {
                    foreach (XmlNode grandson in child.ChildNodes)
                    {
                        IfcPresentationLayerAssignment layerAssign = Database.GetObject<IfcPresentationLayerAssignment>(grandson as XmlElement);
                        if (layerAssign != null)
                            layerAssign.AssignedItems.Add(this);
                    }
                }
                else if (string.Compare(childName, sStyledByItem) == 0)
                {
                    foreach (XmlNode grandson in child.ChildNodes)
                    {
                        IfcStyledItem si = Database.GetObject<IfcStyledItem>(grandson as XmlElement);
                        if (si != null)
                            si.Item = this;
                    }
                }
            }
        }
        /// <summary>
        /// Each link is wrapped in its own element in the database XML namespace. FinaliseXML
        /// receives the shared dictionary together with this item as host, so an entity already
        /// written elsewhere can be handled through that dictionary.
        /// </summary>
        internal override void WriteXml(XmlElement xml, BaseClassIfc host, Dictionary<string, XmlElement> dictionary)
        {
            base.WriteXml(xml, host, dictionary);
            if (mLayerAssignment != null)
            {
                XmlElement lrs = xml.OwnerDocument.CreateElement(sAssignedToLayer, Database.mXmlNamespace);
                xml.AppendChild(lrs);
                lrs.AppendChild(mLayerAssignment.FinaliseXML(xml.OwnerDocument, "", this, dictionary));
            }
            if (mStyledByItem != null)
            {
                XmlElement sis = xml.OwnerDocument.CreateElement(sStyledByItem, Database.mXmlNamespace);
                xml.AppendChild(sis);
                sis.AppendChild(mStyledByItem.FinaliseXML(xml.OwnerDocument, "", this, dictionary));
            }
        }
        /// <summary>
        /// Default does nothing with the placement context and returns the item unchanged.
        /// Subclasses that depend on placement can return a different item.
        /// </summary>
        internal virtual IfcRepresentationItem Resolve(IfcRoot.PlacementContext dict)
        {
            return this;
        }

        /// <summary>
        /// Defaults to the item's own StepId. Subclasses may report a different number.
        /// </summary>
        internal virtual int GetStepNumber() { return StepId; }
        /// <summary>
        /// Answers by running the full OptimizeGeometry. That call can construct new items in the
        /// database and attach styling and layer links to them, so this check is not free of side
        /// effects.
        /// </summary>
        internal virtual bool HasOptimizedGeometry(GeometryOptimizeOptions options) { return (OptimizeGeometry(options) != null); }

        /// <summary>
        /// Constructs a Brep from an IfcRepresentationItem if possible
        /// </summary>
        /// <param name="options">As defined in GeometryGenerateOptions</param>
        /// <returns></returns>
        public Brep GetBrep(GeometryGenerateOptions options)
        {
            // Validate fills ret with a message. Any result other than VALID throws an exception
            // that carries that message, before any geometry is built.
            string ret = "";
            if (LicenseManager.Instance.Validate(ref ret) != LicenseManager.VALIDATE.VALID)
                throw new Exception(ret + Environment.NewLine + PluginIds.ProductName + "also Brep");
            // Passes no cache, so the Brep is rebuilt on every call.
            return CreateBrep(options, null);
        }
        /// <summary>
        /// Constructs an Geometry from an IfcRepresentationItem if possible
        /// </summary>
        /// <param name="options">As defined in GeometryGenerateOptions</param>
        /// <returns></returns>
        public List<GeometryBase> GetGeometry(GeometryGenerateOptions options)
        {
            string ret = "";
            if (LicenseManager.Instance.Validate(ref ret) != LicenseManager.VALIDATE.VALID)
                throw new Exception(ret + Environment.NewLine + PluginIds.ProductName + "also Result");
            // Items that fail to produce geometry are collected into this local list, which is
            // discarded after the call.
            List<IfcRepresentationItem> null_items = new List<IfcRepresentationItem>();
            return CollectGeometry(options, null, ref null_items);
        }
        /// <summary>
        /// Tries one special case first: a shell-based surface model with exactly one shell holding
        /// exactly one advanced face. If that face's bounding box yields a valid approximating
        /// cylinder, it is replaced by a circular profile extruded along the cylinder axis.
        /// Otherwise the virtual CreateOptimizedGeometry is consulted. Whatever is returned
        /// inherits this item's styles and layer.
        /// </summary>
        internal List<IfcRepresentationItem> OptimizeGeometry(GeometryOptimizeOptions options)
        {
            List<IfcRepresentationItem> rvt = new List<IfcRepresentationItem>();
            IfcShellBasedSurfaceModel sbsm = this as IfcShellBasedSurfaceModel;
            // The loop body runs at most once, because it ends in break whatever the shell and
            // face counts are.
            while (sbsm != null)
            {
                List<IfcShell> shells = sbsm.SbsmBoundary.ToList();
                if (shells.Count == 1)
                {
                    List<IfcFace> faces = shells[0].CfsFaces.ToList();
                    if (faces.Count == 1)
                    {
                        IfcAdvancedFace afs = faces[0] as IfcAdvancedFace;
                        if (afs != null)
                        {
                            BoundingBox bbox = afs.GetBoundingBox(true, options.Tolerance);
                            Cylinder cyl = afs.ApproximateCylinder(bbox, options.DeviationTolerance);
                            if (cyl.IsValid)
                            {
                                // The extrusion plane is the cylinder base plane moved along its
                                // normal by Height1, keeping the same X and Y axes. For example, a
                                // base plane at the origin with normal +Z and Height1 = 2 gives a
                                // plane origin of (0,0,2). The extrusion depth is TotalHeight.
                                Plane pl = new Plane(cyl.BasePlane.Origin + cyl.BasePlane.Normal * cyl.Height1, cyl.BasePlane.XAxis, cyl.BasePlane.YAxis);
                                rvt.Add(new IfcSurfaceOfLinearExtrusion(new IfcCircleProfileDef(Database, "", cyl.Radius), new IfcAxis2Placement3D(Database, pl), cyl.TotalHeight));
                            }
                        }
                    }
                }
                break;
            }
            if (rvt.Count == 0)
            {
                // Unless OptimizeFaceted is set, faceted and tessellated item types are left
                // alone, and the method returns null without asking CreateOptimizedGeometry.
                if (!options.OptimizeFaceted)
                {
                    if (this is IfcShellBasedSurfaceModel || this is IfcFacetedBrep || this is IfcFaceBasedSurfaceModel || this is IfcTessellatedFaceSet)
                        return null;
                }
                rvt = CreateOptimizedGeometry(options);
            }
            // A null result and an empty list are both reported as null, so callers only have to
            // test for null.
            if (rvt == null || rvt.Count == 0)
                return null;
            if (mStyledByItem != null)
            {
                // Each replacement item gets its own new styled item with the same styles and
                // name. The original styled item stays attached to this item.
                foreach (IfcRepresentationItem rit in rvt)
                {
                    IfcStyledItem si = new IfcStyledItem(rit, mStyledByItem.Styles);
                    si.Name = mStyledByItem.Name;
                }
            }
            if (mLayerAssignment != null)
                mLayerAssignment.AssignedItems.AddRange(rvt);
            return rvt;

        }
        /// <summary>
        /// Hook for subclass-specific optimization. Null means no optimized form exists.
        /// </summary>
        internal virtual List<IfcRepresentationItem> CreateOptimizedGeometry(GeometryOptimizeOptions options) { return null; }

        /// <summary>
        /// Disposes the styled item along with this item and removes this item from its layer's
        /// assignment list. Both steps run before the base disposal.
        /// </summary>
        protected override bool DisposeWorker(bool children)
        {
            if (mStyledByItem != null)
                mStyledByItem.Dispose(children);
            if (mLayerAssignment != null)
                mLayerAssignment.mAssignedItems.Remove(this);
            return base.DisposeWorker(children);
        }

        /// <summary>
        /// First tries to build a triangulated face set. That works only when every face has a
        /// single bound that is a three-point poly loop. If any face has more bounds or a loop of
        /// another size, the attempt is abandoned and a polygonal face set with optional voids is
        /// built instead. A bound that is not a poly loop makes the whole method return null.
        /// </summary>
        static internal IfcTessellatedFaceSet CreateTessellatedFaceSet(DatabaseIfc db, IEnumerable<IfcFace> faces, IfcLogicalEnum closed, double tolerance)
        {
            // One indexer serves both passes. Points indexed during an abandoned triangle pass
            // keep their indices when the polygonal pass looks them up again.
            PointIndexer indexer = new PointIndexer(tolerance);
            List<Tuple<int, int, int>> triangles = new List<Tuple<int, int, int>>();
            List<IfcIndexedPolygonalFace> indexedFaces;
            foreach (IfcFace face in faces)
            {
                SET<IfcFaceBound> bounds = face.Bounds;
                if (bounds.Count > 1)
                {
                    // Setting triangles to null and breaking is how the method switches to the
                    // polygonal pass below.
                    triangles = null; break;
                }
                IfcPolyLoop loop = bounds.First().Bound as IfcPolyLoop;
                if (loop == null)
                    return null;
                LIST<IfcCartesianPoint> pts = loop.Polygon;
                if (pts.Count != 3)
                {
                    triangles = null; break;
                }
                IfcCartesianPoint cpa = pts[0], cpb = pts[1], cpc = pts[2];
                int intla = indexer.GetPointIndex(cpa), intlb = indexer.GetPointIndex(cpb), intlc = indexer.GetPointIndex(cpc);
                // Triangles with two corners merged to the same index, because they lie within
                // tolerance, are dropped instead of being emitted as degenerate faces.
                if (intla == intlb || intlb == intlc || intlc == intla)
                    continue;
                triangles.Add(new Tuple<int, int, int>(intla, intlb, intlc));
            }
            if (triangles != null)
            {
                // If every triangle was degenerate, there is nothing to build and the method
                // returns null.
                if (triangles.Count == 0)
                    return null;
                // The indexer hands out 1-based indices, which match the 1-based point references
                // of an IFC point list.
                return new IfcTriangulatedFaceSet(new IfcCartesianPointList3D(db, indexer.points), triangles) { mClosed = closed };
            }
            indexedFaces = new List<IfcIndexedPolygonalFace>();
            foreach (IfcFace cfsFace in faces)
            {
                // The first loop returned by getLoops is treated as the outer boundary, and any
                // further loops become voids.
                List<IfcFaceBound> bounds = cfsFace.getLoops();
                List<int> l = new List<int>();
                IfcPolyLoop outerLoop = bounds[0].Bound as IfcPolyLoop;
                if (outerLoop != null)
                {
                    int curindex = -1;
                    foreach (IfcCartesianPoint p in outerLoop.Polygon)
                    {
                        int index = indexer.GetPointIndex(p);
                        // Consecutive points that map to the same index are collapsed. For
                        // example, indices 1,2,2,3,1 become 1,2,3,1.
                        if (index != curindex)
                        {
                            l.Add(index);
                            curindex = index;
                        }
                    }
                }
                else
                    return null;
                if (l.Count < 1)
                    continue;
                // A closing repeat of the first index is removed, so 1,2,3,1 becomes 1,2,3. Faces
                // left with fewer than three distinct corners are skipped.
                if (l[0] == l[l.Count - 1])
                    l.RemoveAt(l.Count - 1);
                if (l.Count < 3)
                    continue;
                if (bounds.Count == 1)
                    indexedFaces.Add(new IfcIndexedPolygonalFace(db, l));
                else
                {
                    List<List<int>> voids = new List<List<int>>();
                    foreach (IfcFaceBound fb in bounds.Skip(1))
                    {
                        List<int> lvoid = new List<int>();
                        IfcPolyLoop innerLoop = fb.Bound as IfcPolyLoop;
                        if (innerLoop != null)
                        {
                            foreach (IfcCartesianPoint p in innerLoop.Polygon)
                            {
                                int index = indexer.GetPointIndex(p);
                                // Unlike the outer loop, void loops are added point by point with
                                // no collapsing of repeated indices.
                                lvoid.Add(index);
                            }
                        }
                        else
                            return null;
                        voids.Add(lvoid);
                    }
                    indexedFaces.Add(new IfcIndexedPolygonalFaceWithVoids(db, l, voids));
                }
            }
            // All faces share one point list built from the indexer, and the closed flag is copied
            // to the result as given.
            IfcCartesianPointList3D pl = new IfcCartesianPointList3D(db, indexer.points);
            IfcPolygonalFaceSet pfs = new IfcPolygonalFaceSet(pl, indexedFaces); pfs.mClosed = closed;
            return pfs;
        }

        /// <summary>
        /// True for a curve. True for a mapped item whose mapped representation items are all curve
        /// based, checked recursively. True for a geometric set whose elements are all curves. A
        /// mapped representation or geometric set with no members also counts as curve based.
        /// Everything else is false.
        /// </summary>
        internal bool IsCurveBased()
        {
            if (this is IfcCurve)
                return true;
            IfcMappedItem mappedItem = this as IfcMappedItem;
            if (mappedItem != null)
            {
                IfcShapeModel model = mappedItem.MappingSource.MappedRepresentation;
                foreach (IfcRepresentationItem item in model.Items)
                {
                    if (!item.IsCurveBased())
                        return false;
                }
                return true;
            }
            IfcGeometricSet geometricSet = this as IfcGeometricSet;
            if (geometricSet != null)
            {
                foreach (IfcGeometricSetSelect element in geometricSet.Elements)
                {
                    if (!(element is IfcCurve))
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Default single-geometry producer, which builds a Brep. Subclasses that yield curves,
        /// meshes or other geometry override this.
        /// </summary>
        internal virtual GeometryBase geometryWorker(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            return CreateBrep(options, cache);
        }
        internal virtual Brep CreateBrep(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        { return null; }

        /// <summary>
        /// When a cache is given and already holds geometry for this item, that geometry is
        /// returned without rebuilding. Otherwise the list is built, and the result, even when it
        /// is null, is passed to cache.Add.
        /// </summary>
        internal virtual List<GeometryBase> CollectGeometry(GeometryGenerateOptions options, IfcProduct.GeometryCache cache, ref List<IfcRepresentationItem> failed_items)
        {
            List<GeometryBase> geometry = cache != null ? cache.Geometry(this) : null;
            if (geometry != null)
                return geometry;
            geometry = CreateGeometryList(options, cache, ref failed_items);
            cache?.Add(this, geometry);
            return geometry;
        }

        /// <summary>
        /// Wraps the single geometry from geometryWorker in a one-element list. When that geometry
        /// is null, this item is appended to failed_items and null is returned.
        /// </summary>
        internal virtual List<GeometryBase> CreateGeometryList(GeometryGenerateOptions options, IfcProduct.GeometryCache cache, ref List<IfcRepresentationItem> failed_items)
        {
            GeometryBase geom = geometryWorker(options, cache);
            if (geom != null)
                return new List<GeometryBase> { geom };
            failed_items.Add(this); return null;
        }

        /// <summary>
        /// Post-processes a freshly built mesh. It first tries converting triangles to quads on a
        /// copy and keeps the copy only if the conversion reported a change and the copy is valid.
        /// Then, on a valid mesh, it removes unused vertices, unifies normals, flips a closed mesh
        /// that faces inward, and unwelds sharp edges. The loop body runs at most once.
        /// </summary>
        protected Mesh adjustMesh(Mesh mesh, GeometryGenerateOptions options)
        {
            while (mesh != null)
            {
                Mesh clone = mesh.DuplicateMesh();
                // The arguments follow RhinoCommon's
                // ConvertTrianglesToQuads(angleToleranceRadians, ratioTolerance): the options'
                // angle tolerance and a ratio tolerance of 0.875.
                bool ret = clone.Faces.ConvertTrianglesToQuads(options.AngleTolerance, 0.875);
                while (ret)
                {
                    if (clone.IsValid)
                        mesh = clone;
                    break;
                }
                // Clearing n-gons is the one repair attempted on an invalid mesh. If the mesh is
                // still invalid afterwards, the clean-up below is skipped and the invalid mesh is
                // returned.
                if (!mesh.IsValid)
                    mesh.Ngons.Clear();
                if (mesh.IsValid)
                {
                    mesh.Vertices.CullUnused();
                    mesh.UnifyNormals();
                    if (mesh.IsClosed)
                    {
                        // SolidOrientation returns -1 for a closed mesh whose normals point
                        // inward. Flipping the faces, vertex normals and face normals makes them
                        // point outward.
                        int orientation = mesh.SolidOrientation();
                        if (orientation == -1)
                            mesh.Flip(true, true, true);
                    }
                    // A value of 0 or less turns unwelding off. With the default 22 degrees, edges
                    // whose adjacent faces meet at a sharper angle are split so that shading stays
                    // crisp.
                    if (options.MeshUnweldAngleRadians > 0)
                        mesh.Unweld(options.MeshUnweldAngleRadians, false);
                }
                break;
            }
            return mesh;
        }

        /// <summary>
        /// The mesh returned by adjustMesh replaces the built mesh.
        /// </summary>
        internal virtual Mesh CreateMesh(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // Subclasses supply the raw mesh through getMeshWorker. A null mesh is passed on
            // without adjustment.
            Mesh mesh = getMeshWorker(options, cache);
            if (mesh != null)
                mesh = adjustMesh(mesh, options);
            return mesh;
        }
        protected virtual Mesh getMeshWorker(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        { return null; }
        /// <summary>
        /// Builds one mesh from a set of faces. It throws instead of returning null, so callers
        /// never have to test the result.
        /// </summary>
        internal Mesh CreateMeshFromFaces(IEnumerable<IfcFace> faces, GeometryGenerateOptions options)
        {
            Mesh mesh = getMeshFromFaces(faces, options);
            if (mesh != null)
                return mesh;
            throw new Exception("No faces set on item");
        }
        /// <summary>
        /// First builds with the dictionary-based point matching. Only when that result is null or
        /// invalid does it build again with the octree, and the second result is returned whatever
        /// its state.
        /// </summary>
        private Mesh getMeshFromFaces(IEnumerable<IfcFace> faces, GeometryGenerateOptions options)
        {
            Mesh mesh = arrangeMesh(faces, options, true);
            if (mesh == null || !mesh.IsValid)
            {
                return arrangeMesh(faces, options, false);
            }
            return mesh;
        }
        /// <summary>
        /// With dict false, an octree keyed on the tolerance is created with mNodeCapacity set to
        /// -1 and handed to every face. With dict true, the octree stays null. Either way, every
        /// face appends into the same mesh and shares one byCartesianPoints dictionary, and the
        /// finished mesh goes through adjustMesh.
        /// </summary>
        private Mesh arrangeMesh(IEnumerable<IfcFace> faces, GeometryGenerateOptions options, bool dict)
        {
            double tolerance = options.Tolerance;
            Mesh mesh = new Mesh();
            NodeOctree octree = null;
            if (!dict)
                octree = new NodeOctree(tolerance) { mNodeCapacity = -1 };
            Dictionary<int, int> byCartesianPoints = new Dictionary<int, int>();
            foreach (IfcFace face in faces)
                face.GetMesh(mesh, options, dict, byCartesianPoints, octree);
            mesh = adjustMesh(mesh, options);
            return mesh;
        }
        /// <summary>
        /// Builds a Brep with parameters.Tolerance as the deviation tolerance and the database
        /// tolerances for the rest, then meshes it with the same meshing parameters and merges the
        /// pieces into a single mesh. Returns null when no Brep can be built.
        /// </summary>
        internal Mesh ConvertToBrepMesh(MeshingParameters parameters)
        {
            GeometryGenerateOptions options = new GeometryGenerateOptions(parameters.Tolerance, Database.Tolerance, Database.ToleranceAngleRadians);
            Brep brep = CreateBrep(options, null);
            if (brep == null)
                return null;
            return MeshBrepConverter.Combine(Mesh.CreateFromBrep(brep, parameters));
        }
        /// <summary>
        /// Falls back to a tolerance of 0.00001 when the item has no database.
        /// </summary>
        public BoundingBox GetBoundingBox(bool accurate) { return GetBoundingBox(accurate, Database == null ? 0.00001 : Database.Tolerance); }
        public bool AreBoundingBoxEdgesSmallerThan(double d) { return CheckBoundingBoxEdges(d); }
        /// <summary>
        /// True only when the fast bounding box is shorter than dbl along all three axes. For
        /// example, a diagonal of (0.5, 0.2, 2) with dbl = 1 returns false because of Z. The while
        /// statement acts as a single test.
        /// </summary>
        internal virtual bool CheckBoundingBoxEdges(double dbl)
        {
            BoundingBox bbox = GetBoundingBox(false, Database.Tolerance);
            Vector3d diag = bbox.Diagonal;
            while (diag.X < dbl && diag.Y < dbl && diag.Z < dbl)
                return true;
            return false;
        }
        /// <summary>
        /// Unions the bounding boxes of all geometry from CollectGeometry, with no cache. The
        /// result stays BoundingBox.Empty, which is not valid, when no geometry is produced. The
        /// accurate flag sets both options.Precise and the per-geometry box accuracy. The loop body
        /// runs once.
        /// </summary>
        public virtual BoundingBox GetBoundingBox(bool accurate, double tol)
        {
            BoundingBox bb = BoundingBox.Empty;
            List<IfcRepresentationItem> null_items = new List<IfcRepresentationItem>();
            GeometryGenerateOptions options = new GeometryGenerateOptions(Database.Tolerance, Database.Tolerance, Database.ToleranceAngleRadians); options.Precise = accurate;
            for (; ; )
            {
                List<GeometryBase> brs = CollectGeometry(options, null, ref null_items);
                if (brs != null)
                {
                    foreach (GeometryBase brep in brs)
                        bb.Union(brep.GetBoundingBox(accurate));
                }
                break;
            }
            return bb;
        }
        /// <summary>
        /// Same approach as the world-aligned overload, except that each box is computed in the
        /// given plane's coordinate system. Empty or null geometry leaves the box empty.
        /// </summary>
        public virtual BoundingBox GetBoundingBox(Plane plane, bool accurate, double tol)
        {
            List<IfcRepresentationItem> null_items = new List<IfcRepresentationItem>();
            GeometryGenerateOptions options = new GeometryGenerateOptions(Database); options.Precise = accurate;
            List<GeometryBase> geometry = CollectGeometry(options, null, ref null_items);
            BoundingBox bb = BoundingBox.Empty;
            while (geometry != null && geometry.Count > 0)
            {
                foreach (GeometryBase gb in geometry)
                    bb.Union(gb.GetBoundingBox(plane));
                break;
            }
            return bb;
        }

        /// <summary>
        /// Applies the transformer's transform to this item in place by testing the concrete type
        /// in a fixed order; the first matching branch does its work and returns. Composite items
        /// pass the same transformer down to their parts, so a point shared by several parts moves
        /// only once. Types not handled end in NotImplementedException.
        /// </summary>
        internal void TransformGeometry(PointTransformer offsets)
        {
            // Angle tolerance passed to every BasicOpenNurbs.TransformPlane call in this method.
            double tolerance = 0.0017453292519943296;
            IfcBooleanClippingResult ibcr = this as IfcBooleanClippingResult;
            // The boolean clipping branch is tested before the general IfcBooleanResult branch
            // further down, and both operands are transformed recursively.
            while (ibcr != null)
            {
                IfcRepresentationItem item1 = ibcr.FirstOperand as IfcRepresentationItem;
                item1.TransformGeometry(offsets);
                IfcRepresentationItem item2 = ibcr.SecondOperand as IfcRepresentationItem;
                item2.TransformGeometry(offsets);
                return;
            }

            IfcBoundingBox ibb = this as IfcBoundingBox;
            while (ibb != null)
            {
                offsets.TransformPoint(ibb.Corner);
                return;
            }

            IfcCartesianPoint cp = this as IfcCartesianPoint;
            while (cp != null)
            {
                offsets.TransformPoint(cp);
                return;
            }

            IfcCartesianPointList2D cpl2d = this as IfcCartesianPointList2D;
            while (cpl2d != null)
            {
                offsets.TransformPointList(cpl2d);
                return;
            }
            IfcCartesianPointList3D cpl3d = this as IfcCartesianPointList3D;
            while (cpl3d != null)
            {
                offsets.TransformPointList(cpl3d);
                return;
            }

            // Face-based solids and surfaces are transformed by extracting every cartesian point
            // they reference and moving each one.
            if (this is IfcConnectedFaceSet || this is IfcFaceBasedSurfaceModel || this is IfcShellBasedSurfaceModel)
            {
                List<IfcCartesianPoint> points = Extract<IfcCartesianPoint>();
                foreach (IfcCartesianPoint p in points)
                    offsets.TransformPoint(p);
                return;
            }

            // The placement is moved, and the part of the transform that the new placement does
            // not absorb (xf) is then applied to the profile. If there is no position, the full
            // transform goes to the profile. If TransformPlane leaves xf invalid, the profile is
            // left untouched.
            IfcExtrudedAreaSolid ieas = this as IfcExtrudedAreaSolid;
            while (ieas != null)
            {
                Transform mod = offsets.transform;
                Transform xf = Transform.Unset;
                IfcAxis2Placement3D position = ieas.Position;
                if (position != null)
                {
                    Plane pl = BasicOpenNurbs.TransformPlane(position.Plane(), offsets.transform, tolerance, out xf);
                    ieas.Position = new IfcAxis2Placement3D(Database, pl);
                    mod = xf.IsValid ? xf : Transform.Unset;
                }
                if (mod.IsValid)
                {
                    PointTransformer profileTransformer = new PointTransformer(mod);
                    IfcProfileDef profileDef = ieas.SweptArea;
                    // A profile used by more than one swept solid is force-duplicated under a new
                    // GUID, so that reshaping it does not move the other solids.
                    if (profileDef.mSweptSolids.Count > 1)
                        ieas.SweptArea = (profileDef = (Database.Factory.ForcedDuplicate(profileDef, new DuplicateOptions(Database.Tolerance), Guid.NewGuid().ToString())) as IfcProfileDef);
                    // A parameterized profile is moved only through its 2D position, rebuilt from
                    // the transformed plane's origin and X axis. A parameterized profile without a
                    // position is left unchanged.
                    IfcParameterizedProfileDef ipp = profileDef as IfcParameterizedProfileDef;
                    if (ipp != null)
                    {
                        IfcAxis2Placement2D a = ipp.Position;
                        if (a != null)
                        {
                            Plane pl = a.Plane();
                            Transform xform;
                            Plane newp = BasicOpenNurbs.TransformPlane(pl, mod, tolerance, out xform);
                            ipp.Position = new IfcAxis2Placement2D(Database, new Point2d(newp.Origin.X, newp.Origin.Y), new Vector2d(newp.XAxis.X, newp.XAxis.Y));
                            return;
                        }
                    }
                    else
                    {
                        IfcArbitraryClosedProfileDef closedProfile = profileDef as IfcArbitraryClosedProfileDef;
                        if (closedProfile != null)
                        {
                            closedProfile.OuterCurve.TransformGeometry(profileTransformer);
                            IfcArbitraryProfileDefWithVoids profileWithVoids = closedProfile as IfcArbitraryProfileDefWithVoids;
                            if (profileWithVoids != null)
                            {
                                foreach (IfcCurve c in profileWithVoids.InnerCurves)
                                    c.TransformGeometry(profileTransformer);
                            }
                        }
                        else
                            throw new NotImplementedException("Unknown IfcProfileDef type " + profileDef.ToString());
                    }
                }
                return;
            }

            IfcGeometricSet igs = this as IfcGeometricSet;
            while (igs != null)
            {
                foreach (IfcGeometricSetSelect igss in igs.Elements)
                    (igss as IfcRepresentationItem).TransformGeometry(offsets);
                return;
            }
            IfcHalfSpaceSolid ihss = this as IfcHalfSpaceSolid;
            while (ihss != null)
            {
                ihss.BaseSurface.TransformGeometry(offsets);
                return;
            }
            IfcBooleanResult ibr = this as IfcBooleanResult;
            while (ibr != null)
            {
                IfcRepresentationItem item1 = ibr.FirstOperand as IfcRepresentationItem;
                item1.TransformGeometry(offsets);
                IfcRepresentationItem item2 = ibr.SecondOperand as IfcRepresentationItem;
                item2.TransformGeometry(offsets);
                return;
            }
            IfcIndexedPolyCurve piic = this as IfcIndexedPolyCurve;
            while (piic != null)
            {
                piic.Points.TransformGeometry(offsets);
                return;
            }
            IfcManifoldSolidBrep imsb = this as IfcManifoldSolidBrep;
            while (imsb != null)
            {
                imsb.Outer.TransformGeometry(offsets);
                return;
            }

            IfcSweptDiskSolid isds = this as IfcSweptDiskSolid;
            while (isds != null)
            {
                isds.Directrix.TransformGeometry(offsets);
                return;
            }

            IfcMappedItem imi = this as IfcMappedItem;
            while (imi != null)
            {
                // The new mapping target is offsets.transform multiplied by the existing target
                // transform, with the existing transform applied first and the offset second. The
                // result replaces the old operator.
                Transform mtf = offsets.transform;
                IfcCartesianTransformationOperator tTransform = imi.MappingTarget;
                if (tTransform != null)
                {
                    Transform t = tTransform.Transform();
                    mtf *= t;
                }
                imi.MappingTarget = IfcCartesianTransformationOperator3D.FromTransform(Database, mtf, new List<int>());
                return;
            }

            IfcPlane ip = this as IfcPlane;
            while (ip != null)
            {
                // Only the placement of the plane changes; any part of the transform that
                // TransformPlane does not absorb into the placement is discarded.
                Plane pl = BasicOpenNurbs.TransformPlane(ip.Position.Plane(), offsets.transform, tolerance, out _);
                ip.Position = new IfcAxis2Placement3D(Database, pl);
                return;
            }
            IfcPolyline ipl = this as IfcPolyline;
            while (ipl != null)
            {
                foreach (IfcCartesianPoint point in ipl.Points)
                    offsets.TransformPoint(point);
                return;
            }
            IfcCompositeCurve compositeCurve = this as IfcCompositeCurve;
            while (compositeCurve != null)
            {
                foreach (IfcSegment segment in compositeCurve.Segments)
                {
                    segment.TransformGeometry(offsets);
                }
                return;
            }
            IfcCompositeCurveSegment ics = this as IfcCompositeCurveSegment;
            while (ics != null)
            {
                ics.ParentCurve.TransformGeometry(offsets);
                return;
            }

            // Tessellated face sets are moved by transforming their coordinate list. This test
            // uses if rather than while, with the same effect.
            IfcTessellatedFaceSet faceSet = this as IfcTessellatedFaceSet;
            if (faceSet != null)
            {
                faceSet.Coordinates.TransformGeometry(offsets);
                return;
            }
            IfcConic icn = this as IfcConic;
            while (icn != null)
            {
                // Conics, such as circles and ellipses, are moved by transforming only their
                // placement, so their radii stay unchanged.
                Plane p = BasicOpenNurbs.TransformPlane(icn.Position.Plane(), offsets.transform, tolerance, out _);
                icn.Position = new IfcAxis2Placement3D(Database, p);
                return;
            }

            IfcLine iln = this as IfcLine;
            while (iln != null)
            {
                // Both ends of the line are transformed and new point and vector entities are
                // created. The new vector runs from the moved start to the moved end, so its
                // length follows the transformed segment.
                Line pl = iln.Line();
                pl.Transform(offsets.transform);
                iln.Pnt = new IfcCartesianPoint(Database, pl.From);
                iln.mDir = new IfcVector(Database, pl.To - pl.From);
                return;
            }
            IfcTrimmedCurve itc = this as IfcTrimmedCurve;
            while (itc != null)
            {
                // When the basis curve can be read as a circular arc, a temporary trimmed curve is
                // built from the transformed arc. Its trim parameters, sense and basis curve are
                // copied onto this curve, and the temporary curve is then disposed without its
                // children.
                bool circular = itc.circle1(out Arc arc, Database.Tolerance);
                if (circular)
                {
                    Arc arc1 = new Arc(new Circle(arc.Plane, arc.Radius), arc.AngleDomain);
                    arc1.Transform(offsets.transform);
                    bool sa = itc.GetSenseAgreement();
                    IfcTrimmedCurve newtrimmedcurve = new IfcTrimmedCurve(Database, arc1, sa);
                    itc.mTrim1.ParameterValue = newtrimmedcurve.Trim1.ParameterValue;
                    itc.mTrim2.ParameterValue = newtrimmedcurve.Trim2.ParameterValue;
                    itc.SenseAgreement = newtrimmedcurve.SenseAgreement;
                    IfcTrimmingSelect trim = itc.Trim1;
                    // Cartesian trim points are moved as well as the parameter trims, because a
                    // trim can carry both kinds.
                    if (trim.CartesianPoint != null)
                        trim.CartesianPoint.TransformGeometry(offsets);
                    trim = itc.Trim2;
                    if (trim.CartesianPoint != null)
                        trim.CartesianPoint.TransformGeometry(offsets);
                    itc.BasisCurve = newtrimmedcurve.BasisCurve;
                    newtrimmedcurve.Dispose(false);
                }
                else
                {
                    IfcTrimmingSelect trim = itc.Trim1;
                    if (trim.CartesianPoint != null)
                        trim.CartesianPoint.TransformGeometry(offsets);
                    trim = itc.Trim2;
                    if (trim.CartesianPoint != null)
                        trim.CartesianPoint.TransformGeometry(offsets);
                    // For a non-circular basis, the trim points and the basis curve are
                    // transformed in place, and the parameter trims are left as they are.
                    itc.BasisCurve.TransformGeometry(offsets);
                }
                return;
            }
            IfcTextLiteralWithExtent itl = this as IfcTextLiteralWithExtent;
            while (itl != null)
            {
                IfcAxis2Placement a = itl.Placement;
                // A missing placement is passed to TransformPlane as Plane.Unset. The replacement
                // placement is always 3D.
                Plane p = BasicOpenNurbs.TransformPlane(a == null ? Plane.Unset : a.Plane(), offsets.transform, tolerance, out _);
                itl.Placement = new IfcAxis2Placement3D(Database, p);
                return;
            }
            IfcAnnotationFillArea ifaa = this as IfcAnnotationFillArea;
            if (ifaa != null)
            {
                ifaa.OuterBoundary.TransformGeometry(offsets);
                foreach (IfcCurve c in ifaa.mInnerBoundaries)
                    c.TransformGeometry(offsets);
                return;
            }
            // Reached only when no branch above matched the item's type.
            throw new NotImplementedException("Offset Not Yet Supported on " + StepClassName + MessageTable.Get(84127));
        }

        /// <summary>
        /// Returns a line along the longest side of the item's bounding box, through its center.
        /// For a mapped item with exactly one source item, the source's line is taken and moved by
        /// the mapping target. A mapped item with more than one source item returns Line.Unset.
        /// </summary>
        internal Line GetBoundingLine()
        {
            IfcMappedItem imtm = this as IfcMappedItem;
            while (imtm != null)
            {
                IfcShapeModel model = imtm.MappingSource.MappedRepresentation;
                if (model.Items.Count != 1)
                    return Line.Unset;
                Line l = model.Items.First().GetBoundingLine();
                if (l.IsValid)
                {
                    Transform xf = imtm.MappingTarget.Transform();
                    l.Transform(xf);
                    return l;
                }
                break;
            }
            BoundingBox bb = GetBoundingBox(true);
            while (bb.IsValid)
            {
                Point3d pt = bb.Center;
                Vector3d v = bb.Diagonal;
                double x = v.X;
                double y = v.Y;
                double z = v.Z;
                Vector3d vv = Vector3d.Zero;
                // Picks the axis with the largest extent and uses half of it. For example,
                // diagonal (4,2,1) at center (0,0,0) gives the line (-2,0,0) to (2,0,0). Ties fall
                // to the Y branch, so a unit cube gives a Y-aligned line.
                if (z > x)
                {
                    if (z > y)
                        vv = new Vector3d(0, 0, z / 2);
                    else
                        vv = new Vector3d(0, y / 2, 0);
                }
                else
                {
                    if (x > y)
                        vv = new Vector3d(x / 2, 0, 0);
                    else
                        vv = new Vector3d(0, y / 2, 0);
                }
                return new Line(pt - vv, pt + vv);
            }
            // Reached when the bounding box is invalid, for example because no geometry was
            // produced.
            return Line.Unset;
        }

        /// <summary>
        /// Holds a tolerance value and an enabled flag. The flag starts off and the constructor
        /// does not change it.
        /// </summary>
        internal class ToleranceSettings
        {
            internal bool isEnabled = false;
            internal double tolerance = 1e-6;
            internal ToleranceSettings(double dbl)
            {
                tolerance = dbl;
            }
        }

        /// <summary>
        /// Flags that select which curve kinds to convert. By default only polylines are converted.
        /// </summary>
        public class ConvertCurveOptions : GeometryOptions
        {
            private bool mConvertLines = false;
            private bool mConvertArcs = false;
            private bool mConvertSplines = false;
            internal bool ConvertLines { get { return mConvertLines; } set { mConvertLines = value; } }
            internal bool ConvertArcs { get { return mConvertArcs; } set { mConvertArcs = value; } }
            internal bool ConvertPolylines { get { return mConvertPolylines; } set { mConvertPolylines = value; } }
            internal bool ConvertSplines { get { return mConvertSplines; } set { mConvertSplines = value; } }
            private bool mConvertPolylines = true;
            internal ConvertCurveOptions(DatabaseIfc db) : base(db.Tolerance, db.Tolerance, db.ToleranceAngleRadians) { }
            internal ConvertCurveOptions(double deviationTolerance, double tolerance, double angTol) : base(deviationTolerance, tolerance, angTol) { }
            /// <summary>
            /// Base settings are copied from any GeometryOptions. The four conversion flags are
            /// copied only when the source is itself a ConvertCurveOptions; otherwise they keep
            /// their defaults.
            /// </summary>
            public ConvertCurveOptions(GeometryOptions options) : base(options)
            {
                ConvertCurveOptions curveOptions = options as ConvertCurveOptions;
                if (curveOptions != null)
                {
                    ConvertLines = curveOptions.ConvertLines;
                    ConvertArcs = curveOptions.ConvertArcs;
                    ConvertPolylines = curveOptions.ConvertPolylines;
                    ConvertSplines = curveOptions.ConvertSplines;
                }
            }

            /// <summary>
            /// The copy constructor already carries the flags and MaxArcRadius, so the initializer
            /// assigns the same values a second time.
            /// </summary>
            internal override GeometryOptions Clone()
            {
                return new ConvertCurveOptions(this) { ConvertLines = ConvertLines, ConvertArcs = ConvertArcs, ConvertPolylines = ConvertPolylines, ConvertSplines = ConvertSplines, MaxArcRadius = MaxArcRadius };
            }
        }

        /// <summary>
        /// Options for OptimizeGeometry. OptimizeFaceted, off by default, lets faceted and
        /// tessellated items be optimized as well.
        /// </summary>
        public class GeometryOptimizeOptions : GeometryOptions
        {
            private bool mOptimizeFaceted = false;
            internal bool keepOriginalFaces = false;
            public bool OptimizeFaceted { get { return mOptimizeFaceted; } set { mOptimizeFaceted = value; } }
            public GeometryOptimizeOptions(DatabaseIfc db) : base(db.Tolerance, db.Tolerance, db.ToleranceAngleRadians) { }

            public GeometryOptimizeOptions(double deviationTolerance, double tolerance, double angTol) : base(deviationTolerance, tolerance, angTol) { }

            /// <summary>
            /// Copies the base settings, OptimizeFaceted and keepOriginalFaces.
            /// </summary>
            public GeometryOptimizeOptions(GeometryOptimizeOptions options) : base(options)
            {
                OptimizeFaceted = options.OptimizeFaceted;
                keepOriginalFaces = options.keepOriginalFaces;
            }

            /// <summary>
            /// Copies only the base settings. OptimizeFaceted and keepOriginalFaces keep their
            /// defaults.
            /// </summary>
            public GeometryOptimizeOptions(GeometryOptions options) : base(options) { }

            internal override GeometryOptions Clone()
            { return new GeometryOptimizeOptions(this); }
        }

        /// <summary>
        /// Maps IFC cartesian points to 1-based indices into a merged point list. A point seen
        /// before by StepId gets its cached index. A point the octree finds near an indexed
        /// location reuses that location's index. Anything else is appended.
        /// </summary>
        internal class PointIndexer
        {
            NodeOctree mOctree;
            internal List<Point3d> points = new List<Point3d>();
            Dictionary<int, int> mByRefs = new Dictionary<int, int>();
            internal PointIndexer(double tolerance)
            {
                mOctree = new NodeOctree(tolerance);
            }
            /// <summary>
            /// The first new point gets index 1, because points.Count is read after the add. A
            /// later point within tolerance of it also maps to 1 and is cached under its own
            /// StepId.
            /// </summary>
            internal int GetPointIndex(IfcCartesianPoint p)
            {
                int ret;
                if (mByRefs.TryGetValue(p.StepId, out ret))
                    return ret;
                TreeNode<int, PointLocation> node = mOctree.FindNARC(p.Location);
                if (node != null)
                    return mByRefs[p.StepId] = node.Reference;
                points.Add(p.Location);
                ret = points.Count;
                mOctree.Add(ret, p.Location);
                mByRefs[p.StepId] = ret;
                return ret;
            }
        }

        /// <summary>
        /// Base settings shared by all geometry option kinds. Tolerance is the absolute geometric
        /// tolerance. DeviationTolerance is never reported below it.
        /// </summary>
        public abstract class GeometryOptions
        {
            private double DTOL;
            private double TOL = 1e-6;
            protected bool mPermanentChange = false;
            double mShortLine;
            double mAngleTolerance = Math.PI / 1800;

            bool mExtrusionFaceBased = false;
            double mTargetExtrusion = double.NaN;
            IfcProfileDef mNominatedProfile = null;
            bool mGenerateAdvancedBreps = false;
            bool mForceVertical = false;
            bool mTryToImproveAdvancedBreps = false;
            double mUnweldAngleRadians = 22.0 * Math.PI / 180.0;
            int maxKinkFaces;
            double mMaxArcRadius = double.NaN;
            int mSplitKinkyMaximumFaceCount = 100;
            bool mPreserveWelds = true;
            internal Guid identifier = Guid.Empty;

            /// <summary>
            /// Leaves DTOL and mShortLine at 0 and keeps the field defaults for the remaining
            /// tolerances.
            /// </summary>
            protected GeometryOptions()
            { }
            /// <summary>
            /// The short-line length starts out equal to the deviation tolerance.
            /// </summary>
            protected GeometryOptions(double deviationTolerance, double tolerance, double angTolerance)
            {
                DTOL = deviationTolerance;
                TOL = tolerance;
                mShortLine = deviationTolerance;
                mAngleTolerance = angTolerance;
            }
            /// <summary>
            /// Copies the tolerances and the listed settings. PreserveWelds, MaxFacesFacetedAsBrep,
            /// TryToImproveAdvancedBreps and identifier are not copied and start from their field
            /// defaults.
            /// </summary>
            protected GeometryOptions(GeometryOptions options)
            {
                TOL = options.TOL;
                DTOL = options.DTOL;
                mAngleTolerance = options.mAngleTolerance;
                mShortLine = options.mShortLine;
                mExtrusionFaceBased = options.mExtrusionFaceBased;
                mPermanentChange = options.mPermanentChange;
                mTargetExtrusion = options.mTargetExtrusion;
                mNominatedProfile = options.mNominatedProfile;
                mGenerateAdvancedBreps = options.mGenerateAdvancedBreps;
                mForceVertical = options.mForceVertical;
                mUnweldAngleRadians = options.mUnweldAngleRadians;
                MaxArcRadius = options.MaxArcRadius;
                SplitKinkyMaximumFaceCount = options.SplitKinkyMaximumFaceCount;
            }
            internal abstract GeometryOptions Clone();
            internal bool PreserveWelds { get { return mPreserveWelds; } set { mPreserveWelds = value; } }
            /// <summary>
            /// Reads as the larger of the two values. For example, DTOL 0.001 with TOL 0.01 reads
            /// as 0.01. Setting it stores the raw value, which may sit below Tolerance.
            /// </summary>
            public double DeviationTolerance { get { return (DTOL < TOL ? TOL : DTOL); } set { DTOL = value; } }
            public double AngleTolerance { get { return mAngleTolerance; } set { mAngleTolerance = value; } }
            public double ShortLineLength { get { return mShortLine; } set { mShortLine = value; } }
            /// <summary>
            /// Raising Tolerance also raises the stored deviation tolerance to match, so it cannot
            /// end up below the new Tolerance.
            /// </summary>
            public double Tolerance { get { return TOL; } set { TOL = value; if (DTOL < TOL) DTOL = TOL; } }

            public double TargetExtrusionDepth { get { return mTargetExtrusion; } set { mTargetExtrusion = value; } }
            public double MaxArcRadius { get { return mMaxArcRadius; } set { mMaxArcRadius = value; } }
            public bool ExtrusionFaceBased { get { return mExtrusionFaceBased; } set { mExtrusionFaceBased = value; } }
            /// <summary>
            /// Setting a non-null profile turns ExtrusionFaceBased off. Setting null leaves that
            /// flag as it was.
            /// </summary>
            public IfcProfileDef NominatedProfile { get { return mNominatedProfile; } set { if (value != null) mExtrusionFaceBased = false; mNominatedProfile = value; } }
            public int MaxFacesFacetedAsBrep { get { return maxKinkFaces; } set { maxKinkFaces = value; } }
            public double MeshUnweldAngleRadians { get { return mUnweldAngleRadians; } set { mUnweldAngleRadians = value; } }
            public bool GenerateAdvancedBreps { get { return mGenerateAdvancedBreps; } set { mGenerateAdvancedBreps = value; } }
            public bool ForceVertical { get { return mForceVertical; } set { mForceVertical = value; } }
            public bool TryToImproveAdvancedBreps { get { return mTryToImproveAdvancedBreps; } set { mTryToImproveAdvancedBreps = value; } }
            public int SplitKinkyMaximumFaceCount { get { return mSplitKinkyMaximumFaceCount; } set { mSplitKinkyMaximumFaceCount = value; } }

            /// <summary>
            /// Serializes this options object to single-line JSON with Newtonsoft's default
            /// settings.
            /// </summary>
            public override string ToString()
            { string ret = JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None); return ret; }
        }

        /// <summary>
        /// Options for generating geometry from IFC items. Precise and the boolean-related switches
        /// are read by the generating subclasses.
        /// </summary>
        public class GeometryGenerateOptions : GeometryOptions
        {
            bool mFixIfc = false;
            bool mPrecise = true;
            internal bool keepSourceGeometry = false;
            private IfcStyledItem.StyleSettings mStyleContext = null;
            internal IfcStyledItem.StyleSettings StyleContext { get { return mStyleContext; } set { mStyleContext = value; } }

            public bool ConnectedFaceSetsAsMesh { get { return connectedFaceSetsAsMesh; } set { connectedFaceSetsAsMesh = value; } }
            bool connectedFaceSetsAsMesh = false;
            public bool Precise { get { return mPrecise; } set { mPrecise = value; } }
            public bool FixAndImproveGeometry { get { return mFixIfc; } set { mFixIfc = value; } }
            /// <summary>
            /// Without a database, it falls back to 0.00001 for both tolerances and one degree,
            /// expressed in radians, for the angle.
            /// </summary>
            public GeometryGenerateOptions(DatabaseIfc db) : base((db == null ? 0.00001 : db.Tolerance), (db == null ? 0.00001 : db.Tolerance), (db == null ? 1.0 * (Math.PI / 180.0) : db.ToleranceAngleRadians)) { }

            public GeometryGenerateOptions(double deviationTolerance, double tolerance, double angTol) : base(deviationTolerance, tolerance, angTol) { }

            /// <summary>
            /// Copies only the base settings from options and sets Precise. The other
            /// generate-specific switches keep their defaults.
            /// </summary>
            public GeometryGenerateOptions(GeometryOptions options, bool precise) : base(options) { Precise = precise; }

            /// <summary>
            /// EnforceSolids is not among the copied settings, so the copy starts with its default
            /// of true.
            /// </summary>
            public GeometryGenerateOptions(GeometryGenerateOptions options) : base(options)
            {
                connectedFaceSetsAsMesh = options.connectedFaceSetsAsMesh;
                mPrecise = options.mPrecise;
                mFixIfc = options.mFixIfc;
                StyleContext = options.StyleContext;
                IgnoreUnsuccessfulBooleanDifference = options.IgnoreUnsuccessfulBooleanDifference;
                ReviewIneffectiveBooleans = options.ReviewIneffectiveBooleans;
                ProfileFillets = options.ProfileFillets;
                keepSourceGeometry = options.keepSourceGeometry;
            }

            internal override GeometryOptions Clone() { return new GeometryGenerateOptions(this); }

            bool mIgnoreUnsuccessfulBooleanDifference = false;
            public bool IgnoreUnsuccessfulBooleanDifference { get { return mIgnoreUnsuccessfulBooleanDifference; } set { mIgnoreUnsuccessfulBooleanDifference = value; } }

            bool mReviewIneffectiveBooleans = true;
            public bool ReviewIneffectiveBooleans { get { return mReviewIneffectiveBooleans; } set { mReviewIneffectiveBooleans = value; } }

            bool mProfileFillets = true;
            public bool ProfileFillets { get { return mProfileFillets; } set { mProfileFillets = value; } }

            bool mEnforceSolids = true;
            public bool EnforceSolids { get { return mEnforceSolids; } set { mEnforceSolids = value; } }
        }

        /// <summary>
        /// Options for converting geometry into IFC entities. Most detection and triangulation
        /// switches start on, while curve and text export start off.
        /// </summary>
        public class GeometryToIfcOptions : GeometryOptions
        {
            private MeshingParameters mMeshingParameters = null;
            public MeshingParameters MeshingParameters { get { return mMeshingParameters; } set { mMeshingParameters = value; } }
            private bool mDetectVoidingFeatures = true;
            public bool DetectVoidingFeatures { get { return mDetectVoidingFeatures; } set { mDetectVoidingFeatures = value; } }
            private bool mDetectExtrusions = true;
            public bool DetectExtrusions { get { return mDetectExtrusions; } set { mDetectExtrusions = value; } }
            private bool mGenerateSweptSolids = true;
            public bool GenerateSweptSolids { get { return mGenerateSweptSolids; } set { mGenerateSweptSolids = value; } }
            private bool mMergeMeshCoPlanarFaces = false;
            public bool MergeMeshCoPlanarFaces { get { return mMergeMeshCoPlanarFaces; } set { mMergeMeshCoPlanarFaces = value; } }
            private bool mOptimizeMesh = true;
            public bool OptimizeMesh { get { return mOptimizeMesh; } set { mOptimizeMesh = value; } }
            private bool mTriangulateNonPlanarQuads = true;
            public bool TriangulateNonPlanarQuads { get { return mTriangulateNonPlanarQuads; } set { mTriangulateNonPlanarQuads = value; } }
            private bool mTriangulateAllFaces = true;
            public bool TriangulateAllFaces { get { return mTriangulateAllFaces; } set { mTriangulateAllFaces = value; } }
            private double mMTEL = double.NaN;
            public double MeshTargetEdgeLength { get { return mMTEL; } set { mMTEL = value; } }
            bool mExportCurves = false;
            public bool ExportCurves { get { return mExportCurves; } set { mExportCurves = value; } }
            private bool mExportText = false;
            public bool ExportText { get { return mExportText; } set { mExportText = value; } }
            bool mReferenceView = false;
            public bool IsReferenceModelView { get { return mReferenceView; } set { mReferenceView = value; } }
            bool mToleranceOnEdgeLength = false;
            public bool DetectToleranceBasedOnEdgeLength { get { return mToleranceOnEdgeLength; } set { mToleranceOnEdgeLength = value; } }

            internal GeometryToIfcOptions() : base() { }
            public GeometryToIfcOptions(double deviationTolerance, double tolerance, double angTolerance, ModelView modelView) : base(deviationTolerance, tolerance, angTolerance)
            {
                ApplyModelView(modelView);
            }
            /// <summary>
            /// Without a database, it falls back to 0.000001 as the tolerance and 0.1 degree, in
            /// radians, as the angle. The model view is applied only when a database is given.
            /// </summary>
            public GeometryToIfcOptions(double deviationTolerance, DatabaseIfc db) : base(deviationTolerance, (db == null ? 0.000001 : db.Tolerance), (db == null ? 0.1 * (Math.PI / 180.0) : db.ToleranceAngleRadians))
            {
                if (db != null)
                    ApplyModelView(db.ModelView);
            }
            public GeometryToIfcOptions(double deviationTolerance, MeshingParameters meshingParameters, DatabaseIfc db) : base(deviationTolerance, (db == null ? 0.000001 : db.Tolerance), (db == null ? 0.1 * (Math.PI / 180.0) : db.ToleranceAngleRadians))
            {
                MeshingParameters = meshingParameters;
                if (db != null)
                    ApplyModelView(db.ModelView);
            }

            /// <summary>
            /// Copies the base settings and the listed switches. OptimizeMesh is not among them and
            /// keeps its default.
            /// </summary>
            public GeometryToIfcOptions(GeometryToIfcOptions options) : base(options)
            {
                MeshingParameters = options.MeshingParameters;
                DetectVoidingFeatures = options.DetectVoidingFeatures;
                DetectExtrusions = options.DetectExtrusions;
                GenerateSweptSolids = options.GenerateSweptSolids;
                MergeMeshCoPlanarFaces = options.MergeMeshCoPlanarFaces;
                TriangulateNonPlanarQuads = options.TriangulateNonPlanarQuads;
                TriangulateAllFaces = options.TriangulateAllFaces;
                MeshTargetEdgeLength = options.MeshTargetEdgeLength;
                ExportCurves = options.ExportCurves;
                ExportText = options.ExportText;
                IsReferenceModelView = options.IsReferenceModelView;
                DetectToleranceBasedOnEdgeLength = options.DetectToleranceBasedOnEdgeLength;
            }

            /// <summary>
            /// GenerateAdvancedBreps can only be cleared here, never set: it stays true only for
            /// the Ifc4DesignTransfer view. The reference-view flag is recomputed on every call.
            /// </summary>
            internal void ApplyModelView(ModelView modelView)
            {
                if (GenerateAdvancedBreps)
                    GenerateAdvancedBreps = (modelView == ModelView.Ifc4DesignTransfer);
                IsReferenceModelView = (modelView == ModelView.Ifc4Reference);
            }

            internal override GeometryOptions Clone()
            { return new GeometryToIfcOptions(this); }
        }

        internal class ExtendedGeometryOptions : GeometryOptions
        {
            internal bool useSharedPoints = false;
            internal bool useSharedLoops = false;
            internal double splitTolerance = 0.01;
            internal double maxAngleDegrees = 6.0;
            /// <summary>
            /// Base settings are always copied. The four extended fields are copied only when the
            /// source is also ExtendedGeometryOptions.
            /// </summary>
            internal ExtendedGeometryOptions(GeometryOptions options) : base(options)
            {
                ExtendedGeometryOptions extended = options as ExtendedGeometryOptions;
                if (extended != null)
                {
                    useSharedPoints = extended.useSharedPoints;
                    useSharedLoops = extended.useSharedLoops;
                    splitTolerance = extended.splitTolerance;
                    maxAngleDegrees = extended.maxAngleDegrees;
                }
            }
            /// <summary>
            /// Uses the parameterless base constructor, so order matters here. Tolerance is set
            /// first, which may raise the stored deviation tolerance, and the explicit
            /// DeviationTolerance then overwrites it.
            /// </summary>
            internal ExtendedGeometryOptions(double tol, double ang, double dtol, double dbl)
            {
                Tolerance = tol; AngleTolerance = ang; DeviationTolerance = dtol; splitTolerance = dbl;
            }
            internal override GeometryOptions Clone()
            { return new ExtendedGeometryOptions(this); }
        }

        /// <summary>
        /// Applies one transform to points and point lists, remembering each by StepId. That way an
        /// entity reached through several parents is moved only once per transformer.
        /// </summary>
        internal class PointTransformer
        {
            Dictionary<int, IfcCartesianPoint> mips = new Dictionary<int, IfcCartesianPoint>();
            Dictionary<int, IfcCartesianPointList> mipl = new Dictionary<int, IfcCartesianPointList>();
            internal Transform transform = Transform.Identity;
            internal PointTransformer(Transform tf)
            {
                transform = tf;
            }
            /// <summary>
            /// A point is marked as done even when it is not rewritten. Coordinates change only if
            /// the move exceeds the database tolerance. A point that prefers 2D keeps only the
            /// transformed X and Y.
            /// </summary>
            internal void TransformPoint(IfcCartesianPoint cp)
            {
                if (mips.ContainsKey(cp.StepId))
                    return;
                Point3d p = cp.Location;
                p.Transform(transform);
                if (p.DistanceTo(cp.Location) > cp.Database.Tolerance)
                {
                    if (cp.mPreferTwoDimensionalCoordinates)
                        cp.mCoordinates2 = new Point2d(p.X, p.Y);
                    else
                        cp.mCoordinates = p;
                }
                mips[cp.StepId] = cp;
            }
            /// <summary>
            /// The list is registered before its coordinates are rewritten. Every coordinate is
            /// replaced, with no tolerance check.
            /// </summary>
            internal void TransformPointList(IfcCartesianPointList3D cpl)
            {
                if (mipl.ContainsKey(cpl.StepId))
                    return;
                mipl[cpl.StepId] = cpl;
                List<Point3d> pts = cpl.Points();
                List<Tuple<double, double, double>> copylist = new List<Tuple<double, double, double>>();
                foreach (Point3d pt in pts)
                {
                    Point3d p = pt;
                    p.Transform(transform);
                    copylist.Add(new Tuple<double, double, double>(p.X, p.Y, p.Z));
                }
                cpl.CoordList.Clear();
                cpl.CoordList.AddRange(copylist);
            }
            /// <summary>
            /// 2D coordinates are lifted to z = 0, transformed, and then reduced to X and Y, so any
            /// Z component of the transform is dropped.
            /// </summary>
            internal void TransformPointList(IfcCartesianPointList2D cpl)
            {
                if (mipl.ContainsKey(cpl.StepId))
                    return;
                mipl[cpl.StepId] = cpl;
                List<Tuple<double, double>> points = new List<Tuple<double, double>>();
                foreach (Tuple<double, double> t in cpl.CoordList)
                {
                    Point3d p = new Point3d(t.Item1, t.Item2, 0);
                    p.Transform(transform);
                    points.Add(new Tuple<double, double>(p.X, p.Y));
                }
                cpl.CoordList.Clear(); cpl.CoordList.AddRange(points);
            }
        }

        /// <summary>
        /// An ordered loop of points used during tessellation.
        /// </summary>
        internal class PointLoop : List<LoopPoint>
        {
            internal PointLoop() { }
            internal PointLoop(IEnumerable<LoopPoint> points) { AddRange(points); }
            /// <summary>
            /// Compares the last point with the first using their 3D locations only. An empty loop
            /// throws on the index, and points with only 2D coordinates compare unset values.
            /// </summary>
            internal bool IsClosed(double tolerance)
            {
                double distance = this[Count - 1].Point3D.DistanceTo(this[0].Point3D);
                return distance < tolerance;
            }
        }

        /// <summary>
        /// One loop vertex with either a 2D or a 3D location, plus a face nature tag. The location
        /// that is not supplied stays unset.
        /// </summary>
        internal class LoopPoint
        {
            internal IfcTessellatedFaceSet.TessellationData.VertexData.Nature faceNature;
            internal Point2d Point2D = Point2d.Unset;
            internal Point3d Point3D = Point3d.Unset;
            internal LoopPoint(Point3d point) { Point3D = point; }
            internal LoopPoint(Point2d point) { Point2D = point; }
            /// <summary>
            /// Prints the 2D coordinates when they are valid and the 3D ones otherwise, with a
            /// separator string taken from MessageTable.
            /// </summary>
            public override string ToString()
            {
                if (Point2D.IsValid)
                    return Point2D.X.ToString() + MessageTable.Get(96204) + Point2D.Y.ToString();
                return Point3D.X.ToString() + MessageTable.Get(96204) + Point3D.Y.ToString() + MessageTable.Get(96204) + Point3D.Z.ToString();
            }
        }
    }
}
