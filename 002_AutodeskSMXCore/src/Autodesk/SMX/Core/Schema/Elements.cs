/*
 * Declares the serializable schema of an SMX model: an Element base with id, name, selection flag
 * and foreign attributes, the node, bar, panel, material, section, load, support and link types
 * derived from it, and contour and bounding-box helpers. XmlSerializer maps scalar properties to
 * XML attributes and object collections to child elements. Integer lists are written as
 * space-separated text through string shadow properties that convert both ways. Geometry queries
 * look node ids up in SMXModel.NodesById and turn them into coordinates and Box3D bounds. Every Id
 * assignment, including those made during deserialization and Clone, increments
 * SMXModel.IdVersion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Serialization;

namespace Autodesk.SMX.Core.Schema
{
    /// <summary>Base of every model entity: id, name, selection flag and a bag of external (foreign) attributes.</summary>
    public abstract class Element : ICloneable
    {
        int _id;
        /// <summary>
        /// The counter rises on every set, even when the value is unchanged, and also when
        /// XmlSerializer reads an element.
        /// </summary>
        [XmlAttribute] public int Id { get { return _id; } set { _id = value; SMXModel.IdVersion++; } }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool Selected { get; set; }

        XmlAttribute[] _anyAttr = new XmlAttribute[0];
        /// <summary>
        /// The setter passes values through ExternalParameters.Foreign, so xsi and xmlns attributes
        /// the serializer hands over never become foreign data, and assigning null yields an empty
        /// array.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get { return _anyAttr; } set { _anyAttr = ExternalParameters.Foreign(value); } }

        /// <summary>
        /// Returns null when the attribute is absent or any token is not an integer; an empty
        /// attribute gives an empty list.
        /// </summary>
        public List<int> GetSmxAttributeListInt(string name) { return ExternalParameters.GetSmxAttributeListInt(this, name); }

        /// <summary>Copies the other element's external attributes; existing ones are replaced only when overwrite is set.</summary>
        public void CopyExternalDataFrom(Element other, bool overwrite)
        {
            // With overwrite false, only names missing here are added. Each SetSmxAttribute call
            // rebuilds this element's AnyAttr array.
            foreach (var a in other.AnyAttr)
                if (overwrite || ExternalParameters.GetSmxAttribute(this, a.Name) == null)
                    ExternalParameters.SetSmxAttribute(this, a.Name, a.Value);
        }

        /// <summary>
        /// A null list gives null, which makes the serializer leave the attribute out; [1, 2, 3]
        /// gives "1 2 3".
        /// </summary>
        internal static string Ints(ObservableCollection<int> list) { return list == null ? null : string.Join(" ", list); }
        internal static ObservableCollection<int> Ints(string text)
        {
            // Repeated spaces are skipped, so " 1  2 " reads as [1, 2], and empty text gives an
            // empty collection rather than null. A token that is not an integer makes int.Parse
            // throw.
            return text == null ? null : new ObservableCollection<int>(text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
        }

        /// <summary>A deep copy, made through the element's XML form.</summary>
        public object Clone()
        {
            // The serializer is built for the runtime type, so members of derived classes are
            // copied too, and XmlIgnore lists come back through their string shadow properties.
            // The copy keeps the same Id.
            var serializer = new XmlSerializer(GetType());
            using (var sw = new StringWriter())
            {
                serializer.Serialize(sw, this);
                using (var sr = new StringReader(sw.ToString()))
                    return serializer.Deserialize(sr);
            }
        }
    }

    public class Node : Element
    {
        [XmlAttribute] public double X { get; set; }
        [XmlAttribute] public double Y { get; set; }
        [XmlAttribute] public double Z { get; set; }

        /// <summary>
        /// A cube of half-size Eps around the node, so its Diagonal is 2·Eps·√3 and it can meet
        /// boxes of coincident nodes.
        /// </summary>
        public Box3D GetBox3D() { return Box3D.Around(new[] { X, Y, Z }, Geometry.Eps); }
    }

    public enum BarStructuralType { HasNoStructuralType, Beam, Column, Brace, Truss }
    public enum AnalyzeAs { Beam, Column, Brace, StabilityBrace }
    public enum StructuralInstanceUsage { Column, Girder, Joist, Brace, Truss, Purlin, X, K }
    public enum PanelStructuralType { Undefined, None, Slab, Wall, CurtainWall }

    public class Bar : Element
    {
        [XmlAttribute] public int StartNode { get; set; }
        [XmlAttribute] public int EndNode { get; set; }
        [XmlAttribute] public int SectionId { get; set; }
        [XmlAttribute] public int MaterialId { get; set; }
        [XmlAttribute] public int StartNeutralNode { get; set; }
        [XmlAttribute] public int EndNeutralNode { get; set; }
        [XmlAttribute] public double Gamma { get; set; }
        [XmlAttribute] public BarStructuralType StructuralType { get; set; }
        [XmlAttribute] public StructuralInstanceUsage StructuralInstanceUsage { get; set; }
        [XmlAttribute] public AnalyzeAs AnalyzeAs { get; set; }
        /// <summary>Six release flags (UX..RZ, non-zero = released) at each end, or null.</summary>
        [XmlIgnore] public ObservableCollection<int> StartReleases { get; set; }
        /// <summary>
        /// Same layout as StartReleases, for the end node.
        /// </summary>
        [XmlIgnore] public ObservableCollection<int> EndReleases { get; set; }
        /// <summary>Every node of a polyline or super bar, in order from start to end node; empty for a straight bar.</summary>
        [XmlIgnore] public ObservableCollection<int> Tessellation { get; set; } = new ObservableCollection<int>();
        // Lists that may be null are kept in XML as attributes of space-separated ids (absent when null).
        [XmlAttribute("StartReleases")] public string StartReleasesXml { get { return Ints(StartReleases); } set { StartReleases = Ints(value); } }
        /// <summary>
        /// Absent in XML when null; when present, the text is parsed back into EndReleases.
        /// </summary>
        [XmlAttribute("EndReleases")] public string EndReleasesXml { get { return Ints(EndReleases); } set { EndReleases = Ints(value); } }
        /// <summary>
        /// A straight bar writes no attribute. When reading, a missing attribute leaves the initial
        /// empty collection, which still counts as straight.
        /// </summary>
        [XmlAttribute("Tessellation")] public string TessellationXml { get { return IsStraight ? null : Ints(Tessellation); } set { Tessellation = Ints(value); } }

        /// <summary>
        /// Null and empty are both accepted because the public setter can be given either.
        /// </summary>
        [XmlIgnore] public bool IsStraight { get { return Tessellation == null || Tessellation.Count == 0; } }
        /// <summary>
        /// Compares only the end ids; a bar with a tessellation can still be degenerated.
        /// </summary>
        [XmlIgnore] public bool IsDegenerated { get { return StartNode == EndNode; } }

        /// <summary>
        /// A curved bar yields its tessellation list alone and adds no start or end node of its
        /// own. A straight bar yields start and then end.
        /// </summary>
        public IEnumerable<int> GetAllNodesWithTessallation()
        {
            if (!IsStraight) { foreach (var n in Tessellation) yield return n; yield break; }
            yield return StartNode;
            yield return EndNode;
        }

        /// <summary>
        /// Ids missing from NodesById are skipped; with none found the box is empty and its
        /// Diagonal is 0.
        /// </summary>
        public Box3D GetBox3D(SMXModel model) { return Box3D.OfNodes(GetAllNodesWithTessallation(), model); }
    }

    /// <summary>Base of the curve parts of a contour (only arcs are described; straight parts are the plain node list).</summary>
    [XmlInclude(typeof(CurveArc))]
    public abstract class ContourCurve
    {
        /// <summary>
        /// StartNode is matched against the owning contour's Nodes to decide which edge this curve
        /// replaces.
        /// </summary>
        [XmlAttribute] public int StartNode { get; set; }
        [XmlAttribute] public int EndNode { get; set; }
        /// <summary>
        /// Unlike Bar.Tessellation this has no initial value, so it stays null when the XML
        /// attribute is absent.
        /// </summary>
        [XmlIgnore] public ObservableCollection<int> Tessellation { get; set; }
        [XmlAttribute("Tessellation")] public string TessellationXml { get { return Element.Ints(Tessellation); } set { Tessellation = Element.Ints(value); } }
    }

    public class CurveArc : ContourCurve
    {
        /// <summary>
        /// Emitted as the single interior point of the arc when the curve has no tessellation.
        /// </summary>
        [XmlAttribute] public int Arc3rdNode { get; set; }
    }

    /// <summary>A closed loop of nodes; a curve listed for a node replaces the straight edge from it to the next node.</summary>
    public class Contour
    {
        public ObservableCollection<int> Nodes { get; set; } = new ObservableCollection<int>();
        public ObservableCollection<ContourCurve> Curves { get; set; } = new ObservableCollection<ContourCurve>();

        /// <summary>
        /// For example, Nodes [1, 2, 3] with an arc starting at 2, Arc3rdNode 7 and no tessellation
        /// gives 1, 2, 7, 3. The curve's EndNode is not emitted here; the next entry of Nodes
        /// follows.
        /// </summary>
        public IEnumerable<int> GetNodesWithTessellation()
        {
            foreach (var n in Nodes)
            {
                yield return n;
                // Only the first curve whose StartNode matches is used; any later curve with the
                // same start is ignored.
                var curve = Curves.FirstOrDefault(c => c.StartNode == n);
                if (curve == null) continue;
                // A tessellation takes precedence over the arc's third node; a non-arc curve with
                // no tessellation adds nothing.
                if (curve.Tessellation != null && curve.Tessellation.Count > 0)
                    foreach (var t in curve.Tessellation) yield return t;
                else if (curve is CurveArc)
                    yield return ((CurveArc)curve).Arc3rdNode;
            }
        }
    }

    public class Panel : Element
    {
        /// <summary>
        /// Only Faces feed the node and bounds methods below; Holes are not included in them.
        /// </summary>
        public ObservableCollection<Contour> Faces { get; set; } = new ObservableCollection<Contour>();
        public ObservableCollection<Contour> Holes { get; set; } = new ObservableCollection<Contour>();
        [XmlAttribute] public int PanelSectionId { get; set; }
        [XmlAttribute] public PanelStructuralType StructuralType { get; set; }
        /// <summary>Local x direction as "x y z" (invariant culture), or null.</summary>
        [XmlAttribute] public string LocalDirectionX { get; set; }
        [XmlAttribute] public bool NormalReversed { get; set; }

        /// <summary>
        /// Faces are concatenated, so a node shared by two faces appears twice, which does not
        /// change the bounds.
        /// </summary>
        public IEnumerable<int> GetAllFacesNodesWithTessallation() { return Faces.SelectMany(f => f.GetNodesWithTessellation()); }
        public Box3D GetBox3D(SMXModel model) { return Box3D.OfNodes(GetAllFacesNodesWithTessallation(), model); }
    }

    public enum MaterialType { Steel = 0, Wood = 1, Concrete = 2, Aluminium = 3, User = 4, RC = 5, Composite = 6, Metal = 7, Glass = 8, Stone = 9 }

    public class Material : Element
    {
        [XmlAttribute] public MaterialType MaterialType { get; set; }
        [XmlAttribute] public double E { get; set; }
        [XmlAttribute] public double NU { get; set; }
        [XmlAttribute] public double KIRCHOFF { get; set; }
        [XmlAttribute] public double GMEAN { get; set; }
        [XmlAttribute] public double RO { get; set; }
        [XmlAttribute] public double LX { get; set; }
        [XmlAttribute] public double DAMPCOEF { get; set; }
        [XmlAttribute] public double RE { get; set; }
        [XmlAttribute] public double RT { get; set; }
        [XmlAttribute] public double CS { get; set; }
        [XmlAttribute] public double RE_AXCOMP { get; set; }
        [XmlAttribute] public double RE_AXTENS { get; set; }
        [XmlAttribute] public double RE_BENDING { get; set; }
        [XmlAttribute] public double RE_SHEAR { get; set; }
        [XmlAttribute] public double RE_TRCOMPR { get; set; }
        [XmlAttribute] public double RE_TRTENS { get; set; }
    }

    public class PanelSection : Element
    {
        [XmlAttribute] public int MaterialId { get; set; }
        [XmlAttribute] public double Thickness { get; set; }
    }

    public enum SectionType
    {
        Other, I_SECTION, Z, ST_TEE_SHAPE, CZ, P, RECT, R, H, TR, Wood, Color, A, U, Tube, RINGTUBE, DOUBLET, DUB_U,
        Strip, Polygon, Universal, CIRC, WeldedBox
    }

    /// <summary>
    /// XmlInclude lets the serializer write and read the derived section classes wherever a
    /// Section-typed member or item appears; without it, serializing one of them through the base
    /// type fails.
    /// </summary>
    [XmlInclude(typeof(SectionDB)), XmlInclude(typeof(SectionParam)), XmlInclude(typeof(SectionParamTapered))]
    public abstract class Section : Element
    {
        [XmlAttribute] public MaterialType MaterialType { get; set; }
    }

    /// <summary>A section taken from a section database by name.</summary>
    public class SectionDB : Section
    {
        [XmlAttribute] public string Database { get; set; }
        [XmlAttribute] public double RODim1 { get; set; }
        [XmlAttribute] public double RODim2 { get; set; }
        [XmlAttribute] public double RODim3 { get; set; }
    }

    public class SectionDimensions
    {
        [XmlAttribute] public double b { get; set; }
        [XmlAttribute] public double h { get; set; }
        [XmlAttribute] public double tf { get; set; }
        [XmlAttribute] public double tw { get; set; }
        [XmlAttribute] public double d { get; set; }
        [XmlAttribute] public double b1 { get; set; }
        [XmlAttribute] public double t { get; set; }
    }

    /// <summary>A section given by its shape and dimensions.</summary>
    public class SectionParam : Section
    {
        [XmlAttribute] public SectionType SectionType { get; set; }
        /// <summary>
        /// Never null by default; it is written as a child element, not an attribute.
        /// </summary>
        public SectionDimensions Dimensions { get; set; } = new SectionDimensions();
    }

    /// <summary>A parametric section whose dimensions vary along the bar.</summary>
    public class SectionParamTapered : SectionParam { }

    public class SectionParamCharacteristics
    {
        [XmlAttribute] public double A { get; set; }
        [XmlAttribute] public double IY { get; set; }
        [XmlAttribute] public double IZ { get; set; }
    }

    public class Level : Element
    {
        [XmlAttribute] public double Elevation { get; set; }
    }

    public enum LoadCaseNature { DeadLoad, LiveLoad, WindLoad, SnowLoad, Temperature, Accidental, Quake, Permanent }
    public enum CombinationState { Ultimate, ServiceAbility }
    public enum LoadOrientation { Regular, Offload }

    public class LoadCase : Element
    {
        [XmlAttribute] public LoadCaseNature Nature { get; set; }
    }

    public class LoadCombinationComponent
    {
        [XmlAttribute] public int LoadCaseId { get; set; }
        [XmlAttribute] public double Coefficient { get; set; }
    }

    public class LoadCombination : Element
    {
        /// <summary>
        /// Written as child elements, each pairing a load case id with its coefficient.
        /// </summary>
        public ObservableCollection<LoadCombinationComponent> Components { get; set; } = new ObservableCollection<LoadCombinationComponent>();
        [XmlAttribute] public CombinationState State { get; set; }
        [XmlAttribute] public bool Envelope { get; set; }
    }

    /// <summary>
    /// As with Section, XmlInclude lets the three load kinds pass through Load-typed members.
    /// </summary>
    [XmlInclude(typeof(PointLoad)), XmlInclude(typeof(LineLoad)), XmlInclude(typeof(AreaLoad))]
    public abstract class Load : Element
    {
        [XmlAttribute] public int LoadCaseId { get; set; }
        [XmlAttribute] public LoadOrientation Orientation { get; set; }
    }

    public class PointLoad : Load
    {
        [XmlAttribute] public int Node { get; set; }
        [XmlAttribute] public int HostId { get; set; }
        [XmlAttribute] public double Fx { get; set; }
        [XmlAttribute] public double Fy { get; set; }
        [XmlAttribute] public double Fz { get; set; }
        [XmlAttribute] public double Mx { get; set; }
        [XmlAttribute] public double My { get; set; }
        [XmlAttribute] public double Mz { get; set; }
    }

    public class LineLoad : Load
    {
        public ObservableCollection<int> Nodes { get; set; } = new ObservableCollection<int>();
        [XmlAttribute] public int HostId { get; set; }
        [XmlAttribute] public bool IsUniform { get; set; }
        [XmlAttribute] public bool IsProjected { get; set; }
        [XmlAttribute] public double Fx1 { get; set; }
        [XmlAttribute] public double Fy1 { get; set; }
        [XmlAttribute] public double Fz1 { get; set; }
        [XmlAttribute] public double Fx2 { get; set; }
        [XmlAttribute] public double Fy2 { get; set; }
        [XmlAttribute] public double Fz2 { get; set; }
        [XmlAttribute] public double Mx1 { get; set; }
        [XmlAttribute] public double My1 { get; set; }
        [XmlAttribute] public double Mz1 { get; set; }
        [XmlAttribute] public double Mx2 { get; set; }
        [XmlAttribute] public double My2 { get; set; }
        [XmlAttribute] public double Mz2 { get; set; }
    }

    /// <summary>A load over a contour; a non-uniform load is given by its values at three reference nodes.</summary>
    public class AreaLoad : Load
    {
        public Contour Contour { get; set; } = new Contour();
        [XmlAttribute] public int HostId { get; set; }
        [XmlAttribute] public bool IsUniform { get; set; }
        [XmlAttribute] public int Node1Id { get; set; }
        [XmlAttribute] public int Node2Id { get; set; }
        [XmlAttribute] public int Node3Id { get; set; }
        [XmlAttribute] public double Fx1 { get; set; }
        [XmlAttribute] public double Fy1 { get; set; }
        [XmlAttribute] public double Fz1 { get; set; }
        [XmlAttribute] public double Fx2 { get; set; }
        [XmlAttribute] public double Fy2 { get; set; }
        [XmlAttribute] public double Fz2 { get; set; }
        [XmlAttribute] public double Fx3 { get; set; }
        [XmlAttribute] public double Fy3 { get; set; }
        [XmlAttribute] public double Fz3 { get; set; }
    }

    public enum BoundaryConditionOrigin { FromModel, FromSelfWeight }
    public enum BoundaryConditionsDegreesOfFreedom { No, Yes, Spring }

    public class PointSupport : Element
    {
        [XmlAttribute] public int Node { get; set; }
        [XmlAttribute] public int PointSupportTypeId { get; set; }
        [XmlAttribute] public BoundaryConditionOrigin Origin { get; set; }
    }

    public class LineSupport : Element
    {
        public ObservableCollection<int> Nodes { get; set; } = new ObservableCollection<int>();
        [XmlAttribute] public int LineSupportTypeId { get; set; }
        [XmlAttribute] public BoundaryConditionOrigin Origin { get; set; }
    }

    public class AreaSupport : Element
    {
        public Contour Contour { get; set; } = new Contour();
        [XmlAttribute] public int AreaSupportTypeId { get; set; }
    }

    /// <summary>Which displacements (UX..RZ) a support fixes: No = free, Yes = fixed, Spring = elastic with the given stiffness.</summary>
    public class SupportType : Element
    {
        [XmlAttribute] public BoundaryConditionsDegreesOfFreedom UX { get; set; }
        [XmlAttribute] public BoundaryConditionsDegreesOfFreedom UY { get; set; }
        [XmlAttribute] public BoundaryConditionsDegreesOfFreedom UZ { get; set; }
        [XmlAttribute] public BoundaryConditionsDegreesOfFreedom RX { get; set; }
        [XmlAttribute] public BoundaryConditionsDegreesOfFreedom RY { get; set; }
        [XmlAttribute] public BoundaryConditionsDegreesOfFreedom RZ { get; set; }
        [XmlAttribute] public double UXSpring { get; set; }
        [XmlAttribute] public double UYSpring { get; set; }
        [XmlAttribute] public double UZSpring { get; set; }
        [XmlAttribute] public double RXSpring { get; set; }
        [XmlAttribute] public double RYSpring { get; set; }
        [XmlAttribute] public double RZSpring { get; set; }
    }
    public class PointSupportType : SupportType { }
    public class LineSupportType : SupportType { }
    public class AreaSupportType : SupportType { }

    public class RigidLink : Element
    {
        [XmlAttribute] public int StartNode { get; set; }
        [XmlAttribute] public int EndNode { get; set; }

        /// <summary>The sets of nodes joined to each other through rigid links (connected components).</summary>
        public static IEnumerable<HashSet<int>> FindRigidLinkedComponents(IEnumerable<RigidLink> links)
        {
            // Each link is entered in both directions so the search below treats links as
            // undirected.
            var neighbours = new Dictionary<int, List<int>>();
            foreach (var l in links)
            {
                // A link whose two ends are the same node lists that node as its own neighbour,
                // which still gives a one-node component.
                foreach (var pair in new[] { new[] { l.StartNode, l.EndNode }, new[] { l.EndNode, l.StartNode } })
                {
                    List<int> list;
                    if (!neighbours.TryGetValue(pair[0], out list)) neighbours[pair[0]] = list = new List<int>();
                    list.Add(pair[1]);
                }
            }
            var result = new List<HashSet<int>>();
            var seen = new HashSet<int>();
            foreach (var start in neighbours.Keys)
            {
                // Seen spans all components, so a node reached earlier never starts a second set.
                if (!seen.Add(start)) continue;
                var component = new HashSet<int> { start };
                // Depth-first search with an explicit stack, so long chains of links cannot
                // overflow the call stack.
                var stack = new Stack<int>(new[] { start });
                while (stack.Count > 0)
                    foreach (var n in neighbours[stack.Pop()])
                        if (seen.Add(n)) { component.Add(n); stack.Push(n); }
                // For example, links 1-2, 2-3 and 5-6 give {1, 2, 3} and {5, 6}. Nodes in no link
                // appear in no set, and duplicate links only add neighbours that seen filters out.
                result.Add(component);
            }
            return result;
        }
    }

    public class ExportMessage : Message
    {
        public enum ExportMessageType { LOAD_DATA_NOT_SUPPORTED }
        public ExportMessageType ExportMessageContent { get; set; }
        public ETable Table { get; set; }
        /// <summary>
        /// Because Data falls back to ToString, two ExportMessages with no text set compare equal
        /// exactly when Type, content and table match.
        /// </summary>
        public override string ToString() { return Type + ": " + ExportMessageContent + " " + Table; }
    }

    public class ModelMessage : Message
    {
        public enum ModelMessageType { ModelSelfConsistency }
        public ModelMessageType ModelMessageContent { get; set; }
        /// <summary>
        /// The same fallback makes ModelMessages without text equal when Type and content match.
        /// </summary>
        public override string ToString() { return Type + ": " + ModelMessageContent; }
    }

    /// <summary>Axis-aligned box, kept as plain numbers.</summary>
    public class Box3D
    {
        public double[] Min { get; private set; }
        public double[] Max { get; private set; }

        /// <summary>
        /// The arrays are stored as given, not copied.
        /// </summary>
        Box3D(double[] min, double[] max) { Min = min; Max = max; }
        public Box3D(Point3D p1, Point3D p2) : this(new List<Point3D> { p1, p2 }) { }
        public Box3D(IEnumerable<Point3D> points) : this(ToArrays(points)) { }
        static IEnumerable<double[]> ToArrays(IEnumerable<Point3D> points) { foreach (var p in points) yield return new[] { p.X, p.Y, p.Z }; }
        internal Box3D(IEnumerable<double[]> points)
        {
            // Starting from the extreme values lets the first point set both corners. With no
            // points Min stays above Max on every axis, giving an empty box.
            Min = new[] { double.MaxValue, double.MaxValue, double.MaxValue };
            Max = new[] { double.MinValue, double.MinValue, double.MinValue };
            foreach (var p in points)
                for (int i = 0; i < 3; i++) { Min[i] = Math.Min(Min[i], p[i]); Max[i] = Math.Max(Max[i], p[i]); }
        }

        /// <summary>
        /// Each coordinate is widened by r on both sides.
        /// </summary>
        internal static Box3D Around(double[] p, double r) { return new Box3D(p.Select(v => v - r).ToArray(), p.Select(v => v + r).ToArray()); }
        internal static Box3D OfNodes(IEnumerable<int> nodeIds, SMXModel model)
        {
            // Ids not in NodesById are skipped silently rather than throwing.
            return new Box3D(nodeIds.Where(model.NodesById.ContainsKey).Select(n => model.NodesById[n]).Select(n => new[] { n.X, n.Y, n.Z }));
        }

        public double Diagonal
        {
            // Only the x axis is checked for the empty case, which returns 0. For example, a box
            // from (0,0,0) to (3,4,0) gives 5.
            get { return Min[0] > Max[0] ? 0 : Math.Sqrt(Enumerable.Range(0, 3).Sum(i => (Max[i] - Min[i]) * (Max[i] - Min[i]))); }
        }

        /// <summary>True when the other box lies inside this one, widened by tol.</summary>
        public bool Contains(Box3D other, double tol)
        {
            // The tolerance widens this box. An empty other box passes every test, so it counts as
            // contained in any box.
            return Enumerable.Range(0, 3).All(i => other.Min[i] >= Min[i] - tol && other.Max[i] <= Max[i] + tol);
        }

        public bool Intersects(Box3D other, double tol)
        {
            // Boxes that just touch, or are apart by no more than tol on an axis, count as
            // intersecting. An empty other box fails the first test and never intersects a normal
            // box.
            return Enumerable.Range(0, 3).All(i => other.Min[i] <= Max[i] + tol && other.Max[i] >= Min[i] - tol);
        }
    }
}
