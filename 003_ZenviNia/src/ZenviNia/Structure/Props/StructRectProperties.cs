/*
 * Models a solid rectangle with depth in mHeight and breadth in mWidth, and derives from it the
 * section constants, geometry, meshes and export data. computeAttributes fills area, both second
 * moments and a torsion constant only where they are still zero; it leaves the shear areas alone.
 * Extrapolation and scaling each return a new unnamed rectangle. Geometry is centred at the origin
 * in the YZ plane, with width along Y and height along Z.
 */
using System.Collections.Generic;
using System;
using ZenviNia.Ifc;
using Autodesk.SMX.Core.Schema;
using Rhino.Geometry;
using RobotOM;
using ggBasic = ZenviNia.Structure.ggBasicMethod;
using ZenviNia.IfcUtilities;
using ZenviNia.Utilities;

namespace ZenviNia.Structure.Props
{
    public class StructRectProperties : StructBasePropertiesTyp
    {
        /// <summary>
        /// The default instance is an unnamed 1 × 1 rectangle.
        /// </summary>
        public StructRectProperties() : this("", 1,1) { }
        /// <summary>
        /// Depth and width are copied by the base copy constructor.
        /// </summary>
        internal StructRectProperties(StructRectProperties p) : base(p) { }
        /// <summary>
        /// Compute section property attributes.
        /// </summary>
        public override void computeAttributes()
        {
            double d = A;
            if (d == 0)
                A = mHeight * mWidth;
            if (Iyy == 0)
                Iyy = mWidth * Math.Pow(mHeight, 3) / 12;
            if (Izz == 0)
                Izz = mHeight * Math.Pow(mWidth, 3) / 12;
            if (TorsionConstant == 0)
            {
                // The torsion term depends on which side is shorter, so min and max are taken
                // first. Example: min=100, max=200 gives a bracket ≈0.2289 and
                // TorsionConstant≈2e8×0.2289≈4.578e7. Equal zero sides would divide by zero.
                double min = Math.Min(mHeight, mWidth), max = Math.Max(mHeight, mWidth);
                TorsionConstant = max * Math.Pow(min, 3) * (1.0 / 3.0 - 0.21 * min / max * (1 - Math.Pow(min, 4) / (12 * Math.Pow(max, 4))));
            }
        }
        public StructRectProperties(string name, double depth, double width) : base(name)
        {
            mHeight = depth;
            mWidth = width;
        }

