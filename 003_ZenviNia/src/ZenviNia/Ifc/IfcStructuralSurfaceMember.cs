/*
 * Models a structural surface member, a plate or shell in an analysis model, that carries a
 * predefined type and a thickness. Its constructors build the geometry from a face or a
 * triangulated face set, and most of them register the member in the analysis model's surface
 * member list. The JSON and STEP readers and writers handle the two own attributes after the base
 * class has handled the inherited ones. TryConvertToStructure turns the member into analysis data:
 * it first finds or creates a 2D property, then emits either one panel for a planar face or
 * surface elements for mesh and connected-face geometry. SplitByStoreys and RefineBounds edit the
 * face geometry in place and register points in a shared NodeOctree.
 */
namespace ZenviNia.Ifc
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    using ZenviNia.Geometry;
    using ZenviNia.STEP;
    using ZenviNia.Structure;
    using ZenviNia.Structure.Elements;
    using ZenviNia.Structure.ROBOT;
    using Rhino.Geometry;

    /// <summary>IfcStructuralSurfaceMember Class.</summary>
    [Serializable]
    public partial class IfcStructuralSurfaceMember : IfcStructuralMember
    {
        /// <summary>
        /// Backing field. The JSON and STEP readers and the constructors write it directly, so they
        /// skip the release validation that the setter applies.
        /// </summary>
        private IfcStructuralSurfaceMemberTypeEnum mPredefinedType;
        public IfcStructuralSurfaceMemberTypeEnum PredefinedType
        {
            get { return mPredefinedType; }
            // The value is checked against the owning database's release; a member with no
            // database is checked against IFC4X3.
            set { mPredefinedType = validPredefinedType(value, Database == null ? ReleaseVersion.IFC4X3 : Database.Release); }
        }
        /// <summary>Property Thickness.</summary>
        public double Thickness
        {
            get { return ThicknessValue; }
            set { ThicknessValue = value; }
        }

        /// <summary>
        /// NaN means "no thickness given". DoubleOptionalToString and the IsNaN test in
        /// TryConvertToStructure both depend on this value.
        /// </summary>
        internal double ThicknessValue = double.NaN;
        /// <summary>
        /// TryConvertToStructure appends the index of each surface element it creates from a mesh
        /// or a connected face set. Nothing here clears the list, so converting the member again
        /// appends more entries.
        /// </summary>
        internal List<int> FaceIndexes = new List<int>();

        /// <summary>Unpublished IFC constructor.</summary>
        public IfcStructuralSurfaceMember() : base() { }
        /// <summary>Unpublished IFC constructor.</summary>
        /// <param name="model">IfcStructuralAnalysisModel to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        protected IfcStructuralSurfaceMember(IfcStructuralAnalysisModel model, int id) : base(model, null, id) { }
        /// <summary>
        /// Duplication constructor. PredefinedType goes through the setter, so it is validated
        /// again against the target database's release; the thickness is copied as it is.
        /// </summary>
        internal IfcStructuralSurfaceMember(DatabaseIfc db, IfcStructuralSurfaceMember s, DuplicateOptions options) : base(db, s, options)
        {
            this.PredefinedType = s.PredefinedType;
            this.ThicknessValue = s.ThicknessValue;
        }

        /// <summary>Constructor.</summary>
        /// <param name="sm">IfcStructuralAnalysisModel for IfcStructuralSurfaceMember to be a member of.</param>
        /// <param name="f">IfcFace to initialize to.</param>
        /// <param name="material">IfcMaterial to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        /// <param name="thickness">Surface Thickness.</param>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcFaceSurface f, IfcMaterial material, int id, double thickness) : base(sm, material, id)
        {
            // The member sits at the model's shared placement. The face is wrapped in a topology
            // representation in the Axis subcontext.
            this.ObjectPlacement = sm.SharedPlacement;
            this.Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f));
            this.ThicknessValue = thickness;
        }
        /// <summary>Constructor.</summary>
        /// <param name="sm">IfcStructuralAnalysisModel for IfcStructuralSurfaceMember to be a member of.</param>
        /// <param name="f">IfcFace to initialize to.</param>
        /// <param name="materialLayer">IfcMaterialLayer to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcFaceSurface f, IfcMaterialLayer materialLayer, int id) : base(sm, materialLayer, id)
        {
            // ThicknessValue stays NaN here and the predefined type keeps its default value.
            // TryConvertToStructure can still find a thickness through the material layer.
            this.ObjectPlacement = sm.SharedPlacement;
            this.Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f));
        }

        internal override void _readJSON(JObject jsonObj)
        {
            {
                base._readJSON(jsonObj);
                // Both keys are optional, and an absent key leaves the field as it was. A key that
                // is present but does not parse resets the field: Enum.TryParse writes the enum's
                // default value and double.TryParse writes 0, not NaN.
                JToken jto = jsonObj[BaseClassIfcJson._JSON_PredefinedType];
                if (jto != null)
                    Enum.TryParse(jto.GetValue<string>(), true, out this.mPredefinedType);
                jto = jsonObj[BaseClassIfcJson._JSON_Thickness];
                if (jto != null)
                    double.TryParse(jto.GetValue<string>(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ThicknessValue);
            }
        }

        protected override void setJSON(JObject obj, BaseClassIfc host = null, BaseClassIfc.SetJsonOptions options = BaseClassIfc.SetJsonOptions.All)
        {
            {
                base.setJSON(obj, host, options);
                // NOTDEFINED is not written. Reading that output back leaves the field at whatever
                // it already held.
                if (mPredefinedType != IfcStructuralSurfaceMemberTypeEnum.NOTDEFINED)
                    obj[BaseClassIfcJson._JSON_PredefinedType] = mPredefinedType.ToString();
            }
            // The thickness is written outside the block, on every path, including when it is NaN.
            obj[BaseClassIfcJson._JSON_Thickness] = ThicknessValue;
        }

        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            string ret = base.BuildStringSTEP(release);
            // The enum is written in STEP dot form after the inherited fields. For example, SHELL
            // gives ", .SHELL.," followed by the optional thickness text.
            ret += ", ." + mPredefinedType.ToString() + ".," + ParserSTEP.DoubleOptionalToString(ThicknessValue);
            return ret;
        }

        internal override void ParseStep(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStep(str, ref pos, release, len, dictionary);
            // Fields must be read in the same order BuildStringSTEP writes them: inherited fields,
            // then the enum, then the thickness. The dots are stripped, so ".SHELL." becomes
            // "SHELL". A value that matches no member leaves the enum's default value.
            Enum.TryParse(ParserSTEP.StripField(str, ref pos, len).Replace(".", ""), true, out mPredefinedType);
            ThicknessValue = ParserSTEP.StripDouble(str, ref pos, len);
        }

        /// <summary>Constructor.</summary>
        /// <param name="sm">IfcStructuralAnalysisModel for IfcStructuralSurfaceMember to be a member of.</param>
        /// <param name="placement">IfcObjectPlacement to initialize to.</param>
        /// <param name="f">IfcFace to initialize to.</param>
        /// <param name="type">IfcStructuralSurfaceMemberTypeEnum.</param>
        /// <param name="m">IfcMaterialLayerSetUsage to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayerSetUsage m, int id) : this(sm, placement, f, type, m, id, new List<int>())
        { }
        /// <summary>
        /// Records the STEP ids it creates in lstStepIDs, in creation order: the member, the
        /// topology representation, then the product shape. The public overload passes a fresh list
        /// that it discards afterwards.
        /// </summary>
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayerSetUsage m, int id, List<int> lstStepIDs) : base(sm, m, id)
        {
            // StepId already holds a value here because the base constructor has run.
            lstStepIDs.Add(StepId);
            this.ObjectPlacement = placement;
            IfcTopologyRepresentation tr = new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f);
            lstStepIDs.Add(tr.StepId);
            this.Representation = new IfcProductDefinitionShape(tr);
            lstStepIDs.Add(Representation.StepId);
            // Registers the member in the model, then takes the thickness as the total thickness
            // of the layer set usage.
            add(sm, id);
            this.mPredefinedType = type;
            this.ThicknessValue = m.TotalThickness();
        }
        /// <summary>Constructor.</summary>
        /// <param name="sm">IfcStructuralAnalysisModel for IfcStructuralSurfaceMember to be a member of.</param>
        /// <param name="placement">IfcObjectPlacement to initialize to.</param>
        /// <param name="tfs">IfcTriangulatedFaceSet to initialize to.</param>
        /// <param name="type">IfcStructuralSurfaceMemberTypeEnum.</param>
        /// <param name="m">IfcMaterialLayerSetUsage to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayerSetUsage m, int id) : this(sm, placement, tfs, type, m, id, new List<int>())
        { }
        /// <summary>
        /// Same sequence as the face overload, but the triangulated face set goes into a plain
        /// shape representation rather than an Axis topology representation.
        /// </summary>
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayerSetUsage m, int id, List<int> lstStepIDs) : base(sm, m, id)
        {
            lstStepIDs.Add(StepId);
            this.ObjectPlacement = placement;
            IfcShapeRepresentation tr = new IfcShapeRepresentation(tfs);
            lstStepIDs.Add(tr.StepId);
            this.Representation = new IfcProductDefinitionShape(tr);
            lstStepIDs.Add(Representation.StepId);
            add(sm, id);
            this.mPredefinedType = type;
            this.ThicknessValue = m.TotalThickness();
        }
        /// <summary>Constructor.</summary>
        /// <param name="sm">IfcStructuralAnalysisModel for IfcStructuralSurfaceMember to be a member of.</param>
        /// <param name="placement">IfcObjectPlacement to initialize to.</param>
        /// <param name="f">IfcFace to initialize to.</param>
        /// <param name="type">IfcStructuralSurfaceMemberTypeEnum.</param>
        /// <param name="layer">IfcMaterialLayer to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayer layer, int id) : base(sm, layer, id)
        {
            // The layer variant keeps no list of step ids, and ThicknessValue stays NaN.
            this.ObjectPlacement = placement;
            IfcTopologyRepresentation tr = new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f);
            this.Representation = new IfcProductDefinitionShape(tr);
            add(sm, id);
            this.mPredefinedType = type;
        }

        /// <summary>Constructor.</summary>
        /// <param name="sm">IfcStructuralAnalysisModel for IfcStructuralSurfaceMember to be a member of.</param>
        /// <param name="f">IfcFace to initialize to.</param>
        /// <param name="type">IfcStructuralSurfaceMemberTypeEnum.</param>
        /// <param name="thickness">Surface Thickness.</param>
        /// <param name="m">IfcMaterial to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, double thickness, IfcMaterial m, int id) : this(sm, f, type, thickness, m, id, new List<int>())
        { }
        /// <summary>
        /// Uses the model's GetSharedPlacement and takes the thickness explicitly. SplitByStoreys
        /// calls the public overload of this constructor for each new piece.
        /// </summary>
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, double thickness, IfcMaterial m, int id, List<int> lstStepIDs) : base(sm, m, id)
        {
            lstStepIDs.Add(StepId);
            this.ObjectPlacement = sm.GetSharedPlacement();
            IfcTopologyRepresentation tr = new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f);
            lstStepIDs.Add(tr.StepId);
            this.Representation = new IfcProductDefinitionShape(tr);
            lstStepIDs.Add(Representation.StepId);
            add(sm, id);
            this.mPredefinedType = type;
            this.ThicknessValue = thickness;
        }

        /// <summary>Constructor.</summary>
        /// <param name="sm">IfcStructuralAnalysisModel for IfcStructuralSurfaceMember to be a member of.</param>
        /// <param name="tfs">IfcTriangulatedFaceSet to initialize to.</param>
        /// <param name="type">IfcStructuralSurfaceMemberTypeEnum.</param>
        /// <param name="materialLayer">IfcMaterialLayer to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayer materialLayer, int id) : base(sm, materialLayer, id)
        {
            // Same as the face-and-layer variant, but for mesh geometry; the thickness stays NaN.
            this.ObjectPlacement = sm.GetSharedPlacement();
            IfcShapeRepresentation tr = new IfcShapeRepresentation(tfs);
            this.Representation = new IfcProductDefinitionShape(tr);
            add(sm, id);
            this.mPredefinedType = type;
        }

        /// <summary>Constructor.</summary>
        /// <param name="sm">IfcStructuralAnalysisModel for IfcStructuralSurfaceMember to be a member of.</param>
        /// <param name="tfs">IfcTriangulatedFaceSet to initialize to.</param>
        /// <param name="type">IfcStructuralSurfaceMemberTypeEnum.</param>
        /// <param name="thickness">Surface Thickness.</param>
        /// <param name="m">IfcMaterial to initialize to.</param>
        /// <param name="id">For internal use only.</param>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, double thickness, IfcMaterial m, int id) : this(sm, tfs, type, thickness, m, id, new List<int>())
        { }
        /// <summary>
        /// Mesh counterpart of the explicit-thickness constructor, recording the same three step
        /// ids in the same order.
        /// </summary>
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, double thickness, IfcMaterial m, int id, List<int> lstStepIDs) : base(sm, m, id)
        {
            lstStepIDs.Add(StepId);
            this.ObjectPlacement = sm.GetSharedPlacement();
            IfcShapeRepresentation tr = new IfcShapeRepresentation(tfs);
            lstStepIDs.Add(tr.StepId);
            this.Representation = new IfcProductDefinitionShape(tr);
            lstStepIDs.Add(Representation.StepId);
            add(sm, id);
            this.mPredefinedType = type;
            this.ThicknessValue = thickness;
        }

        /// <summary>
        /// Appends to the model's mSurfaceMembers; the id parameter does not affect the result.
        /// </summary>
        private void add(IfcStructuralAnalysisModel sm, int id)
        {
            sm.mSurfaceMembers.Add(this);
        }

        /// <summary>
        /// Returns true as soon as the first item of a handled kind has produced output. Returns
        /// false when a face lies on a non-planar surface, when a mesh cannot be built, or when no
        /// item is handled. matOffset is a running panel id: it goes in as the search start and
        /// comes out as the id actually used.
        /// </summary>
        internal bool TryConvertToStructure(StructureAnalysisModel model, IfcStructuralAnalysisModel.ConvertFromIfcOptions opt, ref int matOffset)
        {
            IfcElement element = getElement();
            int prop = 0, matIndex = 0;
            IfcMaterialSelect material = MaterialSelect;
            // Material falls back from the member's own selection to its element's selection.
            if(material == null && element != null)
                material = element.MaterialSelect();
            double tol = Database == null ? 0.00001 : Database.Tolerance;
            IfcMaterialLayerSet mls = material as IfcMaterialLayerSet;
            // A layer set that already carries a 2D property reuses it, and the whole
            // find-or-create step is skipped.
            if (mls != null && mls.mProp != null)
                prop = mls.mProp.Id;
            if (prop == 0)
            {
                IfcMaterial im = null;
                // Thickness is resolved in this order. The start value is ThicknessValue. A
                // material layer's thickness replaces it. A value below tolerance falls back to
                // Thickness. A layer set supplies both thickness and material when no material is
                // known yet. Finally a positive ThicknessValue overrides all of these. Example:
                // ThicknessValue 0.2 and a layer of 0.25 give 0.2, while a NaN ThicknessValue and
                // a layer of 0.25 give 0.25.
                double thick = ThicknessValue;
                string name = "";
                if (material is IfcMaterialLayer layer)
                {
                    im = layer.Material;
                    thick = layer.LayerThickness;
                    name = layer.Name;                  
                }
                if (im == null)
                    im = Material;
                if (thick < Database.Tolerance)
                    thick = Thickness;
                if (im == null && material is IfcMaterialLayerSet set)
                    set.Thickness(out thick, out im);
                if (!double.IsNaN(ThicknessValue) && ThicknessValue > tol)
                    thick = ThicknessValue;
                // Converts to SI units. With ScaleSI 0.001, a thickness of 250 becomes 0.25.
                thick *= Database.ScaleSI;
                if (im != null)
                {
                    matIndex = im.convert(model).Id; // the member's material joins the model as the bars' materials do
                    // Existing properties are searched by id from 1 up to the last one present;
                    // empty slots are skipped.
                    int prevCount = model.Data.Properties2D.Last;
                    if (string.IsNullOrEmpty(name))
                        name = mls != null ? mls.Name : im != null ? im.Name + " " + thick.ToString() : " [From IFC]";

                    for (int i = 1; i <= prevCount; i++)
                    {
                        ZenviNia.Structure.Props.Struct2DProp item = model.Data.Properties2D[i];
                        if (item == null)
                            continue;
                        // A property is reused only when the name matches ignoring case, the
                        // material index is the same and the thickness differs by less than tol.
                        if (string.Compare(name, item.Name, true) == 0 && item.mMatIndex == matIndex && Math.Abs(item.mThickness - thick) < tol)
                        {
                            prop = item.Id;
                            break;
                        }
                    }
                    if (prop == 0)
                    {
                        // No match was found, so a new property gets a free id, with the search
                        // starting from 1.
                        prop = model.Data.Properties2D.Available(1);
                        // An empty name at this point falls back to the id, for example "[IFC
                        // ImportProperty] 3".
                        if (string.IsNullOrEmpty(name))
                            name = "[IFC ImportProperty] " + prop.ToString();
                        ZenviNia.Structure.Props.Struct2DProp s2d = new ZenviNia.Structure.Props.Struct2DProp(prop, name, thick, im.mStructMaterial, new ZenviNia.Structure.Props.Struct2DProp.Parameters());
                        s2d.mMatIndex = matIndex;
                        model.Data.Properties2D.Add(s2d);
                    }
                }
            }
            ModelData ild = model.Data;
            // This transform scales about the origin, converting model coordinates to SI so that
            // nodes share units with the thickness.
            Transform scale = Transform.Scale(Point3d.Origin, Database.ScaleSI);
            // Items from all representations are flattened into one list. Only the first item of a
            // handled kind is converted, because each branch returns.
            List<IfcRepresentationItem> lst = Representation.Representations.SelectMany(x => x.Items).ToList();
            foreach (IfcRepresentationItem rep in lst)
            {
                if (rep is IfcFace ifcFace)
                {
                    // Only faces that are plain or lie on an IfcPlane are accepted; any other
                    // surface fails the whole conversion.
                    if (ifcFace is IfcFaceSurface fs && !(fs.FaceSurface is IfcPlane))
                        return false;
                    List<IfcFaceBound> bounds = ifcFace.GetBounds();
                    // Only the first bound is used. The panel below is given an empty list of
                    // inner polylines.
                    IfcFaceBound bound = bounds[0];
                    List<int> vertex = new List<int>();
                    if (bound.Bound is IfcPolyLoop ipl)
                    {
                        foreach (IfcCartesianPoint cp in ipl.Polygon)
                        {
                            // A point reuses an existing structural point connection's id only
                            // when the chain has exactly one link at each step: its vertex
                            // represents one topology item, that item belongs to one product
                            // representation, and the shape belongs to one product. Any other
                            // point is matched or added as a node at its scaled location.
                            if (cp.mOfVertex != null && cp.mOfVertex.Represents.Count == 1 && cp.mOfVertex.Represents.FirstOrDefault().mOfProductRepresentation.Count == 1)
                            {
                                SET<IfcProduct> product = cp.mOfVertex.Represents.FirstOrDefault().mOfProductRepresentation.First().ShapeOfProduct;
                                if (product.Count == 1 && product.First() is IfcStructuralPointConnection ipc)
                                {
                                    vertex.Add(ipc.ID);
                                    continue;
                                }
                            }
                            Point3d loc = cp.Location;
                            loc.Transform(scale);
                            int nrLoc = ild.GetOrAddRobotNode(loc).ID;
                            vertex.Add(nrLoc);
                        }
                    }
                    else
                        vertex = null;
                    // A bound that is not a poly loop is approximated by a polyline. Its last
                    // point repeats the first, so it is dropped: a closed square of 5 points gives
                    // 4 nodes.
                    if (vertex == null)
                    {
                        vertex = new List<int>();
                        Polyline pl = bound.Bound.Polyline(tol);
                        if (pl == null)
                            continue;
                        pl.Transform(scale);
                        foreach (Point3d pt in pl.Take(pl.Count - 1))
                        {
                            int nr = ild.GetOrAddRobotNode(pt).ID;
                            vertex.Add(nr);
                        }
                    }
                    // Fewer than 3 distinct corners cannot form a surface, so the item is skipped
                    // and the loop moves on.
                    if (vertex == null || vertex.Count < 3)
                        continue;
                    // A prop of 0 or a missing entry yields null, and the panel then gets an empty
                    // property name.
                    ZenviNia.Structure.Props.Struct2DProp prop2d = model.Data.Properties2D[prop];

                    // The panel id is the first free id from matOffset onward. It is written back
                    // to both the member's ID and matOffset, so the next member searches from
                    // there.
                    ID = matOffset = model.Data.Panels.Available(matOffset);
                    // The panel geometry is the bound's polyline, computed again here and scaled
                    // the same way as the nodes above.
                    Polyline pol = bound.Bound.Polyline(tol);
                    pol.Transform(Transform.Scale(Point3d.Origin, Database.ScaleSI));

                    RobotPanel robotPanel = new RobotPanel(matOffset, pol, new List<Polyline>(), prop2d == null ? "" : prop2d.Name, RobotPanel.Type.UNDEFINED, new List<RobotPanel.RobotEdgeSupport>(), new List<StructElementRelease>(), null, model, Vector3d.Unset, new RobotMeshing());

                    model.Data.Panels.Add(robotPanel);
                    return true;
                }
                else if (rep is IfcTriangulatedFaceSet ifcTriangulatedFaceSet)
                {
                    // Each mesh vertex is mapped to a node id. nrNode and dummy are just the
                    // counter and flag that GetOrAddRobotNodeIndexed needs.
                    Mesh mesh = ifcTriangulatedFaceSet.Mesh();
                    if (mesh == null)
                        return false;
                    List<int> vertexOffset = new List<int>(mesh.Vertices.Count);
                    double scaleSI = Database.ScaleSI;
                    int nrNode = 1;
                    // surfaceIndex starts at the first free index and is advanced with Available
                    // after each Add, so each face gets a fresh index.
                    int surfaceIndex = ild.Surfaces.Available(1);
                    bool dummy = false;
                    for (int i = 0; i < mesh.Vertices.Count; i++)
                    {
                        Point3f v = mesh.Vertices[i];
                        Point3d p3d = new Point3d(v.X, v.Y, v.Z);
                        vertexOffset.Add(ild.GetOrAddRobotNodeIndexed(scaleSI * p3d, ref nrNode, out dummy).Id);
                    }
                    foreach (MeshFace item in mesh.Faces)
                    {
                        FaceIndexes.Add(surfaceIndex);
                        // Only corners A, B and C are used, so each mesh face becomes a triangular
                        // surface element that shares the 2D property chosen above.
                        ild.Surfaces.Add(new SurfaceElement(surfaceIndex, prop, new int[] { vertexOffset[item.A], vertexOffset[item.B], vertexOffset[item.C] }));
                        surfaceIndex = ild.Surfaces.Available(surfaceIndex);
                    }                    
                    return true;
                }
                else if (rep is IfcConnectedFaceSet ifcConnectedFaceSet)
                {
                    // Each face's first bound is turned into a polyline and converted into one
                    // surface element.
                    int plateIndex = ild.Surfaces.Available(1);
                    var set = ifcConnectedFaceSet.CfsFaces;
                    foreach (IfcFace f in set)
                    {
                        IfcFaceBound bound = f.GetBounds()[0];
                        Polyline pl1 = bound.Bound.Polyline(tol);
                        // A closed polyline with fewer than 6 points has at most 4 distinct
                        // corners. Triangles and quads are therefore converted, and faces with
                        // more corners are skipped without notice.
                        if (pl1 != null && pl1.Count < 6)
                        {
                            List<int> vertexOffset = new List<int>();
                            for (int i = 0; i < pl1.Count - 1; i++)
                            {
                                // The final point repeats the first and is left out. Each corner
                                // is scaled to SI before its node is matched or added.
                                vertexOffset.Add(ild.GetOrAddRobotNode(Database.ScaleSI * pl1[i]).Id);
                            }
                            FaceIndexes.Add(plateIndex);
                            ild.Surfaces.Add(new SurfaceElement(plateIndex, prop, vertexOffset.ToArray()));
                            plateIndex = ild.Surfaces.Available(plateIndex);
                        }
                    }
                    return true;
                }
            }
            // Reached only when no representation item was of a handled kind.
            return false;
        }


        /// <summary>
        /// Acts only when there is exactly one representation holding exactly one face. It cuts the
        /// face at each storey's elevation plane, stretched across bb. The first piece stays on
        /// this member, and each face of every other piece becomes a new member under the same
        /// element.
        /// </summary>
        internal void SplitByStoreys(double buildingElevation, BoundingBox bb, List<IfcBuildingStorey> storeys, IfcStructuralAnalysisModel sm, NodeOctree octree)
        {
            IfcProductDefinitionShape shape = Representation;
            if (shape == null)
                return;
            if (shape.Representations.Count > 1)
                return;
            List<IfcRepresentationItem> set = shape.Representations.SelectMany(x => x.Items).ToList();
            if (set.Count > 1)
                return;
            double tol = Database == null ? 0.00001 : Database.Tolerance;
            if (set[0] is IfcFace f)
            {
                Brep brep = f.CreateBrep(new IfcRepresentationItem.GeometryGenerateOptions(Database), null);
                if (brep == null)
                    return;
                List<Brep> lowerBreps = new List<Brep>();
                List<Brep> remainingBreps = new List<Brep>() { brep };
                BoundingBox faceBox = f.GetBoundingBox(false, tol);
                foreach (IfcBuildingStorey storey in storeys)
                {
                    if (remainingBreps.Count == 0)
                        break;
                    Plane plane = storey.ElevationPlane;
                    // Cuts only when the storey plane lies strictly inside the face's height span,
                    // shrunk by buildingElevation at both ends. Example: a face from 0 to 6 with
                    // buildingElevation 0.5 is cut by a storey at 3, because 0.5 < 3 < 5.5, but
                    // not by one at 0.3.
                    if (plane.OriginZ > faceBox.Min.Z + buildingElevation && plane.OriginZ < faceBox.Max.Z - buildingElevation)
                    {
                        PlaneSurface ps = PlaneSurface.CreateThroughBox(plane, bb);
                        Brep cutter = ps.ToBrep();
                        List<Brep> upperBreps = new List<Brep>();
                        foreach (Brep b in remainingBreps)
                        {
                            // When the split yields fewer than two pieces, the brep is carried
                            // forward whole as an upper piece.
                            Brep[] items = b.Split(cutter, Database.Tolerance);
                            if (items != null && items.Length > 1)
                            {
                                foreach (Brep item in items)
                                {
                                    // A piece whose top is above the plane plus half of
                                    // buildingElevation is treated as upper and goes on to later
                                    // storeys. Lower pieces are final, so later storeys only cut
                                    // what lies above earlier cuts.
                                    if (item.GetBoundingBox(true).Max.Z > plane.OriginZ + buildingElevation / 2)
                                        upperBreps.Add(item);
                                    else
                                        lowerBreps.Add(item);
                                }
                            }
                            else
                                upperBreps.Add(b);
                        }
                        remainingBreps = upperBreps;
                    }
                }
                // Lower pieces come first, followed by the remaining upper ones. Index 0 is the
                // piece that stays on this member.
                remainingBreps.InsertRange(0, lowerBreps); 
                // A single piece means nothing was cut, and the member is left unchanged.
                if (remainingBreps.Count <= 1)
                    return;
                IfcElement ie = getElement();
                IfcMaterial material = Material;
                IfcShapeModel isr = Representation.Representations[0];
                // The existing representation's items are replaced in place, so the shape and the
                // representation objects keep their identity.
                isr.Items.Clear();
                isr.Items.AddRange(IfcConnectedFaceSet.CreateFacesFromBrepWithPoints(Database, remainingBreps[0], new List<int>()));
                for (int i = 1; i < remainingBreps.Count; i++)
                {
                    List<IfcFace> lowerFaces = IfcConnectedFaceSet.CreateFacesFromBrepWithPoints(Database, remainingBreps[i], new List<int>());                    
                    foreach (IfcFace f1 in lowerFaces)
                    {
                        // Each new face is registered in the shared octree before it becomes its
                        // own member with id 0.
                        f1.insert(octree);
                        // The new member copies this member's type, thickness and material.
                        IfcStructuralSurfaceMember newsm = new IfcStructuralSurfaceMember(sm, f1, mPredefinedType, ThicknessValue, material, 0);
                        if (ie != null)
                            ie.AddMember(newsm);
                    }
                }
            }

        }
        /// <summary>
        /// For faces with several bounds, keeps only the bounds whose bounding-box diagonal exceeds
        /// edgeLength. Example: with edgeLength 0.1, a hole with a diagonal of 0.05 is removed. A
        /// face with a single bound keeps it regardless of size.
        /// </summary>
        internal void RefineBounds(double vertex, double edgeLength, NodeOctree octree)
        {
            IfcProductDefinitionShape shape = Representation;
            if (shape == null)
                return;
            double tol = Database == null ? 0.00001 : Database.Tolerance;
            foreach (IfcRepresentationItem rep in shape.Representations.SelectMany(x => x.Items))
                if (rep is IfcFace f)
                {
                    List<IfcFaceBound> bounds = new List<IfcFaceBound>();
                    if (f.Bounds.Count > 1)
                    {
                        foreach (IfcFaceBound fb in f.Bounds)
                            if (fb.GetBoundingBox(false,tol).Diagonal.Length > edgeLength)
                                bounds.Add(fb);
                    }
                    else
                        bounds.AddRange(f.Bounds);
                    // The bound list is rebuilt, and each kept bound's loop is inserted into the
                    // octree as it is added back.
                    f.Bounds.Clear();
                    foreach (IfcFaceBound fb in bounds)
                    {
                        fb.Bound.insert(octree);
                        f.Bounds.Add(fb);
                    }
                }
        }
        /// <summary>
        /// Holds one storey together with two sets of connected face sets keyed by integer, one
        /// primary and one secondary. Nothing in this class fills them.
        /// </summary>
        internal class StoreySurfaceGroup
        {
            internal IfcBuildingStorey Storey;
            internal Dictionary<int, IfcConnectedFaceSet> FaceSetsByIdPrimary = new Dictionary<int, IfcConnectedFaceSet>();
            internal Dictionary<int, IfcConnectedFaceSet> FaceSetsByIdSecondary = new Dictionary<int, IfcConnectedFaceSet>();

            internal StoreySurfaceGroup(IfcBuildingStorey buildingStorey)
            {
                this.Storey = buildingStorey;
            }
        }
    }
}
