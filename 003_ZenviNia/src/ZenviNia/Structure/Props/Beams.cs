using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ggBasic = ZenviNia.General.ggBasic;

namespace ZenviNia.Structure.Props
{
	/// <summary>
	/// Tapered I-section with its own top and bottom flange widths and thicknesses, and a web that
	/// runs straight from WebThickTop under the top flange to WebThickBot above the bottom flange.
	/// Outlines are centred on the origin, with Y across the width and Z along the depth.
	/// </summary>
	public class StructTapIProperties : StructBasePropertiesTypPerim
	{
		internal double WidthTop, WidthBot, WebThickTop, WebThickBot, FlangeThickBot, FlangeThickTop;
		/// <summary>
		/// Copies the six shape dimensions; the remaining state is handled by the base copy
		/// constructor.
		/// </summary>
		public StructTapIProperties(StructTapIProperties p) : base(p)
		{
			WidthTop = p.WidthTop;
			WidthBot = p.WidthBot;
			WebThickTop = p.WebThickTop;
			WebThickBot = p.WebThickBot;
			FlangeThickBot = p.FlangeThickBot;
			FlangeThickTop = p.FlangeThickTop;
		}
		public StructTapIProperties(string name, double depth, double widthTop, double widthBot, double webThickTop, double webThickBot, double FlangeThickTop, double FlangeThickBot) : base(name)
		{
			mHeight = depth;
			WidthTop = widthTop;
			WidthBot = widthBot;
			WebThickTop = webThickTop;
			WebThickBot = webThickBot;
			// BackingWebThickness is assigned only when both web thicknesses agree within 1e-5, so
			// a tapered web leaves it untouched.
			if (Math.Abs(webThickTop - webThickBot) < 1.0E-05)
				BackingWebThickness = WebThickTop;
			this.FlangeThickTop = FlangeThickTop;
			this.FlangeThickBot = FlangeThickBot;
		}
		public override StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
		{
			// sect2 must be a StructTapIProperties, or the cast throws.
			StructTapIProperties secp = (StructTapIProperties)sect2;
			// Interpolates depth and both flange widths towards sect2, or extrapolates when scale
			// is outside 0..1. For example, depth 300 here and 500 in sect2 give 400 at scale 0.5
			// and 600 at scale 1.5. All thicknesses are kept from this section.
			double nh = mHeight + (secp.mHeight - mHeight) * scale;
			double ntwt = WidthTop + (secp.WidthTop - WidthTop) * scale;
			double ntwb = WidthBot + (secp.WidthBot - WidthBot) * scale;
			return new StructTapIProperties("", nh, ntwt, ntwb, WebThickTop, WebThickBot, FlangeThickTop, FlangeThickBot);
		}
		public override StructBaseProperties extrapSect2d(double scale)
		{
			// Only depth and flange widths are multiplied here, while scale below multiplies every
			// dimension, thicknesses included.
			return new StructTapIProperties("", mHeight * scale, WidthTop * scale, WidthBot * scale, WebThickTop, WebThickBot, FlangeThickTop, FlangeThickBot);
		}
		public override StructBaseProperties scale(double scale)
		{
			return new StructTapIProperties("", mHeight * scale, WidthTop * scale, WidthBot * scale, WebThickTop * scale, WebThickBot * scale, FlangeThickTop * scale, FlangeThickBot * scale);
		}
		protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
		{
			List<Point3d> pts = new List<Point3d>();
			// Traces the outline clockwise with Y to the right and Z up. It starts at the top-left
			// flange corner, goes down the right side, across the bottom flange and up the left
			// side. The last point repeats the first so the polyline is closed.
			pts.Add(new Point3d(0, -WidthTop / 2, mHeight / 2));
			pts.Add(new Point3d(0, WidthTop / 2, mHeight / 2));
			pts.Add(new Point3d(0, WidthTop / 2, mHeight / 2 - FlangeThickTop));
			pts.Add(new Point3d(0, WebThickTop / 2, mHeight / 2 - FlangeThickTop));
			pts.Add(new Point3d(0, WebThickBot / 2, -mHeight / 2 + FlangeThickBot));
			pts.Add(new Point3d(0, WidthBot / 2, -mHeight / 2 + FlangeThickBot));
			pts.Add(new Point3d(0, WidthBot / 2, -mHeight / 2));
			pts.Add(new Point3d(0, -WidthBot / 2, -mHeight / 2));
			pts.Add(new Point3d(0, -WidthBot / 2, -mHeight / 2 + FlangeThickBot));
			pts.Add(new Point3d(0, -WebThickBot / 2, -mHeight / 2 + FlangeThickBot));
			pts.Add(new Point3d(0, -WebThickTop / 2, mHeight / 2 - FlangeThickTop));
			pts.Add(new Point3d(0, -WidthTop / 2, mHeight / 2 - FlangeThickTop));
			pts.Add(new Point3d(0, -WidthTop / 2, mHeight / 2));
			Rhino.Geometry.PolylineCurve plc = new Rhino.Geometry.PolylineCurve(pts);
			List<Rhino.Geometry.Curve> crvs = new List<Rhino.Geometry.Curve>(new Rhino.Geometry.Curve[] { plc });
			// The single closed curve goes to calcXSectFromCurve, and its result becomes mGeom.
			mGeom = calcXSectFromCurve(crvs, null, forceSecCentroid, tol);
		}
		internal override bool TryBuildMeshes(double opt, ref Mesh m, ref Mesh mesh0, ref Mesh yPlus, ref Mesh yMinus)
		{
			// Uses the same twelve corners as the outline above but without the closing duplicate,
			// so indices 0-11 each refer to a distinct point.
			List<Point3d> pts = new List<Rhino.Geometry.Point3d>(12);
			pts.Add(new Point3d(0, -WidthTop / 2, mHeight / 2));
			pts.Add(new Point3d(0, WidthTop / 2, mHeight / 2));
			pts.Add(new Point3d(0, WidthTop / 2, mHeight / 2 - FlangeThickTop));
			pts.Add(new Point3d(0, WebThickTop / 2, mHeight / 2 - FlangeThickTop));
			pts.Add(new Point3d(0, WebThickBot / 2, -mHeight / 2 + FlangeThickBot));
			pts.Add(new Point3d(0, WidthBot / 2, -mHeight / 2 + FlangeThickBot));
			pts.Add(new Point3d(0, WidthBot / 2, -mHeight / 2));
			pts.Add(new Point3d(0, -WidthBot / 2, -mHeight / 2));
			pts.Add(new Point3d(0, -WidthBot / 2, -mHeight / 2 + FlangeThickBot));
			pts.Add(new Point3d(0, -WebThickBot / 2, -mHeight / 2 + FlangeThickBot));
			pts.Add(new Point3d(0, -WebThickTop / 2, mHeight / 2 - FlangeThickTop));
			pts.Add(new Point3d(0, -WidthTop / 2, mHeight / 2 - FlangeThickTop));

			// Read in groups of four corners: top flange (0,1,2,11), web (10,3,4,9) and bottom
			// flange (8,5,6,7). The web quad is a trapezoid when the web is tapered.
			List<int> flangeIndices = new List<int>(new int[] { 0, 1, 2, 11, 10, 3, 4, 9, 8, 5, 6, 7 });
			// Consecutive index pairs form the twelve perimeter edges, and the pair 11,0 closes
			// the loop.
			List<int> perimIndices = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 0 });
			// m is extended with the filled quads, while myPlus uses the same perimeter with no
			// fill indices. mesh0 is the myPlus instance itself. yPlus and yMinus get separate
			// DuplicateMesh copies, so later edits to them do not reach m or mesh0.
			m = GeomXsect.extendMesh(new StructSectMesh(pts, flangeIndices, perimIndices), 1);
			Mesh myPlus = GeomXsect.extendMesh(new StructSectMesh(pts, new List<int>(), perimIndices), 1);
			mesh0 = myPlus;
			yPlus = m.DuplicateMesh();
			yMinus = myPlus.DuplicateMesh();
			return true;
		}
		public override string ToString()
		{
			// A catalogue section reports its stored name; otherwise the label is built from the
			// dimensions.
			if (mIsCatalogue)
				return mName;
			// This exact comparison, unlike the constructor's 1e-5 tolerance, chooses the label.
			// Equal webs give "HI" with one web value; otherwise "HT-" with both. For example,
			// depth 300, widths 200 and 150, web 10 and flanges 12 and 15 give
			// HI300x200x150x10x12x15, as formatted by ggBasic.ni.
			bool sym = WebThickTop == WebThickBot;
			return (sym ? "HI" : "HT-") + mHeight.ToString(ggBasic.ni) + "x" + WidthTop.ToString(ggBasic.ni) + "x" + WidthBot.ToString(ggBasic.ni) + "x" + WebThickTop.ToString(ggBasic.ni) + "x" + (sym ? "" : WebThickBot.ToString(ggBasic.ni) + "x") + FlangeThickTop.ToString(ggBasic.ni) + "x" + FlangeThickBot.ToString(ggBasic.ni);
		}
		internal override Ifc.IfcProfileDef CreateIfcProfile(Ifc.DatabaseIfc m, string name, double scale, List<int> ids)
		{
			// The tolerance comes from the IFC database, or is 1e-5 when no database is given. It
			// decides both the tapered-web branch and whether a separate top flange thickness is
			// written.
			double tol = m == null ? 0.00001 : m.Tolerance;
			if (!(Math.Abs(WebThickBot - WebThickTop) < tol))
			{
				List<Ifc.IfcCartesianPoint> profpoints = new List<Ifc.IfcCartesianPoint>();
				// Points run counter-clockwise, with profile X across the width and Y along the
				// depth. They start at the bottom of the right web face and end on a repeat of
				// that point to close the polyline. Every coordinate is multiplied by scale.
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(WebThickBot / 2 * scale, (-Depth / 2 + FlangeThickBot) * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(WebThickTop / 2 * scale, (Depth / 2 - FlangeThickTop) * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(WidthTop / 2 * scale, (Depth / 2 - FlangeThickTop) * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(WidthTop / 2 * scale, Depth / 2 * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(-WidthTop / 2 * scale, Depth / 2 * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(-WidthTop / 2 * scale, (Depth / 2 - FlangeThickTop) * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(-WebThickTop / 2 * scale, (Depth / 2 - FlangeThickTop) * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(-WebThickBot / 2 * scale, (-Depth / 2 + FlangeThickBot) * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(-WidthBot / 2 * scale, (-Depth / 2 + FlangeThickBot) * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(-WidthBot / 2 * scale, -Depth / 2 * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(WidthBot / 2 * scale, -Depth / 2 * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(WidthBot / 2 * scale, (-Depth / 2 + FlangeThickBot) * scale)));
				profpoints.Add(new Ifc.IfcCartesianPoint(m, new Point2d(WebThickBot / 2 * scale, (-Depth / 2 + FlangeThickBot) * scale)));
				// In this branch, ids receives the step ids of each point, then the polyline, then
				// the profile, in creation order.
				ids.AddRange(profpoints.ConvertAll(x => x.StepId));
				Ifc.IfcPolyline polyline = new Ifc.IfcPolyline(profpoints);
				ids.Add(polyline.StepId);
				Ifc.IfcArbitraryClosedProfileDef profileTapered = new Ifc.IfcArbitraryClosedProfileDef(name, polyline);
				ids.Add(profileTapered.StepId);
				return profileTapered;
			}
			// For a uniform web, the parametric profile takes the bottom width, depth, bottom web
			// thickness (equal to the top within tol), bottom flange thickness and top width.
			Ifc.IfcAsymmetricIShapeProfileDef profile = new Ifc.IfcAsymmetricIShapeProfileDef(m, name, WidthBot * scale, Depth * scale, WebThickBot * scale, FlangeThickBot * scale, WidthTop * scale);
			// The top flange thickness is written only when it differs from the bottom by more
			// than tol; otherwise it is left unset.
			if (Math.Abs(FlangeThickTop - FlangeThickBot) > tol)
				profile.TopFlangeThickness = FlangeThickTop * scale;

			return profile;
		}
		internal override bool SetRobotSectionValue(RobotOM.RobotBarSectionData bsd, int ioType, double scale)
		{
			RobotOM.RobotBarSectionNonstdData nonstd = bsd.CreateNonstd(ioType);
			// B1 and B2 take the top and bottom widths, and H is the depth minus both flange
			// thicknesses. For example, depth 300 with flanges 12 and 15 gives H = 273 before
			// scaling.
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_II_B1, WidthTop * scale);
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_II_B2, WidthBot * scale);
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_II_H, (Depth - FlangeThickTop - FlangeThickBot) * scale);
			// WebThickness is used when it is above 1e-5; otherwise the thinner of WebThickTop and
			// WebThickBot is written.
			if (WebThickness > 0.00001)
				nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_II_TW, WebThickness * scale);
			else
				nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_II_TW, Math.Min(WebThickTop, WebThickBot) * scale);
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_II_TF1, FlangeThickTop * scale);
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_II_TF2, FlangeThickBot * scale);
			// Always reports success once the values are set.
			return true;
		}
		internal override void ResetRobotSectionData(RobotOM.RobotBarSectionData bsd)
		{
			bsd.Type = RobotOM.IRobotBarSectionType.I_BST_NS_II;
			bsd.ShapeType = RobotOM.IRobotBarSectionShapeType.I_BSST_WELD_II;
		}
	}
	/// <summary>
	/// Tapered tee centred on the origin. A top flange of width mWidth and thickness
	/// BackingFlangeThickness sits over a web that runs from WebThickTop under the flange to
	/// WebThickBot at the bottom edge.
	/// </summary>
	public class StructTapTeeProperties : StructBasePropertiesTypPerim
	{
		internal double WebThickTop, WebThickBot;
		public StructTapTeeProperties(StructTapTeeProperties p) : base(p)
		{
			WebThickTop = p.WebThickTop;
			WebThickBot = p.WebThickBot;
			// The flange thickness is read through p.FlangeThickness and stored as this section's
			// backing value.
			BackingFlangeThickness = p.FlangeThickness;
		}
		public StructTapTeeProperties(string name, double depth, double width, double webThickTop, double webThickBot, double flangeThick) : base(name)
		{
			mHeight = depth;
			mWidth = width;
			WebThickTop = webThickTop;
			WebThickBot = webThickBot;
			BackingFlangeThickness = flangeThick;

		}
		/// <summary>
		/// Index mapping: 0 weight, 1 depth, 2 width, 3 a single web thickness used for both ends,
		/// 4 flange thickness, and 6-18 precomputed section properties. The array needs at least 19
		/// entries or indexing throws.
		/// </summary>
		public StructTapTeeProperties(string name, double[] dims) : base(name)
		{
			weight = dims[0];
			mHeight = dims[1];
			mWidth = dims[2];
			WebThickBot = WebThickTop = dims[3];
			BackingFlangeThickness = dims[4];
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
		public override StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
		{
			// sect2 must be a StructTapTeeProperties, or the cast throws.
			StructTapTeeProperties secp = (StructTapTeeProperties)sect2;
			// Uses the same interpolation as the I-section, applied only to depth and width. For
			// example, widths 200 and 300 at scale 0.25 give 225. Web and flange thicknesses come
			// from this section.
			double nh = mHeight + (secp.mHeight - mHeight) * scale;
			double nw = mWidth + (secp.mWidth - mWidth) * scale;
			return new StructTapTeeProperties("", nh, nw, WebThickTop, WebThickBot, BackingFlangeThickness);
		}
		public override StructBaseProperties extrapSect2d(double scale)
		{
			// Thicknesses are left unscaled here, whereas scale multiplies them too.
			return new StructTapTeeProperties("", mHeight * scale, mWidth * scale, WebThickTop, WebThickBot, BackingFlangeThickness);
		}
		public override StructBaseProperties scale(double scale)
		{
			return new StructTapTeeProperties("", mHeight * scale, mWidth * scale, WebThickTop * scale, WebThickBot * scale, BackingFlangeThickness * scale);
		}
		protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
		{
			List<Point3d> pts = new List<Point3d>();
			// Starts at the top-right flange corner, runs left along the top and down to the
			// flange underside. It then follows the left web face to the bottom edge at
			// -mHeight/2, crosses it and climbs the right side, closing on a repeat of the first
			// point.
			pts.Add(new Point3d(0, mWidth / 2, mHeight / 2));
			pts.Add(new Point3d(0, -mWidth / 2, mHeight / 2));
			pts.Add(new Point3d(0, -mWidth / 2, mHeight / 2 - FlangeThickness));
			pts.Add(new Point3d(0, -WebThickTop / 2, mHeight / 2 - FlangeThickness));
			pts.Add(new Point3d(0, -WebThickBot / 2, -mHeight / 2));
			pts.Add(new Point3d(0, WebThickBot / 2, -mHeight / 2));
			pts.Add(new Point3d(0, WebThickTop / 2, mHeight / 2 - FlangeThickness));
			pts.Add(new Point3d(0, mWidth / 2, mHeight / 2 - FlangeThickness));
			pts.Add(new Point3d(0, mWidth / 2, mHeight / 2));
			List<Rhino.Geometry.Curve> crvs = new List<Rhino.Geometry.Curve>(new Rhino.Geometry.Curve[] { new Rhino.Geometry.PolylineCurve(pts) });
			mGeom = calcXSectFromCurve(crvs, null, forceSecCentroid, tol);
		}
		internal override bool TryBuildMeshes(double opt, ref Mesh m, ref Mesh mesh0, ref Mesh yPlus, ref Mesh yMinus)
		{
			List<Point3d> pts = new List<Rhino.Geometry.Point3d>(8);
			pts.Add(new Point3d(0, mWidth / 2, mHeight / 2));
			pts.Add(new Point3d(0, -mWidth / 2, mHeight / 2));
			pts.Add(new Point3d(0, -mWidth / 2, mHeight / 2 - FlangeThickness));
			pts.Add(new Point3d(0, -WebThickTop / 2, mHeight / 2 - FlangeThickness));
			pts.Add(new Point3d(0, -WebThickBot / 2, -mHeight / 2));
			pts.Add(new Point3d(0, WebThickBot / 2, -mHeight / 2));
			pts.Add(new Point3d(0, WebThickTop / 2, mHeight / 2 - FlangeThickness));
			pts.Add(new Point3d(0, mWidth / 2, mHeight / 2 - FlangeThickness));
			// Flange quad (0,1,2,7) and web quad (3,4,5,6); the web quad narrows or widens
			// downward when the web is tapered.
			List<int> flangeIndices = new List<int>(new int[] { 0, 1, 2, 7, 3, 4, 5, 6 });
			List<int> perimIndices = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 0 });
			// Same output pattern as the I-section: m filled, mesh0 perimeter only, and yPlus and
			// yMinus as duplicates.
			m = GeomXsect.extendMesh(new StructSectMesh(pts, flangeIndices, perimIndices), 1);
			Mesh myPlus = GeomXsect.extendMesh(new StructSectMesh(pts, new List<int>(), perimIndices), 1);
			mesh0 = myPlus;
			yPlus = m.DuplicateMesh();
			yMinus = myPlus.DuplicateMesh();
			return true;
		}
		public override string ToString()
		{
			if (mIsCatalogue)
				return mName;
			// This exact comparison chooses the label: "T-" with one web value, or "Tee" with
			// both. For example, depth 150, width 200, webs 10 and 8 and flange 12 give
			// Tee150x200x10x8x12.
			bool sym = WebThickTop == WebThickBot;
			return (sym ? "T-" : "Tee") + mHeight.ToString(ggBasic.ni) + "x" + mWidth.ToString(ggBasic.ni) + "x" + WebThickTop.ToString(ggBasic.ni) + (sym ? "" : "x" + WebThickBot.ToString(ggBasic.ni)) + "x" + FlangeThickness.ToString(ggBasic.ni);
		}
		internal override Ifc.IfcProfileDef CreateIfcProfile(Ifc.DatabaseIfc m, string name, double scale, List<int> ids)
		{
			// Only a web that is uniform within 1e-5 maps to a parametric T profile. A tapered web
			// returns null and adds nothing to ids.
			if (Math.Abs(WebThickTop - WebThickBot) < 0.00001)
			{
				Ifc.IfcTShapeProfileDef profile = new Ifc.IfcTShapeProfileDef(m, name, mHeight * scale, mWidth * scale, WebThickBot * scale, BackingFlangeThickness * scale);
				ids.Add(profile.StepId);
				return profile;
			}
			return null;
		}
		internal override void ApplyToSectionParam(Autodesk.SMX.Core.Schema.SectionParam nz, double scale)
		{
			// Base values are applied first, then the tee type and dimensions are set. The web
			// thickness written is WebThickTop, so a tapered web is represented by its top value.
			base.ApplyToSectionParam(nz, scale);
			nz.SectionType = Autodesk.SMX.Core.Schema.SectionType.ST_TEE_SHAPE;
			nz.Dimensions.b = Width * scale;
			nz.Dimensions.h = Depth * scale;
			nz.Dimensions.tf = FlangeThickness * scale;
			nz.Dimensions.tw = WebThickTop * scale;
		}
		internal override bool SetRobotSectionValue(RobotOM.RobotBarSectionData bsd, int ioType, double scale)
		{
			RobotOM.RobotBarSectionNonstdData nonstd = bsd.CreateNonstd(ioType);
			// Writes the width, depth, flange thickness and top web thickness; WebThickBot is not
			// passed on.
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_T_B, Width * scale);
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_T_H, Depth * scale);
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_T_TF, FlangeThickness * scale);
			nonstd.SetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_T_TW, WebThickTop * scale);
			return true;
		}
		internal override void ResetRobotSectionData(RobotOM.RobotBarSectionData bsd)
		{
			// Sets the nonstandard welded tee type whose T parameters SetRobotSectionValue fills.
			bsd.Type = RobotOM.IRobotBarSectionType.I_BST_NS_TEE;
			bsd.ShapeType = RobotOM.IRobotBarSectionShapeType.I_BSST_WELD_T;
		}
	}
	/// <summary>
	/// Tapered angle with its outer heel at the origin rather than centred. The vertical leg rises
	/// to mHeight on the negative-Y side, thinning or thickening from WebThickBot at the top of the
	/// horizontal leg to WebThickTop at its tip. The horizontal leg runs to -mWidth along Z=0 with
	/// thickness BackingFlangeThickness.
	/// </summary>
	public class StructTapAngProperties : StructBasePropertiesTypPerim
	{
		internal double WebThickTop, WebThickBot;
		public StructTapAngProperties(StructTapAngProperties p) : base(p)
		{
			WebThickTop = p.WebThickTop;
			WebThickBot = p.WebThickBot;
			BackingFlangeThickness = p.FlangeThickness;
		}
		public StructTapAngProperties(string name, double depth, double width, double webThickTop, double webThickBot, double flangeThick) : base(name)
		{
			mHeight = depth;
			mWidth = width;
			WebThickTop = webThickTop;
			WebThickBot = webThickBot;
			BackingFlangeThickness = flangeThick;

		}
		public override StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
		{
			// sect2 must be a StructTapAngProperties, or the cast throws.
			StructTapAngProperties secp = (StructTapAngProperties)sect2;
			// Interpolates depth and width as the other shapes do; thicknesses are kept from this
			// section.
			double nh = mHeight + (secp.mHeight - mHeight) * scale;
			double nw = mWidth + (secp.mWidth - mWidth) * scale;
			return new StructTapAngProperties("", nh, nw, WebThickTop, WebThickBot, BackingFlangeThickness);
		}
		public override StructBaseProperties extrapSect2d(double scale)
		{
			// Leg thicknesses stay fixed here, while scale multiplies them as well.
			return new StructTapAngProperties("", mHeight * scale, mWidth * scale, WebThickTop, WebThickBot, BackingFlangeThickness);
		}
		public override StructBaseProperties scale(double scale)
		{
			return new StructTapAngProperties("", mHeight * scale, mWidth * scale, WebThickTop * scale, WebThickBot * scale, BackingFlangeThickness * scale);
		}
		protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
		{
			List<Point3d> pts = new List<Point3d>();
			// Goes from the inner top of the vertical leg to its outer top, down the outer face to
			// the heel, and out along the bottom. It then rises up the leg end, runs back along
			// the top of the horizontal leg, and climbs the sloped inner face to close on the
			// first point.
			pts.Add(new Point3d(0, -WebThickTop, mHeight));
			pts.Add(new Point3d(0, 0, mHeight));
			pts.Add(new Point3d(0, 0, 0));
			pts.Add(new Point3d(0, -mWidth, 0));
			pts.Add(new Point3d(0, -mWidth, BackingFlangeThickness));
			pts.Add(new Point3d(0, -WebThickBot, BackingFlangeThickness));
			pts.Add(new Point3d(0, -WebThickTop, mHeight));
			List<Rhino.Geometry.Curve> crvs = new List<Rhino.Geometry.Curve>(new Rhino.Geometry.Curve[] { new Rhino.Geometry.PolylineCurve(pts) });
			mGeom = calcXSectFromCurve(crvs, null, forceSecCentroid, tol);
		}
		internal override bool TryBuildMeshes(double opt, ref Mesh m, ref Mesh mesh0, ref Mesh yPlus, ref Mesh yMinus)
		{
			List<Point3d> pts = new List<Rhino.Geometry.Point3d>(6);
			// The seventh point added below repeats point 0; the index lists reference only points
			// 0-5.
			pts.Add(new Point3d(0, -WebThickTop, mHeight));
			pts.Add(new Point3d(0, 0, mHeight));
			pts.Add(new Point3d(0, 0, 0));
			pts.Add(new Point3d(0, -mWidth, 0));
			pts.Add(new Point3d(0, -mWidth, BackingFlangeThickness));
			pts.Add(new Point3d(0, -WebThickBot, BackingFlangeThickness));
			pts.Add(new Point3d(0, -WebThickTop, mHeight));
			// Two groups of four corners, both sharing corners 2 and 5: the vertical leg (0,1,2,5)
			// and the horizontal leg (5,2,3,4).
			List<int> flangeIndices = new List<int>(new int[] { 0, 1, 2, 5, 5, 2, 3, 4 });
			// Six perimeter edges, with the pair 5,0 closing the loop.
			List<int> perimIndices = new List<int>(new int[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 0 });
			m = GeomXsect.extendMesh(new StructSectMesh(pts, flangeIndices, perimIndices), 1);
			Mesh myPlus = GeomXsect.extendMesh(new StructSectMesh(pts, new List<int>(), perimIndices), 1);
			mesh0 = myPlus;
			yPlus = m.DuplicateMesh();
			yMinus = myPlus.DuplicateMesh();
			return true;
		}
		public override string ToString()
		{
			if (mIsCatalogue)
				return mName;
			// Always lists both web thicknesses. For example, depth 100, width 80, webs 8 and 6
			// and flange 8 give Tap-L100x80x8x6x8.
			return "Tap-L" + mHeight.ToString(ggBasic.ni) + "x" + mWidth.ToString(ggBasic.ni) + "x" + WebThickTop.ToString(ggBasic.ni) + "x" + WebThickBot.ToString(ggBasic.ni) + "x" + BackingFlangeThickness.ToString(ggBasic.ni);
		}
	}
}
