// Stand-in for Grasshopper: goo (wrapped values) with casting, the built-in goo types, GH_Convert and GH_TypeLib.
using System;
using System.Drawing;
using System.Globalization;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        object ScriptVariable();
        bool CastFrom(object source);
        bool CastTo<T>(out T target);
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        BoundingBox GetBoundingBox(Transform xform);
        IGH_GeometricGoo DuplicateGeometry();
        IGH_GeometricGoo Transform(Transform xform);
        IGH_GeometricGoo Morph(SpaceMorph xmorph);
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
        bool IsGeometryLoaded { get; }
        bool LoadGeometry();
        bool LoadGeometry(RhinoDoc doc);
        void ClearCaches();
    }

    /// <summary>Holds the out-form of CastTo (the IGH_Goo one), which forwards to GH_Goo's ref-form unless overridden.</summary>
    public abstract class GH_GooBase : IGH_Goo
    {
        internal GH_GooBase() { }
        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public abstract object ScriptVariable();
        public abstract bool CastFrom(object source);
        public abstract bool Write(GH_IWriter writer);
        public abstract bool Read(GH_IReader reader);
        internal abstract bool CastToRef<Q>(ref Q target);
        public virtual bool CastTo<Q>(out Q target)
        {
            target = default(Q);
            return CastToRef(ref target);
        }
    }

    public abstract class GH_Goo<T> : GH_GooBase
    {
        protected T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T internal_data) { m_value = internal_data; }
        protected GH_Goo(GH_Goo<T> other) { if (other != null) m_value = other.m_value; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public override object ScriptVariable() => Value;
        public override bool CastFrom(object source) => false;
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (m_value is Q q) { target = q; return true; }
            return false;
        }
        internal override bool CastToRef<Q>(ref Q target) => CastTo(ref target);
        public override bool Write(GH_IWriter writer) => true;
        public override bool Read(GH_IReader reader) => true;
        public abstract override string ToString();
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T internal_data) : base(internal_data) { }
        public abstract BoundingBox Boundingbox { get; }
        public abstract BoundingBox GetBoundingBox(Transform xform);
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public abstract IGH_GeometricGoo Transform(Transform xform);
        public abstract IGH_GeometricGoo Morph(SpaceMorph xmorph);
        public override IGH_Goo Duplicate() => DuplicateGeometry();
        public override string TypeName => typeof(T).Name;
        public override string TypeDescription => "Geometry of type " + typeof(T).Name;
        public override bool IsValid => m_value != null;
        public virtual Guid ReferenceID { get; set; }
        public virtual bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        public virtual bool IsGeometryLoaded => m_value != null;
        public virtual bool LoadGeometry() => LoadGeometry(RhinoDoc.ActiveDoc);
        /// <summary>
        /// Only reports whether a value is already held and never looks up ReferenceID in a
        /// document. Grasshopper's geometry goo load referenced geometry from the Rhino document
        /// instead. For the Brep, curve and mesh goo here, a referenced value emptied by
        /// ClearCaches stays null after this call.
        /// </summary>
        public virtual bool LoadGeometry(RhinoDoc doc) => IsGeometryLoaded;
        public virtual void ClearCaches() { if (IsReferencedGeometry) m_value = default(T); }
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double number) : base(number) { }
        public override bool IsValid => !double.IsNaN(m_value) && !double.IsInfinity(m_value);
        public override string TypeName => "Number";
        public override string TypeDescription => "A double precision floating point number";
        public override IGH_Goo Duplicate() => new GH_Number(m_value);
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
        public override bool CastFrom(object source) { double d; if (!GH_Convert.ToDouble(source, out d, GH_Conversion.Both)) return false; m_value = d; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override bool Write(GH_IWriter writer) { writer.SetDouble("number", m_value); return true; }
        public override bool Read(GH_IReader reader) { m_value = reader.GetDouble("number"); return true; }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int number) : base(number) { }
        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override string TypeDescription => "A 32-bit signed integer";
        public override IGH_Goo Duplicate() => new GH_Integer(m_value);
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
        public override bool CastFrom(object source) { int i; if (!GH_Convert.ToInt32(source, out i, GH_Conversion.Both)) return false; m_value = i; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override bool Write(GH_IWriter writer) { writer.SetInt32("number", m_value); return true; }
        public override bool Read(GH_IReader reader) { m_value = reader.GetInt32("number"); return true; }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { m_value = string.Empty; }
        public GH_String(string text) : base(text) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Text";
        public override string TypeDescription => "A text string";
        public override IGH_Goo Duplicate() => new GH_String(m_value);
        public override string ToString() => m_value ?? string.Empty;
        public override bool CastFrom(object source) { string s; if (!GH_Convert.ToString(source, out s, GH_Conversion.Both)) return false; m_value = s; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override bool Write(GH_IWriter writer) { writer.SetString("string", m_value); return true; }
        public override bool Read(GH_IReader reader) { m_value = reader.GetString("string"); return true; }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Boolean";
        public override string TypeDescription => "A boolean (true/false) value";
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override string ToString() => m_value ? "True" : "False";
        public override bool CastFrom(object source) { bool b; if (!GH_Convert.ToBoolean(source, out b, GH_Conversion.Both)) return false; m_value = b; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override bool Write(GH_IWriter writer) { writer.SetBoolean("boolean", m_value); return true; }
        public override bool Read(GH_IReader reader) { m_value = reader.GetBoolean("boolean"); return true; }
    }

    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { }
        public GH_Colour(Color colour) : base(colour) { }
        public override bool IsValid => true;
        public override string TypeName => "Colour";
        public override string TypeDescription => "An ARGB colour";
        public override IGH_Goo Duplicate() => new GH_Colour(m_value);
        public override string ToString() => m_value.A + "," + m_value.R + "," + m_value.G + "," + m_value.B;
        public override bool CastFrom(object source) { Color c = Color.Empty; if (!GH_Convert.ToColor(source, ref c, GH_Conversion.Both)) return false; m_value = c; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        public override bool Write(GH_IWriter writer) { writer.SetInt32("argb", m_value.ToArgb()); return true; }
        public override bool Read(GH_IReader reader) { m_value = Color.FromArgb(reader.GetInt32("argb")); return true; }
    }

    public class GH_Transform : GH_Goo<Transform>
    {
        public GH_Transform() { m_value = Rhino.Geometry.Transform.Identity; }
        public GH_Transform(Transform xform) : base(xform) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Transform";
        public override string TypeDescription => "A 4x4 transformation matrix";
        public override IGH_Goo Duplicate() => new GH_Transform(m_value);
        public override string ToString() => "Transform";
        public override bool CastFrom(object source)
        {
            if (source is GH_Transform g) { m_value = g.m_value; return true; }
            if (source is Transform t) { m_value = t; return true; }
            return false;
        }
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object data) : base(data) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => m_value == null ? "Null" : m_value.GetType().Name;
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override string ToString() => m_value == null ? "Null" : m_value.ToString();
        public override bool CastFrom(object source) { m_value = source is IGH_Goo g ? g.ScriptVariable() : source; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
    }

    /// <summary>Common code of the built-in geometry goo that wrap a Rhino GeometryBase.</summary>
    public abstract class GH_GeometryGooBase<T> : GH_GeometricGoo<T> where T : GeometryBase
    {
        protected GH_GeometryGooBase() { }
        protected GH_GeometryGooBase(T geometry) : base(geometry) { }
        protected abstract GH_GeometryGooBase<T> Make(T geometry);
        public override bool IsValid => m_value != null && m_value.IsValid;
        public override string ToString() => m_value == null ? "Null " + TypeName : TypeName;
        public override BoundingBox Boundingbox => m_value == null ? BoundingBox.Empty : m_value.GetBoundingBox(true);
        public override BoundingBox GetBoundingBox(Transform xform) => m_value == null ? BoundingBox.Empty : m_value.GetBoundingBox(xform);
        public override IGH_GeometricGoo DuplicateGeometry() => Make(m_value == null ? null : (T)m_value.Duplicate());
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (m_value == null) return null;
            var g = (T)m_value.Duplicate();
            g.Transform(xform);
            return Make(g);
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            if (m_value == null) return null;
            var g = (T)m_value.Duplicate();
            return xmorph.Morph(g) ? Make(g) : null;
        }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
    }

    public class GH_Curve : GH_GeometryGooBase<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve curve) : base(curve) { }
        protected override GH_GeometryGooBase<Curve> Make(Curve g) => new GH_Curve(g);
        public override string TypeName => "Curve";
        public override string TypeDescription => "Contains a collection of generic curves";
        public override bool CastFrom(object source) { Curve c = null; if (!GH_Convert.ToCurve(source, ref c, GH_Conversion.Both)) return false; m_value = c; return true; }
    }

    public class GH_Brep : GH_GeometryGooBase<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep brep) : base(brep) { }
        protected override GH_GeometryGooBase<Brep> Make(Brep g) => new GH_Brep(g);
        public override string TypeName => "Brep";
        public override string TypeDescription => "Boundary representation";
        public override bool CastFrom(object source) { Brep b = null; if (!GH_Convert.ToBrep(source, ref b, GH_Conversion.Both)) return false; m_value = b; return true; }
    }

    /// <summary>Like Grasshopper's, a surface is held as a single-face Brep.</summary>
    public class GH_Surface : GH_GeometryGooBase<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep brep) : base(brep) { }
        public GH_Surface(Surface surface) : base(surface == null ? null : Brep.CreateFromSurface(surface)) { }
        protected override GH_GeometryGooBase<Brep> Make(Brep g) => new GH_Surface(g);
        public override string TypeName => "Surface";
        public override string TypeDescription => "A trimmed or untrimmed surface";
        public override bool CastFrom(object source) { Brep b = null; if (!GH_Convert.ToBrep(source, ref b, GH_Conversion.Both)) return false; m_value = b; return true; }
    }

    public class GH_Mesh : GH_GeometryGooBase<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh mesh) : base(mesh) { }
        protected override GH_GeometryGooBase<Mesh> Make(Mesh g) => new GH_Mesh(g);
        public override string TypeName => "Mesh";
        public override string TypeDescription => "A polygon mesh";
        public override bool CastFrom(object source) { Mesh m = null; if (!GH_Convert.ToMesh(source, ref m, GH_Conversion.Both)) return false; m_value = m; return true; }
    }

    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d point) : base(point) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Point";
        public override string TypeDescription => "A 3D point";
        public override string ToString() => m_value.ToString();
        public override BoundingBox Boundingbox => new BoundingBox(m_value, m_value);
        public override BoundingBox GetBoundingBox(Transform xform) { var p = m_value; p.Transform(xform); return new BoundingBox(p, p); }
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Point(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) { var p = m_value; p.Transform(xform); return new GH_Point(p); }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Point(xmorph.MorphPoint(m_value));
        public override bool CastFrom(object source) { Point3d p = Point3d.Unset; if (!GH_Convert.ToPoint3d(source, ref p, GH_Conversion.Both)) return false; m_value = p; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
    }

    public class GH_Vector : GH_GeometricGoo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d vector) : base(vector) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Vector";
        public override string TypeDescription => "A 3D vector";
        public override string ToString() => m_value.ToString();
        public override BoundingBox Boundingbox => new BoundingBox(Point3d.Origin, new Point3d(m_value));
        public override BoundingBox GetBoundingBox(Transform xform) { var v = m_value; v.Transform(xform); return new BoundingBox(Point3d.Origin, new Point3d(v)); }
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Vector(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) { var v = m_value; v.Transform(xform); return new GH_Vector(v); }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Vector(m_value);
        public override bool CastFrom(object source) { Vector3d v = Vector3d.Unset; if (!GH_Convert.ToVector3d(source, ref v, GH_Conversion.Both)) return false; m_value = v; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
    }

    public class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line line) : base(line) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Line";
        public override string TypeDescription => "A straight line segment";
        public override string ToString() => "Line (L:" + m_value.Length.ToString(CultureInfo.InvariantCulture) + ")";
        public override BoundingBox Boundingbox => new BoundingBox(m_value.From, m_value.To);
        public override BoundingBox GetBoundingBox(Transform xform) { var l = m_value; l.Transform(xform); return new BoundingBox(l.From, l.To); }
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Line(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) { var l = m_value; l.Transform(xform); return new GH_Line(l); }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Line(new Line(xmorph.MorphPoint(m_value.From), xmorph.MorphPoint(m_value.To)));
        public override bool CastFrom(object source) { Line l = Line.Unset; if (!GH_Convert.ToLine(source, ref l, GH_Conversion.Both)) return false; m_value = l; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
    }

    public class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane() { m_value = Plane.WorldXY; }
        public GH_Plane(Plane plane) : base(plane) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Plane";
        public override string TypeDescription => "A 3D plane";
        public override string ToString() => "O(" + m_value.Origin + ") Z(" + m_value.ZAxis + ")";
        public override BoundingBox Boundingbox => new BoundingBox(m_value.Origin, m_value.Origin);
        public override BoundingBox GetBoundingBox(Transform xform) { var p = m_value.Origin; p.Transform(xform); return new BoundingBox(p, p); }
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Plane(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) { var p = m_value; p.Transform(xform); return new GH_Plane(p); }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            var o = xmorph.MorphPoint(m_value.Origin);
            return new GH_Plane(new Plane(o, xmorph.MorphPoint(m_value.Origin + m_value.XAxis) - o, xmorph.MorphPoint(m_value.Origin + m_value.YAxis) - o));
        }
        public override bool CastFrom(object source) { Plane p = Plane.Unset; if (!GH_Convert.ToPlane(source, ref p, GH_Conversion.Both)) return false; m_value = p; return true; }
        public override bool CastTo<Q>(ref Q target) => GH_Convert.CastValue(m_value, ref target);
        /// <summary>Preview of a plane: its two in-plane axes.</summary>
        public static void DrawPlane(Rhino.Display.DisplayPipeline display, Plane plane)
        {
            if (display == null) return;
            // Draws only these two axis lines; Grasshopper's version also draws a grid in the
            // plane around the origin.
            display.DrawLine(new Line(plane.Origin, plane.Origin + plane.XAxis), Color.Red);
            display.DrawLine(new Line(plane.Origin, plane.Origin + plane.YAxis), Color.Green);
        }
    }
}

