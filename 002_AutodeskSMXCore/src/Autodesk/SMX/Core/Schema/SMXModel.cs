/*
 * Holds a structural model as one observable list per element kind, and keeps ids and id lookups
 * consistent around those lists. The constructor hooks every list from Table so that an element
 * added with an id of 0 or less gets a number above the list's maximum. The add helpers pick ids
 * with NextId themselves. The ById dictionaries are cached per list and rebuilt on the first read
 * after that list changed or after the shared IdVersion counter moved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Serialization;

namespace Autodesk.SMX.Core.Schema
{
    /// <summary>
    /// The content of an SMX model: element lists plus lookups by id. The lookups are rebuilt on first use after a list
    /// changed or any element's id was set, so callers may add to the lists directly.
    /// </summary>
    [XmlRoot("SMX")]
    public class SMXModel
    {
        /// <summary>
        /// Being get-only, each list stays the same instance for the model's lifetime, which the
        /// handlers attached in the constructor and in ById depend on; XmlSerializer fills such
        /// collections through Add, so loaded elements also pass through the id handler.
        /// </summary>
        public ObservableCollection<Node> Nodes { get; } = new ObservableCollection<Node>();
        public ObservableCollection<Bar> Bars { get; } = new ObservableCollection<Bar>();
        public ObservableCollection<Panel> Panels { get; } = new ObservableCollection<Panel>();
        public ObservableCollection<Material> Materials { get; } = new ObservableCollection<Material>();
        public ObservableCollection<Section> Sections { get; } = new ObservableCollection<Section>();
        public ObservableCollection<PanelSection> PanelSections { get; } = new ObservableCollection<PanelSection>();
        public ObservableCollection<Level> Levels { get; } = new ObservableCollection<Level>();
        public ObservableCollection<LoadCase> LoadCases { get; } = new ObservableCollection<LoadCase>();
        public ObservableCollection<LoadCombination> LoadCombinations { get; } = new ObservableCollection<LoadCombination>();
        public ObservableCollection<Load> Loads { get; } = new ObservableCollection<Load>();
        public ObservableCollection<PointSupport> PointSupports { get; } = new ObservableCollection<PointSupport>();
        public ObservableCollection<LineSupport> LineSupports { get; } = new ObservableCollection<LineSupport>();
        public ObservableCollection<AreaSupport> AreaSupports { get; } = new ObservableCollection<AreaSupport>();
        public ObservableCollection<PointSupportType> PointSupportTypes { get; } = new ObservableCollection<PointSupportType>();
        public ObservableCollection<LineSupportType> LineSupportTypes { get; } = new ObservableCollection<LineSupportType>();
        public ObservableCollection<AreaSupportType> AreaSupportTypes { get; } = new ObservableCollection<AreaSupportType>();
        public ObservableCollection<RigidLink> RigidLinks { get; } = new ObservableCollection<RigidLink>();

        /// <summary>True when the model holds only a selection of the source model.</summary>
        [XmlAttribute] public bool Selection { get; set; }
        /// <summary>Name of the attribute holding the ids of the elements in the foreign (native) application.</summary>
        [XmlAttribute] public string ForeignIdName { get; set; }

        /// <summary>
        /// The setter keeps what ExternalParameters.Foreign returns for the assigned array, not the
        /// array itself.
        /// </summary>
        XmlAttribute[] _anyAttr = new XmlAttribute[0];
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get { return _anyAttr; } set { _anyAttr = ExternalParameters.Foreign(value); } }

        /// <summary>An element added with no id (0 or less) gets the next free id of its list.</summary>
        public SMXModel()
        {
            // The handler reads the list after the add, so the new element is already in it: one
            // element with Id -3 in an empty list gives max -3, raised to 0 by Math.Max, so Id 1;
            // with ids 4 and 9 present it gets 10.
            foreach (ETable t in Enum.GetValues(typeof(ETable)))
            {
                var list = Table(t);
                ((INotifyCollectionChanged)list).CollectionChanged += (s, e) =>
                {
                    // Removals and resets carry no new items, so only adds and replacements reach
                    // the renumbering.
                    if (e.NewItems == null) return;
                    foreach (Element added in e.NewItems)
                        if (added.Id <= 0) added.Id = Math.Max(0, list.Cast<Element>().Max(x => x.Id)) + 1;
                };
            }
        }

        /// <summary>
        /// Keyed by the list instance and holding its Dictionary&lt;int, T&gt; as object, so lists
        /// of different element types share one map.
        /// </summary>
        readonly Dictionary<object, object> _indexes = new Dictionary<object, object>();
        readonly HashSet<object> _dirty = new HashSet<object>();
        /// <summary>
        /// Value of IdVersion when the cache was last checked; starting at -1 makes the first call
        /// record the current value.
        /// </summary>
        int _idVersion = -1;

        Dictionary<int, T> ById<T>(ObservableCollection<T> list) where T : Element
        {
            object index;
            // IdVersion is static, so a change seen from any model marks every index of this model
            // for rebuild.
            if (_idVersion != IdVersion) { _dirty.UnionWith(_indexes.Keys); _idVersion = IdVersion; }
            // The first request for a list subscribes a handler that marks it dirty on any change,
            // and forces an initial build; later calls find the entry and subscribe nothing more.
            if (!_indexes.TryGetValue(list, out index))
            {
                list.CollectionChanged += (s, e) => _dirty.Add(list);
                _dirty.Add(list);
            }
            if (_dirty.Remove(list))
            {
                var d = new Dictionary<int, T>();
                // With duplicate ids the later element in the list wins.
                foreach (var e in list) d[e.Id] = e;
                _indexes[list] = index = d;
            }
            // The cached dictionary itself is returned, so a caller's changes to it persist until
            // the next rebuild.
            return (Dictionary<int, T>)index;
        }
        internal static int IdVersion;

        /// <summary>
        /// Only these eight lists have lookups; a read pays for a rebuild only after the list or an
        /// id changed.
        /// </summary>
        [XmlIgnore] public Dictionary<int, Node> NodesById { get { return ById(Nodes); } }
        [XmlIgnore] public Dictionary<int, Bar> BarsById { get { return ById(Bars); } }
        [XmlIgnore] public Dictionary<int, Panel> PanelsById { get { return ById(Panels); } }
        [XmlIgnore] public Dictionary<int, Material> MaterialsById { get { return ById(Materials); } }
        [XmlIgnore] public Dictionary<int, Section> SectionsById { get { return ById(Sections); } }
        [XmlIgnore] public Dictionary<int, PanelSection> PanelSectionsById { get { return ById(PanelSections); } }
        [XmlIgnore] public Dictionary<int, LoadCase> LoadCasesById { get { return ById(LoadCases); } }
        [XmlIgnore] public Dictionary<int, LoadCombination> LoadCombinationsById { get { return ById(LoadCombinations); } }

        /// <summary>
        /// Ids 3 and 7 give 8; an empty list gives 1. Setting this before Add keeps the
        /// constructor's handler from renumbering while the result is above 0.
        /// </summary>
        static int NextId<T>(IEnumerable<T> list) where T : Element { return list.Select(e => e.Id).DefaultIfEmpty(0).Max() + 1; }

        public static Point3D Node2Point3D(Node node) { return new Point3D(node.X, node.Y, node.Z); }

        /// <summary>The node at this position (within Geometry.Eps), created when there is none.</summary>
        public Node EnsureNode(Point3D point) { return EnsureNode(point.X, point.Y, point.Z); }
        public Node EnsureNode(Node node) { return EnsureNode(node.X, node.Y, node.Z); }
        internal Node EnsureNode(double x, double y, double z)
        {
            // The tolerance is checked per axis, so it is a box around the point rather than a
            // sphere; the scan is linear in the node count.
            var found = Nodes.FirstOrDefault(n => Math.Abs(n.X - x) <= Geometry.Eps && Math.Abs(n.Y - y) <= Geometry.Eps && Math.Abs(n.Z - z) <= Geometry.Eps);
            if (found != null) return found;
            var node = new Node { Id = NextId(Nodes), X = x, Y = y, Z = z };
            Nodes.Add(node);
            return node;
        }

        public Bar AddBar(int startNode, int endNode)
        {
            var bar = new Bar { Id = NextId(Bars), StartNode = startNode, EndNode = endNode };
            Bars.Add(bar);
            return bar;
        }

        /// <summary>A panel with one face through the given nodes.</summary>
        public Panel AddPanel(IEnumerable<int> nodeIds)
        {
            var face = new Contour();
            foreach (var n in nodeIds) face.Nodes.Add(n);
            var panel = new Panel { Id = NextId(Panels) };
            panel.Faces.Add(face);
            Panels.Add(panel);
            return panel;
        }

        /// <summary>A panel with one face through nodes at the contour's points (a closing point equal to the first is dropped).</summary>
        public Panel AddPanel(Contour3D contour)
        {
            // Each point is merged with an existing node or creates one, so panels sharing corners
            // share nodes. Five points whose last equals the first give ids such as 1,2,3,4,1,
            // trimmed to 1,2,3,4.
            var ids = contour.Points.Select(p => EnsureNode(p[0], p[1], p[2]).Id).ToList();
            if (ids.Count > 1 && ids[0] == ids[ids.Count - 1]) ids.RemoveAt(ids.Count - 1);
            return AddPanel(ids);
        }

        public void AddRigidLink(RigidLink link, bool assignNewId)
        {
            // With assignNewId the link's own id is overwritten; otherwise a positive id is kept,
            // with no check against ids already in the list.
            if (assignNewId || link.Id <= 0) link.Id = NextId(RigidLinks);
            RigidLinks.Add(link);
        }

        public PointSupport AddPointSupport(int typeId, int nodeId, BoundaryConditionOrigin origin)
        {
            var s = new PointSupport { Id = NextId(PointSupports), PointSupportTypeId = typeId, Node = nodeId, Origin = origin };
            PointSupports.Add(s);
            return s;
        }

        public LineSupport AddLineSupport(int typeId, IEnumerable<int> nodeIds, BoundaryConditionOrigin origin)
        {
            var s = new LineSupport { Id = NextId(LineSupports), LineSupportTypeId = typeId, Origin = origin };
            foreach (var n in nodeIds) s.Nodes.Add(n);
            LineSupports.Add(s);
            return s;
        }

        /// <summary>Bars or panels whose bounding box meets the given box (within Geometry.Eps).</summary>
        public IEnumerable<T> GetElementsIntersectBox<T>(Box3D box) where T : Element
        {
            // Any T other than Bar or Panel throws. The result is copied into a list, so it does
            // not follow later changes to the model.
            if (typeof(T) == typeof(Bar)) return Bars.Where(b => b.GetBox3D(this).Intersects(box, Geometry.Eps)).Cast<T>().ToList();
            if (typeof(T) == typeof(Panel)) return Panels.Where(p => p.GetBox3D(this).Intersects(box, Geometry.Eps)).Cast<T>().ToList();
            throw new NotSupportedException(typeof(T).Name);
        }

        public Box3D GetBoundingBox() { return new Box3D(Nodes.Select(n => new[] { n.X, n.Y, n.Z })); }

        static void RemoveIds<T>(ObservableCollection<T> list, IEnumerable<int> ids) where T : Element
        {
            // Ids not found are ignored, and every element carrying a listed id is removed.
            var set = new HashSet<int>(ids);
            // Matches are copied first because removing while enumerating the list would throw;
            // each Remove raises CollectionChanged and so marks the list's ById index for rebuild.
            foreach (var e in list.Where(e => set.Contains(e.Id)).ToList()) list.Remove(e);
        }
        /// <summary>
        /// Only the named list is touched; elements elsewhere that refer to removed ids stay in
        /// place.
        /// </summary>
        public void RemoveNodes(IEnumerable<int> ids) { RemoveIds(Nodes, ids); }
        public void RemoveBars(IEnumerable<int> ids) { RemoveIds(Bars, ids); }
        public void RemovePanels(IEnumerable<int> ids) { RemoveIds(Panels, ids); }
        public void RemoveLoads(IEnumerable<int> ids) { RemoveIds(Loads, ids); }
        public void RemovePointSupports(IEnumerable<int> ids) { RemoveIds(PointSupports, ids); }
        public void RemoveLineSupports(IEnumerable<int> ids) { RemoveIds(LineSupports, ids); }
        public void RemoveAreaSupports(IEnumerable<int> ids) { RemoveIds(AreaSupports, ids); }
        public void RemoveRigidLinks(IEnumerable<int> ids) { RemoveIds(RigidLinks, ids); }
        public void RemoveSections(IEnumerable<int> ids) { RemoveIds(Sections, ids); }
        public void RemovePanelSections(IEnumerable<int> ids) { RemoveIds(PanelSections, ids); }
        public void RemoveMaterials(IEnumerable<int> ids) { RemoveIds(Materials, ids); }
        public void RemovePointSupportTypes(IEnumerable<int> ids) { RemoveIds(PointSupportTypes, ids); }
        public void RemoveLineSupportTypes(IEnumerable<int> ids) { RemoveIds(LineSupportTypes, ids); }
        public void RemoveAreaSupportTypes(IEnumerable<int> ids) { RemoveIds(AreaSupportTypes, ids); }

        /// <summary>The list holding the elements of a table.</summary>
        internal System.Collections.IList Table(ETable table)
        {
            // Any ETable value not matched above returns RigidLinks.
            switch (table)
            {
                case ETable.Node: return Nodes;
                case ETable.Bar: return Bars;
                case ETable.Panel: return Panels;
                case ETable.Material: return Materials;
                case ETable.Section: return Sections;
                case ETable.PanelSection: return PanelSections;
                case ETable.Level: return Levels;
                case ETable.LoadCase: return LoadCases;
                case ETable.LoadCombination: return LoadCombinations;
                case ETable.Load: return Loads;
                case ETable.PointSupport: return PointSupports;
                case ETable.LineSupport: return LineSupports;
                case ETable.AreaSupport: return AreaSupports;
                case ETable.PointSupportType: return PointSupportTypes;
                case ETable.LineSupportType: return LineSupportTypes;
                case ETable.AreaSupportType: return AreaSupportTypes;
                default: return RigidLinks;
            }
        }

        /// <summary>Every element of the model, table by table.</summary>
        internal IEnumerable<KeyValuePair<ETable, IEnumerable<Element>>> Tables()
        {
            // Cast is lazy, so each sequence reads the list's contents at the time it is
            // enumerated.
            foreach (ETable t in Enum.GetValues(typeof(ETable)))
                yield return new KeyValuePair<ETable, IEnumerable<Element>>(t, Table(t).Cast<Element>());
        }
    }
}
