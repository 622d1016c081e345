/*
 * Models two steel cross-sections for a structural model: a welded box (two flanges and two webs
 * set apart by a gap) and a circular hollow tube. Each builds its outline in the Y-Z plane at X =
 * 0 for section geometry, builds render meshes from point and index lists, writes an IFC profile,
 * and fills SMX section parameters and Robot non-standard section data. The box computes its
 * outline polylines once in xsectPolylines and shares them between section geometry and IFC
 * export. The tube fills in missing section constants from diameter and wall thickness, but only
 * where they are still zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Input.Custom;
using ZenviNia.Ifc;
namespace ZenviNia.Structure.Props
{
	public class StructWeldedBox : StructRHSProperties
	{
		/// <summary>
		/// Clear distance between the inner faces of the two webs; the section code puts each web
		/// between WebGap / 2 and WebGap / 2 + tw from the centre line.
		/// </summary>
		internal double WebGap;
		public StructWeldedBox(string name, double depth, double widthFlange, double gapWebs, double thickWeb, double thickFlange)
			: base(name, depth, widthFlange, thickWeb, thickFlange)
		{
			WebGap = gapWebs;
		}
		public override string ToString()
		{
			// Joins a prefix with height, width, web gap, tw and tf in that order, all formatted
			// with ggBasic.ni and split by the same separator.
			return StringTable.qtp(20287) + mHeight.ToString(ggBasic.ni) + StringTable.qtp(20450) + mWidth.ToString(ggBasic.ni)
				 + StringTable.qtp(20450) + WebGap.ToString(ggBasic.ni) + StringTable.qtp(20450) + tw.ToString(ggBasic.ni) + StringTable.qtp(20450) + tf.ToString(ggBasic.ni);
		}
		/// <summary>
		/// Returns two closed polylines: [0] is the outer contour and [1] is the void between the
		/// webs. Example: width 300, height 500, gap 100, tw 10, tf 20 gives dx 150, dy 250,
		/// dyInner 60, yOuter 230, xInner 50.
		/// </summary>
		Polyline[] xsectPolylines()
		{
			double dx = mWidth / 2;
			double dy = mHeight / 2;
			double dyInner = WebGap / 2 + tw;
			double yOuter = mHeight / 2 - tf;
			double xInner = WebGap / 2;
			List<Point3d> pts = new List<Point3d>();
			// The contour starts at the top-left corner and runs along the top flange. It steps in
			// to the outer web faces at ±dyInner and crosses the bottom flange, then repeats the
			// first point so the polyline closes.
			pts.Add(new Point3d(0, -dx, dy));
			pts.Add(new Point3d(0, dx, dy));
			pts.Add(new Point3d(0, dx, yOuter));
			pts.Add(new Point3d(0, dyInner, yOuter));
			pts.Add(new Point3d(0, dyInner, -yOuter));
			pts.Add(new Point3d(0, dx, -yOuter));
			pts.Add(new Point3d(0, dx, -dy));
			pts.Add(new Point3d(0, -dx, -dy));
			pts.Add(new Point3d(0, -dx, -yOuter));
			pts.Add(new Point3d(0, -dyInner, -yOuter));
			pts.Add(new Point3d(0, -dyInner, yOuter));
			pts.Add(new Point3d(0, -dx, yOuter));
			pts.Add(new Point3d(0, -dx, dy));
			Polyline ply1 = new Polyline(pts);
			pts = new List<Point3d>();
			// The void is a rectangle bounded by the inner web faces (±xInner) and the inner
			// flange faces (±yOuter), closed by repeating its first corner.
			pts.Add(new Point3d(0, -xInner, yOuter));
			pts.Add(new Point3d(0, xInner, yOuter));
			pts.Add(new Point3d(0, xInner, -yOuter));
			pts.Add(new Point3d(0, -xInner, -yOuter));
			pts.Add(new Point3d(0, -xInner, yOuter));
			Polyline ply2 = new Polyline(pts);
			return new Polyline[] { ply1, ply2 };
		}
		protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
		{
			Polyline[] plys = xsectPolylines();
			// The lists hold separate PolylineCurve instances built from the same polylines, so
			// calcXSectFromCurve gets the contour and the void as both its centroid curves and its
			// outer curves.
			List<Curve> lnsCOG = new List<Curve>(new Curve[] { new PolylineCurve(plys[0]), new PolylineCurve(plys[1]) });
			List<Curve> outer = new List<Curve>(new Curve[] { new PolylineCurve(plys[0]), new PolylineCurve(plys[1]) });
			mGeom = calcXSectFromCurve(lnsCOG, outer, forceSecCentroid, tol);
		}
		/// <summary>
		/// Uses the same corner values as xsectPolylines without the closing point. The solid
		/// meshes use only the 12 outline points, while msh and msh2 add the four void corners as
		/// indices 12 to 15.
		/// </summary>
		internal override bool TryBuildMeshes(double lengthFactor, ref Mesh msh, ref Mesh msh2, ref Mesh mshSolid, ref Mesh mshSolid2)
		{
			double dx = mWidth / 2;
			double dy = mHeight / 2;
			double dyInner = WebGap / 2 + tw;
			double yOuter = mHeight / 2 - tf;
			double xInner = WebGap / 2;
			List<int> qm = new List<int>();
			List<int> qm2 = new List<int>();

			List<Point3d> pts = new List<Point3d>(8);
			pts.Add(new Point3d(0, -dx, dy));
			pts.Add(new Point3d(0, dx, dy));
			pts.Add(new Point3d(0, dx, yOuter));
			pts.Add(new Point3d(0, dyInner, yOuter));
			pts.Add(new Point3d(0, dyInner, -yOuter));
			pts.Add(new Point3d(0, dx, -yOuter));
			pts.Add(new Point3d(0, dx, -dy));
			pts.Add(new Point3d(0, -dx, -dy));
			pts.Add(new Point3d(0, -dx, -yOuter));
			pts.Add(new Point3d(0, -dyInner, -yOuter));
			pts.Add(new Point3d(0, -dyInner, yOuter));
			pts.Add(new Point3d(0, -dx, yOuter));
			// Taken four at a time, these indices cover the top flange (0,1,2,11), the whole web
			// zone including the gap (3,4,9,10) and the bottom flange (5,6,7,8). qm2 lists the 12
			// outline edges as index pairs, closing 11 back to 0.
			qm = new List<int>(new int[] { 0, 1, 2, 11, 3, 4, 9, 10, 5, 6, 7, 8 });
			qm2 = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 0 });

			StructSectMesh smsh = new StructSectMesh(pts, qm, qm2);
			mshSolid = GeomXsect.adjustSectMesh(smsh, lengthFactor);
			// With an empty first index list, this mesh is built from the outline edge pairs
			// alone.
			smsh = new StructSectMesh(pts, new List<int>(), qm2);
			mshSolid2 = GeomXsect.adjustSectMesh(smsh, lengthFactor);
			pts.Add(new Point3d(0, -xInner, yOuter));
			pts.Add(new Point3d(0, xInner, yOuter));
			pts.Add(new Point3d(0, xInner, -yOuter));
			pts.Add(new Point3d(0, -xInner, -yOuter));
			// This set replaces the single web-zone group with two web groups (3,4,14,13 and
			// 9,10,12,15), so the gap between the webs is left open. The edge pairs still follow
			// only the outer 12 points.
			qm = new List<int>(new int[] { 0, 1, 2, 11, 3, 4, 14, 13, 9, 10, 12, 15, 5, 6, 7, 8 });
			qm2 = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 0 });
			smsh = new StructSectMesh(pts, qm, qm2);
			msh = GeomXsect.adjustSectMesh(smsh, lengthFactor);
			smsh = new StructSectMesh(pts, new List<int>(), qm2);
			msh2 = GeomXsect.adjustSectMesh(smsh, lengthFactor);
			return true;
		}
		internal override IfcProfileDef CreateIfcProfile(DatabaseIfc m, string name, double scale, List<int> steps)
		{
			Polyline[] plys = xsectPolylines();
			Polyline ply = plys[0];
			// Remaps the section points from the Y-Z plane into X-Y so the IFC profile is
			// two-dimensional. Polyline is a reference type, so transforming ply changes the array
			// element passed to IfcPolyline below.
			Transform plane = Transform.ChangeBasis(Plane.WorldXY, Plane.WorldYZ);
			ply.Transform(plane);
			ply = plys[1];
			plane = Transform.ChangeBasis(Plane.WorldXY, Plane.WorldYZ);
			ply.Transform(plane);
			IfcPolyline ipl = new IfcPolyline(m, plys[0]);
			// Step ids are appended in creation order: outer contour, void, then the profile that
			// references both.
			steps.Add(ipl.StepId);
			IfcPolyline ipl2 = new IfcPolyline(m, plys[1]);
			steps.Add(ipl2.StepId);
			IfcArbitraryProfileDefWithVoids profile = new IfcArbitraryProfileDefWithVoids(name, ipl, ipl2);
			steps.Add(profile.StepId);
			return profile;
		}

		internal override void ApplyToSectionParam(Autodesk.SMX.Core.Schema.SectionParam sp, double scale)
		{
			base.ApplyToSectionParam(sp, scale);
			sp.SectionType = Autodesk.SMX.Core.Schema.SectionType.WeldedBox;
			// Height is written as h less twice tf. Example: h 500, tf 20, scale 0.001 gives 0.46.
			sp.Dimensions.h = (h - 2 * tf) * scale;
			sp.Dimensions.b = b * scale;
			sp.Dimensions.b1 = WebGap * scale;
			sp.Dimensions.tw = dbb * scale;
			sp.Dimensions.tf = dbc * scale;
		}
		internal override bool SetRobotSectionValue(RobotOM.RobotBarSectionData sd, int ListAddress, double lengthFactor)
		{
			RobotOM.RobotBarSectionNonstdData nstd = sd.CreateNonstd(ListAddress);
			// Same values and height reduction as ApplyToSectionParam, scaled by lengthFactor,
			// written to the non-standard entry created at ListAddress.
			nstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNONSTD_VALUE_HEIGHT, (h - (2 * tf)) * lengthFactor);
			nstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNONSTD_VALUE_WIDTH, b * lengthFactor);
			nstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNONSTD_VALUE_GAP, WebGap * lengthFactor);
			nstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNONSTD_VALUE_TW, dbb * lengthFactor);
			nstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNONSTD_VALUE_TF, dbc * lengthFactor);
			return true;
		}
		internal override void ResetRobotSectionData(RobotOM.RobotBarSectionData sd)
		{
			sd.Type = RobotOM.IRobotBarSectionType.I_BST_NONSTD_STEEL;
			sd.ShapeType = RobotOM.IRobotBarSectionShapeType.I_BSST_QUAD_BOX_WELDED_QUAD_N;
		}
	}
	public class StructCHSProperties : StructCircProperties
	{
		internal double WallThickness;
		public double Thickness { get { return WallThickness; } }
		internal StructCHSProperties(StructCHSProperties clone)
			: base(clone)
		{
			WallThickness = clone.WallThickness;
		}
		public override void computeAttributes()
		{
			// Each constant is derived only when still zero. Example: BackingDiameter 0.1,
			// WallThickness 0.005 gives A ≈ 0.001492, Iyy = Izz ≈ 1.688e-6, TorsionConstant ≈
			// 3.367e-6 and Asy = Asz ≈ 7.46e-4.
			if (A == 0)
				A = Math.PI * (Math.Pow(BackingDiameter, 2) - Math.Pow(BackingDiameter - (2 * WallThickness), 2)) / 4;
			// If only one of Iyy or Izz is zero, both are overwritten with the same tube value.
			if (Iyy == 0 || Izz == 0)
				Iyy = Izz = Math.PI * (Math.Pow(BackingDiameter, 4) - Math.Pow(BackingDiameter - (2 * WallThickness), 4)) / 64;
			if (TorsionConstant == 0)
				TorsionConstant = Math.PI * Math.Pow((BackingDiameter - WallThickness), 3) * WallThickness / 4;
			if (Asy == 0 || Asz == 0)
				Asy = Asz = 1d / 2 * A;
		}
		public StructCHSProperties()
		{

		}
		public StructCHSProperties(string name, double diam, double thickness)
			: base(name, diam)
		{
			WallThickness = thickness;
		}
		public static StructCHSProperties TryParse(string str)
		{
			// Skips the first three characters and expects exactly two numbers parsed with
			// ggBasic.niDOT, each divided by 1000; "114.3" and "6.3" become 0.1143 and 0.0063. A
			// string shorter than three characters makes Substring throw instead of returning
			// null.
			string[] ss = str.Substring(3, str.Length - 3).Split(StringTable.qtp(20454).ToCharArray());
			if (ss.Length == 2 && double.TryParse(ss[0], System.Globalization.NumberStyles.Any, ggBasic.niDOT, out double d) && double.TryParse(ss[1], System.Globalization.NumberStyles.Any, ggBasic.niDOT, out double t))
				return new StructCHSProperties(str, d / 1000, t / 1000);
			return null;
		}
		/// <summary>
		/// dims needs at least six entries in the order diameter, wall thickness, A, Iyy, Izz,
		/// torsion constant.
		/// </summary>
		public StructCHSProperties(string name, double[] dims)
		{
			mName = name;
			BackingDiameter = dims[0];
			WallThickness = dims[1];
			A = dims[2];
			Iyy = dims[3];
			Izz = dims[4];
			TorsionConstant = dims[5];
		}

		public override StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
		{
			// Interpolates the diameter linearly and keeps this wall thickness; diameters 0.1 and
			// 0.2 with scale 0.5 give 0.15. A sect2 of another type makes the cast throw.
			StructCHSProperties clhs = (StructCHSProperties)sect2;
			double d = BackingDiameter + (clhs.BackingDiameter - BackingDiameter) * scale;
			return new StructCHSProperties("", d, WallThickness);
		}
		public override StructBaseProperties extrapSect2d(double scale)
		{
			// Scales only the diameter, unlike scale below, which scales the wall thickness too.
			return new StructCHSProperties("", BackingDiameter * scale, WallThickness);
		}
		public override StructBaseProperties scale(double scale)
		{
			return new StructCHSProperties("", BackingDiameter * scale, WallThickness * scale);
		}
		protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
		{
			Circle c = new Circle(new Point3d(0, -BackingDiameter / 2, 0), new Point3d(0, BackingDiameter / 2, 0), new Point3d(0, 0, BackingDiameter / 2));
			ArcCurve crv = new ArcCurve(c);
			// An inner circle is added only for a positive wall thickness with simple profiles
			// off; otherwise the section is the full disc.
			if (WallThickness > 0 && !StructureModel.Settings.optSimpleProfiles)
			{
				c = new Circle(new Point3d(0, -BackingDiameter / 2 + WallThickness, 0), new Point3d(0, BackingDiameter / 2 - WallThickness, 0), new Point3d(0, 0, BackingDiameter / 2 - WallThickness));
				Curve c2 = new ArcCurve(c);
				List<Curve> lnsCOG = new List<Curve>(new Curve[] { crv, c2 });
				mGeom = calcXSectFromCurve(lnsCOG, null, forceSecCentroid, tol);
			}
			else
			{
				List<Curve> lnsCOG = new List<Curve>(new Curve[] { crv });
				mGeom = calcXSectFromCurve(lnsCOG, null, forceSecCentroid, tol);
			}
		}
		internal override bool TryBuildMeshes(double lengthFactor, ref Mesh msh, ref Mesh msh2, ref Mesh mshSolid, ref Mesh mshSolid2)
		{
			// Approximates each circle by an octagon at 45° steps, with diagonal points at d·cos
			// 45°. For diameter 0.1 and thickness 0.005 the outer points use 0.05 and 0.0354, the
			// inner ones 0.045 and 0.0318.
			List<Point3d> pts = new List<Point3d>(4);
			double r = BackingDiameter / 2;
			double d = r;
			double dy = d * Math.Cos(Math.PI / 4);
			List<int> qm = new List<int>();
			List<int> qm2 = new List<int>();
			pts.Add(new Point3d(0, 0, d));
			pts.Add(new Point3d(0, dy, dy));
			pts.Add(new Point3d(0, d, 0));
			pts.Add(new Point3d(0, dy, -dy));
			pts.Add(new Point3d(0, 0, -d));
			pts.Add(new Point3d(0, -dy, -dy));
			pts.Add(new Point3d(0, -d, 0));
			pts.Add(new Point3d(0, -dy, dy));
			qm2 = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 0 });
			StructSectMesh smsh = new StructSectMesh(pts, new List<int>(), qm2);
			Mesh mshHole = GeomXsect.adjustSectMesh(smsh, lengthFactor);
			// The first mesh is the outer octagon's edges only, and mshSolid2 gets a separate copy
			// of it.
			msh2 = mshHole;
			Mesh tempInner = msh2.DuplicateMesh();
			mshSolid2 = tempInner;
			pts.Clear();
			pts.Add(new Point3d(0, 0, d));
			pts.Add(new Point3d(0, dy, dy));
			pts.Add(new Point3d(0, d, 0));
			pts.Add(new Point3d(0, dy, -dy));
			pts.Add(new Point3d(0, 0, -d));
			pts.Add(new Point3d(0, -dy, -dy));
			pts.Add(new Point3d(0, -d, 0));
			pts.Add(new Point3d(0, -dy, dy));
			d -= WallThickness;
			dy = d * Math.Cos(Math.PI / 4);
			pts.Add(new Point3d(0, 0, d));
			pts.Add(new Point3d(0, dy, dy));
			pts.Add(new Point3d(0, d, 0));
			pts.Add(new Point3d(0, dy, -dy));
			pts.Add(new Point3d(0, 0, -d));
			pts.Add(new Point3d(0, -dy, -dy));
			pts.Add(new Point3d(0, -d, 0));
			pts.Add(new Point3d(0, -dy, dy));
			// Each group of four joins an outer edge i to i+1 with the matching inner points i+9
			// and i+8, forming a ring of eight; the edge pairs trace both octagons. mshSolid is a
			// copy of this ring, not a filled disc.
			qm = new List<int>(new int[] { 0, 1, 9, 8, 1, 2, 10, 9, 2, 3, 11, 10, 3, 4, 12, 11, 4, 5, 13, 12, 5, 6, 14, 13, 6, 7, 15, 14, 7, 0, 8, 15 });
			qm2 = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 0, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13, 14, 14, 15, 15, 8 });
			smsh = new StructSectMesh(pts, qm, qm2);
			msh = GeomXsect.adjustSectMesh(smsh, lengthFactor);
			mshSolid = msh.DuplicateMesh();
			return true;
		}
		public override string ToString()
		{
			// Catalogue sections show their stored name; others show a prefix with diameter and
			// thickness.
			return mIsCatalogue ? mName : StringTable.qtp(20388) + BackingDiameter.ToString(ggBasic.ni) + StringTable.qtp(20400) + Thickness.ToString(ggBasic.ni);
		}
		internal override IfcProfileDef CreateIfcProfile(DatabaseIfc m, string name, double scale, List<int> steps)
		{
			// The IFC profile takes a radius, so Diameter is halved before scaling.
			IfcCircleHollowProfileDef profile = new IfcCircleHollowProfileDef(m, name, Diameter / 2 * scale, Thickness * scale);
			steps.Add(profile.StepId);
			return profile;
		}
		internal override void ApplyToSectionParam(Autodesk.SMX.Core.Schema.SectionParam sp, double scale)
		{
			base.ApplyToSectionParam(sp, scale);
			sp.SectionType = Autodesk.SMX.Core.Schema.SectionType.Tube;
			sp.Dimensions.d = Diameter * scale;
			sp.Dimensions.t = Thickness * scale;
		}
		internal override bool SetRobotSectionValue(RobotOM.RobotBarSectionData sd, int ListAddress, double lengthFactor)
		{
			RobotOM.RobotBarSectionNonstdData nstd = sd.CreateNonstd(ListAddress);
			nstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNONSTD_VALUE_DIAMETER, Diameter * lengthFactor);
			nstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNONSTD_VALUE_LID, Thickness * lengthFactor);
			return true;
		}
		internal override void ResetRobotSectionData(RobotOM.RobotBarSectionData sd)
		{
			sd.Type = RobotOM.IRobotBarSectionType.I_BST_TUBE;
			sd.ShapeType = RobotOM.IRobotBarSectionShapeType.I_BSST_TUBE_UNIFORM;
		}
	}
}
