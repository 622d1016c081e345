/*
 * Models a solid circular section defined by a single diameter and turns it into derived
 * constants, cross-section geometry, display meshes and profile data for IFC, the Autodesk schema
 * and Robot. computeAttributes only fills constants that are still zero, so values set elsewhere
 * survive. The scaling and extrapolation methods each return a fresh unnamed instance built from
 * the diameter alone. The geometry and mesh builders both centre the circle at the origin in the
 * YZ plane.
 */
using Rhino.Collections;
using Rhino.Geometry;

using System;
using System.Collections.Generic;
using Rhino;
using ZenviNia.Ifc;
using RobotOM;
using Autodesk.SMX.Core.Schema;
using ggBasic = ZenviNia.Structure.ggBasicMethod;
using ZenviNia.IfcUtilities;
using ZenviNia.Licensing;
using ZenviNia.Utilities;

namespace ZenviNia.Structure.Props
{
    public class StructCircProperties : StructBaseProperties
    {
        /// <summary>
        /// This is the only shape dimension; getDepth and getWidth both return it.
        /// </summary>
        internal double BackingDiameter;
        public double Diameter { get { return BackingDiameter; } }
        public StructCircProperties() { }
        internal StructCircProperties(StructCircProperties p) : base(p)
        {
            BackingDiameter = p.BackingDiameter;
        }
        /// <summary>
        /// Compute Section Attributes.
        /// </summary>
        public override void computeAttributes()
        {
            double t = A;
            if (t == 0)
                A = Math.PI * Math.Pow(BackingDiameter, 2) / 4;
            if (Iyy == 0)
                Iyy = Izz = Math.PI * Math.Pow(BackingDiameter, 4) / 64;
            if (TorsionConstant == 0)
                TorsionConstant = Math.PI * Math.Pow(BackingDiameter, 4) / 32;
            // Runs after A has been filled in, so the shear area is a fixed fraction of the real
            // area.
            if (Asy == 0)
                Asy = 0.85714 * A;
            if (Asz == 0)
                Asz = Asy;
        }
        public StructCircProperties(string name, double Diameter) : base(name)
        {
            BackingDiameter = Diameter;
        }

        /// <summary>
        /// Interpolates the diameter linearly: scale 0 returns this diameter and scale 1 returns
        /// sect2's. Example: D=100, D2=200, scale 0.5 gives 150. The cast throws if sect2 is not a
        /// StructCircProperties.
        /// </summary>
        public override StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
        {
            StructCircProperties a = (StructCircProperties)sect2;
            return new StructCircProperties("", BackingDiameter + (a.BackingDiameter - BackingDiameter) * scale);
        }
        public override StructBaseProperties extrapSect2d(double scale)
        {
            return new StructCircProperties("", BackingDiameter * scale);
        }
        public override StructBaseProperties scale(double scale)
        {
            return new StructCircProperties("", BackingDiameter * scale);
        }

