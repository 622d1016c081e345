/*
 * Wraps structural section properties as previewable Grasshopper geometry and wraps section
 * property objects so they can be passed as integers. When a profile wrapper is built from
 * properties, it computes a face brep, a render mesh from that brep and an outline curve once, at
 * the document tolerance, and keeps them in public fields. Bounding boxes, casts and viewport
 * drawing all read those cached fields, preferring the brep and falling back to the curve. The
 * section property wrapper answers an exact request for its own type with itself and otherwise
 * defers to the base object cast. Its IConvertible members expose the object's ID as a number.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Intersect;
using Rhino.NodeInCode;
using GH_IO.Serialization;
using ZenviNia.Structure;
using ZenviNia.Engineering;
using ZenviNia.Ifc;
using ZenviNia.Structure.Props;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// The value is the section description, and the cached geometry drives what Grasshopper
    /// previews and what casts can return.
    /// </summary>
    public class GH_StructProfileShape : GH_GeometricGoo<StructBaseProperties>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Outline at the mid cardinal point; used for wires and curve casts when no brep exists.
        /// </summary>
        public Curve mCurve = null;
        /// <summary>
        /// Face brep; when present it takes priority for bounding boxes, wires and casts.
        /// </summary>
        public Brep mBrep = null;
        /// <summary>
        /// First mesh built from mBrep; it is the only thing drawn shaded.
        /// </summary>
        public Mesh mMesh = null;
        public GH_StructProfileShape()
        {
        }
        /// <summary>
        /// Builds all cached geometry up front, so later calls never depend on the active document.
        /// </summary>
        public GH_StructProfileShape(StructBaseProperties v)
            : base(v)
        {
            // Falls back to 0.0001 when no Rhino document is open; otherwise the model's absolute
            // tolerance is used for both face and outline.
            double tol = 0.0001;
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc != null)
                tol = doc.ModelAbsoluteTolerance;
            if(v != null)
            {
                mBrep = v.Face(tol, IfcCardinalPointReference.MID, true);
                if (mBrep != null)
                    mMesh = Mesh.CreateFromBrep(mBrep, MeshingParameters.Minimal)[0];
                // The outline is computed whether or not a face was produced, so a failed face can
                // still leave a curve to preview.
                mCurve = v.Profile(tol, IfcCardinalPointReference.MID, true);
            }
        }
        /// <summary>
        /// Builds the copy from the source's Value, so the face, mesh and outline are computed
        /// again rather than shared.
        /// </summary>
        public GH_StructProfileShape(GH_StructProfileShape v)
            : this(v.Value)
        {
        }
        /// <summary>
        /// Tries the brep first, then the curve; with neither it returns BoundingBox.Unset.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if(mBrep != null)
            {
                // An invalid transform skips transformation and returns the untransformed box of
                // the stored brep without asking for an accurate box.
                if (!xform.IsValid)
                    return mBrep.GetBoundingBox(false);
                // Transforms a duplicate, so the cached brep keeps its original position.
                Brep brep = mBrep.DuplicateBrep();
                brep.Transform(xform);
                return brep.GetBoundingBox(true);
            }
            else if(mCurve != null)
            {
                if(!xform.IsValid)
                    return mCurve.GetBoundingBox(false);
                // Same pattern as the brep branch: the cached curve stays untouched.
                Curve c = mCurve.DuplicateCurve();
                c.Transform(xform);
                return c.GetBoundingBox(true);
            }
            return BoundingBox.Unset;
        }
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_StructProfileShape(this);
        }
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            return null;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
        {
            return null;
        }
        public override bool LoadGeometry()
        {
            return false;
        }
        public override bool LoadGeometry(Rhino.RhinoDoc doc)
        {
            return false;
        }
        public BoundingBox CalculateBoundingBox()
        {
            return Boundingbox;
        }
        public override BoundingBox Boundingbox
        {
            get
            {
                // Passes the identity transform, which is valid, so this always takes the
                // duplicate-and-transform path with an accurate box.
                return GetBoundingBox(Rhino.Geometry.Transform.Identity);
            }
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
            get { return Guid.Empty; }
            set { }
        }

        public override bool CastFrom(object source)
        {
            return false;
        }
        /// <summary>
        /// Overrides the base cast, so a call through the base class reaches this method and can
        /// return the face or outline.
        /// </summary>
        public override bool CastTo<Q>(ref Q target)
        {
            // The brep branches come first, so a target type that accepts both a brep and a curve
            // form receives the brep whenever one exists.
            if(mBrep != null)
            {
                if (typeof(Q).IsAssignableFrom(GH_TypeLib.t_gh_brep))
                {
                    // Each successful cast hands out a duplicate, so the receiver can alter it
                    // without changing the cached geometry.
                    object o = new GH_Brep(mBrep.DuplicateBrep());
                    target = (Q)o;
                    return true;
                }
                else if (typeof(Q).IsAssignableFrom(GH_TypeLib.t_rc_brep))
                {
                    object o = mBrep.DuplicateBrep();
                    target = (Q)o;
                    return true;
                }
            }
            // Reached when there is no brep or the requested type takes no brep form; the curve is
            // then offered as GH_Curve or a Rhino curve.
            if (mCurve != null)
            {
                if (typeof(Q).IsAssignableFrom(GH_TypeLib.t_gh_curve))
                {
                    object o = new GH_Curve(mCurve.DuplicateCurve());
                    target = (Q)o;
                    return true;
                }
                else if (typeof(Q).IsAssignableFrom(GH_TypeLib.t_rc_curve))
                {
                    object o = mCurve.DuplicateCurve();
                    target = (Q)o;
                    return true;
                }
            }
            target = default(Q);
            return false;
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_StructProfileShape(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// Both names use Value.ToString and omit it when Value is null.
        /// </summary>
        public override String TypeDescription { get => "GH_StructProfile" + Value?.ToString(); }

        public override string TypeName { get => "GH_StructProfile" + Value?.ToString(); }

        public override bool Read(GH_IReader reader)
        {
            return true;
        }

        public override bool Write(GH_IWriter writer)
        {
            return true;
        }
        public virtual bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            return false;
        }
        
        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }

        /// <summary>
        /// The clipping box is the same identity-transformed box as Boundingbox, so it covers the
        /// brep when present, else the curve.
        /// </summary>
        BoundingBox IGH_PreviewData.ClippingBox => Boundingbox;

        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            if (mMesh != null)
                args.Pipeline.DrawMeshShaded(mMesh, args.Material);
        }

        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Wires come from the brep edges when a face exists; the outline curve is drawn only
            // when there is no brep.
            if (mBrep != null)
                args.Pipeline.DrawBrepWires(mBrep, args.Color);
            else if (mCurve != null)
                args.Pipeline.DrawCurve(mCurve, args.Color);
        }

        /// <summary>
        /// Gets section properties from any wrapper: a profile wrapper gives its Value directly,
        /// and any other value is turned into text and parsed.
        /// </summary>
        public static StructBaseProperties convert(IGH_Goo goo)
        {
            GH_StructProfileShape gs = goo as GH_StructProfileShape;
            if (gs != null)
                return gs.Value;
            string s = goo.ToString();
            return StructBaseProperties.Parse(s);
        }
    }

    /// <summary>
    /// Section property wrapper built on the structural object wrapper, whose Value holds the
    /// section property object.
    /// </summary>
    class GH_StructPropSec : GH_StructProp, IConvertible
    {
        internal GH_StructPropSec(ZenviNia.Structure.Props.StructPropSec p) : base(p)
        {
        }
        public GH_StructPropSec()
        {
            Value = null;
        }
        /// <summary>
        /// The copy holds the same Value object as the source.
        /// </summary>
        internal GH_StructPropSec(GH_StructPropSec r)
        {
            Value = r.Value;
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructPropSec(this);
        }

        public override String TypeDescription { get => "Structural Section Property"; }
        public override string TypeName { get => "StructPropSec"; }

        public override bool Write(GH_IWriter writer)
        {
            // Stores the text form under the SectionProp key of a ReferenceData chunk; Read is
            // inherited from the object wrapper.
            GH_IWriter chunk = writer.CreateChunk("ReferenceData");
            chunk.SetString("SectionProp", ToString());
            return true;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            target = default(Q);
            // Only an exact match with this class returns this instance itself; any other type,
            // including the cable and tendon subclasses, goes to the base cast, which offers the
            // ID as an integer.
            if (typeof(Q) == typeof(GH_StructPropSec))
            {
                object o = this;
                target = (Q)o;
                return true;
            }
            return base.CastTo<Q>(ref target);
            
        }

        /// <summary>
        /// Reports Int32, which matches the integer conversions below that return Value.ID.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.Int32;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            return false;
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return 0;
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            return 'a';
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            return DateTime.Now;
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return Value.ID;
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            // In an unchecked context an ID outside the short range wraps around, e.g. 70000
            // becomes 4464.
            return (short)Value.ID;
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return Value.ID;
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return Value.ID;
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
    }
    /// <summary>
    /// Adds no members; the distinct type only sets cable sections apart from other section
    /// wrappers.
    /// </summary>
    class GH_StructPropSecCable : GH_StructPropSec
    {
        internal GH_StructPropSecCable(StructPropSec sp)
            : base(sp)
        {
        }
    }
    /// <summary>
    /// Adds no members; the distinct type only sets tendon sections apart from other section
    /// wrappers.
    /// </summary>
    class GH_StructPropSecTendon : GH_StructPropSec
    {
        internal GH_StructPropSecTendon(StructPropSec sp)
            : base(sp)
        {
        }
    }
}
