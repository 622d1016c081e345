/*
 * Models a doubly symmetric I-section from overall depth, flange width, web and flange thicknesses
 * and a root fillet radius. Its geometry is drawn in the plane x = 0, with y across the width and
 * z along the depth, both centred on the section. computeAttributes fills in only the section
 * properties still at zero, so values read from a catalogue array are kept. The same dimensions
 * are used to build outline curves, preview meshes, and the IFC, SMX and Robot section
 * descriptions. The scaling and interpolation methods return new unnamed instances and leave this
 * one unchanged.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using ZenviNia.Ifc;
using Autodesk.SMX.Core.Schema;
using RobotOM;
namespace ZenviNia.Structure.Props
{
    public class StructIProperties : StructBasePropertiesTypPerim
    {
        /// <summary>
        /// Root fillet radius. The geometry and mesh builders treat NaN as zero.
        /// </summary>
        internal double rootRadius;
        /// <summary>
        /// Fixed at zero, so rounded flange tips are never modelled.
        /// </summary>
        public double FlangeEdgeRadius { get { return 0; } }
        public double RootRadius { get { return rootRadius; } }
        internal StructPropSec.TYPE SectionType = StructPropSec.TYPE.WELDED;
        public StructIProperties() : base("") { }
        public StructIProperties(StructIProperties p) : base(p)
        {
            rootRadius = p.rootRadius;
        }
        /// <summary>
        /// Each property is computed only while it is zero, so values supplied through the dims
        /// constructor take precedence. The formulas use the plate dimensions; only the area
        /// accounts for the root fillets.
        /// </summary>
        public override void computeAttributes()
        {
            // Two flanges plus the web between them, plus the extra material of four fillets, each
            // r²(1 − π/4). For b=100, tf=10, tw=6, h=200, r=0: 2000 + 6·180 = 3080.
            if (A == 0)
                A = 2 * mWidth * BackingFlangeThickness + BackingWebThickness * (mHeight - 2 * BackingFlangeThickness) + 4 * (Math.Pow(RootRadius, 2) * (1 - 0.25 * Math.PI));
            // The full b×h rectangle minus the two voids beside the web, each (b − tw) wide in
            // total and (h − 2tf) high. With the numbers above: (100·200³ − 94·180³)/12 ≈ 2.098e7.
            if (Iyy == 0)
                Iyy = (mWidth * Math.Pow(mHeight, 3) - (mWidth - BackingWebThickness) * Math.Pow(mHeight - 2 * BackingFlangeThickness, 3)) / 12;
            // Both flanges bend about the web axis, plus the thin web strip. The fillets are
            // ignored.
            if (Izz == 0)
                Izz = (2 * BackingFlangeThickness * Math.Pow(mWidth, 3) + (mHeight - 2 * BackingFlangeThickness) * Math.Pow(BackingWebThickness, 3)) / 12;
            // Thin-walled open-section sum of length·t³/3. The web length is taken as h − tf, the
            // distance between the flange midlines.
            if (TorsionConstant == 0)
                TorsionConstant = (2 * mWidth * Math.Pow(BackingFlangeThickness, 3) + (mHeight - BackingFlangeThickness) * Math.Pow(BackingWebThickness, 3)) / 3;
            // A fixed factor times the web area measured between the flange midlines.
            if (Asz == 0)
                Asz = 0.8616666666666667 * BackingWebThickness * (mHeight - BackingFlangeThickness);
            // Five sixths of the combined area of both flanges.
            if (Asy == 0)
                Asy = (5.0 / 6.0) * BackingFlangeThickness * 2 * mWidth;
        }
        public StructIProperties(string name, double depth, double width, double webThick, double FlangeThick, double rootRadius) : base(name)
        {
            mHeight = depth;
            mWidth = width;
            BackingWebThickness = webThick;
            BackingFlangeThickness = FlangeThick;
            this.rootRadius = rootRadius;
        }
        /// <summary>
        /// The array order is weight, depth, width, web thickness, flange thickness, root radius.
        /// Any array longer than six must supply all nineteen entries, or the reads below index
        /// past its end.
        /// </summary>
        public StructIProperties(string name, double[] dims) : base(name)
        {
            weight = dims[0];
            mHeight = dims[1];
            mWidth = dims[2];
            BackingWebThickness = dims[3];
            BackingFlangeThickness = dims[4];
            rootRadius = dims[5];
            if (dims.Length > 6)
            {
                A = dims[6];
                Iyy = dims[7];
                Welyy = dims[8];
                Wplyy = dims[9];
                RadiusGyrationY = dims[10];
                ShearAreaVz = dims[11];
                Izz = dims[12];
                Welzz = dims[13];
                PlasticSectionModulusZ = dims[14];
                RadiusGyrationZ = dims[15];
                ShearCoefficient = dims[16];
                TorsionConstant = dims[17];
                WarpingConstant = dims[18];
            }
        }

        /// <summary>
        /// Interpolates depth and width linearly between this section and sect2. A scale of 0 gives
        /// this section and 1 gives sect2; for example, depths 200 and 300 at 0.5 give 250.
        /// Thicknesses and radius come from this section, and sect2 must be an StructIProperties or
        /// the cast throws.
        /// </summary>
        public override StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
        {
            StructIProperties ip = (StructIProperties)sect2;
            double dt = mHeight + (ip.mHeight - mHeight) * scale;
            double wd = mWidth + (ip.mWidth - mWidth) * scale;
            return new StructIProperties("", dt, wd, BackingWebThickness, BackingFlangeThickness, rootRadius);
        }

        /// <summary>
        /// Scales only the overall depth and width. The plate thicknesses and radius stay as they
        /// are.
        /// </summary>
        public override StructBaseProperties extrapSect2d(double scale)
        {
            return new StructIProperties("", mHeight * scale, mWidth * scale, BackingWebThickness, BackingFlangeThickness, rootRadius);
        }
        /// <summary>
        /// Unlike extrapSect2d, this multiplies every dimension, including the fillet radius, by
        /// the same factor.
        /// </summary>
        public override StructBaseProperties scale(double scale)
        {
            return new StructIProperties("", mHeight * scale, mWidth * scale, BackingWebThickness * scale, BackingFlangeThickness * scale, rootRadius * scale);
        }
        /// <summary>
        /// Holds the extents along the depth: the outer faces at ±h/2 and the inner flange faces at
        /// ±(h/2 − tf). For h=200 and tf=10 this gives 100, −100 and {90, −90}.
        /// </summary>
        override internal SectionOutline CreateProfileGeometry()
        {
            SectionOutline ret = new SectionOutline();
            ret.OutlineWidth = mHeight / 2;
            ret.OutlineDepth = -mHeight / 2;
            ret.OutlinePoints = new double[] { mHeight / 2 - BackingFlangeThickness, -mHeight / 2 + BackingFlangeThickness };
            return ret;
        }
        /// <summary>
        /// Holds the matching extents across the width: the flange tips at ±b/2 and the web faces
        /// at ±tw/2.
        /// </summary>
        override internal SectionOutline computeSecCentroidW()
        {
            SectionOutline ret = new SectionOutline();
            ret.OutlineWidth = mWidth / 2;
            ret.OutlineDepth = -mWidth / 2;
            ret.OutlinePoints = new double[] { BackingWebThickness / 2, -BackingWebThickness / 2 };
            return ret;
        }
        /// <summary>
        /// Traces one closed outline. It starts on the right web face just above the bottom fillet,
        /// runs up the web, out and around the top flange, down the left web face, around the
        /// bottom flange, and back to the start. Each fillet is a three-point arc whose middle
        /// point is offset by rad·Constants2.ahh in both y and z. When rad is 0 the arcs are
        /// skipped and the straight segments meet at sharp corners.
        /// </summary>
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
        {
            Point3d pt1, ptMid, pt2;
            ArcCurve arc;
            PolyCurve plc = new PolyCurve();
            double rad = double.IsNaN(rootRadius) ? 0 : rootRadius;
            pt1 = new Point3d(0, BackingWebThickness / 2, -mHeight / 2 + BackingFlangeThickness + rad);
            Point3d ptL = new Point3d(0, BackingWebThickness / 2, mHeight / 2 - BackingFlangeThickness - rad);
            LineCurve lc = new LineCurve(pt1, ptL);
            plc.Append(lc);
            if (rad > 0)
            {
                ptMid = new Point3d(0, BackingWebThickness / 2 + rad * Constants2.ahh, mHeight / 2 - BackingFlangeThickness - rad * Constants2.ahh);
                Arc a1 = new Arc(ptL, ptMid, new Point3d(0, BackingWebThickness / 2 + rad, mHeight / 2 - BackingFlangeThickness));
                arc = new ArcCurve(a1);
                plc.Append(arc);
                pt2 = new Point3d(0, BackingWebThickness / 2 + rad, mHeight / 2 - BackingFlangeThickness);
            }
            else
                pt2 = ptL;
            plc.Append(new LineCurve(pt2, new Point3d(0, mWidth / 2, mHeight / 2 - BackingFlangeThickness)));
            pt1 = new Point3d(0, mWidth / 2, mHeight / 2 - BackingFlangeThickness);
            plc.Append(new LineCurve(pt1, new Point3d(0, mWidth / 2, mHeight / 2)));
            plc.Append(new LineCurve(new Point3d(0, mWidth / 2, mHeight / 2), new Point3d(0, -mWidth / 2, mHeight / 2)));
            plc.Append(new LineCurve(new Point3d(0, -mWidth / 2, mHeight / 2), new Point3d(0, -mWidth / 2, mHeight / 2 - BackingFlangeThickness)));
            pt1 = new Point3d(0, -mWidth / 2, mHeight / 2 - BackingFlangeThickness);
            ptL = new Point3d(0, -BackingWebThickness / 2 - rad, mHeight / 2 - BackingFlangeThickness);
            plc.Append(new LineCurve(pt1, ptL));
            if (rad > 0)
            {
                ptMid = new Point3d(0, -BackingWebThickness / 2 - rad * Constants2.ahh, mHeight / 2 - BackingFlangeThickness - rad * Constants2.ahh);
                arc = new ArcCurve(new Arc(ptL, ptMid, new Point3d(0, -BackingWebThickness / 2, mHeight / 2 - BackingFlangeThickness - rad)));
                plc.Append(arc);
                pt1 = new Point3d(0, -BackingWebThickness / 2, mHeight / 2 - BackingFlangeThickness - rad);
            }
            else
                pt1 = ptL;
            plc.Append(new LineCurve(pt1, new Point3d(0, -BackingWebThickness / 2, -mHeight / 2 + BackingFlangeThickness + rad)));
            if (rad > 0)
            {
                ptL = new Point3d(0, -BackingWebThickness / 2, -mHeight / 2 + BackingFlangeThickness + rad);
                ptMid = new Point3d(0, -BackingWebThickness / 2 - rad * Constants2.ahh, -mHeight / 2 + BackingFlangeThickness + rad * Constants2.ahh);
                arc = new ArcCurve(new Arc(ptL, ptMid, new Point3d(0, -BackingWebThickness / 2 - rad, -mHeight / 2 + BackingFlangeThickness)));
                plc.Append(arc);
                pt1 = new Point3d(0, -BackingWebThickness / 2 - rad, -mHeight / 2 + BackingFlangeThickness);
            }
            else
                pt1 = new Point3d(0, -BackingWebThickness / 2, -mHeight / 2 + BackingFlangeThickness + rad);
            plc.Append(new LineCurve(pt1, new Point3d(0, -mWidth / 2, -mHeight / 2 + BackingFlangeThickness)));
            plc.Append(new LineCurve(new Point3d(0, -mWidth / 2, -mHeight / 2 + BackingFlangeThickness), new Point3d(0, -mWidth / 2, -mHeight / 2)));
            plc.Append(new LineCurve(new Point3d(0, -mWidth / 2, -mHeight / 2), new Point3d(0, mWidth / 2, -mHeight / 2)));
            plc.Append(new LineCurve(new Point3d(0, mWidth / 2, -mHeight / 2), new Point3d(0, mWidth / 2, -mHeight / 2 + BackingFlangeThickness)));
            pt1 = new Point3d(0, mWidth / 2, -mHeight / 2 + BackingFlangeThickness);
            pt2 = new Point3d(0, BackingWebThickness / 2 + rad, -mHeight / 2 + BackingFlangeThickness);
            plc.Append(new LineCurve(pt1, pt2));
            if (rad > 0)
            {
                ptMid = new Point3d(0, BackingWebThickness / 2 + rad * Constants2.ahh, -mHeight / 2 + BackingFlangeThickness + rad * Constants2.ahh);
                ArcCurve arc1 = new ArcCurve(new Arc(pt2, ptMid, new Point3d(0, BackingWebThickness / 2, -mHeight / 2 + BackingFlangeThickness + rad)));
                plc.Append(arc1);
            }

            // A second outline follows the same corners in the same order but replaces each fillet
            // with a straight chord. It is passed alongside the curved outline to
            // calcXSectFromCurve.
            List<Curve> list = new List<Curve>(new Curve[] { plc });
            Polyline pl = new Polyline();
            pl.Add(new Point3d(0, BackingWebThickness / 2, -mHeight / 2 + BackingFlangeThickness + rad));
            pl.Add(new Point3d(0, BackingWebThickness / 2, mHeight / 2 - BackingFlangeThickness - rad));
            if (rad > 0)
                pl.Add(new Point3d(0, BackingWebThickness / 2 + rad, mHeight / 2 - BackingFlangeThickness));
            pl.Add(new Point3d(0, mWidth / 2, mHeight / 2 - BackingFlangeThickness));
            pl.Add(new Point3d(0, mWidth / 2, mHeight / 2));
            pl.Add(new Point3d(0, -mWidth / 2, mHeight / 2));
            pl.Add(new Point3d(0, -mWidth / 2, mHeight / 2 - BackingFlangeThickness));
            pl.Add(new Point3d(0, -BackingWebThickness / 2 - rad, mHeight / 2 - BackingFlangeThickness));
            if (rad > 0)
                pl.Add(new Point3d(0, -BackingWebThickness / 2, mHeight / 2 - BackingFlangeThickness - rad));
            pl.Add(new Point3d(0, -BackingWebThickness / 2, -mHeight / 2 + BackingFlangeThickness + rad));
            if (rad > 0)
                pl.Add(new Point3d(0, -BackingWebThickness / 2 - rad, -mHeight / 2 + BackingFlangeThickness));
            pl.Add(new Point3d(0, -mWidth / 2, -mHeight / 2 + BackingFlangeThickness));
            pl.Add(new Point3d(0, -mWidth / 2, -mHeight / 2));
            pl.Add(new Point3d(0, mWidth / 2, -mHeight / 2));
            pl.Add(new Point3d(0, mWidth / 2, -mHeight / 2 + BackingFlangeThickness));
            pl.Add(new Point3d(0, BackingWebThickness / 2 + rad, -mHeight / 2 + BackingFlangeThickness));
            if (rad > 0)
                pl.Add(new Point3d(0, BackingWebThickness / 2, -mHeight / 2 + BackingFlangeThickness + rad));
            mGeom = calcXSectFromCurve(list, new List<Curve>(new Curve[] { new PolylineCurve(pl) }), forceSecCentroid, tol);
        }
        /// <summary>
        /// Builds meshes from straight-edged outlines. The fillets become chamfers between their
        /// end points. Here tf is the z height of the inner flange face, not the flange thickness.
        /// The method returns true in both branches.
        /// </summary>
        internal override bool TryBuildMeshes(double scale, ref Mesh metal, ref Mesh metalWeb, ref Mesh metalFlange, ref Mesh solid)
        {
            double wd = mWidth / 2.0;
            double dt = mHeight / 2.0;
            double sd = BackingWebThickness / 2;
            double tf = mHeight / 2 - BackingFlangeThickness;
            List<Point3d> pt = new List<Point3d>(12);
            pt.Add(new Point3d(0, -wd, dt));
            pt.Add(new Point3d(0, wd, dt));
            pt.Add(new Point3d(0, wd, tf));
            pt.Add(new Point3d(0, sd, tf));
            pt.Add(new Point3d(0, sd, -tf));
            pt.Add(new Point3d(0, wd, -tf));
            pt.Add(new Point3d(0, wd, -dt));
            pt.Add(new Point3d(0, -wd, -dt));
            pt.Add(new Point3d(0, -wd, -tf));
            pt.Add(new Point3d(0, -sd, -tf));
            pt.Add(new Point3d(0, -sd, tf));
            pt.Add(new Point3d(0, -wd, tf));
            // Groups of four give the top flange (0,1,2,11), the web (10,3,4,9) and the bottom
            // flange (8,5,6,7).
            List<int> vert = new List<int> { 0, 1, 2, 11, 10, 3, 4, 9, 8, 5, 6, 7 };
            // Consecutive index pairs form the twelve perimeter edges, closing from 11 back to 0.
            List<int> ind = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 0 });
            metalFlange = GeomXsect.daj(new StructSectMesh(pt, vert, ind), scale);
            // The same outline with no faces, so only the perimeter is meshed.
            solid = GeomXsect.daj(new StructSectMesh(pt, new List<int>(), ind), scale);
            double rad = double.IsNaN(rootRadius) ? 0 : rootRadius;
            // Without fillets the sharp-cornered meshes already describe the whole section, so
            // they are copied.
            if (rad == 0)
            {
                metalWeb = solid.DuplicateMesh();
                metal = metalFlange.DuplicateMesh();
                return true;
            }
            // Sixteen points move each web–flange corner to the two ends of its fillet.
            pt = new List<Point3d>(16);
            pt.Add(new Point3d(0, -wd, dt));
            pt.Add(new Point3d(0, wd, dt));
            pt.Add(new Point3d(0, wd, tf));
            pt.Add(new Point3d(0, sd + rad, tf));
            pt.Add(new Point3d(0, sd, tf - rad));
            pt.Add(new Point3d(0, sd, -tf + rad));
            pt.Add(new Point3d(0, sd + rad, -tf));
            pt.Add(new Point3d(0, wd, -tf));
            pt.Add(new Point3d(0, wd, -dt));
            pt.Add(new Point3d(0, -wd, -dt));
            pt.Add(new Point3d(0, -wd, -tf));
            pt.Add(new Point3d(0, -(sd + rad), -tf));
            pt.Add(new Point3d(0, -sd, -tf + rad));
            pt.Add(new Point3d(0, -sd, tf - rad));
            pt.Add(new Point3d(0, -(sd + rad), tf));
            pt.Add(new Point3d(0, -wd, tf));
            // The list roles swap here: ind now holds the faces and vert holds the edges. Each is
            // still passed in the same constructor position as before. Five quads cover the top
            // flange, the two web–flange transitions, the web and the bottom flange.
            ind = new List<int>(new int[] { 0, 1, 2, 15, 14, 3, 4, 13, 13, 4, 5, 12, 12, 5, 6, 11, 10, 7, 8, 9 });
            vert = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13, 14, 14, 15, 15, 0 });
            metal = GeomXsect.daj(new StructSectMesh(pt, ind, vert), scale);
            metalWeb = GeomXsect.daj(new StructSectMesh(pt, new List<int>(), vert), scale);
            return true;
        }
        /// <summary>
        /// A catalogue section shows its name. Any other section lists depth, width, web thickness
        /// and flange thickness, joined by strings taken from StringTable.
        /// </summary>
        public override string ToString()
        {
            if (mIsCatalogue)
                return mName;
            return StringTable.qtp(22420) + mHeight.ToString(ggBasic.ni) + StringTable.qtp(22057) + mWidth.ToString(ggBasic.ni) + StringTable.qtp(22057) + BackingWebThickness.ToString(ggBasic.ni) + StringTable.qtp(22057) + BackingFlangeThickness.ToString(ggBasic.ni);
        }
        override internal IfcProfileDef CreateIfcProfile(DatabaseIfc m, string nm, double scale, List<int> stps)
        {
            // The IFC constructor takes the width before the depth.
            IfcIShapeProfileDef ret = new IfcIShapeProfileDef(m, nm, mWidth * scale, mHeight * scale, BackingWebThickness * scale, BackingFlangeThickness * scale);
            // The step id is recorded before structDetails, so stps holds this profile ahead of anything structDetails
            // adds.
            stps.Add(ret.StepId);
            // The threshold leaves FilletRadius unset for zero or tiny radii. A NaN radius also
            // fails the comparison and is skipped.
            if (RootRadius > 0.000001)
                ret.FilletRadius = RootRadius * scale;
            if (FlangeEdgeRadius > 0.000001)
                ret.FlangeEdgeRadius = FlangeEdgeRadius * scale;
            return structDetails(ret, scale, stps);
        }
        /// <summary>
        /// h is sent as the clear web height, depth minus both flanges, not the overall depth. For
        /// a depth of 200 with 10 mm flanges, that is 180·inchScale.
        /// </summary>
        override internal void ApplyToSectionParam(SectionParam sp, double inchScale)
        {
            base.ApplyToSectionParam(sp, inchScale);
            sp.SectionType = Autodesk.SMX.Core.Schema.SectionType.I_SECTION;
            sp.Dimensions.b = Width * inchScale;
            sp.Dimensions.h = (Depth - 2 * FlangeThickness) * inchScale;
            sp.Dimensions.tw = WebThickness * inchScale;
            sp.Dimensions.tf = FlangeThickness * inchScale;
        }
        override internal bool SetRobotSectionValue(RobotBarSectionData bsd, int shapeType, double inchScale)
        {
            // Uses the same clear-height convention as ApplyToSectionParam for the Robot I-section
            // values.
            RobotBarSectionNonstdData bsnsd = bsd.CreateNonstd(shapeType);
            bsnsd.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_I_B, Width * inchScale);
            bsnsd.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_I_H, (Depth - 2 * FlangeThickness) * inchScale);
            bsnsd.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_I_TW, WebThickness * inchScale);
            bsnsd.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_I_TF, FlangeThickness * inchScale);
            return true;
        }
        override internal void ResetRobotSectionData(RobotBarSectionData bsd)
        {
            bsd.Type = IRobotBarSectionType.I_BST_NS_I;
            bsd.ShapeType = IRobotBarSectionShapeType.I_BSST_USER_I_BISYM;
        }
    }
}