namespace Grasshopper.Kernel
{
    public enum GH_Conversion { Primary, Secondary, Both }

    public static class GH_TypeLib
    {
        public static readonly Type t_gh_brep = typeof(GH_Brep), t_gh_curve = typeof(GH_Curve), t_gh_int = typeof(GH_Integer), t_gh_mesh = typeof(GH_Mesh),
            t_gh_plane = typeof(GH_Plane), t_gh_point = typeof(GH_Point), t_guid = typeof(Guid), t_int16 = typeof(short), t_int32 = typeof(int), t_int64 = typeof(long),
            t_rc_brep = typeof(Brep), t_rc_curve = typeof(Curve), t_rc_mesh = typeof(Mesh), t_rc_plane = typeof(Plane), t_rc_point3d = typeof(Point3d);
    }

    /// <summary>
    /// Conversions between raw values and goo. Primary: the value is (or wraps) the requested type;
    /// secondary: a lossless or parsing conversion from another type (numbers, text, line to curve ...).
    /// </summary>
    public static class GH_Convert
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static bool P(GH_Conversion c) => c != GH_Conversion.Secondary;
        private static bool S(GH_Conversion c) => c != GH_Conversion.Primary;

        /// <summary>Goo that wrap anything else are asked to cast themselves.</summary>
        private static bool Ask<V>(object data, out V value)
        {
            value = default(V);
            return data is IGH_Goo g && !(data is GH_ObjectWrapper) && g.CastTo(out value);
        }
        private static object Raw(object data) => data is GH_ObjectWrapper w ? w.Value : data;

