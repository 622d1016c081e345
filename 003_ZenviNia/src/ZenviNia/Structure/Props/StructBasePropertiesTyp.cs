/*
 * Holds the rectangular-envelope section types: a base that adds a breadth and a depth, and a
 * subclass that also adds web and flange thicknesses. Depth and breadth live in the inherited
 * mHeight and mWidth fields, and the copy constructors carry them across. TryMatch compares these
 * stored values within a tolerance, with the subclass adding its own checks before deferring to
 * the base comparison.
 */
using Rhino.Geometry;

using System;
using ggBasic = ZenviNia.Structure.ggBasicMethod;
using ZenviNia.Utilities;
namespace ZenviNia.Structure.Props
{
    public class StructBasePropertiesTyp : StructBaseProperties
    {
        /// <summary>
        /// Breadth of the section.
        /// </summary>
        public double Width { get { return mWidth; } }
        /// <summary>
        /// Depth of the section.
        /// </summary>
        public double Depth { get { return mHeight; } }

        public StructBasePropertiesTyp(string name) : base(name)
        {        }
        public StructBasePropertiesTyp(StructBasePropertiesTyp p) : base(p)
        { 
            mHeight = p.mHeight;
            mWidth = p.mWidth;
        }
        /// <summary>
        /// The depth argument goes into mHeight and the breadth into mWidth; the section constants
        /// go straight to the base constructor.
        /// </summary>
        internal StructBasePropertiesTyp(string name, double depth, double breadth, double a, double j, double iyy, double izz, double asy, double asz) : base(name, a, j, iyy, izz, asy, asz)
        {
            mHeight = depth;
            mWidth = breadth;
        }
        /// <summary>
        /// Checks only breadth and depth, so any StructBaseProperties whose two values are within
        /// tol matches, whatever its concrete type; both differences must be strictly below tol, so
        /// a tol of zero never matches.
        /// </summary>
        internal override bool TryMatch(StructBaseProperties other, double tol)
        {
            return Math.Abs(mWidth - other.mWidth) < tol && Math.Abs(mHeight - other.mHeight) < tol;
        }


    }
    public class StructBasePropertiesTypPerim : StructBasePropertiesTyp
    {
        internal double BackingWebThickness, BackingFlangeThickness;
        /// <summary>
        /// Flange Thickness
        /// </summary>
        public double FlangeThickness { get { return BackingFlangeThickness; } }
        /// <summary>
        /// Web Thickness
        /// </summary>
        public double WebThickness { get { return BackingWebThickness; } }
        public StructBasePropertiesTypPerim(string name) : base(name)
        {         }
        public StructBasePropertiesTypPerim(StructBasePropertiesTypPerim p) : base(p)
        {
            BackingWebThickness = p.BackingWebThickness;
            BackingFlangeThickness = p.BackingFlangeThickness;
        }
        internal override bool TryMatch(StructBaseProperties other, double tol)
        {
            StructBasePropertiesTypPerim a = other as StructBasePropertiesTypPerim;
            // The type test comes first, and && stops there, so a non-perimeter section returns
            // false before its fields are read; otherwise both thicknesses and then the base
            // breadth/depth must agree.
            return a != null && Math.Abs(BackingWebThickness - a.BackingWebThickness) < tol && Math.Abs(BackingFlangeThickness - a.BackingFlangeThickness) < tol && base.TryMatch(other, tol);
        }
    }
}
/// <summary>
/// Declared outside the namespace, so it sits in the global namespace.
/// </summary>
internal class SectionOutline
{
    internal double OutlineWidth, OutlineDepth;
    internal double[] OutlinePoints;
}
