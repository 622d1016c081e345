// Stand-in for Autodesk Robot Structural Analysis (RobotOM COM interop): objects (panels, solids) with their parts,
// attributes, edges and mesh, and the geometry components (points, segments, contours, polylines, layers, points arrays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotOM
{
    public interface IRobotComponentFactory { object Create(IRobotComponentType type); }
    public class RobotComponentFactory : IRobotComponentFactory
    {
        public object Create(IRobotComponentType type)
        {
            switch (type)
            {
                case IRobotComponentType.I_CT_GEO_POINT_3D: return new RobotGeoPoint3D();
                case IRobotComponentType.I_CT_GEO_SEGMENT_LINE: return new RobotGeoSegmentLine();
                case IRobotComponentType.I_CT_GEO_SEGMENT_ARC: return new RobotGeoSegmentArc();
                case IRobotComponentType.I_CT_GEO_CONTOUR: return new RobotGeoContour();
                case IRobotComponentType.I_CT_GEO_POLYLINE: return new RobotGeoPolyline();
                case IRobotComponentType.I_CT_GEO_LAYER: return new RobotGeoLayer();
                case IRobotComponentType.I_CT_POINTS_ARRAY: return new RobotPointsArray();
                // Any other component type gives null in this stub, while Robot's factory also
                // creates those types.
                default: return null;
            }
        }
    }

    public class RobotGeoPoint3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public void Set(double x, double y, double z) { X = x; Y = y; Z = z; }
    }
    public class RobotGeoDivision { public bool IsAnalytical { get; set; } = true; }
    public interface IRobotGeoSegment { RobotGeoPoint3D P1 { get; } }
    public class RobotGeoSegment : IRobotGeoSegment { public RobotGeoPoint3D P1 { get; set; } = new RobotGeoPoint3D(); }
    public interface IRobotGeoSegmentLine : IRobotGeoSegment { }
    public class RobotGeoSegmentLine : RobotGeoSegment, IRobotGeoSegmentLine { public double Round { get; set; } }
    public interface IRobotGeoSegmentArc : IRobotGeoSegment { RobotGeoPoint3D P2 { get; } RobotGeoDivision Div { get; } }
    public class RobotGeoSegmentArc : RobotGeoSegment, IRobotGeoSegmentArc
    {
        public RobotGeoPoint3D P2 { get; set; } = new RobotGeoPoint3D();
        public RobotGeoDivision Div { get; set; } = new RobotGeoDivision();
    }
    public class RobotGeoSegmentCollection : IRobotCollection
    {
        public List<RobotGeoSegment> Items = new List<RobotGeoSegment>();
        public int Count => Items.Count;
        public RobotGeoSegment Get(int idx) => Items[idx - 1];
        object IRobotCollection.Get(int idx) => Get(idx);
    }
    public class RobotGeoObject
    {
        public IRobotGeoObjectType Type { get; set; } = IRobotGeoObjectType.I_GOT_CONTOUR;
        public RobotGeoSegmentCollection Segments { get; set; } = new RobotGeoSegmentCollection();
        public void Add(RobotGeoSegment segment) => Segments.Items.Add(segment);
        public void Clear() => Segments.Items.Clear();
        /// <summary>
        /// Initialize does nothing here, so segments are usable as soon as they are added, while
        /// Robot expects Initialize to be called on a contour after its segments are in place.
        /// </summary>
        public void Initialize() { }
    }
    public interface IRobotGeoContour
    {
        void Add(RobotGeoSegment segment);
        void Clear();
        void Initialize();
    }
    public class RobotGeoContour : RobotGeoObject, IRobotGeoContour { }
    public class RobotGeoPolyline : RobotGeoObject, IRobotGeoContour { public RobotGeoPolyline() { Type = IRobotGeoObjectType.I_GOT_POLYLINE; } }
    public class RobotGeoLayer : RobotGeoObject
    {
        public RobotGeoPoint3D P1 { get; set; } = new RobotGeoPoint3D();
        public RobotGeoPoint3D P2 { get; set; } = new RobotGeoPoint3D();
        public RobotGeoPoint3D P3 { get; set; } = new RobotGeoPoint3D();
        public RobotGeoPoint3D PDir { get; set; } = new RobotGeoPoint3D();
        public double Thickness { get; set; }
        public bool IsThickDefined { get; set; }
    }
    public class RobotPointsArray
    {
        public List<double[]> Points = new List<double[]>();
        public void SetSize(int size) { while (Points.Count < size) Points.Add(new double[3]); if (Points.Count > size) Points.RemoveRange(size, Points.Count - size); }
        public void Set(int idx, double x, double y, double z) { if (Points.Count < idx) SetSize(idx); Points[idx - 1] = new[] { x, y, z }; }
        // Closed contour of line segments through the points.
        internal RobotGeoContour ToContour()
        {
            var c = new RobotGeoContour();
            foreach (var p in Points) { var s = new RobotGeoSegmentLine(); s.P1.Set(p[0], p[1], p[2]); c.Add(s); }
            return c;
        }
    }

    public interface IRobotObjModification { }
    public class RobotObjModifLathe : IRobotObjModification
    {
        public double Angle { get; set; }
        public RobotGeoPoint3D AxsP1 { get; set; } = new RobotGeoPoint3D();
        public RobotGeoPoint3D AxsP2 { get; set; } = new RobotGeoPoint3D();
        public int NDiv { get; set; }
    }
    public interface IRobotObjAttributes
    {
        int Meshed { get; set; }
        void SetDirX(IRobotObjLocalXDirDefinitionType type, double x, double y, double z);
    }
    public class RobotObjAttributes : RobotLabeled, IRobotObjAttributes
    {
        public int Meshed { get; set; } = 1;
        public int DirZ { get; set; }
        public IRobotObjLocalXDirDefinitionType DirXType;
        public double[] DirX = new double[3];
        public void SetDirX(IRobotObjLocalXDirDefinitionType type, double x, double y, double z) { DirXType = type; DirX = new[] { x, y, z }; }
    }
    public class RobotGeoPoint3DCollection : IRobotCollection
    {
        public List<RobotGeoPoint3D> Items = new List<RobotGeoPoint3D>();
        public int Count => Items.Count;
        public object Get(int idx) => Items[idx - 1];
    }
    // An edge's path runs from its segment's first point to the next segment's first point.
    public interface IRobotObjEdge { RobotGeoPoint3DCollection Path { get; } void SetLabel(IRobotLabelType type, string name); }
    public class RobotObjEdge : RobotLabeled, IRobotObjEdge { public RobotGeoPoint3DCollection Path { get; set; } = new RobotGeoPoint3DCollection(); }
    public class RobotObjEdgeCollection
    {
        public List<RobotObjEdge> Items = new List<RobotObjEdge>();
        public int Count => Items.Count;
        public RobotObjEdge Get(int idx) => Items[idx - 1];
    }
    public class RobotObjPart
    {
        RobotGeoObject geometry;
        public RobotGeoObject Geometry
        {
            get => geometry;
            set
            {
                geometry = value;
                Edges.Items.Clear();
                int n = value?.Segments.Count ?? 0;
                for (int i = 0; i < n; i++)
                {
                    var e = new RobotObjEdge { Owner = Attribs.Owner };
                    // Only each segment's P1 is read, so an arc segment gives a straight edge from
                    // its start to the next segment's start; in Robot an arc edge follows the arc.
                    RobotGeoPoint3D a = value.Segments.Items[i].P1, b = value.Segments.Items[(i + 1) % n].P1;
                    e.Path.Items.Add(new RobotGeoPoint3D { X = a.X, Y = a.Y, Z = a.Z });
                    e.Path.Items.Add(new RobotGeoPoint3D { X = b.X, Y = b.Y, Z = b.Z });
                    Edges.Items.Add(e);
                }
            }
        }
        public RobotObjAttributes Attribs { get; set; } = new RobotObjAttributes();
        public RobotObjEdgeCollection Edges { get; set; } = new RobotObjEdgeCollection();
        public List<IRobotObjModification> Modifications = new List<IRobotObjModification>();
        public RobotGeoObject GetGeometry() => geometry;
        /// <summary>
        /// Modifications are only stored in this stub and the geometry stays as set, whereas Robot
        /// applies them to the part, for instance a lathe turns the contour about its axis.
        /// </summary>
        public void AddModification(IRobotObjModification modif) => Modifications.Add(modif);
    }
    public interface IRobotObjMesh { bool Freeze { get; set; } RobotMeshParams Params { get; } }
    public class RobotObjMesh : IRobotObjMesh { public bool Freeze { get; set; } public RobotMeshParams Params { get; set; } = new RobotMeshParams(); }

    public interface IRobotObjObject : IRobotDataObject
    {
        int Number { get; }
        RobotObjPart Main { get; }
        RobotObjMesh Mesh { get; }
        int UniqueId { get; }
        void Initialize();
        void Update();
        void SetLabel(IRobotLabelType type, string name);
    }
    public class RobotObjObject : RobotLabeled, IRobotObjObject
    {
        public int Number { get; set; }
        public RobotObjPart Main { get; set; } = new RobotObjPart();
        public RobotObjMesh Mesh { get; set; } = new RobotObjMesh();
        public string FiniteElems { get; set; } = "";
        public string Nodes { get; set; } = "";
        public int Host { get; set; }
        public string NameTemplate { get; set; } = "";
        public IRobotObjectStructuralType StructuralType { get; set; }
        public int UniqueId { get; set; }
        public string HostedObjects = "";
        public string Solid = "";
        public RobotSelection GetHostedObjects() { var s = new RobotSelection(IRobotObjectType.I_OT_PANEL, Owner); s.FromText(HostedObjects); return s; }
        public void SetHostedObjects(RobotSelection sel)
        {
            HostedObjects = sel.ToText();
            foreach (int n in sel.Numbers) { var o = Owner.Objects.Get(n); if (o != null) o.Host = Number; }
        }
        /// <summary>
        /// Initialize and Update do nothing in this stub, so changes show as soon as they are set;
        /// in Robot, Update has to be called for changes to an object to reach the model.
        /// </summary>
        public void Initialize() { }
        public void Update() { }
    }
    public interface IRobotObjObjectServer
    {
        RobotObjObject Create(int number);
        int FreeNumber { get; }
    }
    public class RobotObjLinearRelease { public int Object, Edge, Object2, Edge2; public string Label = ""; }
    public class RobotObjLinearReleaseServer
    {
        public List<RobotObjLinearRelease> Items = new List<RobotObjLinearRelease>();
        public void Set(int obj, int edge, int obj2, int edge2, string label) => Items.Add(new RobotObjLinearRelease { Object = obj, Edge = edge, Object2 = obj2, Edge2 = edge2, Label = label });
    }
    public class RobotObjObjectServer : IRobotObjObjectServer
    {
        public RobotStructure Owner;
        public SortedDictionary<int, RobotObjObject> Items = new SortedDictionary<int, RobotObjObject>();
        public int NextUniqueId = 1;
        public bool AutoRecalcHoles { get; set; } = true;
        public RobotObjLinearReleaseServer LinearReleases { get; set; } = new RobotObjLinearReleaseServer();
        public RobotObjObject Create(int number)
        {
            var o = new RobotObjObject { Number = number, Owner = Owner, UniqueId = NextUniqueId++ };
            o.Main.Attribs.Owner = Owner;
            o.Main.Attribs.LabelNames = o.LabelNames; // labels set on the attributes are the object's labels
            Items[number] = o;
            return o;
        }
        public RobotObjObject CreateContour(int number, RobotPointsArray points)
        {
            var o = Create(number);
            o.Main.Geometry = points.ToContour();
            return o;
        }
        // A cylinder (or pipe) object around the axis given by the points; the parameters are kept as given.
        public RobotObjObject CreateCylinder(int number, RobotPointsArray points, bool topCap, bool bottomCap, int radialDivisions, int heightDivisions, bool closed)
        {
            var o = CreateContour(number, points);
            o.Solid = string.Join(" ", topCap, bottomCap, radialDivisions, heightDivisions, closed);
            return o;
        }
        public RobotObjObject CreateSolid(int number, string faces) { var o = Create(number); o.Solid = faces; return o; }
        public RobotNumbersCollection CreateOnFiniteElems(string elements, int number)
        {
            var o = Create(number);
            o.FiniteElems = elements;
            return new RobotNumbersCollection(new[] { number });
        }
        public RobotObjObject Get(int number) => Items.TryGetValue(number, out var o) ? o : null;
        public RobotCollection GetAll() => new RobotCollection(Items.Values);
        public int FreeNumber => Items.Count == 0 ? 1 : Items.Keys.Max() + 1;
        public int Exist(int number) => Items.ContainsKey(number) ? 1 : 0;
        public void Delete(int number) => Items.Remove(number);
        public void DeleteMany(RobotSelection sel) { foreach (int n in sel.Numbers) Items.Remove(n); }
        public void BeginMultiOperation() { }
        public void EndMultiOperation() { }
    }
}
