/*
 * Converts an IFC project into a structural analysis model. extractStructureAnalysis first looks
 * for the structural analysis model under the root spatial element, then among the project's
 * declared definitions, then anywhere in the database. From it, point connections become nodes,
 * curve members become bars and surface members become panels, and load cases carry their loads.
 * Without an analysis model, or when AnalysisMembersOnly is off, bars are derived from the axes of
 * accepted beams and columns. Their ends snap to planes and nearby nodes as DetectOptions says.
 * Sections come from material and profile names, mapped through files read lazily once per options
 * object, and each IFC material caches its converted model material.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Ifc
{
    /// <summary>IFC class name test (with its subclasses), e.g. IfcBeam.</summary>
    public class ApplicableFilter
    {
        public string ClassName { get; }
        /// <summary>
        /// A null name becomes empty, and an empty name makes Applies return false for every
        /// entity.
        /// </summary>
        public ApplicableFilter(string className) { ClassName = (className ?? "").Trim(); }
        public bool Applies(BaseClassIfc entity)
        {
            if (entity == null || string.IsNullOrEmpty(ClassName)) return false;
            // Walks the CLR type chain up to, but not including, object, comparing names
            // case-insensitively. A filter "IfcBuiltElement" therefore also matches any entity
            // whose class derives from a type of that name.
            for (Type t = entity.GetType(); t != null && t != typeof(object); t = t.BaseType)
                if (string.Compare(t.Name, ClassName, true) == 0) return true;
            // Falls back to the STEP class name, which can differ from the CLR type name.
            return string.Compare(entity.StepClassName, ClassName, true) == 0;
        }
        public override string ToString() { return ClassName; }
    }

    public partial class IfcStructuralAnalysisModel
    {
        /// <summary>A plane, or a closed planar curve on it, with the distances within which nodes are taken onto it.</summary>
        public class ProjectionPlaneCurve
        {
            public Plane Plane;
            public Curve Boundary;
            /// <summary>
            /// A NaN vertical tolerance makes Project reject every point, while a NaN plan
            /// tolerance is treated as zero when testing the boundary.
            /// </summary>
            public double PlanTolerance = double.NaN, VerticalTolerance = double.NaN;
            /// <summary>
            /// Plane-only form with no boundary, so the vertical distance alone decides.
            /// </summary>
            public ProjectionPlaneCurve(Plane plane, double verticalTolerance) { Plane = plane; VerticalTolerance = verticalTolerance; }
            /// <summary>
            /// The vertical tolerance defaults to the plan tolerance.
            /// </summary>
            public ProjectionPlaneCurve(Plane plane, Curve boundary, double planTolerance) { Plane = plane; Boundary = boundary; PlanTolerance = planTolerance; VerticalTolerance = planTolerance; }
            public ProjectionPlaneCurve(Plane plane, Curve boundary, double planTolerance, double verticalTolerance) : this(plane, boundary, planTolerance) { VerticalTolerance = verticalTolerance; }
            /// <summary>The point moved onto the plane when it is within tolerance (and inside the boundary), else unchanged.</summary>
            public bool Project(ref Point3d p)
            {
                double d = Plane.DistanceTo(p);
                // Example: with tolerance 0.001, a point 0.0005 off the plane is projected, while
                // one 0.002 off is left as it is and false is returned.
                if (double.IsNaN(VerticalTolerance) || Math.Abs(d) > VerticalTolerance) return false;
                Point3d q = Plane.ClosestPoint(p);
                // Containment is tested on the projected point within the plane. Only an Outside
                // result rejects, so a point on the curve still projects.
                if (Boundary != null && Boundary.Contains(q, Plane, double.IsNaN(PlanTolerance) ? 0 : PlanTolerance) == PointContainment.Outside) return false;
                // p is only written when the method returns true.
                p = q;
                return true;
            }
        }
        /// <summary>How analysis geometry is found from physical elements.</summary>
        public class DetectOptions
        {
            public double ScaleSI = 1;
            /// <summary>
            /// All tolerances are in model units, where one unit is ScaleSI metres.
            /// </summary>
            public double NodeSeekTolerance, FlexTolerance, VerticalTolerance, BraceNodeSeekTolerance, OpeningThresholdTolerance;
            public bool ProjectNodesToGrids = false, ProjectNodesToStories = false, SplitMembersToElements = false;
            public List<ProjectionPlaneCurve> HorizontalPlanes = new List<ProjectionPlaneCurve>(), ProjectionPlanes = new List<ProjectionPlaneCurve>(), RestraintPlanes = new List<ProjectionPlaneCurve>();
            /// <summary>Tolerances start at 1 mm, 10 mm for braces, in model units of the given scale.</summary>
            public DetectOptions(double scaleSI)
            {
                ScaleSI = scaleSI;
                // Example: scaleSI 0.001 (millimetre units) gives 0.001 / 0.001 = 1 unit, i.e. 1
                // mm. Braces get 10 units and the opening threshold 100 units.
                NodeSeekTolerance = VerticalTolerance = FlexTolerance = 0.001 / scaleSI;
                BraceNodeSeekTolerance = 0.01 / scaleSI;
                OpeningThresholdTolerance = 0.1 / scaleSI;
            }
            public DetectOptions(DetectOptions o) : this(o.ScaleSI)
            {
                NodeSeekTolerance = o.NodeSeekTolerance; FlexTolerance = o.FlexTolerance; VerticalTolerance = o.VerticalTolerance; BraceNodeSeekTolerance = o.BraceNodeSeekTolerance; OpeningThresholdTolerance = o.OpeningThresholdTolerance;
                ProjectNodesToGrids = o.ProjectNodesToGrids; ProjectNodesToStories = o.ProjectNodesToStories; SplitMembersToElements = o.SplitMembersToElements;
                // The lists are new, but the ProjectionPlaneCurve objects in them are shared with
                // o. Changing a plane's fields through the copy also changes the original.
                HorizontalPlanes.AddRange(o.HorizontalPlanes); ProjectionPlanes.AddRange(o.ProjectionPlanes); RestraintPlanes.AddRange(o.RestraintPlanes);
            }
        }
        /// <summary>What to convert from IFC into a structural model.</summary>
        public class ConvertFromIfcOptions
        {
            public double ScaleSI = 1;
            /// <summary>
            /// The DetectOptions constructor keeps the given instance, while the copy constructor
            /// builds a new one.
            /// </summary>
            public DetectOptions mDetect;
            public bool AnalysisMembersOnly = true;
            public bool GenerateFiniteElements = false;
            public List<ClassFilter> includedFilterList = new List<ClassFilter>(), excludedFilterList = new List<ClassFilter>();
            /// <summary>Text files mapping IFC material and profile names to model names, one "ifc name,model name" pair a line (comma, semicolon or tab).</summary>
            public string MappingMaterialsFilename = "", MappingProfilesFilename = "";
            /// <summary>
            /// Both maps stay null until their first lookup and are then loaded once. Changing a
            /// filename afterwards has no effect on this object.
            /// </summary>
            private Dictionary<string, string> mMaterialMap = null, mProfileMap = null;
            internal string MapMaterial(string name) { return Map(ref mMaterialMap, MappingMaterialsFilename, name); }
            internal string MapProfile(string name) { return Map(ref mProfileMap, MappingProfilesFilename, name); }
            private static string Map(ref Dictionary<string, string> map, string file, string name)
            {
                if (map == null)
                {
                    map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    // A missing or empty filename leaves the map empty, so every name maps to
                    // itself.
                    if (!string.IsNullOrEmpty(file) && File.Exists(file))
                        foreach (string line in File.ReadAllLines(file))
                        {
                            // Splits at the first comma, semicolon or tab only, so the model name
                            // may contain separators. Example: "S355;Steel S355" gives key "S355"
                            // and value "Steel S355". Lines without a separator or with a blank
                            // key are skipped, and a later duplicate key (case-insensitive)
                            // overwrites an earlier one.
                            string[] parts = line.Split(new[] { ',', ';', '\t' }, 2);
                            if (parts.Length == 2 && parts[0].Trim().Length > 0) map[parts[0].Trim()] = parts[1].Trim();
                        }
                }
                string mapped;
                // A null or unmapped name is returned unchanged.
                return name != null && map.TryGetValue(name, out mapped) ? mapped : name;
            }
            public ConvertFromIfcOptions(double scaleSI) { ScaleSI = scaleSI; mDetect = new DetectOptions(scaleSI); }
            public ConvertFromIfcOptions(DetectOptions detect) { mDetect = detect; ScaleSI = detect.ScaleSI; }
            public ConvertFromIfcOptions(ConvertFromIfcOptions o)
            {
                ScaleSI = o.ScaleSI; mDetect = new DetectOptions(o.mDetect); AnalysisMembersOnly = o.AnalysisMembersOnly; GenerateFiniteElements = o.GenerateFiniteElements;
                MappingMaterialsFilename = o.MappingMaterialsFilename; MappingProfilesFilename = o.MappingProfilesFilename;
                // Filters are copied one by one, so editing the copy's lists does not reach the
                // source options.
                includedFilterList.AddRange(o.includedFilterList.Select(x => new ClassFilter(x))); excludedFilterList.AddRange(o.excludedFilterList.Select(x => new ClassFilter(x)));
            }
            /// <summary>True when the element passes the filters: included by one (or no included filters given) and excluded by none.</summary>
            public bool Accepts(IfcObjectDefinition element)
            {
                // Exclusion wins: an element matched by any excluded filter is rejected even if an
                // included filter matches it.
                if (excludedFilterList.Any(f => f.Matches(element))) return false;
                // An empty include list accepts every element that is not excluded.
                return includedFilterList.Count == 0 || includedFilterList.Any(f => f.Matches(element));
            }
            /// <summary>An entity class with optional text each of type, name, tag and description must contain one of.</summary>
            public class ClassFilter
            {
                public ApplicableFilter filterClass;
                public List<string> typeContains = new List<string>(), nameContains = new List<string>(), tagContains = new List<string>(), descContains = new List<string>();
                /// <summary>
                /// The default filter tests the IfcBuiltElement class with no text conditions.
                /// </summary>
                public ClassFilter() { filterClass = new ApplicableFilter("IfcBuiltElement"); }
                public ClassFilter(ApplicableFilter filter) { filterClass = filter; }
                public ClassFilter(ApplicableFilter filter, List<string> types, List<string> names, List<string> tags, List<string> descriptions) : this(filter)
                {
                    // A null list leaves that condition empty, and an empty condition matches any
                    // text.
                    if (types != null) typeContains.AddRange(types); if (names != null) nameContains.AddRange(names);
                    if (tags != null) tagContains.AddRange(tags); if (descriptions != null) descContains.AddRange(descriptions);
                }
                public ClassFilter(ClassFilter f) : this(f.filterClass, f.typeContains, f.nameContains, f.tagContains, f.descContains) { }
                /// <summary>
                /// Matches when any item occurs as a case-insensitive substring; null text is
                /// searched as empty. Example: {"HEA"} matches the name "hea 200".
                /// </summary>
                private static bool Contains(List<string> items, string text) { return items.Count == 0 || items.Any(x => (text ?? "").IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0); }
                public bool Matches(IfcObjectDefinition element)
                {
                    // A null class filter matches every element. A filter naming
                    // IfcBuildingElement also accepts any IfcBuiltElement.
                    bool classMatch = filterClass == null || filterClass.Applies(element) || (string.Compare(filterClass.ClassName, "IfcBuildingElement", true) == 0 && element is IfcBuiltElement);
                    if (!classMatch) return false;
                    IfcObject o = element as IfcObject;
                    IfcElement e = element as IfcElement;
                    // Elements that are not IfcObject or IfcElement are tested with empty type or
                    // tag text, so a non-empty type or tag condition usually rejects them.
                    return Contains(typeContains, o == null ? "" : o.ObjectType) && Contains(nameContains, element.Name) && Contains(tagContains, e == null ? "" : e.Tag) && Contains(descContains, element.Description);
                }
                public override string ToString() { return filterClass == null ? "" : filterClass.ToString(); }
            }
        }
    }

    /// <summary>File prompts for IFC files, through Rhino's file dialogs (answered from the command line when scripted).</summary>
    public static class UtilityIFC
    {
        private const string Filter = "IFC (*.ifc)|*.ifc";
        public static string SeekSavePath()
        {
            Rhino.UI.SaveFileDialog dlg = new Rhino.UI.SaveFileDialog() { Filter = Filter, DefaultExt = "ifc" };
            // Returns an empty string when the dialog is cancelled.
            return dlg.ShowSaveDialog() ? dlg.FileName : "";
        }
        public static string SeekOpenPath()
        {
            Rhino.UI.OpenFileDialog dlg = new Rhino.UI.OpenFileDialog() { Filter = Filter };
            // Also returns empty when the chosen file does not exist.
            return dlg.ShowOpenDialog() && File.Exists(dlg.FileName) ? dlg.FileName : "";
        }
    }

    public partial class IfcMaterial
    {
        /// <summary>The model material for this IFC material: found by name or added, with its mechanical properties (SI).</summary>
        internal StructMaterial convert(StructureAnalysisModel model)
        {
            // The first conversion is cached on this IFC material and returned by every later
            // call.
            if (mStructMaterial != null) return mStructMaterial;
            ModelData data = model.Data;
            // A model material with the same name is reused rather than added again.
            StructMaterial existing = data.Materials.getByName(Name);
            if (existing != null) return mStructMaterial = existing;
            StructMaterial m = Create(data.Materials.NextIndex(1));
            data.Materials.Add(m);
            return mStructMaterial = m;
        }
        /// <summary>The model material for this IFC material, not yet in any model.</summary>
        public StructMaterial convert() { return mStructMaterial ?? (mStructMaterial = Create(0)); }
        private StructMaterial Create(int index)
        {
            // Properties that are missing (NaN) become 0.
            Func<double, double> value = d => double.IsNaN(d) ? 0 : d;
            double e = value(PropertyValue("YoungModulus")), nu = value(PropertyValue("PoissonRatio")), g = value(PropertyValue("ShearModulus"));
            double rho = value(PropertyValue("MassDensity")), alpha = value(PropertyValue("ThermalExpansionCoefficient"));
            // Derives G from the isotropic relation G = E / (2(1 + ν)), only when no shear modulus
            // is given. The ν > -1 check keeps the denominator positive. Example: E 210000 and ν
            // 0.3 give G ≈ 80769.
            if (g == 0 && e > 0 && nu > -1) g = e / (2 * (1 + nu));
            // Unnamed materials are named from their STEP id.
            return new StructMaterialElasticIso(index, string.IsNullOrEmpty(Name) ? "IFC Material " + StepId : Name, e, nu, g, rho, alpha, 0);
        }
    }

    public partial class IfcProject
    {
        /// <summary>
        /// Fills model with the structure described by this project: the analysis model's point connections as nodes
        /// (with their supports), curve members as bars with their sections and materials, surface members as panels,
        /// load cases with their nodal and uniform member loads. Without an analysis model (or when not limited to
        /// analysis members) the axes of the beams and columns that pass the filters are taken as bars, their ends found as
        /// the detect options say (planes, tolerances, restraint planes, split).
        /// </summary>
        public void extractStructureAnalysis(StructureAnalysisModel model, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
        {
            DatabaseIfc db = Database;
            double scale = db.ScaleSI;
            ModelData data = model.Data;
            IfcSpatialElement root = RootElement();
            IfcStructuralAnalysisModel sam = root == null ? null : root.FindStructAnalysisModel(false);
            if (sam == null) sam = Declares.SelectMany(x => x.RelatedDefinitions).OfType<IfcStructuralAnalysisModel>().FirstOrDefault() ?? db.Objects.OfType<IfcStructuralAnalysisModel>().FirstOrDefault();
            // These maps key point connections and curve members by their STEP id and hold the
            // model node id or bar index. Load uses them to find the target of each activity.
            Dictionary<int, int> nodes = new Dictionary<int, int>();
            Dictionary<int, int> bars = new Dictionary<int, int>();
            if (sam != null)
            {
                // Each item takes the number it got in the model, which surface members use to share the nodes.
                foreach (IfcStructuralPointConnection pc in sam.PointConnections)
                    nodes[pc.StepId] = pc.ID = Node(data, pc, scale);
                foreach (IfcStructuralCurveMember cm in sam.CurveMembers)
                {
                    int bar = Bar(model, cm, scale, options);
                    // Members with an invalid axis return 0 and stay out of the map, so loads on
                    // them are skipped.
                    if (bar > 0) bars[cm.StepId] = cm.ID = bar;
                }
                // panelOffset advances only after a successful conversion and is passed by
                // reference, so the surface member may also change it.
                int panelOffset = 1;
                foreach (IfcStructuralSurfaceMember sm in sam.SurfaceMembers)
                    if (sm.TryConvertToStructure(model, options, ref panelOffset)) panelOffset++;
                int caseId = data.LoadCases.NextIndex(1);
                // Only groups that are IfcStructuralLoadCase, or typed LOAD_CASE, become cases;
                // other load groups are skipped.
                foreach (IfcStructuralLoadGroup lc in sam.LoadedBy.Where(x => x is IfcStructuralLoadCase || x.PredefinedType == IfcLoadGroupTypeEnum.LOAD_CASE))
                {
                    StructLoadCase slc = new StructLoadCase(caseId, lc.Name, StructLoadCase.ToLoadType(lc.ActionSource), StructLoadCase.NATURE.LINEAR);
                    data.LoadCases.Add(slc);
                    foreach (IfcStructuralActivity a in lc.Activities)
                        Load(data, a, caseId, nodes, bars, scale);
                    // The case's self weight is a gravity load on the whole model.
                    if (lc is IfcStructuralLoadCase selfWeight && !selfWeight.SelfWeightVector.IsZero)
                        AddLoad(data, new StructLoadGravity("ALL", caseId, selfWeight.SelfWeightVector));
                    // The next id is sought from caseId + 1, so each case in this run gets a
                    // distinct id.
                    caseId = data.LoadCases.NextIndex(caseId + 1);
                }
            }
            // Physical detection runs when there is no analysis model or when analysis members are
            // not the only source.
            if (sam == null || !options.AnalysisMembersOnly)
            {
                // The detection works in the options' units (tolerances and planes are given in units of options.ScaleSI metres).
                IfcStructuralAnalysisModel.DetectOptions detect = options.mDetect;
                double s = options.ScaleSI;
                // Example: an IFC file in millimetres (scale 0.001) with options in metres (s = 1)
                // gives a factor of 0.001, so 6000 becomes 6.
                Transform toOptions = Transform.Scale(Point3d.Origin, scale / s);
                // A new list, so storey and grid planes are never added to the options themselves.
                List<IfcStructuralAnalysisModel.ProjectionPlaneCurve> planes = detect.HorizontalPlanes.Concat(detect.ProjectionPlanes).ToList();
                if (detect.ProjectNodesToStories)
                    foreach (IfcBuildingStorey storey in db.Objects.OfType<IfcBuildingStorey>())
                    {
                        Plane plane = storey.ElevationPlane;
                        // Plane is a struct, so transforming this copy leaves the storey
                        // unchanged.
                        plane.Transform(toOptions);
                        // Storey planes have no boundary and use the vertical tolerance.
                        planes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(plane, detect.VerticalTolerance));
                    }
                if (detect.ProjectNodesToGrids)
                    foreach (IfcGrid grid in db.Objects.OfType<IfcGrid>())
                        foreach (IfcGridAxis gridAxis in grid.mUAxes.Concat(grid.mVAxes).Concat(grid.mWAxes).Where(x => x.AxisCurve != null))
                        {
                            // A node near the axis in plan is moved onto the vertical plane through it.
                            Curve c = gridAxis.AxisCurve.Curve(db.Tolerance);
                            // A curved axis is reduced to the chord between its ends.
                            Line line = new Line(c.PointAtStart, c.PointAtEnd);
                            // The grid placement is applied first, then the scale into option
                            // units.
                            line.Transform(toOptions * grid.PlacementTransform());
                            // The plane's X runs along the axis and its Y is vertical, so its
                            // normal is horizontal. NodeSeekTolerance therefore limits the plan
                            // distance from the axis.
                            planes.Add(new IfcStructuralAnalysisModel.ProjectionPlaneCurve(new Plane(line.From, line.Direction, Vector3d.ZAxis), detect.NodeSeekTolerance));
                        }
                List<int[]> members = new List<int[]>();
                foreach (IfcBuiltElement element in db.Objects.OfType<IfcBuiltElement>().Where(x => (x is IfcBeam || x is IfcColumn) && options.Accepts(x)))
                {
                    // With an analysis model, elements already represented by structural members
                    // are skipped so their bars are not added twice.
                    if (sam != null && element.StructuralMembers.Any()) continue;
                    Line axis = PhysicalAxis(element);
                    if (!axis.IsValid || axis.Length < db.Tolerance) continue;
                    axis.Transform(toOptions);
                    ROBOTNode a = DetectNode(data, axis.From, planes, detect, s, element is IfcColumn), b = DetectNode(data, axis.To, planes, detect, s, element is IfcColumn);
                    // Both ends merged onto the same node would give a zero-length bar, so the
                    // member is dropped.
                    if (a == b) continue;
                    IfcTypeObject type = element.RelatingType;
                    // Uses the element's material, else its type's.
                    IfcMaterialSelect ms = element.MaterialSelect() ?? (type == null ? null : type.MaterialSelect);
                    // Stored as {section index, start node id, end node id}. Bars are created only
                    // after all ends are found, so splitting sees nodes from every member.
                    members.Add(new[] { Section(model, ms, element.Name, element.Guid, options), a.Id, b.Id });
                }
                // Each member becomes one bar, or with Split one bar between each two nodes lying on it (within the flex tolerance of its axis).
                foreach (int[] m in members)
                {
                    // The axis is in model units, so the flex tolerance is scaled by s to match.
                    Line axis = new Line(data.RobotNodes[m[1]].ModelPoint, data.RobotNodes[m[2]].ModelPoint);
                    List<int> nodeIds = new List<int> { m[1] };
                    if (detect.SplitMembersToElements)
                        nodeIds.AddRange(data.RobotNodes.Where(n => n.Id != m[1] && n.Id != m[2] && axis.DistanceTo(n.ModelPoint, true) <= detect.FlexTolerance * s)
                            .Select(n => new { n.Id, t = axis.ClosestParameter(n.ModelPoint) }).Where(x => x.t > 0 && x.t < 1).OrderBy(x => x.t).Select(x => x.Id));
                    nodeIds.Add(m[2]);
                    for (int i = 1; i < nodeIds.Count; i++)
                        data.AddBar(new RobotBar(data.Bars.NextIndex(1), m[0], nodeIds[i - 1], nodeIds[i]));
                }
            }
        }
        /// <summary>
        /// The node at a physical member's end p (in the options' units): p is moved onto each plane within its tolerance,
        /// then meets the nearest node within the plan radius and vertical range, else a new node; a column's end on a restraint plane is pinned.
        /// </summary>
        private static ROBOTNode DetectNode(ModelData data, Point3d p, List<IfcStructuralAnalysisModel.ProjectionPlaneCurve> planes, IfcStructuralAnalysisModel.DetectOptions detect, double s, bool column)
        {
            // Planes apply in list order, and each projection feeds the next, so a later plane can
            // move a point an earlier one placed.
            foreach (IfcStructuralAnalysisModel.ProjectionPlaneCurve plane in planes)
                plane.Project(ref p);
            // Converts to metres, the units of model nodes, which Node and Bar also use by scaling
            // IFC points by the database ScaleSI.
            p *= s;
            // Plan distance and height difference are tested separately, and the nearest candidate
            // in 3D wins. Example: with 1 mm tolerances, a node at (0, 0, 3) matches p = (0.0005,
            // 0, 3.0008).
            ROBOTNode node = data.RobotNodes.Where(n => new Vector3d(n.ModelPoint.X - p.X, n.ModelPoint.Y - p.Y, 0).Length <= detect.NodeSeekTolerance * s && Math.Abs(n.ModelPoint.Z - p.Z) <= detect.VerticalTolerance * s)
                .OrderBy(n => n.ModelPoint.DistanceTo(p)).FirstOrDefault() ?? data.GetOrAddRobotNode(p);
            // Back to option units to test the restraint planes, whose Project changes only this
            // local copy and never the node.
            Point3d q = node.ModelPoint / s;
            if (column && detect.RestraintPlanes.Any(x => x.Project(ref q)))
                node.Restraint = new StructNodeRestraint(true, true, true, false, false, false);
            return node;
        }
        private static int Node(ModelData data, IfcStructuralPointConnection pc, double scale)
        {
            Point3d p = pc.Location;
            // Location is scaled into metres before the node is found or added.
            p.Transform(Transform.Scale(Point3d.Origin, scale));
            ROBOTNode node = data.GetOrAddRobotNode(p);
            IfcBoundaryNodeCondition bnc = pc.AppliedCondition;
            if (bnc != null)
            {
                // A missing stiffness counts as free, not rigid.
                Func<IfcStiffnessSelect, bool> rigid = s => s != null && s.Rigid;
                Func<IfcStiffnessSelect, double> stiffness = s => s == null || s.Stiffness == null ? 0 : s.Stiffness.Measure;
                node.Restraint = new StructNodeRestraint(rigid(bnc.TranslationalStiffnessX), rigid(bnc.TranslationalStiffnessY), rigid(bnc.TranslationalStiffnessZ), rigid(bnc.RotationalStiffnessX), rigid(bnc.RotationalStiffnessY), rigid(bnc.RotationalStiffnessZ));
                double[] k = { stiffness(bnc.TranslationalStiffnessX), stiffness(bnc.TranslationalStiffnessY), stiffness(bnc.TranslationalStiffnessZ), stiffness(bnc.RotationalStiffnessX), stiffness(bnc.RotationalStiffnessY), stiffness(bnc.RotationalStiffnessZ) };
                // A support is added only when at least one stiffness is non-zero, in the order X,
                // Y, Z translational, then rotational.
                if (k.Any(x => x != 0)) node.Support = new StructNodeSupport(k[0], k[1], k[2], k[3], k[4], k[5]);
            }
            return node.Id;
        }
        private static int Section(StructureAnalysisModel model, IfcMaterialSelect ms, string name, Guid guid, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
        {
            IfcProfileDef profile;
            IfcMaterial material = IfcMaterialSelectExtensions.MaterialAndProfile(ms, out profile);
            // Only for a material not yet converted, the IFC material's own name is rewritten by
            // the mapping before conversion.
            if (material != null && material.mStructMaterial == null) { material.Name = options.MapMaterial(material.Name); material.convert(model); }
            // Without a profile, the element name is mapped instead.
            string mapped = options.MapProfile(profile == null ? name : profile.Name);
            // When the mapping renames the profile, the IFC profile is dropped and the section is
            // looked up by the mapped name alone. Example: "HEA200" mapped to "HEA 200" gives a
            // section named "HEA 200" with no profile.
            if (profile != null && mapped != profile.Name) profile = null;
            StructPropSec sec = model.Data.GetOrAddSection(mapped, profile, material, guid);
            // Returns 0 when no section was found or added.
            return sec == null ? 0 : sec.Index;
        }
        private static int Bar(StructureAnalysisModel model, IfcStructuralCurveMember cm, double scale, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
        {
            ModelData data = model.Data;
            Line axis = cm.AxisLine();
            // An invalid axis adds nothing and returns 0.
            if (!axis.IsValid) return 0;
            axis.Transform(Transform.Scale(Point3d.Origin, scale));
            // GetOrAddRobotNode lets bar ends share nodes with point connections at the same
            // location.
            int a = data.GetOrAddRobotNode(axis.From).Id, b = data.GetOrAddRobotNode(axis.To).Id;
            IfcElement element = cm.getElement();
            IfcMaterialSelect ms = cm.MaterialSelect ?? (element == null ? null : element.MaterialSelect());
            // The index search starts from the member's existing ID when it has one, else from 1.
            RobotBar bar = new RobotBar(data.Bars.NextIndex(cm.ID > 0 ? cm.ID : 1), Section(model, ms, cm.Name, cm.Guid, options), a, b);
            data.AddBar(bar);
            return bar.Index;
        }
        private static void Load(ModelData data, IfcStructuralActivity activity, int caseId, Dictionary<int, int> nodes, Dictionary<int, int> bars, double scale)
        {
            IfcStructuralActivityAssignmentSelect item = activity.AssignedToStructuralItem == null ? null : activity.AssignedToStructuralItem.RelatingElement;
            // Activities not assigned to a structural item are ignored.
            if (item == null) return;
            int target;
            StructLoad load = null;
            // Single forces apply only to point connections in the node map. Linear forces need a
            // curve member in the bar map and a curve action.
            if (activity.AppliedLoad is IfcStructuralLoadSingleForce f && nodes.TryGetValue(item.StepId, out target))
                load = new StructLoadNode(target, caseId, 0, f.Force, f.Moment);
            else if (activity.AppliedLoad is IfcStructuralLoadLinearForce lf && bars.TryGetValue(item.StepId, out target) && activity is IfcStructuralCurveAction ca)
                load = new StructLoadBeamUDL(target.ToString(), caseId, activity.GlobalOrLocal != IfcGlobalOrLocalEnum.GLOBAL_COORDS, ca.Projected, lf.LinearForce);
            // Other load kinds produce nothing.
            if (load != null) AddLoad(data, load);
        }
        private static void AddLoad(ModelData data, StructLoad load)
        {
            // Every load takes its id from the model's load list just before being added.
            load.ID = data.Loads.NextIndex(1);
            data.Loads.Add(load);
        }
        /// <summary>Axis of a beam or column: its Axis representation, else its extrusion's path, in world coordinates.</summary>
        private static Line PhysicalAxis(IfcProduct product)
        {
            // Without a representation, the result is Line.Unset, which the caller skips as
            // invalid.
            if (product.Representation == null) return Line.Unset;
            Transform t = product.PlacementTransform();
            // The first usable item across all representations, in order, wins.
            foreach (IfcShapeModel rep in product.Representation.Representations)
            {
                foreach (IfcRepresentationItem item in rep.Items)
                {
                    Line l = Line.Unset;
                    // Only the first and last polyline points are used.
                    if (item is IfcPolyline pl && pl.Points.Count >= 2) l = new Line(pl.Points[0].Location, pl.Points[pl.Points.Count - 1].Location);
                    else if (item is IfcExtrudedAreaSolid eas)
                    {
                        // A missing position means world XY, and a missing direction means +Z.
                        Plane pos = eas.Position == null ? Plane.WorldXY : eas.Position.Plane();
                        Vector3d dir = eas.ExtrudedDirection == null ? Vector3d.ZAxis : eas.ExtrudedDirection.Vector;
                        // Unitized so the line length equals Depth. Example: direction (0, 0, 2)
                        // and depth 3000 give 3000 along the position's Z.
                        dir.Unitize();
                        // Expresses the extrusion direction, given in the position's axes, in the
                        // product's placement coordinates.
                        Vector3d world = pos.XAxis * dir.X + pos.YAxis * dir.Y + pos.ZAxis * dir.Z;
                        l = new Line(pos.Origin, pos.Origin + world * eas.Depth);
                    }
                    // Only the placement is applied here; the caller scales the result into option
                    // units.
                    if (l.IsValid) { l.Transform(t); return l; }
                }
            }
            return Line.Unset;
        }
    }
}
