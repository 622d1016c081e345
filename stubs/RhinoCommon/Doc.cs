// Stand-in for Rhino (RhinoCommon): the document with in-memory object, layer, plane, block and view tables; settings; 3dm files.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
  public class DocumentEventArgs : EventArgs
  {
    internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
    public RhinoDoc Document { get; }
  }

  public class DocumentOpenEventArgs : DocumentEventArgs
  {
    internal DocumentOpenEventArgs(RhinoDoc doc) : base(doc) { }
  }

  public class RhinoDoc
  {
    static uint _serial; static RhinoDoc _active;
    public RhinoDoc() { RuntimeSerialNumber = ++_serial; Objects = new ObjectTable(this); Layers = new LayerTable(this); Views = new ViewTable(this); NamedConstructionPlanes = new NamedConstructionPlaneTable(); InstanceDefinitions = new InstanceDefinitionTable(this); }
    /// <summary>The one document of the host; created on first use.</summary>
    public static RhinoDoc ActiveDoc { get { if (_active == null) _active = new RhinoDoc(); return _active; } set => _active = value; }
    /// <summary>
    /// This stub never raises this event; Rhino raises it when a document is closed.
    /// </summary>
    public static event EventHandler<DocumentEventArgs> CloseDocument;
    public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
    internal static void RaiseDelete(RhinoDoc d, RhinoObject o) => DeleteRhinoObject?.Invoke(d, new RhinoObjectEventArgs(o));
    public uint RuntimeSerialNumber { get; }
    public ObjectTable Objects { get; }
    public LayerTable Layers { get; }
    public ViewTable Views { get; }
    public NamedConstructionPlaneTable NamedConstructionPlanes { get; }
    public InstanceDefinitionTable InstanceDefinitions { get; }
    public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;
    public double ModelAbsoluteTolerance { get; set; } = 0.001;
    public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;
    public ObjectAttributes CreateDefaultAttributes() => new ObjectAttributes { LayerIndex = Layers.CurrentLayerIndex };
  }

  public class PersistentSettings
  {
    readonly Dictionary<string, object> _v = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    bool TryGet<T>(string key, out T value) { if (key != null && _v.TryGetValue(key, out var o) && o is T t) { value = t; return true; } value = default(T); return false; }
    public void SetBool(string key, bool value) => _v[key] = value;
    public void SetDouble(string key, double value) => _v[key] = value;
    public void SetString(string key, string value) => _v[key] = value;
    public bool TryGetBool(string key, out bool value) => TryGet(key, out value);
    public bool TryGetDouble(string key, out double value) => TryGet(key, out value);
    public bool TryGetString(string key, out string value) => TryGet(key, out value);
  }
}

namespace Rhino.DocObjects
{
  [Flags]
  public enum ObjectType : uint
  {
    None = 0, Point = 1, PointSet = 2, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20, Light = 0x100, Annotation = 0x200, InstanceDefinition = 0x800, InstanceReference = 0x1000,
    TextDot = 0x2000, Grip = 0x4000, Detail = 0x8000, Hatch = 0x10000, MorphControl = 0x20000, SubD = 0x40000, BrepLoop = 0x80000, PolysrfFilter = 0x200000, EdgeFilter = 0x400000,
    PolyedgeFilter = 0x800000, MeshVertex = 0x01000000, MeshEdge = 0x02000000, MeshFace = 0x04000000, Cage = 0x08000000, Phantom = 0x10000000, ClipPlane = 0x20000000, Extrusion = 0x40000000, AnyObject = 0xFFFFFFFF
  }
  public enum ObjectColorSource { ColorFromLayer = 0, ColorFromObject = 1, ColorFromMaterial = 2, ColorFromParent = 3 }

  public class RhinoObjectEventArgs : EventArgs
  {
    internal RhinoObjectEventArgs(RhinoObject o) { TheObject = o; }
    public RhinoObject TheObject { get; }
  }

