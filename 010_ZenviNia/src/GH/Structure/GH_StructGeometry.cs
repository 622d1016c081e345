/*
 * Wraps structural model objects as Grasshopper goo so they can travel along component wires:
 * lines, polylines, axes, grid lines, grid planes and grid surfaces, releases, attribute and
 * parameter sets, bar types and finite element options. The two geometric wrappers keep a cached
 * Rhino curve drawn from the wrapped value. That curve feeds bounding boxes, wire previews and
 * curve casts, and ClearCaches rebuilds it from Value. The axis and grid wrappers convert on
 * request to planes, curves or integer IDs through CastTo. The attribute and parameter wrappers
 * just hold one object, show a fixed label and always report themselves valid.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using GH_IO.Serialization;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using ZenviNia.Structure;
using ROBOT = ZenviNia.Structure.ROBOT;
using Elements = ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Goo for an IStructLine whose geometry is the centre line read from Value.CentLine and kept
    /// in mCurve. Every geometric member works off that cached curve, not off Value.
    /// </summary>
    class GH_StructLine : GH_GeometricGoo<IStructLine>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Holds the curve object that CentLine returned, with no copy made here. It stays null
        /// when Value or its centre line is null, which is why every reader checks it first.
        /// </summary>
        internal Curve mCurve = null;
        internal GH_StructLine() : base() { mCurve = null; }
        /// <summary>
        /// The base constructor stores line as Value first, so the null checks below already see
        /// it.
        /// </summary>
        internal GH_StructLine(IStructLine line) : base(line)
        {
            if ((Value != null))
            {
                // CentLine is read once here. Later changes to the line reach mCurve only through
                // ClearCaches.
                Curve crv = Value.CentLine;
                if(crv!=null)
                    mCurve = crv;
            }
        }
        /// <summary>
        /// Rebuilds from the other goo's Value, so both goo wrap the same line and each reads the
        /// centre line anew.
        /// </summary>
        internal GH_StructLine(GH_StructLine beam) : this(beam.Value)
        { }

        /// <summary>
        /// Duplicates the cached curve before transforming it so the preview curve is never moved.
        /// For example, a translation by (10,0,0) yields the box of the copy shifted 10 units in x
        /// while mCurve stays put. Without a curve the result is BoundingBox.Empty.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if (mCurve != null)
            {
                Curve c = mCurve.DuplicateCurve() as Curve;
                c.Transform(xform);
                return c.GetBoundingBox(false);
            }
            else return BoundingBox.Empty;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
        { return this; }
        /// <summary>
        /// Same as Duplicate: a new goo over the same Value, not a copy of the line.
        /// </summary>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_StructLine(this);
        }

        /// <summary>
        /// Alias of Boundingbox, recomputed on each call.
        /// </summary>
        public BoundingBox CalculateBoundingBox()
        {
            return Boundingbox;
        }
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            return this;
        }

        /// <summary>
        /// The goo is never bound to a Rhino document object (see IsReferencedGeometry and
        /// ReferenceID), so there is nothing to load and both overloads report false.
        /// </summary>
        public override bool LoadGeometry()
        {
            return false;
        }
        public override bool LoadGeometry(Rhino.RhinoDoc doc)
        {
            return false;
        }

        /// <summary>
        /// Computed from mCurve on every call using the fast, non-tight box. It is Empty when no
        /// curve is cached.
        /// </summary>
        public override BoundingBox Boundingbox
        {
            get
            {
                if (mCurve != null)
                    return mCurve.GetBoundingBox(false);
                else return BoundingBox.Empty;
            }
        }
        /// <summary>
        /// Keeps Value and reads the cached curve again from its centre line.
        /// </summary>
        public override void ClearCaches()
        {
            mCurve = Value?.CentLine;
        }
        /// <summary>
        /// Always true, because the geometry lives in memory with Value and never in a document.
        /// </summary>
        public override bool IsGeometryLoaded
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// False, so Grasshopper treats the goo as local data with no document object behind it.
        /// </summary>
        public override bool IsReferencedGeometry
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Any id assigned is ignored, so the goo stays unreferenced.
        /// </summary>
        public override Guid ReferenceID
        {
            get
            {
                return Guid.Empty;
            }
            set { }
        }

        public override bool CastFrom(object source)
        {
            GH_Curve crv = new GH_Curve();
            if (GH_Convert.ToGHCurve(source, GH_Conversion.Secondary, ref crv))
            {
            }
            return false;
        }
        /// <summary>
        /// typeof(T).IsAssignableFrom is true when T is the target type or one of its bases, so a
        /// request for object is served by the first branch and gets a GH_Curve. The Curve branch
        /// hands out mCurve itself, so a caller that edits it changes this goo's preview. Both
        /// curve branches report success even when mCurve is null.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_curve))
            {
                object ptr = new GH_Curve(mCurve);
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_curve))
            {
                object ptr = mCurve;
                target = (T)ptr;
                return true;
            }
            else
            {
                target = default(T);
                return false;
            }
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructLine(this);
        }

        /// <summary>
        /// Depends only on Value. A line whose centre line is null is valid, yet it has no box and
        /// no preview.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return Value != null;
            }
        }
        public override string TypeDescription
        {
            get
            {
                return "Structural Line";
            }
        }
        public override string TypeName
        {
            get
            {
                return "StructLine";
            }
        }

        public bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return true;
        }
        /// <summary>
        /// Writes a ReferenceData chunk holding the line's text form under Beam, and only for a
        /// valid goo. An invalid one writes nothing yet still returns true.
        /// </summary>
        public bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            if (IsValid)
            {
                GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("ReferenceData");
                chunk.SetString("Beam", Value.ToString());
            }
            return true;
        }
        /// <summary>
        /// Bakes through ggGHUtil.bakeLine with the document and the wrapped line, and returns that
        /// id. An invalid goo bakes nothing, sets Guid.Empty and returns false.
        /// </summary>
        public bool BakeGeometry(Rhino.RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            if (IsValid)
            {
                obj_guid = ggGHUtil.bakeLine(doc, Value);
                return true;
            }
            obj_guid = Guid.Empty;
            return false;
        }

        /// <summary>
        /// Viewport clipping uses the same box as Boundingbox so the drawn curve is not cut off.
        /// </summary>
        public BoundingBox ClippingBox => Boundingbox;
        /// <summary>
        /// Draws the cached curve in the colour and thickness that Grasshopper supplies. Nothing is
        /// drawn when there is no curve.
        /// </summary>
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (mCurve != null)
                args.Pipeline.DrawCurve(mCurve, args.Color, args.Thickness);
        }
        public override string ToString()
        {
            return IsValid ? Value.ToString() : "Invalid Beam";
        }
        /// <summary>
        /// No mesh preview is drawn: these lines show as wires only.
        /// </summary>
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        { }

    }
    /// <summary>
    /// Same pattern as GH_StructLine, for a StructPolyline. Here the cached curve is a new
    /// PolylineCurve built from Value.Polyline rather than a shared centre line.
    /// </summary>
    class GH_SPolyline : GH_GeometricGoo<StructPolyLine>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Built by this goo, so it belongs to this goo alone. It is rebuilt whenever ClearCaches
        /// runs.
        /// </summary>
        internal Curve mCentLine = null;
        internal GH_SPolyline() : base() { mCentLine = null; }
        /// <summary>
        /// Value.Polyline is read once here. The curve stays null only when Value is null.
        /// </summary>
        internal GH_SPolyline(StructPolyLine line) : base(line)
        {
            if ((Value != null))
            {
                Curve crv = new PolylineCurve(Value.Polyline);
                if (crv != null)
                    mCentLine = crv;
            }
        }
        /// <summary>
        /// Builds a fresh PolylineCurve from the shared Value, so the two goo share the polyline
        /// but not the curve.
        /// </summary>
        internal GH_SPolyline(GH_SPolyline beam) : this(beam.Value)
        { }

        /// <summary>
        /// The cached curve is duplicated before transforming so it stays in place. The result is
        /// Empty when there is no curve.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if (mCentLine != null)
            {
                Curve c = mCentLine.DuplicateCurve() as Curve;
                c.Transform(xform);
                return c.GetBoundingBox(false);
            }
            else return BoundingBox.Empty;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
        { return this; }
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_SPolyline(this);
        }

        public BoundingBox CalculateBoundingBox()
        {
            return Boundingbox;
        }
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            return this;
        }

        public override bool LoadGeometry()
        {
            return false;
        }
        public override bool LoadGeometry(Rhino.RhinoDoc doc)
        {
            return false;
        }

        public override BoundingBox Boundingbox
        {
            get
            {
                if (mCentLine != null)
                    return mCentLine.GetBoundingBox(false);
                else return BoundingBox.Empty;
            }
        }
        /// <summary>
        /// Rebuilds the cache from Value.Polyline, so a polyline changed after construction shows
        /// up in boxes and previews. A null Value clears the cache.
        /// </summary>
        public override void ClearCaches()
        {
            mCentLine = Value == null ? null : new PolylineCurve(Value.Polyline);
        }
        public override bool IsGeometryLoaded
        {
            get
            {
                return true;
            }
        }
        public override bool IsReferencedGeometry
        {
            get
            {
                return false;
            }
        }
        public override Guid ReferenceID
        {
            get
            {
                return Guid.Empty;
            }
            set { }
        }

        public override bool CastFrom(object source)
        {
            GH_Curve crv = new GH_Curve();
            if (GH_Convert.ToGHCurve(source, GH_Conversion.Secondary, ref crv))
            {
            }
            return false;
        }
        /// <summary>
        /// Same branch order as GH_StructLine.CastTo. The Curve branch returns mCentLine itself,
        /// the same curve this goo draws.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_curve))
            {
                object ptr = new GH_Curve(mCentLine);
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_curve))
            {
                object ptr = mCentLine;
                target = (T)ptr;
                return true;
            }
            else
            {
                target = default(T);
                return false;
            }
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_SPolyline(this);
        }

        public override bool IsValid
        {
            get
            {
                return Value != null;
            }
        }
        public override string TypeDescription
        {
            get
            {
                return "Structural Polyline";
            }
        }
        public override string TypeName
        {
            get
            {
                return "StructPolyline";
            }
        }

        public bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return true;
        }
        /// <summary>
        /// Stores only the polyline's text form under Beam in ReferenceData, and only when the goo
        /// is valid.
        /// </summary>
        public bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            if (IsValid)
            {
                GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("ReferenceData");
                chunk.SetString("Beam", Value.ToString());
            }
            return true;
        }
        public bool BakeGeometry(Rhino.RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            if (IsValid)
            {
            }
            obj_guid = Guid.Empty;
            return false;
        }

        public BoundingBox ClippingBox => Boundingbox;
        /// <summary>
        /// Draws mCentLine as a wire when it is present.
        /// </summary>
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (mCentLine != null)
                args.Pipeline.DrawCurve(mCentLine, args.Color, args.Thickness);
        }
        public override string ToString()
        {
            return IsValid ? Value.ToString() : "Invalid Polyline";
        }
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        { }

    }
    /// <summary>
    /// Goo over a StructArea attribute set. The default constructor wraps a new default set, and
    /// the copy constructor passes on the other goo's Value instead of building a new one.
    /// </summary>
    public class GH_AreaAtts : GH_Goo<StructArea.StructAreaAtts>
    {
        public GH_AreaAtts() : base(new StructArea.StructAreaAtts())
        { }
        public GH_AreaAtts(GH_AreaAtts ba) : base(ba.Value)
        { }
        public GH_AreaAtts(StructArea.StructAreaAtts ba) : base(ba)
        { }
        /// <summary>
        /// A fixed label, the same for every instance, so panels do not show the attribute
        /// contents.
        /// </summary>
        public override string ToString()
        {
            return "MelmeBex Area Atts";
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_AreaAtts(this);
        }

        /// <summary>
        /// Reports valid whatever Value holds.
        /// </summary>
        public override bool IsValid => true;

        public override string TypeDescription => "Structural Area Attributes";

        public override string TypeName => "StrAreaAtts";
    }
    /// <summary>
    /// Goo for an IStructAxis. On request it converts to the axis plane or to the axis's integer
    /// ID.
    /// </summary>
    public class GH_StructAxis : GH_Goo<IStructAxis>
    {
        public GH_StructAxis()
        { }
        public GH_StructAxis(IStructAxis pl) : base(pl)
        { }
        /// <summary>
        /// Uses the base copy constructor, which takes over pl's Value.
        /// </summary>
        public GH_StructAxis(GH_StructAxis pl) : base(pl)
        { }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructAxis(this);
        }

        public override bool IsValid => true;

        /// <summary>
        /// A missing Value shows as an empty string instead of throwing.
        /// </summary>
        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            else return "";
        }
        public override string TypeDescription =>  "Structural Axis";
        public override string TypeName => "StrAxis";
        /// <summary>
        /// Branches are tried in order, and IsAssignableFrom also matches base types, so a request
        /// for object receives a GH_Plane. Requests for int or GH_Integer receive Value.ID. Every
        /// branch reads Value, so the cast expects an axis to be wrapped.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_plane))
            {
                object ptr = new GH_Plane(Value.Axis);
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_plane))
            {
                object ptr = Value.Axis;
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_int))
            {
                object ptr = new GH_Integer(Value.ID);
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(typeof(int)))
            {
                object ptr = Value.ID;
                target = (T)ptr;
                return true;
            }
            else return false;
        }

    }
    /// <summary>
    /// Goo for a StructGridLine that casts to the curve taken from Value.getCurve(true).
    /// </summary>
    public class GH_StructGridLine : GH_Goo<StructGridLine>
    {
        public GH_StructGridLine()
        { }
        public GH_StructGridLine(StructGridLine pl) : base(pl)
        { }
        public GH_StructGridLine(GH_StructGridLine pl) : base(pl)
        { }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructGridLine(this);
        }

        public override bool IsValid => true;

        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            else return "";
        }
        public override string TypeDescription => "Structural GridLine";
        public override string TypeName => "StrGridLine";
        /// <summary>
        /// Each successful cast gives a duplicate of the grid line's curve, so callers may edit it
        /// freely. A null curve makes the cast return false and leaves target untouched. GH_Curve
        /// comes first in the branch order, so it also serves requests for object.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_curve))
            {
                Curve curve = Value.getCurve(true);
                if (curve == null)
                    return false;
                object ptr = new GH_Curve(curve.DuplicateCurve() as Curve);
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_curve))
            {
                Curve curve = Value.getCurve(true);
                if (curve == null)
                    return false;
                object ptr = curve.DuplicateCurve() as Curve;
                target = (T)ptr;
                return true;
            }
            else return false;
        }
    }
    /// <summary>
    /// Goo for a StructGridPlane. Its plane comes from Value.Axis.Axis, one level deeper than in
    /// GH_StructAxis.
    /// </summary>
    public class GH_StructGridPlane : GH_Goo<StructGridPlane>
    {
        public GH_StructGridPlane()
        { }
        public GH_StructGridPlane(StructGridPlane pl) : base(pl)
        { }
        public GH_StructGridPlane(GH_StructGridPlane pl) : base(pl)
        { }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructGridPlane(this);
        }

        public override bool IsValid => true;

        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            else return "";
        }
        public override string TypeDescription => "Structural GridPlane";
        public override string TypeName => "StrGridPlane";
        /// <summary>
        /// Same branches and order as GH_StructAxis.CastTo, with the plane read through the grid
        /// plane's Axis.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_plane))
            {
                object ptr = new GH_Plane(Value.Axis.Axis);
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_plane))
            {
                object ptr = Value.Axis.Axis;
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_int))
            {
                object ptr = new GH_Integer(Value.ID);
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(typeof(int)))
            {
                object ptr = Value.ID;
                target = (T)ptr;
                return true;
            }
            else return false;
        }
    }
    /// <summary>
    /// Goo for a StructGridSurface. It exposes no geometry, only its ID as a GH_Integer or an int.
    /// </summary>
    public class GH_StructGridSurface : GH_Goo<StructGridSurface>
    {
        public GH_StructGridSurface()
        { }
        public GH_StructGridSurface(StructGridSurface pl) : base(pl)
        { }
        public GH_StructGridSurface(GH_StructGridSurface pl) : base(pl)
        { }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructGridSurface(this);
        }

        public override bool IsValid => true;

        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            else return "";
        }
        public override string TypeDescription => "Structural GridSurface";
        public override string TypeName => "StrGridSurface";

        /// <summary>
        /// Only integer targets succeed. Any other T returns false and leaves target unchanged.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_int))
            {
                object ptr = new GH_Integer(Value.ID);
                target = (T)ptr;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(typeof(int)))
            {
                object ptr = Value.ID;
                target = (T)ptr;
                return true;
            }
            else return false;
        }
    }
    
    /// <summary>
    /// Goo for an element release. It writes its value as text under ReferenceData and reads it
    /// back with Parse.
    /// </summary>
    public class GH_ElemRelease : GH_Goo<Elements.StructElementRelease>
    {
        /// <summary>
        /// Starts with a new release so that ToString and Write always have a Value to use.
        /// </summary>
        public GH_ElemRelease()
        {
            Value = new Elements.StructElementRelease();
        }
        /// <summary>
        /// Shares restr's release object rather than copying it.
        /// </summary>
        internal GH_ElemRelease(GH_ElemRelease restr)
        {
            Value = restr.Value;
        }
        internal GH_ElemRelease(Elements.StructElementRelease r)
        {
            Value = r;
        }
        public GH_ElemRelease DuplicateElemRelease()
        {
            return new GH_ElemRelease(this);
        }

        /// <summary>
        /// Reads six flag characters in the order x, y, z, xx, yy, zz. A flag is set true wherever
        /// its character is R; any other character leaves the flag as a new release has it. For
        /// example, RRFFFR sets x, y and zz. The string needs at least six characters.
        /// </summary>
        internal Elements.StructElementRelease Parse(string str)
        {
            Elements.StructElementRelease r = new Elements.StructElementRelease();
            if (str[0] == 'R')
                r.x = true;
            if (str[1] == 'R')
                r.y = true;
            if (str[2] == 'R')
                r.z = true;
            if (str[3] == 'R')
                r.xx = true;
            if (str[4] == 'R')
                r.yy = true;
            if (str[5] == 'R')
                r.zz = true;
            return r;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_ElemRelease(this);
        }

        public override bool IsValid => true;
        public override string TypeDescription => "Structural Node Attributes";
        public override string TypeName => "StrNodeAtts";
        /// <summary>
        /// If the ReferenceData chunk is missing, the current Value is kept and the method still
        /// returns true. If it is present, Value is replaced by parsing its BeamRelease string.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("ReferenceData");
            if (chunk != null)
                Value = Parse(chunk.GetString("BeamRelease"));
            return true;
        }
        /// <summary>
        /// Saves Value's text form under BeamRelease, the key that Read looks up. Read can restore
        /// it only when that text follows Parse's six-character layout.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("ReferenceData");
            chunk.SetString("BeamRelease", ToString());
            return true;
        }
    }
    /// <summary>
    /// Goo over curve element attributes, built like GH_AreaAtts: from a default set, from another
    /// goo's set, or from a given set. It has a fixed label and is always valid.
    /// </summary>
    public class GH_BeamAtts : GH_Goo<Elements.StructElem.StructCurveElemAtts>
    {
        public GH_BeamAtts() : base(new Elements.StructElem.StructCurveElemAtts())
        { }
        public GH_BeamAtts(GH_BeamAtts ba) : base(ba.Value)
        { }
        public GH_BeamAtts(Elements.StructElem.StructCurveElemAtts ba) : base(ba)
        { }
        public override string ToString()
        {
            return "MelmeBex Beam Atts";
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_BeamAtts(this);
        }

        public override bool IsValid => true;

        public override string TypeDescription => "Structural Beam Attributes";

        public override string TypeName => "StrBeamAtts";
    }
    /// <summary>
    /// Goo over 1D member attributes, with the same construction and labelling pattern.
    /// </summary>
    public class GH_Member1DAtts : GH_Goo<Elements.StructMember1d.StructMember1dAtts>
    {
        public GH_Member1DAtts() : base(new Elements.StructMember1d.StructMember1dAtts())
        { }
        public GH_Member1DAtts(GH_Member1DAtts ba) : base(ba.Value)
        { }
        public GH_Member1DAtts(Elements.StructMember1d.StructMember1dAtts ba) : base(ba)
        { }
        public override string ToString()
        {
            return "MelmeBex Member1d Atts";
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_Member1DAtts(this);
        }
        public override bool IsValid => true;

        public override string TypeDescription => "Structural 1D Member Attributes";

        public override string TypeName => "StrMem1DAtts";
    }
    /// <summary>
    /// Goo over 2D member attributes, with the same pattern as the 1D wrapper.
    /// </summary>
    public class GH_Member2DAtts : GH_Goo<Elements.StructMember2d.StructMember2dAtts>
    {
        public GH_Member2DAtts() : base(new Elements.StructMember2d.StructMember2dAtts())
        { }
        public GH_Member2DAtts(GH_Member2DAtts ba) : base(ba.Value)
        { }
        public GH_Member2DAtts(Elements.StructMember2d.StructMember2dAtts ba) : base(ba)
        { }
        public override string ToString()
        {
            return "MelmeBex Member2d Atts";
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_Member2DAtts(this);
        }
        public override bool IsValid => true;

        public override string TypeDescription => "Structural 2D Member Attributes";

        public override string TypeName => "StrMem2DAtts";
    }
    /// <summary>
    /// Goo carrying member meshing parameters. The default constructor supplies a new default
    /// parameter set.
    /// </summary>
    public class GH_MemberMeshParams : GH_Goo<Elements.StructMember.MemberMeshParams>
    {
        public GH_MemberMeshParams(): base(new Elements.StructMember.MemberMeshParams())
        { }
        public GH_MemberMeshParams(GH_MemberMeshParams ba) : base(ba.Value)
        { }
        public GH_MemberMeshParams(Elements.StructMember.MemberMeshParams ba) : base(ba)
        { }
        public override string ToString()
        {
            return "Member Mesh Params";
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_MemberMeshParams(this);
        }
        public override bool IsValid => true;

        public override string TypeDescription => "Structural Member Mesh Params";

        public override string TypeName => "StrMemMeshParams";
    }
    /// <summary>
    /// Goo carrying member fire parameters, built the same way as the mesh parameter wrapper.
    /// </summary>
    public class GH_MemberFireParams : GH_Goo<Elements.StructMember.MemberFireParams>
    {
        public GH_MemberFireParams() : base(new Elements.StructMember.MemberFireParams())
        { }
        public GH_MemberFireParams(GH_MemberFireParams ba) : base(ba.Value)
        { }
        public GH_MemberFireParams(Elements.StructMember.MemberFireParams ba) : base(ba)
        { }
        public override string ToString()
        {
            return "Member Fire Params";
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_MemberFireParams(this);
        }
        public override bool IsValid => true;

        public override string TypeDescription => "Structural Member Fire Params";

        public override string TypeName => "StrMemFireParams";
    }
    /// <summary>
    /// Goo carrying member time exposure parameters, built the same way.
    /// </summary>
    public class GH_MemberTimeExposureParams : GH_Goo<Elements.StructMember.MemberTimeExposureParams>
    {
        public GH_MemberTimeExposureParams() : base(new Elements.StructMember.MemberTimeExposureParams())
        { }
        public GH_MemberTimeExposureParams(GH_MemberTimeExposureParams ba) : base(ba.Value)
        { }
        public GH_MemberTimeExposureParams(Elements.StructMember.MemberTimeExposureParams ba) : base(ba)
        { }
        public override string ToString()
        {
            return "Member TimeExposure Params";
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_MemberTimeExposureParams(this);
        }
        public override bool IsValid => true;

        public override string TypeDescription => "Structural TimeExposure Params";

        public override string TypeName => "StrMemTimeExpParams";
    }
    /// <summary>
    /// Goo over finite element attributes. Its copy constructor reuses the other goo's Value.
    /// </summary>
    public class GH_FiniteElemAtts : GH_Goo<Elements.StructElem.StructFiniteElemAtts>
    {
        public GH_FiniteElemAtts() : base(new Elements.StructElem.StructFiniteElemAtts())
        { }
        public GH_FiniteElemAtts(GH_FiniteElemAtts ba) : base(ba.Value)
        { }
        public GH_FiniteElemAtts(Elements.StructElem.StructFiniteElemAtts ba) : base(ba)
        { }
        public override string ToString()
        {
            return "MelmeBex Finite Element Atts";
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_FiniteElemAtts(this);
        }

        public override bool IsValid => true;

        public override string TypeDescription => "Structural Finite Element Attributes";

        public override string TypeName => "StrFEAtts";
    }
    /// <summary>
    /// Enum goo for bar types. The parameterless constructor starts at FLEXURE.
    /// </summary>
    public class GH_BarType : GH_BRASATECEnum<ROBOT.RobotBar.BARTYPE>
    {
        public GH_BarType() : base(ROBOT.RobotBar.BARTYPE.FLEXURE) { }
        public GH_BarType(ROBOT.RobotBar.BARTYPE a) : base(a) { }
    }
    /// <summary>
    /// Plain holder for finite element generation settings, passed between components inside
    /// GH_FiniteElemOptions.
    /// </summary>
    class FiniteElementOptions
    {
        /// <summary>
        /// Defaults: correction on, tolerance 0, and both lowest numbers set to 1.
        /// </summary>
        internal bool mCorrection = true;
        internal double mToleranceMetre = 0;
        internal int mLowNode = 1, mLowElem = 1;
        internal FiniteElementOptions()
        { }
        internal FiniteElementOptions(bool correction, double toleranceMetre, int loNode, int loElem)
        {
            mCorrection = correction;
            mToleranceMetre = toleranceMetre;
            mLowNode = loNode;
            mLowElem = loElem;
        }
        /// <summary>
        /// Joins the four settings with spaces, so the defaults give FiniteElementOptions True 0 1
        /// 1. The double is formatted in the current culture.
        /// </summary>
        public override string ToString()
        {
            return "FiniteElementOptions " + mCorrection.ToString() + " " + mToleranceMetre.ToString() + " " + mLowNode.ToString() + " " + mLowElem.ToString();
        }
    }

    /// <summary>
    /// Goo wrapper for FiniteElementOptions. The default constructor wraps the default settings.
    /// </summary>
    class GH_FiniteElemOptions : GH_Goo<FiniteElementOptions>
    {
        internal GH_FiniteElemOptions()
            : base(new FiniteElementOptions())
        { }
        internal GH_FiniteElemOptions(FiniteElementOptions feo)
             : base(feo)
        { }
        /// <summary>
        /// Wraps the same FiniteElementOptions object, which is a class, so field changes made
        /// through the duplicate also show in the original.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            return new GH_FiniteElemOptions(Value);
        }
        public override bool IsValid
        {
            get { return true; }
        }
        /// <summary>
        /// Defers to FiniteElementOptions.ToString, so panels show all four settings.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }

        public override string TypeDescription
        {
            get { return "FE Gen Options"; }
        }

        public override string TypeName
        {
            get { return "FEGenOptions"; }
        }
    }
}
