/*
 * Presents a structural beam to Grasshopper as geometric goo that can be previewed, baked and cast
 * to other types. Geometry for drawing and bounds comes from private copies of the beam's mesh and
 * centre line. These copies are built lazily on first use and dropped by ClearCaches. CastTo
 * offers the centre line, a brep, the object Guid, the integer ID, the mesh or an orientation
 * plane, tried in a fixed order. Baking and the written reference text both require a non-null
 * Value.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Rhino.DocObjects;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.GGRhino;
using ZenviNia.Utilities;
namespace ZenviNia.GH.Structure
{
    internal class GH_Beam : GH_GeometricGoo<IStructBeam>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Cached copies of the beam geometry, filled once by getGeom (again after ClearCaches);
        /// mInit records that the cache was filled, even when both copies stayed null.
        /// </summary>
        internal Mesh mMeshRep = null;
        internal Curve mCentLineRep = null;
        internal Curve mProfile = null;
        internal bool mInit = false;
        /// <summary>
        /// Hands the beam to the base as Value; the geometry caches start empty and are built on
        /// first use.
        /// </summary>
        internal GH_Beam(IStructBeam b): base(b)
        {
            
        }
        public GH_Beam()
        {}
        /// <summary>
        /// Copies through ggGHUtil.duplicateBeam only when the source holds a beam; otherwise Value
        /// stays unset and the copy is invalid. Caches are not carried over, so the copy builds its
        /// own.
        /// </summary>
        internal GH_Beam(GH_Beam beam)
        {
            if (beam.IsValid)             
                Value = ggGHUtil.duplicateBeam(beam.Value);
        }
        /// <summary>
        /// Duplicates the mesh and the curve so that transforming or drawing the cached copies
        /// never changes the beam's own geometry. It runs once until ClearCaches, so later changes
        /// to the beam are not seen before then.
        /// </summary>
        private void getGeom()
        {
            mInit = true;
            if (!(Value is null))
            {
                Mesh m = Value.MeshRep;
                if (!(m is null))
                    mMeshRep = m.DuplicateMesh();
                Curve c = Value.Curve;
                if (!(c is null))
                    mCentLineRep = c.DuplicateCurve();
            }
        }
        /// <summary>
        /// getMesh and getCentLine call getGeom only on first use. Afterwards they return the
        /// cached copy, which may be null when the beam has no mesh or no curve.
        /// </summary>
        private Mesh getMesh()
        {
            if (!mInit)
                getGeom();
            return mMeshRep;
        }
        private Curve getCentLine()
        {
            if (!mInit)
                getGeom();
            return mCentLineRep;
        }
        /// <summary>
        /// Prefers the mesh here, while Boundingbox prefers the centre line. The cached copy is
        /// duplicated again before transforming, so the cache itself is not moved.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            Mesh m = getMesh();
            if(!(m is null))
            {
                m = m.DuplicateMesh();
                m.Transform(xform);
                return m.GetBoundingBox(false);
            }
            Curve c = getCentLine();
            if(!(c is null))
            {
                c = c.DuplicateCurve();
                c.Transform(xform);
                return c.GetBoundingBox(false);
            }
            // Reached when the beam has neither a mesh nor a centre line, or when Value is null.
            return BoundingBox.Empty;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
        { return this; }
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Beam(this);
        }
        public BoundingBox CalculateBoundingBox()
        { return Boundingbox; }
        public override IGH_GeometricGoo Transform(Transform xform)
        { return null; }
        public override bool LoadGeometry()
        { return false; }
        public override bool LoadGeometry(Rhino.RhinoDoc doc)
        { return false; }
        /// <summary>
        /// Untransformed bounds, taken from the centre line first and from the mesh only when there
        /// is no centre line. ClippingBox and CalculateBoundingBox return this same box.
        /// </summary>
        public override Rhino.Geometry.BoundingBox Boundingbox
        {
            get 
            {
                Curve cl = null;
                cl = getCentLine();
                if (!(cl is null))
                    return cl.GetBoundingBox(false);
                Mesh m = getMesh();
                if(!(m is null))
                    return m.GetBoundingBox(false);
                return BoundingBox.Empty;
            }
        }
        /// <summary>
        /// Resetting mInit makes the next getMesh or getCentLine rebuild both copies from the
        /// beam's current geometry.
        /// </summary>
        public override void ClearCaches()
        {
            mMeshRep = null;
            mCentLineRep = null;
            mInit = false;
        }
        public override bool IsGeometryLoaded { get { return true; } }
        public override bool IsReferencedGeometry { get { return false; } }
        public override Guid ReferenceID
        {
            get{ return Guid.Empty; }
            set {}
        }

        public override bool CastFrom(object source)
        {
            GH_Curve crv = new GH_Curve();
            if (GH_Convert.ToGHCurve(source, GH_Conversion.Both, ref crv))
            { }
            return false;
        }
        /// <summary>
        /// Branches are tried in order, and each asks whether T can hold a listed type. A broad T
        /// such as object therefore takes the first branch with data, here the centre line wrapped
        /// as GH_Curve.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_curve))
            {
                Curve c = getCentLine();
                if(!(c is null))
                {
                    object o = new GH_Curve(c);
                    target = (T)o;
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_curve))
            {
                Curve c = getCentLine();
                if(!(c is null))
                {
                    object o = c;
                    target = (T)o;
                    return true;
                }
            }
            // The curve branches above work from the cache. Every branch below reads Value
            // directly, so a missing beam ends the cast here.
            if (Value is null)
            {
                target = default(T);
                return false;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_brep))
            {
                Brep c = Value.GetBrep(true);
                if(!(c is null))
                {
                    object o = c;
                    target = (T)o;
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_brep))
            {
                Brep c = Value.GetBrep(true);
                if (!(c is null))
                {
                    object o = new GH_Brep(c);
                    target = (T)o;
                    return true;
                }
            }
            // Succeeds only when the beam is also a StructObj; otherwise the later branches are
            // tried.
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_guid))
            {
                StructObj so = Value as StructObj;
                if(!(so is null))
                {
                    object o = so.Guid;
                    target = (T)o;
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_int))
            {
                object o = new GH_Integer(Value.ID);
                target = (T)o;
                return true;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_int32))
            {
                object o = Value.ID;
                target = (T)o;
                return true;
            }
            // Unlike the preview path, these mesh branches hand out Value.MeshRep itself rather
            // than the cached copy.
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_mesh))
            {
                object o = new Grasshopper.Kernel.Types.GH_Mesh(Value.MeshRep);
                target = (T)o;
                return true;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_mesh))
            {
                object o = Value.MeshRep;
                target = (T)o;
                return true;
            }
            // The origin is multiplied by GGRhino.mScaleToCAD while the X and Y axes are kept.
            // With factor s, an origin at (1, 2, 0) becomes (s, 2s, 0).
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_plane))
            {
                Plane p = Value.OrientationPlane();
                object o = new GH_Plane(new Plane(p.Origin * GGRhino.GGRhino.mScaleToCAD, p.XAxis, p.YAxis));
                target = (T)o;
                return true;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_plane))
            {
                Plane p = Value.OrientationPlane();
                object o = new Plane(p.Origin * GGRhino.GGRhino.mScaleToCAD, p.XAxis, p.YAxis);
                target = (T)o;
                return true;
            }
            
            target = default(T);
            return false;
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_Beam(this);
        }
        public override bool IsValid
        { get { return !(Value is null); } }
        public override string TypeDescription
        { get { return "Structural Beam"; } }
        public override string TypeName
        { get { return "Beam"; } }
        /// <summary>
        /// Writes a ReferenceData chunk holding the beam's text only when valid, and returns true
        /// in both cases.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            if (IsValid)
            {
                GH_IWriter csectionChunk = writer.CreateChunk("ReferenceData");
                csectionChunk.SetString("Beam", Value.ToString());
            }
            return true;
        }
        /// <summary>
        /// Baking goes through ggGHUtil.bakeElement with the document and the beam; the attributes
        /// argument is not passed on.
        /// </summary>
        public bool BakeGeometry(Rhino.RhinoDoc rhinoDoc, ObjectAttributes att, out Guid obj_guid)
        {
            if (IsValid)
            {
                obj_guid = ggGHUtil.bakeElement(rhinoDoc, Value);
                return true;
            }
            else
            {
                obj_guid = Guid.Empty;
                return false;
            }
        }
        public BoundingBox ClippingBox
        {
            get { return Boundingbox; }
        }
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            Mesh m = getMesh();
            if (!(m is null))
                args.Pipeline.DrawMeshShaded(m, args.Material);
        }
        /// <summary>
        /// Draws the mesh edges when a mesh exists. Only without a mesh are the centre line and the
        /// mProfile curve drawn, each when not null.
        /// </summary>
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            Mesh m = getMesh();
            if (!(m is null))
                args.Pipeline.DrawMeshWires(m, args.Color, args.Thickness);
            else
            {
                Curve c = getCentLine();
                if (!(c is null))
                    args.Pipeline.DrawCurve(c, args.Color, args.Thickness);
                if (!(mProfile is null))
                    args.Pipeline.DrawCurve(mProfile, args.Color, args.Thickness);
            }
        }
        public override string ToString()
        {
            return IsValid ? Value.ToString() : "Invalid Beam";
        }
    }
}