        /// <summary>
        /// Interpolates depth and width separately, with scale 0 returning this section and scale 1
        /// returning sect2. The cast throws if sect2 is not a rectangle.
        /// </summary>
        public override StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
        {
            StructRectProperties rect = (StructRectProperties)sect2;
            double d = mHeight + (rect.mHeight - mHeight) * scale, b = mWidth + (rect.mWidth - mWidth) * scale;
            return new StructRectProperties("", d, b);
        }
        public override StructBaseProperties extrapSect2d(double scale)
        {
            return new StructRectProperties("", mHeight * scale, mWidth * scale);
        }
        public override StructBaseProperties scale(double scale)
        {
            return new StructRectProperties("", mHeight * scale, mWidth * scale);
        }
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
        {
            // The fifth point repeats the first so that the polyline is closed.
            List<Point3d> pulPts = new List<Point3d>(5)
            {
                new Point3d(0, -mWidth / 2, -mHeight / 2),
                new Point3d(0, -mWidth / 2, mHeight / 2),
                new Point3d(0, mWidth / 2, mHeight / 2),
                new Point3d(0, mWidth / 2, -mHeight / 2),
                new Point3d(0, -mWidth / 2, -mHeight / 2)
            };
            List<Curve> curves = new List<Curve>
            {
                new PolylineCurve(pulPts)
            };
            mGeom = calcXSectFromCurve(curves, null, forceSecCentroid, tol);
        }
        internal override bool TryBuildMeshes(double numPerimeterDivisions, ref Mesh xsectMesh, ref Mesh xsectMeshHatch, ref Mesh xsectMeshNoHatch, ref Mesh xsectMeshNoHatchNoFill)
        {
            // Here the four corners have no repeated point; the line list closes the loop with 3→0
            // instead.
            List<Point3d> pulPts = new List<Point3d>(4)
            {
                new Point3d(0, -mWidth / 2, mHeight / 2),
                new Point3d(0, mWidth / 2, mHeight / 2),
                new Point3d(0, mWidth / 2, -mHeight / 2),
                new Point3d(0, -mWidth / 2, -mHeight / 2)
            };
            List<int> pulTri = new List<int>() { 0, 1, 2, 3 };
            List<int> pulLines = new List<int>() { 0, 1, 1, 2, 2, 3, 3, 0 };
            StructSectMesh rm = new StructSectMesh(pulPts, pulTri, pulLines);
            xsectMesh = GeomXsect.createMeshFromSubD(rm, numPerimeterDivisions);
            // Same corners and outline but an empty face-index list, for the hatch mesh.
            rm = new StructSectMesh(pulPts, new List<int>(), pulLines);
            xsectMeshHatch = GeomXsect.createMeshFromSubD(rm, numPerimeterDivisions);
            xsectMeshNoHatch = xsectMesh.DuplicateMesh();
            xsectMeshNoHatchNoFill = xsectMeshHatch.DuplicateMesh();
            return true;
        }
        public override string ToString()
        {
            // Catalogue sections show their name; others show depth then width.
            if (mIsCatalogue)
                return mName;
            return "D=" + mHeight.ToString(ggBasic.ni) + ", B=" + mWidth.ToString(ggBasic.ni);
        }
        internal override IfcProfileDef CreateIfcProfile(DatabaseIfc db, string name, double scale, List<int> ids)
        {
            // IfcRectangleProfileDef takes the X dimension (width) before the Y dimension (depth),
            // both scaled.
            return new IfcRectangleProfileDef(db, name, mWidth * scale, mHeight * scale);
        }
        /// <summary>
        /// This check does not call the base comparison: only depth and width must fall strictly
        /// within tol.
        /// </summary>
        internal override bool TryMatch(StructBaseProperties other, double tol)
        {
            StructRectProperties a = other as StructRectProperties;
            if (a != null)
            {
                // A rectangle-typed object that is also a StructRHSProperties is rejected even
                // when its dimensions match.
                if (other is StructRHSProperties)
                    return false;
                return Math.Abs(mHeight - a.Depth) < tol && Math.Abs(mWidth - a.Width) < tol;
            }
            return false;
        }

        internal override void ApplyToSectionParam(Autodesk.SMX.Core.Schema.SectionParam sectParam, double scale)
        {
            // The base values are set first; the rectangle type and the scaled b and h then
            // override them.
            base.ApplyToSectionParam(sectParam, scale);
            sectParam.SectionType = SectionType.RECT;
            sectParam.Dimensions.b = mWidth * scale;//Width
            sectParam.Dimensions.h = mHeight * scale;//Height
        }

        internal override bool SetRobotSectionValue(RobotBarSectionData barSection, int barType, double scale)
        {
            // The scaled width and height are written into the non-standard data created for this
            // bar type.
            RobotBarSectionNonstdData rsNonStd = barSection.CreateNonstd((int)barType) as RobotBarSectionNonstdData;
            rsNonStd.SetValue(IRobotBarSectionNonstdDataValue.I_BSNSE_WIDTH, mWidth * scale);
            rsNonStd.SetValue(IRobotBarSectionNonstdDataValue.I_BSNSE_HEIGHT, mHeight * scale);
            return true;
        }

        internal override void ResetRobotSectionData(RobotBarSectionData barSection)
        {
            // The type and shape chosen here must agree with the width and height values that
            // SetRobotSectionValue writes.
            barSection.Type = IRobotBarSectionType.I_BST_NONSTD_STD;
            barSection.ShapeType = IRobotBarSectionShapeType.I_BSST_RECT_NONSTD;
        }
    }
}
