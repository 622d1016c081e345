/*
 * Wraps a structural finite element as Grasshopper geometric data so it can be previewed,
 * measured, cast to a mesh and baked. The constructor copies the element's face mesh into
 * mCentLine, and the bounding boxes, clipping box, shaded and wire drawing, and mesh casts all
 * read that copy rather than the element. ClearCaches rebuilds the copy from the element.
 * Transform and Morph hand back the same instance, and baking goes through ggGHUtil.bakeFE with
 * the element itself.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using System;
using ZenviNia.Ifc;
using Rhino.Geometry;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.DocObjects;

namespace ZenviNia.GH.Structure
{
    internal class GH_SFiniteElement : GH_GeometricGoo<ZenviNia.Structure.Elements.IStructFiniteElement>, IGH_BakeAwareData, IGH_PreviewData
    {


        /// <summary>
        /// Copy of the element's face mesh; null when the element or its face is null, and then
        /// drawing does nothing and the boxes are empty.
        /// </summary>
        internal Mesh mCentLine;
        internal GH_SFiniteElement()
        {
        }
        internal GH_SFiniteElement(ZenviNia.Structure.Elements.IStructFiniteElement area) : base(area)
        {
            if (Value != null)
            {
                Mesh m = Value.Face;
                if (m != null)
                {
                    // The duplicate, not the element's own Face object, is what this wrapper
                    // draws, measures and casts.
                    mCentLine = m.DuplicateMesh();
                }
            }
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if (mCentLine != null)
            {
                // Transforms a fresh copy, so asking for a transformed box leaves mCentLine
                // untouched.
                Mesh m = mCentLine.DuplicateMesh();
                m.Transform(xform);
                return m.GetBoundingBox(false);
            }
            else
                return BoundingBox.Empty;
        }
        /// <summary>
        /// Returns this same instance, so a morph changes neither the element nor the cached mesh.
        /// </summary>
        public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
        {
            return this;
        }
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            // Builds a new wrapper around the same element, so only the face mesh is copied again.
            return new GH_SFiniteElement(Value);
        }

        public BoundingBox CalculateBoundingBox()
        {
            return Boundingbox;
        }
        /// <summary>
        /// Like Morph, the transform is dropped and the geometry stays where it was.
        /// </summary>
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
                else
                    return BoundingBox.Empty;
            }
        }

        public override void ClearCaches()
        {
            // The element is kept and its face mesh is copied again.
            mCentLine = Value?.Face?.DuplicateMesh();
        }

        public override bool IsGeometryLoaded
        {
            get { return true; }
        }
        public override bool IsReferencedGeometry
        {
            get { return false; }
        }
        public override Guid ReferenceID
        {
            get
            {
                return Guid.Empty;
            }

            set
            {
            }
        }

        public override bool CastFrom(object source)
        {
            return false;
        }

        public override bool CastTo<T>(ref T target)
        {
            // This check runs first, so a target of type object also receives a GH_Mesh, because
            // every type is assignable to object.
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_mesh))
            {
                object dum = new GH_Mesh(mCentLine);
                target = (T)dum;
                return true;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_mesh))
            {
                // Hands out the cached mesh itself, not a copy, so edits by the receiver show up
                // in this wrapper's preview.
                object dum = mCentLine;
                target = (T)dum;
                return true;
            }
            
            // Any other target type is set to its default and the cast reports failure.
            target = default(T);
            return false;
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_SFiniteElement(Value);
        }

        public override bool IsValid
        {
            // Validity rests on the element alone; an element whose face is null still counts as
            // valid but draws nothing.
            get { return Value != null; }
        }
        public override string TypeDescription
        {
            get
            {
                return "Structural Area";
            }
        }
        public override string TypeName
        {
            get
            {
                return "StructArea";
            }
        }
        public bool BakeGeometry(Rhino.RhinoDoc rhinoDoc, ObjectAttributes att, out Guid obj_guid)
        {
            if (IsValid)
            {
                // Bakes from the element rather than mCentLine, and the att attributes are not
                // passed on.
                obj_guid = ggGHUtil.bakeFE(rhinoDoc, Value);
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
            get
            {
                return Boundingbox;
            }
        }
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            if (mCentLine != null)
                args.Pipeline.DrawMeshShaded(mCentLine, args.Material);
        }
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (mCentLine != null)
                args.Pipeline.DrawMeshWires(mCentLine, args.Color, args.Thickness);
        }
        public override string ToString()
        {
            return IsValid ? Value.ToString() : "Invalid Area";
        }
    }
}
