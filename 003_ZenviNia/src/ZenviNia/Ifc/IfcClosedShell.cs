/*
 * Tries to replace a closed shell of IFC faces with a simpler solid when the faces allow it.
 * BuildSolidFromPlanes looks for a prism among planar faces and returns an IfcExtrudedAreaSolid,
 * clipped by half-spaces where side faces are slanted. CreateExtrusion builds a Rhino Extrusion
 * through handlePrism. handlePrism tries, in turn, BuildArcExtrusion for circular cylinders,
 * handlePrismBad and doit for caps with holes, polygon prisms, six-quad boxes and finally a
 * brep-based route. Both entry points swap in the face list from fmq while they work and copy the
 * saved faces back at the end.
 */
using ZenviNia.Geometry;
using ZenviNia.STEP;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace ZenviNia.Ifc
{
	/// <summary>
	/// The geometry methods below read the faces through CfsFaces and each face's bounds through
	/// fzw. They treat bound 0 as the outer loop and any later bounds as holes.
	/// </summary>
	[Serializable]
	public class IfcClosedShell : IfcConnectedFaceSet, IfcShell, IfcSolidOrShell
	{
		internal IfcClosedShell() : base() { }
		internal IfcClosedShell(DatabaseIfc m, IfcClosedShell s, DuplicateOptions options) : base(m, s, options) { }
		public IfcClosedShell(IEnumerable<IfcFace> faces) : base(faces) { }

		/// <summary>
		/// Keeps only the faces that are IfcFaceSurface on an IfcPlane, in CfsFaces order. Any
		/// other face type is skipped, so the result can be empty.
		/// </summary>
		internal List<IfcFace> GetPlanarFaces()
		{
			List<IfcFace> faces = new List<IfcFace>();

			foreach (IfcFace face in CfsFaces)
			{
				if (face is IfcFaceSurface)
				{
					IfcFaceSurface surface = ((IfcFaceSurface)face);
					if (surface.FaceSurface is IfcPlane)
						faces.Add(face);
				}
			}
			return faces;
		}
		internal IfcClosedShell(DatabaseIfc m, Mesh mesh) : base(m, mesh) { }
		internal IfcClosedShell(DatabaseIfc m, Mesh mesh, GeometryToIfcOptions options) : base(m, mesh, options) { }

		public Brep getBrep(int maxFaces, double tol, double angTol) { return fmu(maxFaces, false, tol, angTol); }

		/// <summary>
		/// Returns an extruded and possibly clipped solid, or null if no face loop qualifies as a
		/// prism cap. Caps are taken largest area first, so the biggest matching pair wins.
		/// </summary>
		internal IfcGeometricRepresentationItem BuildSolidFromPlanes(GeometryOptions options)
		{
			DatabaseIfc db = ehg;
			// faces2 holds the faces as they were, so they can be put back after fmq's list has
			// been used.
			List<IfcFace> faces2 = CfsFaces.ToList();
			GeometryOptimizeOptions opt = new GeometryOptimizeOptions(options);
			NodeOctree set = new NodeOctree(ehg.Tolerance);
			List<IfcFace> facesnew = fmq(opt, set);
			IfcGeometricRepresentationItem result = null;

			// If fmq returns null, the current faces are used unchanged.
			if (facesnew != null)
			{
				mCfsFaces.Clear();
				mCfsFaces.AddRange(facesnew);
			}
			SET<IfcFace> faces = CfsFaces;
			double angleTol = options.AngleTolerance;
			double tol = options.Tolerance;
			List<Plane> planes = new List<Plane>();
			List<Polyline> polys = new List<Polyline>();
			List<double> areas = new List<double>();
			ConvertCurveOptions co = new ConvertCurveOptions(options);
			foreach (IfcFace face in faces)
			{
				List<IfcFaceBound> bounds = face.fzw();
				Polyline outerloop = bounds[0].Bound.Polyline(tol);
				if(outerloop != null)
				{
					Plane pl = CurveApproximation.GetPolylinePlane(outerloop, tol);
					if (pl.IsValid)
					{
						PolylineCurve plc = new PolylineCurve(outerloop);
						double area = AreaMassProperties.Compute(plc).Area;
						// Insertion sort by descending area: z stops at the first smaller area.
						// For example, areas [10, 4] plus a new 6 gives z = 1 and [10, 6, 4].
						// polys and planes are inserted at the same z to stay index-aligned.
						int z = 0;
						for (; z < areas.Count; z++)
						{
							if (areas[z] < area)
								break;
						}
						areas.Insert(z, area);
						polys.Insert(z, outerloop);
						planes.Insert(z, pl);
					}
				}
			}

			for (int i = 0; i < polys.Count; i++)
			{
				if (result != null)
					break;

				Polyline outerLoop = polys[i];

				// A prism with an n-sided cap has n side faces plus two caps. A triangular cap (3
				// segments) therefore needs exactly 5 faces.
				if (outerLoop.SegmentCount+2==faces.Count)
				{
					Plane pl = planes[i];
					for (int j = i + 1; j < polys.Count; j++)
					{
						if (polys[j].SegmentCount != outerLoop.SegmentCount)
							continue;

						// IsParallelTo returns 1 or -1 for parallel or opposite normals and 0
						// otherwise, so this accepts a cap facing either way.
						if (planes[j].Normal.IsParallelTo(pl.Normal, angleTol) != 0)
						{
							Point3d pt = Point3d.Unset;
							pl.RemapToPlaneSpace(polys[j][0], out pt);
							// If the other cap lies below pl, negating the Y axis flips pl's
							// normal, so the extrusion runs towards the other cap.
							if (pt.Z < 0)
								pl = new Plane(pl.Origin, pl.XAxis, -pl.YAxis);
							// Re-expresses the cap loop in pl's coordinates, so the profile lies
							// on local XY, as IfcProfileDef.hna receives it.
							outerLoop.Transform(Transform.ChangeBasis(Plane.WorldXY, pl));
							List<Plane> planes2 = new List<Plane>();
							for (int dx = i + 1; dx < polys.Count; dx++)
							{
								if (dx == j)
									continue;
								Plane pl2 = planes[dx];

								// Faces not perpendicular to the cap are slanted sides and become
								// clipping planes. Only four-sided profiles may have them;
								// otherwise an exception is thrown.
								if(!pl2.Normal.IsPerpendicularTo(pl.Normal))
								{
									if(outerLoop.SegmentCount!=4)
										throw new Exception(MethodBase.GetCurrentMethod().fqn() + " NBNI");
									planes2.Add(pl2);
								}
							}
							IfcProfileDef profile = IfcProfileDef.hna(db, "", new PolylineCurve(outerLoop), co, new List<int>());
							// The depth is the distance of the other cap's first vertex from pl,
							// taken as positive because pl was flipped towards it.
							IfcExtrudedAreaSolid solid = new IfcExtrudedAreaSolid(profile, new IfcAxis2Placement3D(db, pl, new List<int>()), Math.Abs(pt.Z));
							result = solid;
							if (planes2.Count == 0)
								break;
							// Each further plane wraps the previous result in another
							// IfcBooleanClippingResult, so the solid is clipped by every slanted
							// plane in order.
							IfcBooleanClippingResult clipped = new IfcBooleanClippingResult(solid, new IfcHalfSpaceSolid(db, planes2[0], false, new List<int>()));
							result = clipped;
							for (int z = 1; z < planes2.Count; z++)
							{
								clipped = new IfcBooleanClippingResult(clipped, new IfcHalfSpaceSolid(db, planes2[z], false, new List<int>()));
								result = clipped;
							}
							break;
						}
					}
				}
			}
			// Puts the saved faces back, undoing the swap made above.
			CfsFaces.Clear();
			CfsFaces.AddRange(faces2);
			return result;
		}
		/// <summary>
		/// Returns an Extrusion equivalent to the shell, or null. brep may be filled with a brep
		/// built along the way, even when null is returned.
		/// </summary>
		internal Extrusion CreateExtrusion(double scale, Transform transform, ref Brep brep, GeometryGenerateOptions options, IfcProduct.GeometryCache geomCache)
		{
			List<IfcFace> faces2 = CfsFaces.ToList();

			GeometryOptimizeOptions opt = new GeometryOptimizeOptions(options);
			NodeOctree set = new NodeOctree(ehg.Tolerance);
			List<IfcFace> facesnew = fmq(opt, set);
			if(facesnew != null)
			{
				CfsFaces.Clear();
				CfsFaces.AddRange(facesnew);
			}
			// At least three faces are needed before a prism is attempted.
			Extrusion ex = mCfsFaces != null && mCfsFaces.Count > 2 ? handlePrism(scale, transform, ref brep, options, geomCache) : null;
			CfsFaces.Clear();
			CfsFaces.AddRange(faces2);
			mOptimized = false;
			return ex;
		}
		/// <summary>
		/// Tries several shape recognisers in a fixed order and returns the first Extrusion that
		/// succeeds. Any exception thrown during the attempt makes it return null.
		/// </summary>
		private Extrusion handlePrism(double scale, Transform transform, ref Brep brep, GeometryGenerateOptions options, IfcProduct.GeometryCache geomCache)
		{
			try
			{
				Extrusion result = BuildArcExtrusion(scale, transform, options);
				if (result != null)
					return result;

				SET<IfcFace> faces = CfsFaces;

				List<Polyline> outerloops = new List<Polyline>();
				List<Polyline> innerloops = new List<Polyline>();
				List<Plane> planesz = new List<Plane>();
				bool prismnew = true;
				bool invalid = false;
				double angleTol = options.AngleTolerance;
				double tol = options.Tolerance;
				

				foreach (IfcFace face in faces)
				{
					List<IfcFaceBound> bounds = face.fzw();
					// A face with holes or no single bound is handed to handlePrismBad. If that
					// fails, the shell is marked invalid for the prism tests below.
					if (bounds.Count != 1)
					{
						result = handlePrismBad(faces, options);
						if (result != null)
						{
							result.Transform(transform);
							return result;
						}
						prismnew = false;
						invalid = true;
						break;
					}

					Polyline pl = bounds[0].Bound.Polyline(tol);
					if (pl == null)
					{
						prismnew = false;
						invalid = true;
						break;
					}
					Plane plane = CurveApproximation.GetPolylinePlane(pl, tol);
					if (!plane.IsValid)
					{
						prismnew = false;
						invalid = true;
						break;
					}
					// Polylines here are closed, so 5 points is a four-sided side face. Longer
					// loops are kept in innerloops and planesz as cap candidates. For example, a
					// hexagonal prism gives six 5-point loops and two 7-point loops.
					if (pl.Count == 5)
						outerloops.Add(pl);
					else if (pl.Count > 5)
					{
						// A third long loop stops collection but does not mark the shell invalid,
						// so the check below can still accept it.
						if (innerloops.Count == 2)
						{
							prismnew = false;
							break;
						}
						planesz.Add(plane);
						innerloops.Add(pl);
					}
					else
						prismnew = false;
				}
				bool lowdeviation = false;
				// With two cap candidates, every vertex of each small face must lie within tol of
				// at least one cap plane. If so, the shape is accepted as a prism whose sides may
				// be split into extra faces.
				if (!prismnew && !invalid && innerloops.Count == 2)
				{
					prismnew = true;
					foreach (IfcFace f in faces)
					{
						Polyline oloop = f.Bounds.First().Bound.Polyline(tol);
						if (oloop.Count < 6)
						{
							Point3d test = Point3d.Unset;
							Point3d test2 = Point3d.Unset;
							foreach (Point3d pt in oloop)
							{
								planesz[0].RemapToPlaneSpace(pt, out test);
								planesz[1].RemapToPlaneSpace(pt, out test2);
								if (Math.Abs(test.Z) > tol && Math.Abs(test2.Z) > tol)
								{
									prismnew = false;
									break;
								}
							}
							if (!prismnew)
								break;
						}
					}
					if (prismnew)
						lowdeviation = true;
				}
				if (prismnew)
				{
					// 0.0017453292519943296 is 0.1 degree in radians, so the caps must be parallel
					// to within that angle.
					if (innerloops.Count == 2 && planesz[0].ZAxis.IsParallelTo(planesz[1].ZAxis, 0.0017453292519943296) != 0)
					{
						Polyline first = innerloops[0];
						Polyline second = innerloops[1];
						// Caps with different vertex counts are compared after fitting lines and
						// arcs. The second cap is moved back along the normal by the cap offset
						// pt2.Z, so both should coincide if the sides are straight.
						if (first.SegmentCount != second.SegmentCount)
						{
							PolyCurve plc1 = CurveApproximation.FitLinesAndArcs(first, Math.PI / 6, tol, 1.5);
							PolyCurve plc2 = CurveApproximation.FitLinesAndArcs(second, Math.PI / 6, tol, 1.5);
							if (plc1 != null && plc2!=null && plc1.SegmentCount == plc2.SegmentCount)
							{
								Point3d pt2 = Point3d.Unset;
								Plane pl = planesz[0];
								pl.RemapToPlaneSpace(planesz[1].Origin, out pt2);
								// Flipping the Y axis reverses pl's normal so that pt2.Z becomes
								// positive. The path then runs from the first cap towards the
								// second.
								if (pt2.Z < 0)
								{
									pl = new Plane(pl.Origin, pl.XAxis, -pl.YAxis);
									pt2.Z *= -1;
								}
								plc2.Translate(-pt2.Z * pl.ZAxis);
								if (CurveApproximation.bes(plc1, plc2, tol) < tol)
								{
									plc1.Transform(Transform.ChangeBasis(Plane.WorldXY, pl));
									Extrusion ext = new Extrusion();
									ext.SetOuterProfile(CurveApproximation.bfe(plc1, tol), true);
									ext.SetPathAndUp(pl.Origin, pl.Origin + pl.Normal * pt2.Z, pl.YAxis);
									return ext;
								}
							}
						}
						else if (lowdeviation || (first.SegmentCount == outerloops.Count && faces.Count == outerloops.Count + 2))
						{
							// plv joins the first cap's first vertex to its nearest vertex on the
							// second cap. It must run along the cap normal, so only right prisms
							// pass.
							Vector3d plv = second[second.ClosestIndex(first[0])] - first[0];
							if (planesz[0].ZAxis.IsParallelTo(plv, 0.0017453292519943296) != 0)
							{
								second.Transform(Transform.Translation(-plv));
								prismnew = CurveApproximation.ber(first, second, tol) < tol;
								if (prismnew)
								{
									// AABF has its X axis along the first cap edge and its Y axis
									// as plv × edge. Its normal therefore follows plv, and the cap
									// flattens onto local XY.
									Plane AABF = new Plane(first[0], first[1] - first[0], Vector3d.CrossProduct(plv, first[1] - first[0]));
									first.Transform(Transform.ChangeBasis(Plane.WorldXY, AABF));
									first = new Polyline(first.Select(x => new Point3d(x.X, x.Y, 0)));

									Extrusion ext = new Extrusion();
									PolyCurve dd = CurveApproximation.FitLinesAndArcs(first, Math.PI / 6, tol, 1.3);
									if (dd != null)
										ext.SetOuterProfile(dd, true);
									else
										ext.SetOuterProfile(new PolylineCurve(first), true);

									ext.SetPathAndUp(AABF.Origin, AABF.Origin + plv, AABF.YAxis);
									return ext;
								}
							}
						}
					}
					else if(outerloops.Count == 6)
					{
						// Sorting by bounding-box diagonal decides which faces are tried as caps
						// first. ExtrusionFaceBased reverses the order, so the largest faces are
						// tried first.
						outerloops = outerloops.OrderBy(x => x.BoundingBox.Diagonal.Length).ToList();
						if (options.ExtrusionFaceBased)
							outerloops.Reverse();

						List<Plane> planes = new List<Plane>(6);
						for (int x = 0; x < 6; x++)
							planes.Add(CurveApproximation.GetPolylinePlane(outerloops[x], tol));
						for (int i = 0; i < 5; i++)
						{
							Plane first = planes[i];
							Polyline firstloop = outerloops[i];

							for (int j = i + 1; j < 6; j++)
							{
								Plane second = planes[j];
								if (first.ZAxis.IsParallelTo(second.ZAxis, angleTol) == 0)
									continue;

								Polyline secondloop = outerloops[j];
								Point3d test2 = Point3d.Unset;
								first.RemapToPlaneSpace(secondloop[0], out test2);
								Vector3d vec1 = first.Normal * test2.Z;
								prismnew = true;
								// Vertices 1 to 3 of the first loop must each lie at the plane
								// offset from the second loop, within tol.
								for (int dx = 1; dx < 4; dx++)
								{
									Point3d closest = secondloop.ClosestPoint(firstloop[dx]);
									if (Math.Abs(closest.DistanceTo(firstloop[dx]) - vec1.Length) > tol)
									{
										prismnew = false;
										break;
									}
								}

								if (!prismnew)
									break;

								// If the offset points down world Z, the second face becomes the
								// base so that the path points upward.
								if (vec1.IsParallelTo(Vector3d.ZAxis, 0.0017453292519943296) == -1)
								{
									vec1 = -vec1;
									firstloop = secondloop;
									first = second;
								}
								firstloop.Transform(transform);
								PolylineCurve curve = new PolylineCurve(firstloop);
								curve.Scale(scale);
								Point3d pt3 = first.Origin;
								Point3d pt2 = pt3 + vec1;
								pt3.Transform(transform);
								pt2.Transform(transform);
								// The transformed points are scaled about the origin, matching
								// curve.Scale, so profile and path stay consistent.
								pt2 *= scale;
								Plane pl = new Plane(pt3 * scale, (pt2 - pt3 * scale));
								curve.Transform(Transform.ChangeBasis(Plane.WorldXY, pl));
								Extrusion ex = new Extrusion();
								ex.SetOuterProfile(CurveApproximation.bfe(curve, tol), true);
								ex.SetPathAndUp(pl.Origin, pt2, pl.YAxis);
								return ex;
							}
						}
						// No parallel pair qualified, so a brep from fmv is produced instead.
						// Control then falls through to the general attempt below.
						brep = fmv(options, false, geomCache);
						brep.Transform(transform);
						
					}
				}
				// Above 150 faces, the brep attempt is skipped and the method returns null.
				if (faces.Count < 150)
				{
					brep = CreateBrep(options, geomCache);
					if (brep != null)
					{
						brep.Transform(transform);
						brep.Scale(scale);
						result = IfcExtrudedAreaSolid.fzk(brep, tol, false, options.DeviationTolerance);
						if (result != null)
							return result;
					}
				}
			}
			catch (Exception)
			{ }
			return null;
		}
		/// <summary>
		/// Recognises a circular cylinder, possibly hollow: two caps with more than 6 points that
		/// are circles on parallel planes, and side faces that lie on the cylinder. It returns null
		/// at the first test that fails.
		/// </summary>
		internal Extrusion BuildArcExtrusion(double scale, Transform transform, GeometryOptions options)
		{
			SET<IfcFace> faces = CfsFaces;

			List<Polyline> outerLoops = new List<Polyline>();
			List<Polyline> innerLoops = new List<Polyline>();
			List<Polyline> innerLoops2 = new List<Polyline>();
			double tolerance = options.Tolerance;
			foreach (IfcFace face in faces)
			{
				List<IfcFaceBound> bounds = face.fzw();
				if (bounds.Count > 2)
					return null;
				IfcLoop loop = bounds[0].Bound;
				Polyline pl = loop.Polyline(tolerance);
				if (pl == null)
					return null;
				// Loops with more than 6 points count as caps; smaller loops count as side faces,
				// which must have no holes.
				if (pl.Count > 6)
				{
					outerLoops.Add(pl);
					if (bounds.Count > 1)
					{
						pl = bounds[1].Bound.Polyline(tolerance);
						if (pl == null || pl.Count < 7)
							return null;
						innerLoops2.Add(pl);
					}
					else
						innerLoops2.Add(null);
				}
				else
				{
					if (bounds.Count > 1)
						return null;
					innerLoops.Add(pl);
				}
			}
			if (outerLoops.Count != 2)
				return null;

			Polyline main = outerLoops[0];
			// The arc runs through vertices 0, n/2 and 3n/4. For 24 segments, these are indices 0,
			// 12 and 18.
			int idx = (int)(main.SegmentCount / 2);
			int idx2 = (int)(main.SegmentCount * 3 / 4.0);
			Arc maina = new Arc(main[0], main[idx], main[idx2]);
			Arc main2 = Arc.Unset;

			BoundingBox bbox = new PolylineCurve(main).GetBoundingBox(maina.Plane);
			double width = bbox.Max.X - bbox.Min.X;
			if (width < options.DeviationTolerance)
				return null;
			// In the arc's plane, a full circle has a near-square bounding box. A ratio outside
			// 0.95 to 1.05 rejects partial arcs and ellipses.
			double aspectRatio = (bbox.Max.Y - bbox.Min.Y) / width;
			if (aspectRatio < 0.95 || aspectRatio > 1.05)
				return null;
			for (int i = 1; i < main.Count - 1; i++)
			{
				double d = main[i].DistanceTo(maina.Center);
				if (Math.Abs(d - maina.Radius) > options.DeviationTolerance)
					return null;
			}

			// The axis starts at the circle centre and points along the cap normal, one unit long.
			Line main3 = new Line(maina.Center, maina.Plane.Normal);
			main = outerLoops[1];
			idx = (int)(main.SegmentCount / 2);
			idx2 = (int)(main.SegmentCount * 3 / 4.0);
			Plane plane = new Plane(main[0], main[idx], main[idx2]);

			Vector3d v = plane.ZAxis;
			if (v.IsParallelTo(maina.Plane.ZAxis, 0.0017453292519943296) == 0)
				return null;

			double t = 0;
			// The axis is extended to the second cap's plane. Its end, main3.To, becomes the end
			// of the extrusion path.
			Intersection.LinePlane(main3, plane, out t);
			main3 = new Line(maina.Center, main3.PointAt(t));
			// Every vertex of the second cap must be one radius from the infinite axis line.
			for (int i = 0; i < main.Count; i++)
			{
				double d = Math.Abs(main[i].DistanceTo(main3.ClosestPoint(main[i], false)) - maina.Radius);
				if (d > options.DeviationTolerance)
					return null;
			}
			Extrusion ex = new Extrusion();
			// The profile is built in WorldXY around the origin at the scaled radius; SetPathAndUp
			// later places it along the axis.
			ex.SetOuterProfile(new ArcCurve(new Circle(Plane.WorldXY, maina.Radius * scale)), true);
			Point3d PT = maina.Center, pt2 = main3.To, pt3 = maina.Center + maina.Plane.YAxis;

			// Only the first cap's hole is checked and added, as a concentric inner circle.
			Polyline inner = innerLoops2[0];
			if (inner != null)
			{
				idx = (int)(inner.SegmentCount / 2);
				idx2 = (int)(inner.SegmentCount * 3 / 4.0);
				main2 = new Arc(inner[0], inner[idx], inner[idx2]);
				if (main2.Center.DistanceTo(maina.Center) > options.DeviationTolerance)
					return null;
				bbox = new PolylineCurve(inner).GetBoundingBox(main2.Plane);
				width = bbox.Max.X - bbox.Min.X;
				if (width < options.DeviationTolerance)
					return null;
				aspectRatio = (bbox.Max.Y - bbox.Min.Y) / width;
				if (aspectRatio < 0.95 || aspectRatio > 1.05)
					return null;
				for (int i = 1; i < inner.Count - 1; i++)
				{
					if (Math.Abs(inner[i].DistanceTo(maina.Center) - main2.Radius) > options.DeviationTolerance)
						return null;
				}
				ex.AddInnerProfile(new ArcCurve(new Circle(Plane.WorldXY, main2.Radius * scale)));
			}

			// Side-face vertices are measured against the finite axis segment and may match either
			// the outer radius or the hole radius.
			for (int j = 0; j < innerLoops.Count; j++)
			{
				inner = innerLoops[j];
				for (int i = 0; i < inner.Count; i++)
				{
					Point3d pt = inner[i];
					Point3d dta = main3.ClosestPoint(pt, true);
					double d = pt.DistanceTo(dta);
					if (Math.Abs(d - maina.Radius) > options.DeviationTolerance)
					{
						if (main2.IsValid && Math.Abs(d - main2.Radius) <= options.DeviationTolerance)
						{ }
						else
							return null;
					}
				}
			}

			// The three points are transformed and then scaled. The up vector is their difference,
			// so only its direction is used.
			PT.Transform(transform);
			pt2.Transform(transform);
			pt3.Transform(transform);

			ex.SetPathAndUp(PT * scale, pt2 * scale, (pt3 - PT));
			return ex;
		}

		/// <summary>
		/// Handles prisms whose two caps have holes. It returns null unless exactly two faces have
		/// several bounds, and with equal counts.
		/// </summary>
		private Extrusion handlePrismBad(SET<IfcFace> faces, GeometryOptions options)
		{
			double angleTol = 0.0017453292519943296;
			double tolerance = options.Tolerance;
			List<List<IfcFaceBound>> loops = new List<List<IfcFaceBound>>();

			NodeOctree set = new NodeOctree(tolerance);
			foreach (IfcFace face in faces)
			{
				List<IfcFaceBound> bounds = face.fzw();
				if (bounds.Count != 1)
				{
					loops.Add(bounds.ToList());
					continue;
				}
				Polyline pl = bounds[0].Bound.Polyline(tolerance);
				if (pl == null)
					return null;
				set.ate(pl);
			}
			// The face with the first multi-bound entry is the first cap candidate. Plane fits use
			// DeviationTolerance, while the point checks below use Tolerance.
			if (loops.Count == 2 && loops[0].Count == loops[1].Count)
			{
				Polyline first = loops[0][0].Bound.Polyline(tolerance);
				Polyline fpl = first;
				Polyline second = loops[1][0].Bound.Polyline(tolerance);
				if (fpl != null && second != null)
				{
					Plane plfirst = CurveApproximation.GetPolylinePlane(first, options.DeviationTolerance);
					Plane plsecond = CurveApproximation.GetPolylinePlane(second, options.DeviationTolerance);
					if (!plfirst.IsValid || !plsecond.IsValid)
						return null;
					Point3d pta = Point3d.Unset;
					// Every point yielded by set.atf() must lie within Tolerance of one cap plane.
					foreach (Point3d pt in set.atf())
					{
						plfirst.RemapToPlaneSpace(pt, out pta);
						if (Math.Abs(pta.Z) > options.Tolerance)
						{
							plsecond.RemapToPlaneSpace(pt, out pta);
							if (Math.Abs(pta.Z) > options.Tolerance)
								return null;
						}
					}

					List<Polyline> loop1s = loops[0].ConvertAll(new Converter<IfcFaceBound, Polyline>(x => x.Bound.Polyline(tolerance)));
					List<Polyline> loop2s = loops[1].ConvertAll(new Converter<IfcFaceBound, Polyline>(x => x.Bound.Polyline(tolerance)));
					Extrusion ex = doit(plfirst, first, loop1s, second, loop2s, plsecond, options);
					// If the caps are not parallel and the first order fails, the caps are swapped
					// and tried again.
					if (ex == null && plfirst.Normal.IsParallelTo(plsecond.Normal, angleTol) == 0)
						ex = doit(plsecond, second, loop2s, first, loop1s, plfirst, options);
					return ex;
				}
			}
			return null;
		}
		/// <summary>
		/// Builds an extrusion from cap A on pla towards cap B on plb. B's outer loop and holes
		/// must match A's when projected onto pla; otherwise it returns null.
		/// </summary>
		private Extrusion doit(Plane pla, Polyline A, List<Polyline> loopas, Polyline B, List<Polyline> loopbs, Plane plb, GeometryOptions options)
		{
			Transform p1 = Transform.PlanarProjection(pla);

			// AABF refers to the copy AAB, so projecting it onto pla leaves B itself unchanged.
			Polyline AAB = new Polyline(B);
			Polyline AABF = AAB;
			Transform tr = p1;
			AABF.Transform(tr);
			if(loopas.Count != loopbs.Count)
				return null; 

			double angle = Math.PI / 6;
			double stepSize = 5;
			PolyCurve plc1 = CurveApproximation.FitLinesAndArcs(A, angle, options.DeviationTolerance, stepSize);
			PolyCurve plc2 = CurveApproximation.FitLinesAndArcs(AABF, angle, options.DeviationTolerance, stepSize);
			// Outer loops match if their fitted line-and-arc curves agree, or failing that if the
			// raw polylines agree via ber.
			if (plc1 == null || plc2 == null || !(CurveApproximation.bes(plc1, plc2, options.DeviationTolerance) < options.DeviationTolerance))
			{
				double d = CurveApproximation.ber(A, AABF, options.DeviationTolerance);
				if (d > options.DeviationTolerance)
					return null;
			}
			List<Polyline> loopss = new List<Polyline>();
			loopss.AddRange(loopas);
			List<PolyCurve> loopPCss = new List<PolyCurve>();
			List<PolyCurve> loopPCsw = new List<PolyCurve>();
			// Index 0 in each bound list is the outer loop, so holes start at 1. loopPCss[i - 1]
			// belongs to loopas[i].
			for (int i = 1; i < loopas.Count; i++)
			{
				if (loopas[i] == null)
					return null;
				if (loopbs[i] == null)
					return null;
				loopPCss.Add(CurveApproximation.FitLinesAndArcs(loopas[i], angle, options.DeviationTolerance, stepSize));
			}
			loopPCsw.AddRange(loopPCss);
			// Each projected hole of B must match a hole of A that is still unmatched. Matched
			// entries are removed from loopss and loopPCsw together, so no hole of A is matched
			// twice.
			for (int i = 1; i < loopbs.Count; i++)
			{
				Polyline loopb = new Polyline(loopbs[i]);
				loopb.Transform(tr);
				bool rem = false;
				for (int j = 1; j < loopss.Count; j++)
				{
					Polyline loopa = loopss[j];
					PolyCurve plca = loopPCsw[j - 1];
					PolyCurve plcb = CurveApproximation.FitLinesAndArcs(loopb, angle, options.DeviationTolerance, stepSize);
					if (plca != null && plcb != null && CurveApproximation.bes(plca, plcb, options.DeviationTolerance) < options.DeviationTolerance)
						rem = true;
					else
					{
						double d = CurveApproximation.ber(loopb, loopa, options.DeviationTolerance);
						if (d < options.DeviationTolerance)
							rem = true;
					}
					if (rem)
					{
						loopss.RemoveAt(j);
						loopPCsw.RemoveAt(j - 1);
						break;
					}
				}
				if (!rem)
					return null;
			}
			// The path end is where pla's normal line meets plb. If that point lies behind pla,
			// pla is flipped so the path points forward.
			double t = 0;
			Line l = new Line(pla.Origin, pla.Origin + pla.Normal);
			Intersection.LinePlane(l, plb, out t);
			Point3d pt2 = l.PointAt(t);
			Point3d pt3 = Point3d.Unset;
			pla.RemapToPlaneSpace(pt2, out pt3);
			if (pt3.Z < -options.Tolerance)
				pla = new Plane(pla.Origin, pla.XAxis, -pla.YAxis);
			Extrusion ext = new Extrusion();
			if (plc1 != null)
			{
				plc1.Transform(Transform.ChangeBasis(Plane.WorldXY, pla));
				ext.SetOuterProfile(CurveApproximation.bfe(plc1, options.Tolerance), true);
			}
			else
			{
				A.Transform(Transform.ChangeBasis(Plane.WorldXY, pla));
				ext.SetOuterProfile(CurveApproximation.bfe(new PolylineCurve(A), options.Tolerance), true);
			}
			for (int i = 1; i < loopas.Count; i++)
			{
				PolyCurve plci = loopPCss[i - 1];
				if (plci != null)
				{
					plci.Transform(Transform.ChangeBasis(Plane.WorldXY, pla));
					ext.AddInnerProfile(CurveApproximation.bfe(plci, options.Tolerance));
				}
				else
				{
					Polyline loopa = new Polyline(loopas[i]);
					loopa.Transform(Transform.ChangeBasis(Plane.WorldXY, pla));
					ext.AddInnerProfile(new PolylineCurve(loopa.ConvertAll(x => new Point3d(x.X, x.Y, 0))));
				}
			}
			ext.SetPathAndUp(pla.Origin, pt2, pla.YAxis);
			// For non-parallel caps, plb's normal is expressed in pla's coordinates, since pla's
			// origin maps to zero. It sets the end miter so the extrusion ends on plb.
			if (pla.Normal.IsParallelTo(plb.Normal, 0.0017453292519943296) == 0)
			{
				Point3d remAxis = pla.Origin + plb.Normal;
				pla.RemapToPlaneSpace(remAxis, out remAxis);
				ext.MiterPlaneNormalAtEnd = new Vector3d(remAxis.X, remAxis.Y, remAxis.Z);
			}
			
			return ext;
		}
	}
}
