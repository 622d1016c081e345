/*
 * Shows a building storey in Grasshopper as a plane. The storey's plane is copied into mCentLine
 * when the wrapper is built, and both plane casts and both preview passes use that copy. The
 * wrapper reports empty bounds and ignores transforms and morphs. Baking adds a square plane
 * surface to the Rhino document.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Rhino.DocObjects;
using ZenviNia.Structure;
using ZenviNia.GGRhino;
using ZenviNia.Utilities;
namespace ZenviNia.GH.Structure
{
    internal class GH_Storey : GH_GeometricGoo<BuildingStory>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Copy of the storey plane taken at construction, so later changes to the storey's plane
        /// are not seen here. The parameterless constructor leaves it at its default.
        /// </summary>
        internal Plane mCentLine;
        internal GH_Storey()
        {
            Value = new BuildingStory();
        }
        internal GH_Storey(BuildingStory storey): base(storey)
        {
            if(!(Value is null))
            {
                Plane p = Value.getPlane();
                mCentLine = new Plane(p);
            }
        }
        /// <summary>
        /// Bounds are always empty, so ClippingBox and CalculateBoundingBox are empty too, whatever
        /// the plane.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return BoundingBox.Empty;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
        { return this; }
        /// <summary>
        /// Builds a new wrapper around the same storey, which reads its plane again into a new
        /// mCentLine.
        /// </summary>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Storey(this.Value);
        }
        public BoundingBox CalculateBoundingBox()
        { return Boundingbox; }
        public override IGH_GeometricGoo Transform(Transform xform)
        { return this; }
        public override bool LoadGeometry()
        { return false; }
        public override bool LoadGeometry(Rhino.RhinoDoc doc)
        { return false; }
        public override Rhino.Geometry.BoundingBox Boundingbox
        {
            get { return BoundingBox.Empty; }
        }
        /// <summary>
        /// Clears Value itself, so IsValid turns false and ToString reports an invalid storey,
        /// while mCentLine keeps the last plane.
        /// </summary>
        public override void ClearCaches()
        {
            Value = null;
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
            return false;
        }
        /// <summary>
        /// Both plane casts use mCentLine and do not check Value.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_plane))
            {
                object o = new GH_Plane(mCentLine);
                target = (T)o;
                return true;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_plane))
            {
                object o = mCentLine;
                target = (T)o;
                return true;
            }
            target = default(T);
            return false;
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_Storey(this.Value);
        }
        public override bool IsValid
        { get { return !(Value is null); } }
        public override string TypeDescription
        { get { return "Story"; } }
        public override string TypeName
        { get { return "Story"; } }

        /// <summary>
        /// Creates a surface spanning 0 to 500 in both plane directions. It is built from the
        /// storey's current plane, not from mCentLine, and the attributes are not used.
        /// </summary>
        public bool BakeGeometry(Rhino.RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            if (IsValid)
            {
                Plane p = Value.getPlane();
                PlaneSurface ps = new PlaneSurface(p, new Interval(0, 500), new Interval(0, 500));
                obj_guid = doc.Objects.Add(ps);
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
            GH_Plane.DrawPlane(args.Pipeline, mCentLine);
        }
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            GH_Plane.DrawPlane(args.Pipeline, mCentLine);
        }
        public override string ToString()
        {
            return IsValid ? Value.ToString() : "Invalid Storey";
        }
    }
}