        public static bool ToDouble(object data, out double destination, GH_Conversion conversion_level)
        {
            destination = 0.0;
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is double d) { destination = d; return true; }
                if (data is GH_Number n) { destination = n.Value; return true; }
            }
            if (S(conversion_level))
            {
                switch (data)
                {
                    case float f: destination = f; return true;
                    case int i: destination = i; return true;
                    case long l: destination = l; return true;
                    case short s: destination = s; return true;
                    case GH_Integer gi: destination = gi.Value; return true;
                    case bool b: destination = b ? 1 : 0; return true;
                    case GH_Boolean gb: destination = gb.Value ? 1 : 0; return true;
                    case string t: return double.TryParse(t, NumberStyles.Float, Inv, out destination);
                    case GH_String gs: return double.TryParse(gs.Value, NumberStyles.Float, Inv, out destination);
                    case Enum e: destination = Convert.ToDouble(e, Inv); return true;
                }
            }
            return Ask(data, out destination);
        }

        public static bool ToInt32(object data, out int destination, GH_Conversion conversion_level)
        {
            destination = 0;
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is int i) { destination = i; return true; }
                if (data is GH_Integer gi) { destination = gi.Value; return true; }
            }
            if (S(conversion_level))
            {
                double d;
                switch (data)
                {
                    case short s: destination = s; return true;
                    case long l when l >= int.MinValue && l <= int.MaxValue: destination = (int)l; return true;
                    case Enum e: destination = Convert.ToInt32(e, Inv); return true;
                    case bool b: destination = b ? 1 : 0; return true;
                    case GH_Boolean gb: destination = gb.Value ? 1 : 0; return true;
                    case string t: if (int.TryParse(t, NumberStyles.Integer, Inv, out destination)) return true; break;
                }
                if (ToDouble(data, out d, GH_Conversion.Both) && !double.IsNaN(d) && d >= int.MinValue && d <= int.MaxValue)
                {
                    destination = (int)Math.Round(d);
                    return true;
                }
            }
            return Ask(data, out destination);
        }

        public static bool ToBoolean(object data, out bool destination, GH_Conversion conversion_level)
        {
            destination = false;
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is bool b) { destination = b; return true; }
                if (data is GH_Boolean gb) { destination = gb.Value; return true; }
            }
            if (S(conversion_level))
            {
                string t = data is GH_String gs ? gs.Value : data as string;
                if (t != null)
                {
                    t = t.Trim().ToLowerInvariant();
                    if (t == "true" || t == "yes" || t == "1") { destination = true; return true; }
                    if (t == "false" || t == "no" || t == "0") { destination = false; return true; }
                    return false;
                }
                double d;
                if (!(data is IGH_Goo) || data is GH_Number || data is GH_Integer)
                    if (ToDouble(data, out d, GH_Conversion.Both)) { destination = d != 0.0; return true; }
            }
            return Ask(data, out destination);
        }

        public static bool ToString(object data, out string destination, GH_Conversion conversion_level)
        {
            destination = null;
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is string s) { destination = s; return true; }
                if (data is GH_String gs) { destination = gs.Value; return true; }
            }
            if (S(conversion_level) && data != null)
            {
                if (data is double d) { destination = d.ToString(Inv); return true; }
                if (data is IFormattable f) { destination = f.ToString(null, Inv); return true; }
                destination = data.ToString();
                return true;
            }
            return Ask(data, out destination);
        }

        public static bool ToColor(object data, ref Color destination, GH_Conversion conversion_level)
        {
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is Color c) { destination = c; return true; }
                if (data is GH_Colour gc) { destination = gc.Value; return true; }
            }
            if (S(conversion_level))
            {
                int argb;
                if (data is string t) { var c = Color.FromName(t.Trim()); if (c.IsKnownColor) { destination = c; return true; } }
                else if (ToInt32(data, out argb, GH_Conversion.Both)) { destination = Color.FromArgb(argb); return true; }
            }
            Color v;
            if (Ask(data, out v)) { destination = v; return true; }
            return false;
        }

        private static bool ParseNumbers(object data, int count, out double[] values)
        {
            values = null;
            string t = data is GH_String gs ? gs.Value : data as string;
            if (t == null) return false;
            var parts = t.Trim('{', '}', '(', ')', ' ').Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != count) return false;
            values = new double[count];
            for (int i = 0; i < count; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, Inv, out values[i])) return false;
            return true;
        }

        public static bool ToPoint3d_Primary(object data, ref Point3d destination)
        {
            data = Raw(data);
            switch (data)
            {
                case Point3d p: destination = p; return true;
                case GH_Point gp: destination = gp.Value; return true;
                case Point3f pf: destination = new Point3d(pf.X, pf.Y, pf.Z); return true;
                case Rhino.Geometry.Point rp: destination = rp.Location; return true;
            }
            Point3d v;
            if (Ask(data, out v)) { destination = v; return true; }
            return false;
        }

        public static bool ToPoint3d_Secondary(object data, ref Point3d destination)
        {
            data = Raw(data);
            double[] n;
            if (ParseNumbers(data, 3, out n)) { destination = new Point3d(n[0], n[1], n[2]); return true; }
            if (data is Vector3d v) { destination = new Point3d(v); return true; }
            if (data is GH_Vector gv) { destination = new Point3d(gv.Value); return true; }
            if (data is Plane pl) { destination = pl.Origin; return true; }
            if (data is GH_Plane gpl) { destination = gpl.Value.Origin; return true; }
            return false;
        }

        public static bool ToPoint3d(object data, ref Point3d destination, GH_Conversion conversion_level)
        {
            if (P(conversion_level) && ToPoint3d_Primary(data, ref destination)) return true;
            return S(conversion_level) && ToPoint3d_Secondary(data, ref destination);
        }

        public static bool ToGHPoint(object data, GH_Conversion conversion_level, ref GH_Point destination)
        {
            Point3d p = Point3d.Unset;
            if (!ToPoint3d(data, ref p, conversion_level)) return false;
            destination = new GH_Point(p);
            return true;
        }

        public static bool ToVector3d(object data, ref Vector3d destination, GH_Conversion conversion_level)
        {
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is Vector3d v) { destination = v; return true; }
                if (data is GH_Vector gv) { destination = gv.Value; return true; }
                if (data is Vector3f vf) { destination = new Vector3d(vf.X, vf.Y, vf.Z); return true; }
            }
            if (S(conversion_level))
            {
                double[] n;
                if (ParseNumbers(data, 3, out n)) { destination = new Vector3d(n[0], n[1], n[2]); return true; }
                if (data is Point3d p) { destination = new Vector3d(p); return true; }
                if (data is GH_Point gp) { destination = new Vector3d(gp.Value); return true; }
                if (data is Line l) { destination = l.Direction; return true; }
                if (data is GH_Line gl) { destination = gl.Value.Direction; return true; }
            }
            Vector3d a;
            if (!(data is GH_Vector) && Ask(data, out a)) { destination = a; return true; }
            return false;
        }

        public static bool ToPlane(object data, ref Plane destination, GH_Conversion conversion_level)
        {
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is Plane p) { destination = p; return true; }
                if (data is GH_Plane gp) { destination = gp.Value; return true; }
            }
            if (S(conversion_level))
            {
                Point3d o = Point3d.Unset;
                if (ToPoint3d(data, ref o, GH_Conversion.Primary)) { destination = new Plane(o, Vector3d.ZAxis); return true; }
            }
            Plane a;
            if (!(data is GH_Plane) && Ask(data, out a)) { destination = a; return true; }
            return false;
        }

        public static bool ToLine(object data, ref Line destination, GH_Conversion conversion_level)
        {
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is Line l) { destination = l; return true; }
                if (data is GH_Line gl) { destination = gl.Value; return true; }
                if (data is LineCurve lc) { destination = lc.Line; return true; }
            }
            if (S(conversion_level))
            {
                Curve c = data is GH_Curve gc ? gc.Value : data as Curve;
                if (c != null && c.IsLinear()) { destination = new Line(c.PointAtStart, c.PointAtEnd); return true; }
            }
            Line a;
            if (!(data is GH_Line) && Ask(data, out a)) { destination = a; return true; }
            return false;
        }

        public static bool ToCurve(object data, ref Curve destination, GH_Conversion conversion_level)
        {
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is Curve c) { destination = c; return true; }
                if (data is GH_Curve gc) { destination = gc.Value; return gc.Value != null; }
            }
            if (S(conversion_level))
            {
                switch (data)
                {
                    case Line l: destination = new LineCurve(l); return true;
                    case GH_Line gl: destination = new LineCurve(gl.Value); return true;
                    case Polyline pl: destination = new PolylineCurve(pl); return true;
                    case Circle ci: destination = new ArcCurve(ci); return true;
                    case Arc a: destination = new ArcCurve(a); return true;
                }
            }
            Curve v;
            if (!(data is GH_Curve) && Ask(data, out v) && v != null) { destination = v; return true; }
            return false;
        }

        public static bool ToGHCurve(object data, GH_Conversion conversion_level, ref GH_Curve destination)
        {
            Curve c = null;
            if (!ToCurve(data, ref c, conversion_level)) return false;
            destination = new GH_Curve(c);
            return true;
        }

        public static bool ToBrep(object data, ref Brep destination, GH_Conversion conversion_level)
        {
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is Brep b) { destination = b; return true; }
                if (data is GH_Brep gb && gb.Value != null) { destination = gb.Value; return true; }
                if (data is GH_Surface gs && gs.Value != null) { destination = gs.Value; return true; }
            }
            if (S(conversion_level))
            {
                if (data is Surface s) { destination = Brep.CreateFromSurface(s); return destination != null; }
            }
            Brep v;
            if (!(data is GH_Brep) && !(data is GH_Surface) && Ask(data, out v) && v != null) { destination = v; return true; }
            return false;
        }

        public static bool ToSurface(object data, ref Surface destination, GH_Conversion conversion_level)
        {
            data = Raw(data);
            if (P(conversion_level) && data is Surface s) { destination = s; return true; }
            Brep b = null;
            if (ToBrep(data, ref b, conversion_level) && b.Faces.Count == 1)
            {
                destination = b.Faces[0].UnderlyingSurface();
                return destination != null;
            }
            return false;
        }

        public static bool ToMesh(object data, ref Mesh destination, GH_Conversion conversion_level)
        {
            data = Raw(data);
            if (P(conversion_level))
            {
                if (data is Mesh m) { destination = m; return true; }
                if (data is GH_Mesh gm && gm.Value != null) { destination = gm.Value; return true; }
            }
            // There is no secondary stage here. Grasshopper also meshes Breps and surfaces when
            // casting to a mesh, while this stub accepts only meshes and goo that cast themselves
            // to one, so GH_Mesh.CastFrom rejects a Brep.
            Mesh v;
            if (!(data is GH_Mesh) && Ask(data, out v) && v != null) { destination = v; return true; }
            return false;
        }

        public static Rectangle ToRectangle(RectangleF rec) => Rectangle.Round(rec);

        /// <summary>Wraps a raw value in the matching built-in goo; other objects go in a GH_ObjectWrapper.</summary>
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo g: return g;
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case int i: return new GH_Integer(i);
                case short s: return new GH_Integer(s);
                case long l when l >= int.MinValue && l <= int.MaxValue: return new GH_Integer((int)l);
                case string t: return new GH_String(t);
                case bool b: return new GH_Boolean(b);
                case Color c: return new GH_Colour(c);
                case Transform x: return new GH_Transform(x);
            }
            return (IGH_Goo)ToGeometricGoo(data) ?? new GH_ObjectWrapper(data);
        }

        /// <summary>Wraps raw geometry in the matching built-in geometric goo, or null.</summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            switch (data)
            {
                case IGH_GeometricGoo g: return g;
                case Point3d p: return new GH_Point(p);
                case Rhino.Geometry.Point rp: return new GH_Point(rp.Location);
                case Vector3d v: return new GH_Vector(v);
                case Line l: return new GH_Line(l);
                case Plane pl: return new GH_Plane(pl);
                case Curve c: return new GH_Curve(c);
                case Brep b: return new GH_Brep(b);
                case Surface s: return new GH_Surface(s);
                case Mesh m: return new GH_Mesh(m);
                case Polyline pl: return new GH_Curve(new PolylineCurve(pl));
            }
            return null;
        }

        /// <summary>Casts a value to Q: directly, through the conversions above, or by wrapping it in goo of type Q.</summary>
        public static bool CastValue<Q>(object value, ref Q target)
        {
            if (value is Q direct) { target = direct; return true; }
            if (value == null) return false;
            Type q = typeof(Q);
            object r = null;
            bool ok = false;
            if (q == typeof(double)) { double d; ok = ToDouble(value, out d, GH_Conversion.Both); r = d; }
            else if (q == typeof(int)) { int i; ok = ToInt32(value, out i, GH_Conversion.Both); r = i; }
            else if (q == typeof(string)) { string s; ok = ToString(value, out s, GH_Conversion.Both); r = s; }
            else if (q == typeof(bool)) { bool b; ok = ToBoolean(value, out b, GH_Conversion.Both); r = b; }
            else if (q == typeof(Point3d)) { var p = Point3d.Unset; ok = ToPoint3d(value, ref p, GH_Conversion.Both); r = p; }
            else if (q == typeof(Vector3d)) { var v = Vector3d.Unset; ok = ToVector3d(value, ref v, GH_Conversion.Both); r = v; }
            else if (q == typeof(Plane)) { var p = Plane.Unset; ok = ToPlane(value, ref p, GH_Conversion.Both); r = p; }
            else if (q == typeof(Line)) { var l = Line.Unset; ok = ToLine(value, ref l, GH_Conversion.Both); r = l; }
            else if (q == typeof(Color)) { var c = Color.Empty; ok = ToColor(value, ref c, GH_Conversion.Both); r = c; }
            else if (q.IsAssignableFrom(typeof(Curve)) || typeof(Curve).IsAssignableFrom(q)) { Curve c = null; ok = ToCurve(value, ref c, GH_Conversion.Both) && c is Q; r = c; }
            else if (q == typeof(Brep)) { Brep b = null; ok = ToBrep(value, ref b, GH_Conversion.Both); r = b; }
            else if (q == typeof(Mesh)) { Mesh m = null; ok = ToMesh(value, ref m, GH_Conversion.Both); r = m; }
            else if (typeof(IGH_Goo).IsAssignableFrom(q))
            {
                IGH_Goo g = ToGoo(value);
                if (g is Q gq) { target = gq; return true; }
                if (!q.IsAbstract && !q.IsInterface && q.GetConstructor(Type.EmptyTypes) != null)
                {
                    var inst = (IGH_Goo)Activator.CreateInstance(q);
                    ok = inst.CastFrom(value);
                    r = inst;
                }
            }
            if (ok && r is Q result) { target = result; return true; }
            return false;
        }
    }
}