  public class ObjectAttributes
  {
    Dictionary<string, string> _us = new Dictionary<string, string>();
    internal Guid ObjectId { get; set; }
    public string Name { get; set; }
    public int LayerIndex { get; set; }
    public ObjectColorSource ColorSource { get; set; }
    public Color ObjectColor { get; set; } = Color.Black;
    internal bool Visible { get; set; } = true;
    public ObjectAttributes Duplicate() { var a = (ObjectAttributes)MemberwiseClone(); a._us = new Dictionary<string, string>(_us); return a; }
    public bool SetUserString(string key, string value) { if (value == null) _us.Remove(key); else _us[key] = value; return true; }
    public string GetUserString(string key) => _us.TryGetValue(key, out var v) ? v : null;
  }

  public class RhinoObject
  {
    internal RhinoDoc _doc; internal GeometryBase _geom; internal ObjectAttributes _attr; bool _sel;
    internal RhinoObject(RhinoDoc doc, GeometryBase g, ObjectAttributes a) { _doc = doc; _geom = g; _attr = a; }
    internal static RhinoObject Create(RhinoDoc doc, GeometryBase g, ObjectAttributes a)
    {
      switch (g)
      {
        case Curve _: return new CurveObject(doc, g, a); case Geometry.Point _: return new PointObject(doc, g, a); default: return new RhinoObject(doc, g, a);
      }
    }
    public Guid Id => _attr.ObjectId;
    public RhinoDoc Document => _doc;
    public GeometryBase Geometry => _geom;
    public ObjectAttributes Attributes { get => _attr; set { var id = _attr.ObjectId; _attr = value.Duplicate(); _attr.ObjectId = id; } }
    internal ObjectType ObjectType => _geom?.ObjectType ?? ObjectType.None;
    public bool IsHidden => !_attr.Visible;
    /// <summary>
    /// This stub always returns 1, even when deselecting. Rhino returns 0 when the object ends up
    /// unselected and 2 when it is selected persistently.
    /// </summary>
    public int Select(bool on) { _sel = on; return 1; }
    internal bool Selected => _sel;
  }
  public class CurveObject : RhinoObject { internal CurveObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } public Curve CurveGeometry => (Curve)Geometry; }
  public class PointObject : RhinoObject { internal PointObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } public Geometry.Point PointGeometry => (Geometry.Point)Geometry; }
  internal class InstanceObject : RhinoObject
  {
    internal InstanceObject(RhinoDoc d, InstanceDefinition def, Transform x, ObjectAttributes a) : base(d, new InstanceReferenceGeometry(def, x), a) { }
  }
  /// <summary>Geometry of a block instance: the definition's objects under a transform.</summary>
  internal class InstanceReferenceGeometry : GeometryBase
  {
    internal InstanceReferenceGeometry(InstanceDefinition d, Transform x) { Definition = d; Xform = x; }
    internal InstanceDefinition Definition; public Transform Xform { get; private set; }
    public override ObjectType ObjectType => ObjectType.InstanceReference;
    internal override IEnumerable<Point3d> BoxPoints() { var x = Xform; return Definition._geom.SelectMany(g => g.BoxPoints()).Select(p => { p.Transform(x); return p; }); }
    public override bool Transform(Transform x) { Xform = x * Xform; return true; }
  }

  public class ObjRef
  {
    readonly RhinoObject _o;
    internal ObjRef(RhinoObject rhinoObject) { _o = rhinoObject; }
    public Guid ObjectId => _o?.Id ?? Guid.Empty;
    public RhinoObject Object() => _o;
    internal GeometryBase Geometry() => _o?.Geometry;
    public Curve Curve() => Geometry() as Curve;
    public Brep Brep() { var g = Geometry(); return g as Brep ?? (g as Extrusion)?.ToBrep() ?? (g as Surface)?.ToBrep(); }
  }

  public class ObjectEnumeratorSettings
  {
    public bool HiddenObjects { get; set; }
    public bool IncludeGrips { get; set; }
    public bool IncludeLights { get; set; }
    public bool IncludePhantoms { get; set; }
  }

  public class Layer
  {
    internal RhinoDoc _doc;
    public Layer() { }
    public Guid Id { get; set; } = Guid.NewGuid();
    public int Index { get; internal set; } = -1;
    public string Name { get; set; }
    public Guid ParentLayerId { get; set; }
    public Color Color { get; set; } = Color.Black;
    public bool IsDeleted { get; internal set; }
    public string FullPath { get { var p = _doc?.Layers.FindId(ParentLayerId); return p == null ? Name : p.FullPath + PathSeparator + Name; } }
    internal static string PathSeparator => "::";
    public Layer[] GetChildren() => _doc == null ? null : _doc.Layers.Where(l => l.ParentLayerId == Id && !l.IsDeleted).ToArray() is Layer[] k && k.Length > 0 ? k : null;
    internal void CopyAttributesFrom(Layer other) { Name = other.Name; ParentLayerId = other.ParentLayerId; Color = other.Color; }
  }

  public class ConstructionPlane
  {
    public ConstructionPlane() { }
    public Plane Plane { get; set; } = Plane.WorldXY;
    internal string Name { get; set; }
  }

  public class InstanceDefinition
  {
    internal List<GeometryBase> _geom = new List<GeometryBase>(); internal RhinoDoc _doc;
    public int Index { get; internal set; }
    internal string Name { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly RhinoDoc _doc; readonly List<RhinoObject> _objs = new List<RhinoObject>();
    internal ObjectTable(RhinoDoc doc) { _doc = doc; }
    Guid AddObj(GeometryBase g, ObjectAttributes a)
    {
      if (g == null || !g.IsValid) return Guid.Empty; var at = a?.Duplicate() ?? _doc.CreateDefaultAttributes(); if (at.ObjectId == Guid.Empty || Find(at.ObjectId) != null) at.ObjectId = Guid.NewGuid();
      var o = RhinoObject.Create(_doc, g.Duplicate(), at); _objs.Add(o); return at.ObjectId;
    }
    public Guid Add(GeometryBase geometry) => AddObj(geometry, null);
    public Guid AddBrep(Brep brep) => AddObj(brep, null);
    public Guid AddBrep(Brep brep, ObjectAttributes attributes) => AddObj(brep, attributes);
    public Guid AddCurve(Curve curve) => AddObj(curve, null);
    public Guid AddCurve(Curve curve, ObjectAttributes attributes) => AddObj(curve, attributes);
    public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes attributes) => AddObj(extrusion, attributes);
    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => AddObj(mesh, attributes);
    public Guid AddPoint(Point3d point, ObjectAttributes attributes) => AddObj(new Geometry.Point(point), attributes);
    public Guid AddLine(Point3d from, Point3d to, ObjectAttributes attributes) => AddObj(new LineCurve(from, to), attributes);
    public Guid AddLine(Line line, ObjectAttributes attributes) => AddObj(new LineCurve(line), attributes);
    public Guid AddPolyline(IEnumerable<Point3d> points) => AddObj(new PolylineCurve(points), null);
    public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => AddObj(new PolylineCurve(points), attributes);
    public Guid AddTextDot(string text, Point3d location, ObjectAttributes attributes) => AddObj(new TextDot(text, location), attributes);
    public Guid AddTextDot(TextDot dot, ObjectAttributes attributes) => AddObj(dot, attributes);
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) => AddInstanceObject(instanceDefinitionIndex, instanceXform, null);
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
    {
      var def = _doc.InstanceDefinitions[instanceDefinitionIndex]; if (def == null) return Guid.Empty; var at = attributes?.Duplicate() ?? _doc.CreateDefaultAttributes(); at.ObjectId = Guid.NewGuid();
      var o = new InstanceObject(_doc, def, instanceXform, at); _objs.Add(o); return at.ObjectId;
    }
    public RhinoObject Find(Guid objectId) => _objs.FirstOrDefault(o => o.Id == objectId);
    public RhinoObject[] FindByLayer(Layer layer) => layer == null ? new RhinoObject[0] : _objs.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
    /// <summary>
    /// Only the HiddenObjects flag is honored here, so objects with null geometry are the only
    /// other ones dropped. IncludeGrips, IncludeLights and IncludePhantoms are ignored, whereas
    /// Rhino filters the list by them.
    /// </summary>
    public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings s) => _objs.Where(o => o.ObjectType != ObjectType.None && (s.HiddenObjects || !o.IsHidden)).ToList();
    /// <summary>
    /// Both flags are ignored, so every selected object is returned. Rhino leaves lights and grips
    /// out unless the matching argument is true.
    /// </summary>
    internal IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => _objs.Where(o => o.Selected).ToList();
    public bool Delete(Guid objectId, bool quiet) { var o = Find(objectId); if (o == null) return false; _objs.Remove(o); RhinoDoc.RaiseDelete(_doc, o); return true; }
    public bool Hide(Guid objectId, bool ignoreLayerMode) { var o = Find(objectId); if (o == null) return false; o._attr.Visible = false; return true; }
    public bool Hide(RhinoObject obj, bool ignoreLayerMode) => obj != null && Hide(obj.Id, ignoreLayerMode);
    public bool Show(Guid objectId, bool ignoreLayerMode) { var o = Find(objectId); if (o == null) return false; o._attr.Visible = true; return true; }
    public bool Show(RhinoObject obj, bool ignoreLayerMode) => obj != null && Show(obj.Id, ignoreLayerMode);
    public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet) { var o = Find(objectId); if (o == null || newAttributes == null) return false; o.Attributes = newAttributes; return true; }
    public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet) => obj != null && ModifyAttributes(obj.Id, newAttributes, quiet);
    bool Rep(Guid id, GeometryBase g) { int i = _objs.FindIndex(o => o.Id == id); if (i < 0 || g == null) return false; var old = _objs[i]; _objs[i] = RhinoObject.Create(_doc, g.Duplicate(), old.Attributes); return true; }
    public bool Replace(Guid objectId, Extrusion extrusion) => Rep(objectId, extrusion);
    public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
    {
      var o = Find(objectId); if (o == null) return Guid.Empty; var g = o.Geometry.Duplicate(); if (!g.Transform(xform)) return Guid.Empty;
      if (deleteOriginal) { Rep(objectId, g); return objectId; }
      var a = o.Attributes.Duplicate(); a.ObjectId = Guid.Empty; return AddObj(g, a);
    }
    public bool Select(Guid objectId) { var o = Find(objectId); if (o == null) return false; o.Select(true); return true; }
    public bool Select(ObjRef objref) => objref != null && Select(objref.ObjectId);
    public int UnselectAll() { int n = _objs.Count(o => o.Selected); foreach (var o in _objs) o.Select(false); return n; }
    public IEnumerator<RhinoObject> GetEnumerator() => _objs.ToList().GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class LayerTable : IEnumerable<Layer>
  {
    readonly RhinoDoc _doc; readonly List<Layer> _l = new List<Layer>();
    internal LayerTable(RhinoDoc doc) { _doc = doc; Add(new Layer { Name = "Default" }); }
    public Layer this[int index] => index >= 0 && index < _l.Count ? _l[index] : null;
    public int CurrentLayerIndex { get; private set; }
    public int Add(Layer layer)
    {
      if (layer == null || string.IsNullOrEmpty(layer.Name) || FindByFullPath(PathOf(layer), -1) >= 0) return -1;
      var n = new Layer(); n.CopyAttributesFrom(layer); n.Id = _l.Any(x => x.Id == layer.Id) ? Guid.NewGuid() : layer.Id; n.Index = _l.Count; n._doc = _doc; _l.Add(n); return n.Index;
    }
    string PathOf(Layer l) { var p = FindId(l.ParentLayerId); return p == null ? l.Name : p.FullPath + Layer.PathSeparator + l.Name; }
    public int FindByFullPath(string layerPath, int notFoundReturnValue) { var l = _l.FirstOrDefault(x => !x.IsDeleted && string.Equals(x.FullPath, layerPath, StringComparison.OrdinalIgnoreCase)); return l == null ? notFoundReturnValue : l.Index; }
    internal Layer FindId(Guid layerId) => layerId == Guid.Empty ? null : _l.FirstOrDefault(x => x.Id == layerId);
    public bool Modify(Layer newSettings, int layerIndex, bool quiet) { var l = this[layerIndex]; if (l == null || newSettings == null) return false; l.CopyAttributesFrom(newSettings); return true; }
    public IEnumerator<Layer> GetEnumerator() => _l.ToList().GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class NamedConstructionPlaneTable : IEnumerable<ConstructionPlane>
  {
    readonly List<ConstructionPlane> _p = new List<ConstructionPlane>();
    public ConstructionPlane this[int index] => index >= 0 && index < _p.Count ? _p[index] : null;
    public int Add(string name, Plane plane)
    {
      int i = Find(name); if (i >= 0) { _p[i].Plane = plane; return i; } _p.Add(new ConstructionPlane { Name = name, Plane = plane }); return _p.Count - 1;
    }
    public int Find(string name) => _p.FindIndex(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
    public IEnumerator<ConstructionPlane> GetEnumerator() => _p.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class InstanceDefinitionTable : IEnumerable<InstanceDefinition>
  {
    readonly RhinoDoc _doc; readonly List<InstanceDefinition> _d = new List<InstanceDefinition>();
    internal InstanceDefinitionTable(RhinoDoc doc) { _doc = doc; }
    internal InstanceDefinition this[int index] => index >= 0 && index < _d.Count ? _d[index] : null;
    /// <summary>
    /// The description, basePoint and attributes arguments are ignored, and the geometry is stored
    /// as given. In Rhino, basePoint becomes the origin of the block definition.
    /// </summary>
    public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      if (string.IsNullOrEmpty(name) || Find(name, true) != null) return -1; var g = geometry?.Where(x => x != null).Select(x => x.Duplicate()).ToList(); if (g == null || g.Count == 0) return -1;
      var d = new InstanceDefinition { Index = _d.Count, Name = name, _doc = _doc }; d._geom.AddRange(g); _d.Add(d); return d.Index;
    }
    public InstanceDefinition Find(string instanceDefinitionName, bool ignoreDeletedInstanceDefinitions) => _d.FirstOrDefault(d => string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));
    public IEnumerator<InstanceDefinition> GetEnumerator() => _d.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class ViewTable
  {
    readonly RhinoDoc _doc; internal ViewTable(RhinoDoc doc) { _doc = doc; }
    /// <summary>
    /// Empty in this stub; Rhino redraws the document's views.
    /// </summary>
    public void Redraw() { }
  }
}

namespace Rhino.FileIO
{
  public class File3dmSettings
  {
    public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;
  }

  public class File3dmObject
  {
    /// <summary>
    /// Neither property has a setter here, so both always read null. In Rhino, each entry carries
    /// the geometry and attributes of an object read from the 3dm model.
    /// </summary>
    public GeometryBase Geometry { get; }
    public ObjectAttributes Attributes { get; }
  }

  public class File3dmObjectTable : IEnumerable<File3dmObject>
  {
    internal readonly List<File3dmObject> _o = new List<File3dmObject>();
    public IEnumerator<File3dmObject> GetEnumerator() => _o.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class File3dmLayerTable : IEnumerable<Layer>
  {
    internal readonly List<Layer> _l = new List<Layer>();
    public Layer this[int index] => index >= 0 && index < _l.Count ? _l[index] : null;
    public IEnumerator<Layer> GetEnumerator() => _l.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>An in-memory 3dm model; the stand-in has no 3dm file reader, so Read answers null as for an unreadable file.</summary>
  public class File3dm : IDisposable
  {
    public File3dm() { }
    public File3dmObjectTable Objects { get; } = new File3dmObjectTable();
    public File3dmLayerTable Layers { get; } = new File3dmLayerTable();
    public File3dmSettings Settings { get; } = new File3dmSettings();
    public static File3dm Read(string path) => null;
    public void Dispose() { }
  }
}