        internal override bool TryMatch(StructBaseProperties other, double tol)
        {
            // A section with a different type returns false; with the same type and a close
            // diameter, the base comparison decides.
            StructCircProperties o = other as StructCircProperties;
            if (o != null)
            {
                if (Math.Abs(BackingDiameter - o.BackingDiameter) < tol)
                    return base.TryMatch(other, tol);
            }
            return false;
        }
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
        {
            // These three points lie at radius D/2 from the origin, in the YZ plane, so they
            // define the circle through them.
            Circle crv = new Circle(new Point3d(0, -BackingDiameter / 2, 0), new Point3d(0, BackingDiameter / 2, 0), new Point3d(0, 0, BackingDiameter / 2));
            List<Curve> curves = new List<Curve>();
            curves.Add(new ArcCurve(crv));
            mGeom = calcXSectFromCurve(curves, null, forceSecCentroid, tol);
        }
        internal override bool TryBuildMeshes(double numPerimeterDivisions, ref Mesh xsectMesh, ref Mesh xsectMeshHatch, ref Mesh xsectMeshNoHatch, ref Mesh xsectMeshNoHatchNoFill)
        {
            List<Point3d> pulPts = new List<Point3d>(4);
            // The eight points sit at 45° steps around the circle, starting at the top. Example:
            // D=100 gives d=50 and d2≈35.36.
            double d = BackingDiameter / 2;
            double d2 = d * Math.Cos(Math.PI / 4);
            pulPts.Add(new Point3d(0, 0, d));
            pulPts.Add(new Point3d(0, d2, d2));
            pulPts.Add(new Point3d(0, d, 0));
            pulPts.Add(new Point3d(0, d2, -d2));
            pulPts.Add(new Point3d(0, 0, -d));
            pulPts.Add(new Point3d(0, -d2, -d2));
            pulPts.Add(new Point3d(0, -d, 0));
            pulPts.Add(new Point3d(0, -d2, d2));
            // Each face index refers to a point in pulPts; the line indices join the points in
            // order and close back from 7 to 0.
            List<int> pulTri = new List<int>() { 0, 1, 7, 7, 7, 1, 2, 6, 6, 2, 3, 5, 5, 3, 4, 4 };
            List<int> pulLines = new List<int>() { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 0 };
            StructSectMesh rm = new StructSectMesh(pulPts, pulTri, pulLines);
            xsectMesh = GeomXsect.createMeshFromSubD(rm, numPerimeterDivisions);
            // Reuses the same points and outline with an empty face-index list for the hatch mesh.
            rm = new StructSectMesh(pulPts, new List<int>(), pulLines);
            xsectMeshHatch = GeomXsect.createMeshFromSubD(rm, numPerimeterDivisions);
            // The no-hatch meshes are duplicates, so callers get separate mesh objects rather than
            // shared ones.
            xsectMeshNoHatch = xsectMesh.DuplicateMesh();
            xsectMeshNoHatchNoFill = xsectMeshHatch.DuplicateMesh();
            return true;
        }
        public override string ToString()
        {
            // Catalogue sections show their name; others show the diameter in ggBasic.ni format.
            if (mIsCatalogue)
                return mName;
            return "D=" + BackingDiameter.ToString(ggBasic.ni);
        }
        internal override IfcProfileDef CreateIfcProfile(DatabaseIfc db, string name, double scale, List<int> ids)
        {
            // IFC wants a radius, so the scaled diameter is halved. The new profile's StepId is
            // added to ids for the caller.
            IfcCircleProfileDef profile = new IfcCircleProfileDef(db, name, Diameter / 2 * scale);
            ids.Add(profile.StepId);
            return profile;
        }

        public override double getDepth()
        {
            return BackingDiameter;
        }
        public override double getWidth()
        {
            return BackingDiameter;
        }
        internal override void ApplyToSectionParam(SectionParam sectParam, double scale)
        {
            // The base values are applied first, and the circular type and scaled diameter are
            // then set on top.
            base.ApplyToSectionParam(sectParam, scale);
            sectParam.SectionType = SectionType.CIRC;
            sectParam.Dimensions.d = Diameter * scale;
        }

        internal override bool SetRobotSectionValue(RobotBarSectionData barSection, int barType, double scale)
        {
            // Passes the scaled diameter as the width and sets the height to 0.
            RobotBarSectionNonstdData rsNonStd = barSection.CreateNonstd(barType) as RobotBarSectionNonstdData;
            rsNonStd.SetValue(IRobotBarSectionNonstdDataValue.I_BSNSE_WIDTH, Diameter * scale);
            rsNonStd.SetValue(IRobotBarSectionNonstdDataValue.I_BSNSE_HEIGHT, 0);
            return true;
        }
        internal override void ResetRobotSectionData(RobotBarSectionData barSection)
        {
            barSection.Type = IRobotBarSectionType.I_BST_NONSTD_USER;
            barSection.ShapeType = IRobotBarSectionShapeType.I_BSST_USER_CIRC_FILLED;
        }
    }
}
