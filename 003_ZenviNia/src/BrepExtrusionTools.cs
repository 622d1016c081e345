/*
 * Turns closed Rhino breps into Rhino Extrusion objects, with helpers for boolean differences,
 * face planes, hole capping and face sweeping. CreateExtrusionFromBrep finds a plane for each
 * face, pairs parallel cap faces whose side walls are straight, and then tries three strategies in
 * turn. First it compares matched cap pairs, then it looks for a face and an end plane joined by
 * parallel straight edges, and last it tries unpaired faces with mitred ends. It runs once more
 * without a profile if these fail. ReplaceSolidsWithExtrusions is the interactive path: it sweeps
 * one planar face's boundary with SweepProfileBrep and checks the bounding box, centroid and
 * volume against the selected solid before replacing it in the document. ExtrusionOptions carries
 * the tolerances and preferences through the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using ZenviNia.Ifc;
using static ZenviNia.ggBasic;

static class BrepExtrusionTools
{
	/// <summary>
	/// Rebuilds a brep by splitting it into one brep per face and joining those again at tol. The
	/// rebuilt brep is returned only when the join gives exactly one piece; two disconnected
	/// pieces, or a failed join, give null. BooleanDifferenceSolids uses it to repair invalid
	/// boolean output.
	/// </summary>
	internal static Brep JoinFaceBreps(Brep faceBrep, double tol)
	{
		List<Brep> breps = new List<Brep>();
		foreach (BrepFace face in faceBrep.Faces)
		{
			Brep single = face.DuplicateFace(false);
			if (single != null)
				breps.Add(single);
		}
		Brep[] joins = Brep.JoinBreps(breps, tol);
		if (joins != null && joins.Length == 1)
			return joins[0];
		return null;
	}
	/// <summary>
	/// Subtracts b from a, and retries with other tolerances when the first attempt gives no usable
	/// solids. Retries happen only when the two breps really cross in curves: with c = 0.01 it
	/// tries 0.001 and then 0.02. If they don't cross, nothing would be removed, so a itself is
	/// returned as the only item. Null is returned when both retries fail.
	/// </summary>
	internal static List<Brep> DifferenceWithRetry(Brep a, Brep b, double c)
	{
		List<Brep> outputBreps = BooleanDifferenceSolids(a, b, c);
		if (outputBreps == null)
		{
			if (HasBrepIntersection(a, b, c))
			{
				List<Brep> breps = BooleanDifferenceSolids(a, b, c / 10);
				if (breps == null)
					breps = BooleanDifferenceSolids(a, b, 2 * c);
				return breps;
			}
			return new List<Brep>() { a };
		}
		return outputBreps;
	}
	/// <summary>
	/// Returns null unless every piece of the difference is a closed solid. One open piece rejects
	/// the whole result, even after the rejoin repair. Accepted pieces are flipped where needed so
	/// that every returned solid has outward-facing normals.
	/// </summary>
	private static List<Brep> BooleanDifferenceSolids(Brep a, Brep b, double c)
	{
		Brep[] splits = Brep.CreateBooleanDifference(a, b, c);
		if (splits != null && splits.Length != 0)
		{
			bool solid = true;
			List<Brep> output = new List<Brep>();
			foreach (Brep brep in splits)
			{
				Brep working = brep;
				// An invalid piece is replaced by its rejoined copy only if that copy is valid;
				// otherwise the original piece still goes on to the solidity test.
				if (!brep.IsValid)
				{
					Brep trybrep = JoinFaceBreps(brep, c);
					if (trybrep != null && trybrep.IsValid)
						working = trybrep;
				}
				if (working.IsSolid)
				{
					if (working.SolidOrientation == BrepSolidOrientation.Inward)
						working.Flip();
					output.Add(working);
				}
				else
					solid = false;
			}
			if (solid == true)
				return output;
		}
		return null;
	}
	/// <summary>
	/// Reports an intersection only when BrepBrep yields at least one intersection curve, so breps
	/// that merely touch at isolated points count as not intersecting.
	/// </summary>
	internal static bool HasBrepIntersection(Brep a, Brep b, double c)
	{
		bool intersected = Rhino.Geometry.Intersect.Intersection.BrepBrep(a, b, c, out Curve[] curves, out Point3d[] points);
		if (intersected && curves.Length > 0)
			return true;
		return false;
	}
	/// <summary>
	/// Finds the plane of a face in up to three attempts: the surface as it is, the surface after
	/// shrinking, and then a polyline approximation of the outer loop. ShrinkFace changes the face
	/// inside its owning brep, so the caller's brep is altered whenever the first attempt fails.
	/// Plane.Unset means no plane was found within tol.
	/// </summary>
	internal static Plane GetFacePlane(BrepFace hostFace, double h, double tol)
	{
		Plane brepFacePlane = Plane.Unset;
		if (((Surface)hostFace).TryGetPlane(out brepFacePlane, tol))
			return brepFacePlane;
		else
		{
			hostFace.ShrinkFace(BrepFace.ShrinkDisableSide.ShrinkAllSides);
			if (((Surface)hostFace).TryGetPlane(out brepFacePlane, tol))
				return brepFacePlane;
			Curve outer = hostFace.OuterLoop.To3dCurve();
			if (outer == null)
				return Plane.Unset;
			// The outer loop is approximated by CurveApproximation.bdd, and FindPolylinePlane fits
			// a plane through that polyline. The fitted plane is only a candidate and is checked
			// against the real face below.
			Polyline pOuter = CurveApproximation.bdd(outer, h, tol, h, 0.17453292519943295);
			if (pOuter == null)
				return Plane.Unset;
			brepFacePlane = CurveApproximation.FindPolylinePlane(pOuter, tol, -1);
			if (!brepFacePlane.IsValid)
				return Plane.Unset;
			// In plane coordinates the Z extent of the face's bounding box measures how far the
			// face leaves the plane. With tol 0.01, a maximum Z of 0.02 rejects the plane even
			// though the polyline fitted it.
			BoundingBox bb = hostFace.GetBoundingBox(brepFacePlane);
			if(Math.Abs(bb.Min.Z) > tol || Math.Abs(bb.Max.Z) > tol)
				return Plane.Unset;
		}
		return brepFacePlane;
	}
	/// <summary>
	/// Brep.CreateEdgeSurface takes at most four edge curves. When more than four are given, runs
	/// of consecutive tangent-continuous curves are merged into polycurves. For example, a
	/// rectangle whose two long sides are each split in two has six curves, which merge into four.
	/// If more than four groups remain, null is returned; inputs of four or fewer curves are passed
	/// through unchanged.
	/// </summary>
	internal static Brep CreateSurfaceFromCurves(List<Curve> profiles, double tol)
	{
		List<Curve> nub = profiles;
		if (profiles.Count > 4)
		{
			List<Curve> results = new List<Curve>();
			PolyCurve pc = new PolyCurve();
			pc.Append(profiles[0]);
			foreach (Curve c in profiles.Skip(1))
			{
				// IsParallelTo returns 1 only for tangents pointing the same way, so a reversal or
				// corner starts a new group. The last group is never merged back into the first,
				// even when they are tangent across the wrap-around.
				if (c.TangentAtStart.IsParallelTo(pc.TangentAtEnd, tol) == 1)
					pc.Append(c);
				else
				{
					results.Add(pc);
					pc = new PolyCurve();
					pc.Append(c);
				}
			}
			results.Add(pc);
			nub = results;
		}
		if (nub.Count > 4)
			return null;
		return Brep.CreateEdgeSurface(nub);
	}
	/// <summary>
	/// Works on a duplicate, so the caller's brep keeps its faces. Faces are split at tangent
	/// kinks, shrunk to their trims, and the brep is compacted so the split leaves no unused
	/// surfaces or curves behind.
	/// </summary>
	internal static Brep CleanBrepFaces(Brep brep, double tol)
	{
		Brep copyBrep = brep.DuplicateBrep();
		copyBrep.Faces.SplitFacesAtTangents();
		copyBrep.Faces.ShrinkFaces();
		copyBrep.Compact();
		return copyBrep;
	}
	/// <summary>
	/// Fills holes in a manifold brep and returns the body and the plugs separately. The body with
	/// its holes removed comes first, followed by one closed brep per filled hole. A hole here is
	/// an inner loop made of a single trim, such as a round hole bounded by one closed edge. The
	/// plug is built from the face on the other side of that edge, for example the wall of a
	/// drilled hole. Null is returned for a non-manifold input, for any hole whose plug cannot be
	/// built, or when RemoveHoles fails.
	/// </summary>
	internal static List<Brep> CapOpenLoops(Brep brep, double tol)
	{
		if (!brep.IsManifold)
			return null;
		Brep result = brep.DuplicateBrep();
		// Holds the loop indices already covered by a plug. Without it, the loop at the other end
		// of a through-hole would produce a second plug for the same wall.
		HashSet<int> blocked = new HashSet<int>();
		List<Brep> outputs = new List<Brep>();
		for (int f = 0; f < result.Faces.Count; f++)
		{
			BrepFace face = result.Faces[f];
			if (face.Loops.Count <= 1)
				continue;
			for (int l = 0; l < face.Loops.Count; l++)
			{
				BrepLoop loop = face.Loops[l];
				if (!blocked.Contains(loop.LoopIndex) && loop.LoopType != BrepLoopType.Outer && loop.Trims.Count == 1)
				{
					BrepTrim trim = loop.Trims[0];
					int[] adjFaceIndices = trim.Edge.AdjacentFaces();
					// Picks whichever of the edge's two adjacent faces is not the current face;
					// that neighbour is the hole wall that gets capped.
					BrepFace host = result.Faces[adjFaceIndices[0] == face.FaceIndex ? adjFaceIndices[1] : adjFaceIndices[0]];
					Brep result_Brep = null;
					result_Brep = host.ToBrep();
					// The first attempt caps the wall's openings with planar faces. If that fails,
					// the fallback below applies only when the wall's NURBS surface has degree 1
					// in at least one direction, which means it is straight along that direction.
					Brep capped = result_Brep.CapPlanarHoles(tol);
					if (capped == null)
					{
						Surface underlying = host.UnderlyingSurface();
						NurbsSurface nUS = underlying as NurbsSurface;
						if (nUS != null)
						{
							int degreeU = nUS.Degree(0);
							int degreeV = nUS.Degree(1);
							if (degreeU == 1 || degreeV == 1)
							{
								Curve loopCrv = loop.To3dCurve();
								foreach (int ei in host.AdjacentEdges())
								{
									BrepEdge e = brep.Edges[ei];
									if (e.IsLinear(tol))
									{
										// The plane's normal follows a straight edge of the wall.
										// The wall's bounding box in that plane is grown by a
										// twentieth of its diagonal, so a diagonal of 10 adds 0.5
										// on every side. The plane is then moved to the box's
										// minimum corner, the loop is projected onto it, and the
										// loop is extruded through the full grown height and
										// capped, so the plug runs past both ends of the wall.
										Plane localPlane = new Plane(e.PointAtStart, e.PointAtEnd - e.PointAtStart);
										BoundingBox bb = host.GetBoundingBox(localPlane);
										bb.Inflate(bb.Diagonal.Length / 20);
										localPlane = new Plane(localPlane.PointAt(bb.Min.X, bb.Min.Y, bb.Min.Z), localPlane.Normal);
										if (loopCrv.Transform(Transform.PlanarProjection(localPlane)))
										{
											Surface s = Surface.CreateExtrusion(loopCrv, localPlane.Normal * (bb.Max.Z - bb.Min.Z));
											capped = s.ToBrep();
											capped = capped.CapPlanarHoles(tol);
											break;
										}
									}
								}
							}
						}
						if (capped ==null)
							return null;
						result_Brep = capped;
					}
					else
						result_Brep = capped;
					// Blocks every loop that touches any edge of the wall, which covers both ends
					// of a through-hole.
					int[] edges = host.AdjacentEdges();
					foreach (int ei in edges)
					{
						BrepEdge e = result.Edges[ei];
						int[] indices = e.TrimIndices();
						foreach (int ti in indices)
						{
							BrepTrim trimE = brep.Trims[ti];
							if (!blocked.Contains(trimE.Loop.LoopIndex))
								blocked.Add(trimE.Loop.LoopIndex);
						}
					}
					outputs.Add(result_Brep);
				}
			}
		}
		// The body with its holes closed goes in front of the plugs so callers can tell it apart
		// from them.
		Brep aggregateResult = result.RemoveHoles(tol);
		if (aggregateResult == null)
			return null;
		outputs.Insert(0, aggregateResult);
		return outputs;
	}
	/// <summary>
	/// Tries to express a closed brep as one Extrusion and returns the first valid one found, or
	/// null. It requires a valid solid with at least three faces and works on a duplicate. A plane
	/// list indexed like modifiedBrep.Faces ties the stages together; faces with no plane hold
	/// Plane.Unset. The stages are, in order: matched parallel cap pairs, a planar face plus an end
	/// plane joined by parallel straight edges, a rerun without the profile, and unpaired faces
	/// checked along a straight edge.
	/// </summary>
	internal static Extrusion CreateExtrusionFromBrep(Brep brep, ExtrusionOptions options, double tol)
	{
		if (brep == null || !brep.IsValid || brep.Faces.Count < 3)
			return null;
		if (!brep.IsSolid)
			return null;
		double linearTolerance = options.Tolerance;
		double radianTolerance = options.AngleTolerance;
		List<Plane> planes = new List<Plane>();
		Brep modifiedBrep = brep.DuplicateBrep();
		// Merging coplanar faces changes the face count and the face indices, so it must run
		// before the plane list is built; otherwise planes[i] would not describe Faces[i].
		if (options.MergeCoplanar)
			modifiedBrep.MergeCoplanarFaces(linearTolerance);
		modifiedBrep.Faces.ShrinkFaces();
		for (int i = 0; i < modifiedBrep.Faces.Count; i++)
		{
			Plane pln = Plane.Unset;
			BrepFace f = modifiedBrep.Faces[i];
			// Only a non-planar face with a single loop gets a fallback plane, taken from its
			// joined boundary. Faces with holes that fail TryGetPlane stay Unset.
			if (!((Surface)f).TryGetPlane(out pln, tol) && f.Loops.Count == 1)
			{
				pln = Plane.Unset;
				Curve[] cs = Curve.JoinCurves(f.DuplicateFace(false).Edges, linearTolerance);
				if (cs.Length == 1)
				{
					pln = CurveApproximation.GetCurvePlane(cs[0], tol);
					if (pln.IsValid)
					{
						BoundingBox bb = f.GetBoundingBox(pln);
						if (Math.Abs(bb.Min.Z) > tol || Math.Abs(bb.Max.Z) > tol)
						{
							if (Math.Abs(bb.Min.Z) > tol || Math.Abs(bb.Max.Z) > tol)
								pln = Plane.Unset;
						}
					}
				}
			}
			// Unset planes are added too, so index i of the list keeps matching face i.
			planes.Add(pln);
		}
		List<MatchedFaceRecord> planar = new List<MatchedFaceRecord>();
		List<FaceRecord> planarFaces = new List<FaceRecord>();
		HashSet<int> processedPlane = new HashSet<int>();
		List<int> downwardPlane = new List<int>();
		for (int i = 0; i < planes.Count; i++)
		{
			// A face that is already one side of an accepted pair is skipped as a new starting
			// face.
			if (!processedPlane.Contains(i))
			{
				Plane pln = planes[i];
				if (pln.IsValid)
				{
					Vector3d normal = pln.ZAxis;
					List<int> parallel = new List<int>();
					for (int q = i + 1; q < planes.Count; q++)
					{
						// A nonzero IsParallelTo accepts both same and opposite normals; the two
						// caps of a prism usually face away from each other.
						if (planes[q].IsValid && planes[q].ZAxis.IsParallelTo(normal, radianTolerance) != 0)
							parallel.Add(q);
					}
					// Only the first later parallel face is tried as the partner, even if several
					// are parallel.
					int parallelIndex = parallel.Count > 0 ? parallel[0] : -1;
					int processedIndex = i;
					BrepFace face = modifiedBrep.Faces[i];
					BrepFace parallelFace = parallelIndex < 0 ? null : modifiedBrep.Faces[parallelIndex];
					// With PreferLowerFaces, the face whose plane origin has the lower Z becomes
					// the profile face. For example, face i at Z = 3 with a partner at Z = 0 is
					// swapped, and processedIndex and parallelIndex follow the swap.
					if (parallelFace != null && options.PreferLowerFaces)
					{
						if (pln.OriginZ > planes[parallelIndex].OriginZ)
						{
							parallelFace = face;
							face = modifiedBrep.Faces[parallelIndex];
							pln = planes[parallelIndex];
							processedIndex = parallelIndex;
							parallelIndex = i;
						}
					}
					// Every face with a valid plane that is reached here is stored for the
					// edge-path stage, whether or not it ends up paired.
					planarFaces.Add(new FaceRecord(face, pln));

					List<int> edges = face.AdjacentEdges().ToList();
					List<int> adjFaces = face.AdjacentFaces().ToList();
					// A cap of an extruded solid borders every other face except itself and its
					// opposite cap; a box face, for example, borders 4 of the 6 faces.
					if (adjFaces.Count + 2 == modifiedBrep.Faces.Count)   //solid
					{
						bool isLinear = false;
						// A cap with no parallel partner is kept for the final mitred-end search.
						if (parallel.Count == 0)
							downwardPlane.Add(i);
						else if (parallel.Count == 1)
						{
							// With a single side face, such as the wall of a cylinder, degree 1 in
							// either direction means the wall is straight. Otherwise the wall's
							// area must equal the boundary length times the distance between the
							// planes. For a cylinder with r = 1 and h = 2 that is 2π × 2 ≈ 12.566.
							if (adjFaces.Count == 1)
							{
								BrepFace sub = modifiedBrep.Faces[adjFaces[0]];
								int d1 = sub.Degree(0);
								int d2 = sub.Degree(1);
								if (d1 == 1 || d2 == 1)
									isLinear = true;
								else
								{
									double auxArea = sub.DuplicateFace(true).GetArea(linearTolerance, linearTolerance);
									Curve[] parallelBoundary = Curve.JoinCurves(edges.ConvertAll((e) => modifiedBrep.Edges[e]), linearTolerance);
									Point3d pt = planes[parallelIndex].Origin;
									if (parallelBoundary != null && parallelBoundary.Count() == 1)
									{
										double area = parallelBoundary[0].GetLength() * pln.ClosestPoint(pt).DistanceTo(pt);
										if (Math.Abs(area - auxArea) < linearTolerance)
											isLinear = true;
									}
								}
							}
							else
							{
								// With several side faces, every face across a boundary edge is
								// checked. Across a straight edge, a neighbour that is not degree
								// 1 in both directions must still be planar. Across a curved edge,
								// a neighbour with no degree-1 direction passes only if it has
								// exactly two straight edges and its area equals the curved edge's
								// length times the first straight edge's length.
								isLinear = true;
								foreach (int ei in edges)
								{
									BrepEdge e = modifiedBrep.Edges[ei];
									int[] aei = e.AdjacentFaces();
									foreach (int _f in aei)
									{
										if (_f != face.FaceIndex)
										{
											BrepFace sub = modifiedBrep.Faces[_f];
											int d1 = sub.Degree(0);
											int d2 = sub.Degree(1);
											if (CurveApproximation.IsNearlyLinear(e, linearTolerance))
											{
												if (d1 != 1 || d2 !=1)
												{
													Plane subPlane = Plane.WorldXY;
													if (!((Surface)sub).TryGetPlane(out subPlane, linearTolerance))
														isLinear = false;
												}
											}
											else if (d1 != 1 && d2 != 1)
											{
												isLinear = false;
												int[] subEdgeIndices = sub.AdjacentEdges();
												List<Line> lines = new List<Line>();
												foreach(int subei in subEdgeIndices)
												{
													BrepEdge subE = modifiedBrep.Edges[subei];
													if (subE.IsLinear(linearTolerance))
														lines.Add(new Line(subE.PointAtStart, subE.PointAtEnd));
												}
												if (lines.Count == 2)
												{
													double area = AreaMassProperties.Compute(((Surface)sub).ToBrep()).Area;
													double espera = e.GetLength() * lines[0].Length;
													if(Math.Abs(area - espera)<linearTolerance)
														isLinear = true;
												}
											}
										}
									}
								}
							}
							if (isLinear)
							{
								planar.Add(new MatchedFaceRecord(face, pln, parallelFace, planes[parallelIndex]));
								// Both faces are marked as used, so the partner cannot later start
								// a second pair.
								processedPlane.Add(processedIndex);	//processed is i or parallelIndex
								processedPlane.Add(parallelIndex);
							}
						}
					}
				}
			}
		}

		// Returns null when there is neither a matched pair nor an unpaired cap to try.
		if (planar.Count < 1 && downwardPlane.Count < 1)
			return null;

		// With a profile definition, each matched pair must have a straight boundary edge whose
		// aligned frame gives the face the same X and Y widths as the profile curve's bounding
		// box, within tolerance. That frame then replaces the face plane, so the extrusion axes
		// follow the profile rather than world X and Y. Pairs without such an edge are dropped,
		// and walking backwards lets RemoveAt work without skipping entries.
		if(options.Profile != null)
		{
			IfcRepresentationItem.GeometryGenerateOptions ggo = new IfcRepresentationItem.GeometryGenerateOptions(options.Profile.Database);
			ggo.DeviationTolerance = tol;
			Curve a = options.Profile.hmx(ggo, null);
			BoundingBox bb = a.GetBoundingBox(true);
			double widY = bb.Max.Y - bb.Min.Y;
			double widX = bb.Max.X - bb.Min.X;
			for (int i = planar.Count - 1; i >= 0; i--)
			{
				MatchedFaceRecord pln = planar[i];
				BrepFace face = pln.Face;
				Brep faceBrep = ((Surface)face).ToBrep();
				Plane pl = pln.FacePlane;
				bool found = false;
				for (int j = 0; j < faceBrep.Edges.Count; j++)
				{
					BrepEdge e = faceBrep.Edges[j];
					if (e.IsLinear(linearTolerance))
					{
						Vector3d v = e.PointAtEnd - e.PointAtStart;
						Plane local = new Plane(pl.Origin, v, Vector3d.CrossProduct(pl.ZAxis, v));
						BoundingBox lbb = faceBrep.GetBoundingBox(local);
						double lWidth = lbb.Max.Y - lbb.Min.Y;
						double lHeight = lbb.Max.X - lbb.Min.X;
						if (Math.Abs(lWidth - widY) < linearTolerance && Math.Abs(lHeight - widX) < linearTolerance)
						{	//new plane needed on edges colinear not to X,Y but to profile dimensions
							pln.FacePlane = local;
							found = true;
							break;
						}
					}
				}
				if (!found)
					planar.RemoveAt(i);
			}
		}
		// The pairs are ordered by the size of the profile face. When TargetLength is set, they
		// are re-ordered by how close the extrusion length is to it; the LINQ ordering is stable,
		// so equal lengths keep the size order. PreferLowerFaces then puts the largest upward
		// offset first.
		if (options.SortDescending)
			planar = planar.OrderByDescending(x => x.Face.GetBoundingBox(true).Diagonal.Length).ToList();
		else
			planar = planar.OrderBy(x => x.Face.GetBoundingBox(true).Diagonal.Length).ToList();
		if (!double.IsNaN(options.TargetLength) && options.TargetLength > linearTolerance)
		{
			planar = (from x in planar orderby Math.Abs(x.Offset.Length - options.TargetLength) select x).ToList();
		}
		if (options.PreferLowerFaces)
			planar = planar.OrderByDescending(x => x.Offset.Z).ToList();

		// For each pair, the boundary loops of both faces are split into an outline and holes. The
		// partner's curves are moved back by the offset into the profile face's plane and compared
		// with CurveApproximation.bes. An outline whose value exceeds the tolerance rejects the
		// pair.
		for (int i = 0; i < planar.Count; i++)
		{
			MatchedFaceRecord profile = planar[i];
			BrepFace face = profile.Face;
			BrepFace parallelFace = profile.MatchFace;
			Plane localPlane = profile.FacePlane;
			// The edges are joined twice, first with the default tolerance and then with
			// linearTolerance, so that small gaps the first join leaves are closed.
			Curve[] boundary = Curve.JoinCurves(face.DuplicateFace(false).DuplicateEdgeCurves());
			boundary = Curve.JoinCurves(boundary, linearTolerance);
			if (boundary != null && boundary.Length > 0)
			{
				Curve[] parallelBoundary = Curve.JoinCurves(parallelFace.DuplicateFace(false).DuplicateEdgeCurves(), linearTolerance);
				if (boundary.Length == parallelBoundary.Length)
				{
					ProfileCurveSet profileSet = new ProfileCurveSet(boundary, linearTolerance, radianTolerance);
					ProfileCurveSet parallelSet = new ProfileCurveSet(parallelBoundary, linearTolerance, radianTolerance);
					foreach (Curve hole in parallelSet.Holes)
						hole.Translate(-profile.Offset);
					Curve original = profileSet.Outline.DuplicateCurve();
					Curve sub = parallelSet.Outline.DuplicateCurve();
					sub.Translate(-profile.Offset);
					double dist = CurveApproximation.bes(original, sub, linearTolerance);
					if (!(dist > linearTolerance))
					{
						bool found = true;
						// Holes are first compared in their sorted positions. If any position
						// differs, a greedy pass pairs each profile hole with the first unused
						// partner hole that is within tolerance.
						for (int q = 0; q < profileSet.Holes.Count; q++)
						{
							original = profileSet.Holes[q];
							sub = parallelSet.Holes[q];
							dist = CurveApproximation.bes(original, sub, linearTolerance);
							if (dist > linearTolerance)
							{
								found = false;
								break;
							}
						}
						if (!found)
						{	//greedy approach
							found = true;
							List<Curve> others = new List<Curve>();
							others.AddRange(parallelSet.Holes);
							for (int q = 0; q < profileSet.Holes.Count; q++)
							{
								bool pairFound = false;
								Curve c = profileSet.Holes[q];
								for (int j = 0; j < others.Count; j++)
								{
									Curve d = others[j];
									dist = CurveApproximation.bes(c, d, linearTolerance);
									if (dist < linearTolerance)
									{
										// A matched partner hole is removed, so it cannot be
										// paired with a second profile hole.
										others.RemoveAt(j);
										pairFound = true;
										break;
									}
								}
								if (!pairFound)
								{
									found = false;
									break;
								}
							}
						}
						if (found)
						{
							Curve outer = profileSet.Outline;
							List<Curve> profileCs = new List<Curve>();
							profileCs.AddRange(profileSet.Holes);

							// The frame keeps the face plane's X axis, and its Y axis is
							// multiplied by the sign that IsParallelTo gives between the plane
							// normal and the offset. A downward offset gives -1 and flips Y, so
							// the frame's normal points along the offset and the extrusion runs
							// toward the partner face.
							Plane l1 = new Plane(localPlane.ClosestPoint(outer.PointAtStart), localPlane.XAxis, localPlane.ZAxis.IsParallelTo(profile.Offset, radianTolerance) * localPlane.YAxis);
							Extrusion extrusion = new Extrusion();
							extrusion.SetPathAndUp(l1.Origin, l1.Origin + profile.Offset, l1.YAxis);
							// This transform re-expresses the world-space loops in l1's
							// coordinates, which puts them in world XY, where Extrusion profiles
							// are defined. Without it, the profile would be offset and tilted
							// relative to the path.
							Transform globData = Transform.ChangeBasis(Plane.WorldXY, l1);
							outer.Transform(globData);
							outer = CurveApproximation.bfe(outer, linearTolerance);
							extrusion.SetOuterProfile(outer, true);
							for (int q = 0; q < profileCs.Count; q++)
							{
								profileCs[q].Transform(globData);
								Curve c = CurveApproximation.bfe(profileCs[q], linearTolerance);
								extrusion.AddInnerProfile(c);
							}
							// An invalid extrusion is dropped, and the loop moves on to the next
							// pair.
							if (extrusion.IsValid)
								return extrusion;
						}
					}
				}
			}
		}
		// Edge-path stage: each planar face is tested as the start, against every face that
		// neither is it nor borders it as the end. If the start face's only neighbour is a surface
		// of revolution, the generating curve must be straight with equal radii at both ends. A
		// cone with radii 1 and 2 makes the whole method return null.
		for (int i = 0; i < planarFaces.Count; i++)
		{
			FaceRecord record = planarFaces[i];
			BrepFace brepFace = record.Face;
			Plane localPlane = record.FacePlane;
			HashSet<int> faceEdges = new HashSet<int>(brepFace.AdjacentEdges());
			HashSet<int> adjFaces = new HashSet<int>(brepFace.AdjacentFaces());
			if (adjFaces.Count == 1)
			{
				BrepFace adjFace = modifiedBrep.Faces[adjFaces.First()];
				RevSurface revolved = modifiedBrep.Surfaces[adjFace.SurfaceIndex] as RevSurface;
				if (revolved != null)
				{
					Curve revCurve = revolved.Curve;
					Line revAxis = revolved.Axis;
					if (!CurveApproximation.IsNearlyLinear(revCurve, tol))
						return null;
					Point3d startOnAxis = revAxis.ClosestPoint(revCurve.PointAtStart, false);
					Point3d endOnAxis = revAxis.ClosestPoint(revCurve.PointAtEnd, false);
					double startRadius = revCurve.PointAtStart.DistanceTo(startOnAxis);
					double endRadius = revCurve.PointAtEnd.DistanceTo(endOnAxis);
					if (Math.Abs(startRadius - endRadius) > tol)
						return null;
				}
			}
			for (int j = 0; j < modifiedBrep.Faces.Count; j++)
			{
				if (j != brepFace.FaceIndex && !adjFaces.Contains(j))
				{
					Plane endPlane = planes[j];
					if (!endPlane.IsValid)
						break;
					Point3d test = Point3d.Unset;
					// Both planes are oriented so their normals follow the path from start to end.
					// The end plane is flipped if the start origin lies on its positive side, and
					// the start plane is flipped if the end origin lies on its negative side.
					// Negating the Y axis flips the normal, because a plane's normal is X × Y.
					endPlane.RemapToPlaneSpace(localPlane.Origin, out test);
					if (test.Z > 0)
						endPlane = new Plane(endPlane.Origin, endPlane.XAxis, -endPlane.YAxis);
					localPlane.RemapToPlaneSpace(endPlane.Origin, out test);
					if (test.Z < 0)
						localPlane = new Plane(localPlane.Origin, localPlane.XAxis, -localPlane.YAxis);
					HashSet<int> endEdges = new HashSet<int>(modifiedBrep.Faces[j].AdjacentEdges());
					bool allParallel = true;
					Vector3d direction = Vector3d.Unset;
					Line path = Line.Unset;
					// Every edge that belongs to neither cap must be straight and parallel to the
					// first such edge. That first edge, extended as an infinite line, is cut by
					// the two cap planes to give the path. A side edge from (0,0,0) to (1,0,5)
					// between planes z = 0 and z = 4 gives a path to (0.8,0,4).
					for (int k = 0; k < modifiedBrep.Edges.Count; k++)
					{
						if (!faceEdges.Contains(k) && !endEdges.Contains(k))
						{
							BrepEdge edge = modifiedBrep.Edges[k];
							if (!edge.IsLinear(linearTolerance))
							{
								allParallel = false;
								break;
							}
							Vector3d v = edge.PointAtEnd - edge.PointAtStart;
							if (direction.IsValid)
							{
								if (v.IsParallelTo(direction, radianTolerance) != 0)
									continue;
								allParallel = false;
								break;
							}
							path = new Line(edge.PointAtStart, edge.PointAtEnd);
							double startParam = 0, endParam = 0;
							Rhino.Geometry.Intersect.Intersection.LinePlane(path, localPlane, out startParam);
							Rhino.Geometry.Intersect.Intersection.LinePlane(path, endPlane, out endParam);
							path = new Line(path.PointAt(startParam), path.PointAt(endParam));
							direction = path.To - path.From;
						}
					}
					if (allParallel)
					{
						// The profile plane is perpendicular to the path, so projecting the start
						// face's loops onto it gives the true cross-section even when the start
						// face is slanted.
						Plane profilePlane = new Plane(path.From, direction);
						Transform projection = Transform.PlanarProjection(profilePlane);
						Curve[] edgeCurves = brepFace.DuplicateFace(false).DuplicateEdgeCurves();
						Curve[] loops = null;
						if (edgeCurves.Length == 1)
							loops = new Curve[] { edgeCurves[0] };
						else
							loops = Curve.JoinCurves(edgeCurves, linearTolerance);
						List<Curve> innerLoops = new List<Curve>();
						// After projection, the loop with the largest bounding-box diagonal
						// becomes the outer loop, and a loop it displaces moves to the inner
						// loops.
						Curve outerLoop = loops[0];
						outerLoop.Transform(projection);
						BoundingBox loopBox = outerLoop.GetBoundingBox(profilePlane);
						double largest = loopBox.Diagonal.Length;
						for (int q = 1; q < loops.Length; q++)
						{
							Curve loop = loops[q];
							loop.Transform(projection);
							loopBox = loop.GetBoundingBox(profilePlane);
							if (loopBox.Diagonal.Length > largest)
							{
								innerLoops.Add(outerLoop);
								largest = loopBox.Diagonal.Length;
								outerLoop = loop;
							}
							else
								innerLoops.Add(loop);
						}
						// With a profile definition, the frame is rebuilt from a projected
						// straight edge along which the outer loop's width and height match the
						// profile box. The path is then moved to the loop's centre and cut again
						// by both cap planes. If no edge matches, profilePlane stays Unset and
						// this end face yields nothing.
						if (options.Profile != null)
						{
							BoundingBox profileBox = options.Profile.GetBoundingBox(Transform.Identity, new IfcRepresentationItem.GeometryGenerateOptions(tol, linearTolerance, radianTolerance), (IfcProduct.GeometryCache)null);
							double profileHeight = profileBox.Max.Y - profileBox.Min.Y;
							double profileWidth = profileBox.Max.X - profileBox.Min.X;
							Vector3d pathDirection = profilePlane.ZAxis;
							Point3d origin = profilePlane.Origin;
							profilePlane = Plane.Unset;
							for (int q = 0; q < edgeCurves.Length; q++)
							{
								Curve edgeCurve = edgeCurves[q];
								edgeCurve.Transform(projection);
								if (edgeCurve.IsLinear(linearTolerance))
								{
									Vector3d edgeDirection = edgeCurve.PointAtEnd - edgeCurve.PointAtStart;
									Plane edgePlane = new Plane(origin, edgeDirection, Vector3d.CrossProduct(pathDirection, edgeDirection));
									BoundingBox edgeBox = outerLoop.GetBoundingBox(edgePlane);
									double height = edgeBox.Max.Y - edgeBox.Min.Y;
									double width = edgeBox.Max.X - edgeBox.Min.X;
									if (Math.Abs(height - profileHeight) < linearTolerance && Math.Abs(width - profileWidth) < linearTolerance)
									{
										Point3d centre = edgePlane.PointAt(edgeBox.Center.X, edgeBox.Center.Y);
										profilePlane = new Plane(centre, edgeDirection, edgePlane.YAxis);
										path = new Line(centre, centre + path.Direction);
										double startParam = 0, endParam = 0;
										Rhino.Geometry.Intersect.Intersection.LinePlane(path, localPlane, out startParam);
										Rhino.Geometry.Intersect.Intersection.LinePlane(path, endPlane, out endParam);
										path = new Line(path.PointAt(startParam), path.PointAt(endParam));
										break;
									}
								}
							}
						}
						if (profilePlane.IsValid)
						{
							Transform globData = Transform.ChangeBasis(Plane.WorldXY, profilePlane);
							outerLoop.Transform(globData);
							Extrusion extrusion = new Extrusion();
							extrusion.SetPathAndUp(path.From, path.To, profilePlane.YAxis);
							Curve outer = CurveApproximation.bfe(outerLoop, linearTolerance);
							extrusion.SetOuterProfile(outer, true);
							for (int q = 0; q < innerLoops.Count; q++)
							{
								innerLoops[q].Transform(globData);
								extrusion.AddInnerProfile(CurveApproximation.bfe(innerLoops[q], linearTolerance));
							}
							// The start cap normal is expressed in profile-plane coordinates, with
							// its sign chosen so its Z is non-negative. A cap perpendicular to the
							// path maps onto the Z axis and gets no miter; a cap tilted 45° maps
							// to about (0, 0.707, 0.707) and sets a miter normal.
							Point3d mapped = Point3d.Unset;
							profilePlane.RemapToPlaneSpace(profilePlane.Origin + localPlane.ZAxis, out mapped);
							Vector3d n1 = ((mapped.Z < 0) ? -1 : 1) * new Vector3d(mapped.X, mapped.Y, mapped.Z);
							if (n1.IsParallelTo(Vector3d.ZAxis, radianTolerance) == 0)
								extrusion.MiterPlaneNormalAtStart = n1;
							// The origin is moved to the path end, so the end cap normal is
							// expressed relative to that end of the extrusion.
							profilePlane.Origin = path.To;
							profilePlane.RemapToPlaneSpace(path.To + endPlane.ZAxis, out mapped);
							n1 = ((mapped.Z < 0) ? -1 : 1) * new Vector3d(mapped.X, mapped.Y, mapped.Z);
							if (n1.IsParallelTo(Vector3d.ZAxis, radianTolerance) == 0)
								extrusion.MiterPlaneNormalAtEnd = n1;
							return extrusion;
						}
					}
				}
			}
		}
		// When no profile-aligned result exists, the whole search runs once more without the
		// profile on the already merged and shrunk brep. The copy's Profile is null, so the
		// recursion goes no deeper.
		if (options.Profile != null)
			return CreateExtrusionFromBrep(modifiedBrep, new ExtrusionOptions(options) { Profile = null }, tol);
		// Final stage for caps with no parallel partner. A later valid-plane face that also
		// borders all but one face serves as the end, and a straight edge on neither face serves
		// as the path. The loops of both faces are projected onto a plane perpendicular to that
		// edge and must match one for one, and every side face must be a four-edged strip along
		// the path.
		foreach (int i in downwardPlane)
		{
			Plane localPlane = planes[i];
			BrepFace brepFace = modifiedBrep.Faces[i];
			List<int> edges = brepFace.AdjacentEdges().ToList();
			List<int> adjFaces = brepFace.AdjacentFaces().ToList();
			for (int p = i + 1; p < planes.Count; p++)
			{
				Plane endPlane = planes[p];
				if (endPlane.IsValid)
				{
					BrepFace endFace = modifiedBrep.Faces[p];
					if (endFace.AdjacentFaces().Length + 2 == modifiedBrep.Faces.Count)   //solid
					{
						List<int> joinIndices = edges.ToList();
						joinIndices.AddRange(endFace.AdjacentEdges());
						for (int qj = 0; qj < modifiedBrep.Edges.Count; qj++)
						{
							if (!joinIndices.Contains(qj))
							{
								BrepEdge e = modifiedBrep.Edges[qj];
								if (e.IsLinear(tol))
								{
									Line alternateEdge = new Line(e.PointAtStart, e.PointAtEnd);
									// The edge is oriented so it starts at the end nearer the
									// start face's plane origin, so the path leads away from the
									// start face.
									if (localPlane.Origin.DistanceTo(alternateEdge.To) < localPlane.Origin.DistanceTo(alternateEdge.From))
										alternateEdge = new Line(alternateEdge.To, alternateEdge.From);

									Vector3d l1 = (alternateEdge.To - alternateEdge.From);
									// Loops are ordered by decreasing bounding-box diagonal, so
									// index 0 is taken as the outer loop.
									List<Curve> alternateProfile = Curve.JoinCurves(brepFace.DuplicateFace(false).DuplicateEdgeCurves()).OrderByDescending(x => x.GetBoundingBox(true).Diagonal.Length).ToList();
									List<Curve> pro = Curve.JoinCurves(endFace.DuplicateFace(false).DuplicateEdgeCurves()).OrderByDescending(x => x.GetBoundingBox(true).Diagonal.Length).ToList();

									// l2 is perpendicular to both the path and the outer loop's
									// start tangent. The frame built from (l2 × l1, l2) therefore
									// has its normal along the path, and projecting onto it gives
									// the cross-section.
									Vector3d l2 = Vector3d.CrossProduct(l1, alternateProfile[0].TangentAtStart);
									Plane l3 = new Plane(alternateEdge.From, Vector3d.CrossProduct(l2, l1), l2);

									Transform op4 = Transform.PlanarProjection(l3);
									for (int j = 0; j < pro.Count; j++)
									{
										Curve sop2 = pro[j];
										sop2.Transform(op4);
										if (sop2 is PolyCurve)
										{
											PolyCurve sop3 = CurveApproximation.SimplifyPolyCurve(sop2 as PolyCurve, false, false, options.Tolerance, options.AngleTolerance);
											if (sop3 != null)
												pro[j] = sop3;
										}
									}
									bool found2 = true;
									for (int j = 0; j < alternateProfile.Count; j++)
									{
										Curve sop1 = alternateProfile[j];
										sop1.Transform(op4);
										if (sop1 is PolyCurve)
										{
											PolyCurve sop2 = CurveApproximation.SimplifyPolyCurve(sop1 as PolyCurve, false, false, options.Tolerance, options.AngleTolerance);
											if (sop2 != null)
												sop1 = sop2;
										}
										bool found = false;
										// The loop walks a copy of the list, so removing a matched
										// end loop inside it is allowed; each end loop can match
										// only one start loop.
										foreach (Curve sop2 in new List<Curve>(pro))
										{
											if (CurveApproximation.bes(sop1, sop2, linearTolerance) < tol)
											{
												found = true;
												pro.Remove(sop2);
												break;
											}
										}
										if (!found)
										{
											found2 = false;
											break;
										}
									}
									if (found2)
									{
										foreach (int y in adjFaces)
										{
											BrepFace adjFace = modifiedBrep.Faces[y];
											int[] adjFaceEdges = adjFace.AdjacentEdges();
											if (adjFaceEdges.Length != 4)
											{
												found2 = false;
												break;
											}
											else
											{
												Curve edge2 = null;
												Curve edge3 = null;
												Curve edge4 = null;
												Curve edge5 = null;
												// The four edges of a side face are taken to
												// alternate around it. If the first edge belongs to
												// a cap, indices 1 and 3 are the lengthwise edges;
												// otherwise indices 0 and 2 are.
												if (joinIndices.Contains(adjFaceEdges[0]))
												{
													edge3 = modifiedBrep.Edges[adjFaceEdges[1]].DuplicateCurve();	//parallel
													edge5 = modifiedBrep.Edges[adjFaceEdges[3]].DuplicateCurve();
													edge2 = modifiedBrep.Edges[adjFaceEdges[0]].DuplicateCurve();	//same as profile edges
													edge4 = modifiedBrep.Edges[adjFaceEdges[2]].DuplicateCurve();
												}
												else
												{
													edge3 = modifiedBrep.Edges[adjFaceEdges[0]].DuplicateCurve();
													edge5 = modifiedBrep.Edges[adjFaceEdges[2]].DuplicateCurve(); 
													edge2 = modifiedBrep.Edges[adjFaceEdges[1]].DuplicateCurve();
													edge4 = modifiedBrep.Edges[adjFaceEdges[3]].DuplicateCurve();
												}
												if (!CurveApproximation.IsNearlyLinear(edge3, tol) || !CurveApproximation.IsNearlyLinear(edge5, tol))
												{
													found2 = false;
													break;
												}
												else
												{
													Vector3d line2 = edge3.PointAtEnd - edge3.PointAtStart;
													Vector3d line3 = edge5.PointAtEnd - edge5.PointAtStart;
													if (l1.IsParallelTo(line2, radianTolerance) == 0)
													{
														found2 = false;
														break;
													}
													else if (l1.IsParallelTo(line3, radianTolerance) == 0)
													{
														found2 = false;
														break;
													}
													else
													{
														int pds3 = adjFace.Degree(0);
														int pds4 = adjFace.Degree(1);
														Brep testFace = adjFace.DuplicateFace(false);
														if (!(pds3 == 1 && pds4 == 0))
														{
															Plane localL5 = Plane.Unset;
															if (!testFace.Faces[0].TryGetPlane(out localL5, linearTolerance))
															{
																// A non-planar side face is rebuilt as an edge
																// surface from its four edges and accepted if the
																// two areas differ by at most 1%: an area of 10.05
																// against 10.0 gives 0.005 and passes.
																Brep brep2 = Brep.CreateEdgeSurface(new List<Curve>() { edge3, edge2, edge5, edge4 });
																if (brep2 == null)
																{
																	found2 = false;
																	break;
																}
																else
																{
																	double area2 = adjFace.DuplicateFace(false).GetArea();
																	double area3 = brep2.GetArea();
																	if (Math.Abs(area2 / area3 - 1) > 0.01)
																	{
																		found2 = false;
																		break;
																	}
																}
															}
														}
													}
												}
											}
										}
										if (found2)
										{
											Extrusion extrusion = new Extrusion();
											// The loops are moved into l3's coordinates so they
											// lie in world XY, as the Extrusion profile requires.
											Transform toWorld = Transform.ChangeBasis(Plane.WorldXY, l3);
											alternateProfile[0].Transform(toWorld);
											extrusion.SetOuterProfile(alternateProfile[0], true);
											foreach (Curve inner in alternateProfile.Skip(1))
											{
												inner.Transform(toWorld);
												extrusion.AddInnerProfile(inner);
											}
											extrusion.SetPathAndUp(alternateEdge.From, alternateEdge.To, l3.YAxis);	//path is a line inside the face
											Point3d test = Point3d.Unset;
											// The miter normals are worked out as in the edge-path
											// stage, using the start plane at the path start and
											// the end plane at the path end.
											l3.RemapToPlaneSpace(l3.Origin + localPlane.ZAxis, out test);
											Vector3d n1 = ((test.Z < 0) ? -1 : 1) * new Vector3d(test.X, test.Y, test.Z);
											if (n1.IsParallelTo(Vector3d.ZAxis, radianTolerance) == 0)
												extrusion.MiterPlaneNormalAtStart = n1;
											l3.Origin = alternateEdge.To;
											l3.RemapToPlaneSpace(alternateEdge.To + endPlane.ZAxis, out test);
											n1 = ((test.Z < 0) ? -1 : 1) * new Vector3d(test.X, test.Y, test.Z);
											if (n1.IsParallelTo(Vector3d.ZAxis, radianTolerance) == 0)
												extrusion.MiterPlaneNormalAtEnd = n1;
											return extrusion;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Finds the base profile of a prism-like brep. The largest planar face that has a parallel
	/// planar face opposite it and straight side walls is used. On success, profile is set to that
	/// face's outer loop, its remaining loops go into alterations, and profileToAxis holds the
	/// offset of the last compared loop pair. ShrinkFaces alters the caller's brep.
	/// </summary>
	internal static bool FindProfileCurves(Brep brep, ref Curve profile, List<Curve> alterations, ref Vector3d profileToAxis, double linearTol, double angularTol)
	{
		if (alterations == null)
			alterations = new List<Curve>();
		Plane main = Plane.Unset;
		BrepFace topFace = null;
		double biggestArea = 0;
		List<double> areas = new List<double>();
		List<BrepFace> processFaces = new List<BrepFace>();
		List<Plane> planes = new List<Plane>();
		List<Plane> planes2 = new List<Plane>();
		int i = 0;
		Plane pln = Plane.WorldXY;
		brep.Faces.ShrinkFaces();
		for (; i < brep.Faces.Count; i++)
		{
			AreaMassProperties face = AreaMassProperties.Compute(brep.Faces[i]);
			if (face != null)
			{
				if (((Surface)brep.Faces[i]).TryGetPlane(out pln, linearTol))
				{
					int itr = 0;
					// Insertion keeps areas, processFaces and planes in descending area order,
					// with ties placed before existing equal entries. For areas [10, 4], a new
					// face of area 6 goes to index 1, giving [10, 6, 4].
					for (; itr < areas.Count; itr++)
					{
						if (face.Area >= areas[itr])
							break;
					}
					areas.Insert(itr, face.Area);
					processFaces.Insert(itr, brep.Faces[i]);
					planes.Insert(itr, pln);
					// planes2 is indexed by face index, holding Unset for non-planar faces, unlike
					// planes, which follows the area order.
					planes2.Add(pln);
				}
				else
				{
					planes2.Add(Plane.Unset);
					if (face.Area > biggestArea)
					{
						biggestArea = face.Area;
						topFace = brep.Faces[i];
					}
				}
			}
		}
		if (processFaces.Count < 2)
			return false;
		main = planes[0];
		topFace = processFaces[0];

		for (int j = 0; j < processFaces.Count; j++)
		{
			BrepFace outside = processFaces[j];
			Plane localPlane = planes[j];
			int[] adjEdgeIndices = outside.AdjacentEdges();
			List<int> adjFaceIndices = new List<int>(outside.AdjacentFaces());
			// As in CreateExtrusionFromBrep, a cap borders every face except itself and one
			// opposite face.
			if (adjFaceIndices.Count == brep.Faces.Count - 2)   //solid
			{
				for (int k = 0; k < brep.Faces.Count; k++)
				{
					if (k != outside.FaceIndex && !adjFaceIndices.Contains(k))
					{
						Plane subPlane = planes2[k];
						if (subPlane.IsValid && subPlane.ZAxis.IsParallelTo(localPlane.ZAxis, angularTol) != 0)   //this is for extruded solids
						{
							topFace = outside;
							main = localPlane;
							bool isLinear = true;
							foreach (int ei in adjEdgeIndices)
							{
								BrepEdge e = brep.Edges[ei];
								int[] adjIndices = e.AdjacentFaces();
								foreach (int _f in adjIndices)
								{
									if (_f != outside.FaceIndex)
									{
										BrepFace sub = brep.Faces[_f];
										if (e.IsLinear(linearTol))
										{
											if (sub.Degree(0) != 1 || sub.Degree(1) !=1)
											{
												Plane localPln = Plane.WorldXY;
												if (!((Surface)sub).TryGetPlane(out localPln, linearTol))
													isLinear = false;
											}
										}
										else if (sub.Degree(0) != 1 && sub.Degree(1) != 1)
											isLinear = false;
									}
								}
							}

							if (isLinear)
							{
								BrepFace inside = brep.Faces[k];
								Curve[] a1 = Curve.JoinCurves(outside.DuplicateFace(false).DuplicateEdgeCurves());
								a1 = Curve.JoinCurves(a1, linearTol);
								if (a1 != null && a1.Length > 0)
								{
									Curve[] a2 = Curve.JoinCurves(inside.DuplicateFace(false).DuplicateEdgeCurves(), linearTol);
									if (a1.Length == a2.Length)
									{
										List<Curve> profileCs = new List<Curve>();
										// The profile is the loop with the largest bounding-box
										// diagonal. All loops are also inserted in ascending
										// length order, with ties placed after existing equal
										// lengths, so they can be paired by position with the
										// opposite face's loops.
										profile = a1[0];
										BoundingBox bb = profile.GetBoundingBox(true);
										double fixedAuxValue = bb.Diagonal.Length;
										foreach (Curve q in a1)
										{
											int qj = 0;
											double len = q.GetLength();
											bb = q.GetBoundingBox(true);
											if (bb.Diagonal.Length > fixedAuxValue)
											{
												fixedAuxValue = bb.Diagonal.Length;
												profile = q;
											}
											for (; qj < profileCs.Count; qj++)
											{
												if (profileCs[qj].GetLength() > len)
													break;
											}
											profileCs.Insert(qj, q);
										}
										List<Curve> parallelBoundary = new List<Curve>();
										foreach (Curve q in a2)
										{
											int qj = 0;
											double len = q.GetLength();
											for (; qj < parallelBoundary.Count; qj++)
											{
												if (parallelBoundary[qj].GetLength() > len)
													break;
											}
											parallelBoundary.Insert(qj, q);
										}
										bool found = true;
										for (int v = 0; v < profileCs.Count; v++)
										{
											Curve q = profileCs[v];
											Curve r = parallelBoundary[v].DuplicateCurve();	//no projection occurring here
											double t = 0;
											r.ClosestPoint(q.PointAtStart, out t);
											Point3d brepExt = r.PointAt(t);
											// The offset runs from a loop's start point to the
											// nearest point on the matching opposite loop. Pairs
											// whose offset is below linearTol are not compared
											// further.
											profileToAxis = brepExt - q.PointAtStart;
											if (profileToAxis.Length >= linearTol)
											{
												r.Translate(-profileToAxis);
												double dist2 = CurveApproximation.bes(q, r, linearTol);
												if (dist2 > linearTol)
													found = false;
											}
										}
										if (found)
										{
											// The outer profile is removed, so only the hole loops
											// are added to alterations.
											profileCs.Remove(profile);
											alterations.AddRange(profileCs);
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Interactive command: it prompts for breps, with a numeric option that defaults to twice the
	/// absolute tolerance and sets the largest volume difference allowed. Each selected solid is
	/// replaced by an Extrusion when sweeping one planar face's boundary onto a parallel planar
	/// face reproduces its bounding box, centroid and volume. The count of replacements is printed
	/// and returned.
	/// </summary>
	internal static int ReplaceSolidsWithExtrusions(RhinoDoc doc)
	{
		Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject();
		go.SetCommandPrompt(StringTable.qtp(25859));
		go.GeometryFilter = ObjectType.Brep;
		go.SubObjectSelect = true;
		double units = 0.0001;
		double rad = 0.017453292519943295;
		if (doc != null)
		{
			units = doc.ModelAbsoluteTolerance;
			// With a document, the angle tolerance used for the parallel-normal test is twice the
			// model's angle tolerance.
			rad = 2 * doc.ModelAngleToleranceRadians;
		}
		OptionDouble area = new OptionDouble(2 * units);
		go.AddOptionDouble(StringTable.qtp(25913), ref area);
		GetResult rs = go.GetMultiple(1, 0);
		// Picking the option returns GetResult.Option, so the prompt is repeated until objects are
		// picked or the command ends.
		while (rs == GetResult.Option)
			rs = go.GetMultiple(1, 0);
		if (go.CommandResult() != Rhino.Commands.Result.Success)
			return 0;
		int counter = 0;
		doc.Objects.UnselectAll();
		double maxVolumeMismatch = area.CurrentValue;
		for (int i = 0; i < go.ObjectCount; i++)
		{
			ObjRef boref = go.Object(i);
			// The brep is duplicated, so shrinking faces below does not change the document
			// object.
			Brep brep = boref.Brep().DuplicateBrep();
			if (brep != null)
			{
				brep.Faces.ShrinkFaces();
				if (brep.IsSolid)
				{
					try
					{
						List<Plane> allPlanes = new List<Plane>(brep.Faces.Count);
						List<int> planarIndices = new List<int>(brep.Faces.Count);
						Plane p;
						for (int j = 0; j < brep.Faces.Count; j++)
						{
							if (((Surface)brep.Faces[j]).TryGetPlane(out p, units))
							{
								allPlanes.Add(p);
								planarIndices.Add(j);
							}
						}
						if (allPlanes.Count > 1)
						{
							bool cont = false;
							int index = allPlanes.Count - 1;
							for (int j = 0; j < index; j++)
							{
								if (cont)
									break;
								Vector3d v1 = allPlanes[j].ZAxis;
								v1.Unitize();
								for (int k = j + 1; k < allPlanes.Count; k++)
								{
									Vector3d v2 = allPlanes[k].ZAxis;
									v2.Unitize();
									if (v1.IsParallelTo(v2, rad) != 0)
									{
										BrepFace face = brep.Faces[planarIndices[j]];
										int[] adjacentEdgeIndices = face.AdjacentEdges();
										List<Curve> edges = new List<Curve>(adjacentEdgeIndices.Length);
										for (int l = 0; l < adjacentEdgeIndices.Length; l++)
											edges.Add(brep.Edges[adjacentEdgeIndices[l]].DuplicateCurve());
										Curve[] profiles = Curve.JoinCurves(edges);
										if (profiles != null && profiles.Length > 0)
										{
											// The sweep vector is the perpendicular distance from
											// face j's plane to face k's plane origin. For plane j
											// at z = 0 and origin k at (3,4,10), start is (3,4,0)
											// and astart is (0,0,10).
											Point3d start = allPlanes[j].ClosestPoint(allPlanes[k].Origin);
											Vector3d astart = allPlanes[k].Origin - start;
											Brep newBrep = SweepProfileBrep(profiles, astart, units);	//not extrusion to avoid extrusion fields and IfcShellBasedSurfaceModel
											if (newBrep != null)
											{
												BoundingBox tmp1 = brep.GetBoundingBox(true);
												BoundingBox tmp2 = newBrep.GetBoundingBox(true);
												// Both bounding-box corners must match within units
												// before the costlier mass-property comparison runs.
												if (tmp1.Min.DistanceTo(tmp2.Min) < units)
												{
													if (tmp1.Max.DistanceTo(tmp2.Max) < units)
													{
														VolumeMassProperties mp1 = VolumeMassProperties.Compute(brep);
														VolumeMassProperties mp2 = VolumeMassProperties.Compute(newBrep);
														if (mp1.Centroid.DistanceTo(mp2.Centroid) < units && Math.Abs(mp1.Volume - mp2.Volume) < maxVolumeMismatch)
														{
															Extrusion extrusion = new Extrusion();
															// This counts edge curves, not loops: a face bounded
															// by one closed edge has a single loop and takes the
															// simpler branch.
															if (edges.Count > 1)
															{
																// The longest joined loop becomes the outer profile.
																double longestLength = profiles[0].GetLength();
																int index2 = 0;
																for (int l = 1; l < profiles.Length; l++)
																{
																	double aLength = profiles[l].GetLength();
																	if (aLength > longestLength)
																	{
																		longestLength = aLength;
																		index2 = l;
																	}
																}
																Curve outer = profiles[index2].DuplicateCurve();
																// The loops are expressed in a frame at the sweep
																// start using face j's axes, so they lie in world XY
																// for the Extrusion.
																Transform globData = Transform.ChangeBasis(Plane.WorldXY, new Plane(start, allPlanes[j].XAxis, allPlanes[j].YAxis));
																outer.Transform(globData);
																extrusion.SetOuterProfile(outer, true);
																for (int l = 1; l < profiles.Length; l++)
																{
																	if (l != index2)
																	{
																		Curve curve = profiles[l].DuplicateCurve();
																		curve.Transform(globData);
																		extrusion.AddInnerProfile(curve);
																	}
																}
															}
															else
															{
																Curve outer = profiles[0].DuplicateCurve();
																Transform globData = Transform.ChangeBasis(Plane.WorldXY, new Plane(start, allPlanes[j].XAxis, allPlanes[j].YAxis));
																outer.Transform(globData);
																extrusion.SetOuterProfile(outer, true);
															}
															extrusion.SetPathAndUp(start, start + astart, allPlanes[j].YAxis);
															counter++;
															if (doc != null)
															{
																// After a replacement, cont ends both pair loops, so
																// each object is replaced at most once.
																doc.Objects.Replace(boref.ObjectId, extrusion);
																cont = true;
																break;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
				else
					printMessage(StringTable.qtp(26056));
				// Every processed object is reselected, whether or not it was replaced.
				doc.Objects.Select(boref);
			}
		}
		printMessage(counter.ToString() + StringTable.qtp(26001) + go.ObjectCount.ToString() + StringTable.qtp(25689));
		return counter;
	}
	/// <summary>
	/// Builds a closed brep by sweeping boundary loops along travel. Each loop is simplified and
	/// extruded into a side wall. Planar faces made from the loops are added at the start and again
	/// translated by travel, and everything is joined. A single joined piece is returned; several
	/// pieces are merged into one brep without joining, and a failed join returns null.
	/// </summary>
	internal static Brep SweepProfileBrep(Curve[] boundary, Vector3d travel, double linearTol)
	{
		List<Brep> loftables = new List<Brep>(boundary.Length + 2);
		for (int i = 0; i < boundary.Length; i++)
		{
			Curve c = boundary[i];
			Curve simplified = c.Simplify(CurveSimplifyOptions.Merge, linearTol, 0.08726646259971647);
			if (simplified != null)
			{
				c = simplified;
				// The simplified curve is written back into the caller's array, so the planar caps
				// are built from the same curves as the side walls and their edges line up for
				// joining.
				boundary[i] = c;
			}
			Surface s = Surface.CreateExtrusion(c, travel);
			if (s != null)
			{
				Brep b = s.ToBrep();
				if (b != null)
					loftables.Add(b);
			}
		}
		Brep[] shellBreps = Brep.CreatePlanarBreps(boundary, linearTol);
		if (shellBreps != null && shellBreps.Length > 0)
		{
			for (int i = 0; i < shellBreps.Length; i++)
			{
				Brep planarBrep = shellBreps[i];
				loftables.Add(planarBrep);
				Brep atop = planarBrep.DuplicateBrep();
				atop.Transform(Transform.Translation(travel));
				loftables.Add(atop);
			}
		}
		Brep[] loftedBrep = Brep.JoinBreps(loftables, linearTol);
		if (loftedBrep == null)
			return null;
		if (loftedBrep.Length == 1)
			return loftedBrep[0];
		return Brep.MergeBreps(loftedBrep, linearTol);
	}
	/// <summary>
	/// The normal is taken at the midpoint of the first face's parameter domain, unitized and
	/// scaled by amount. For an XY face with a +Z normal and amount 2, the travel is (0,0,2), and
	/// the result is capped.
	/// </summary>
	internal static Brep ExtrudeAlongNormal(Brep brep, double amount, double tolerance)
	{
		Vector3d normal = ((Surface)brep.Faces[0]).NormalAt(((Surface)brep.Faces[0]).Domain(0).Mid, ((Surface)brep.Faces[0]).Domain(1).Mid);
		normal.Unitize();
		return ExtrudeFacesToBrep(brep, amount * normal, true, tolerance);
	}
	/// <summary>
	/// A single face has its joined edge curves swept straight away, without the cap step. With
	/// several faces, each face is swept on its own, optionally capped and turned outward, and the
	/// pieces are merged, not joined. Faces whose sweep fails are left out, and null means none
	/// succeeded.
	/// </summary>
	internal static Brep ExtrudeFacesToBrep(Brep brep, Vector3d travel, bool cap, double linearTol)
	{
		if (brep.Faces.Count == 1)
		{
			int[] edges = brep.Faces[0].AdjacentEdges();
			List<Curve> finalLoft = new List<Curve>(edges.Length);
			for (int i = 0; i < edges.Length; i++)
				finalLoft.Add(brep.Edges[edges[i]].DuplicateCurve());
			Curve[] joinF = Curve.JoinCurves(finalLoft, linearTol);
			Brep ret = SweepProfileBrep(joinF, travel, linearTol);
			return ret;
		}
		else
		{
			List<Brep> outputs = new List<Brep>(brep.Faces.Count);
			for (int j = 0; j < brep.Faces.Count; j++)
			{
				int[] edges = brep.Faces[j].AdjacentEdges();
				List<Curve> loft_edges = new List<Curve>(edges.Length);
				for (int i = 0; i < edges.Length; i++)
					loft_edges.Add(brep.Edges[edges[i]].DuplicateCurve());
				Curve[] joinP = Curve.JoinCurves(loft_edges, linearTol);
				Brep fallback = SweepProfileBrep(joinP, travel, linearTol);
				if (fallback != null)
				{
					if (cap)
					{
						Brep capped = fallback.CapPlanarHoles(linearTol);
						if (capped != null)
						{
							if (capped.SolidOrientation == BrepSolidOrientation.Inward)
								capped.Flip();
							fallback = capped;
						}
					}
					outputs.Add(fallback);
				}
			}
			if (outputs.Count == 0)
				return null;
			Brep output = Brep.MergeBreps(outputs, linearTol);
			return output;
		}
	}
	/// <summary>
	/// Holds a planar face, its plane, and the indices of its adjacent faces, captured when the
	/// record is made.
	/// </summary>
	internal class FaceRecord
	{
		internal BrepFace Face;
		internal Plane FacePlane = Plane.Unset;
		internal List<int> AdjacentFaceIndices = new List<int>();
		internal FaceRecord(BrepFace face, Plane plane)
		{
			Face = face;
			AdjacentFaceIndices.AddRange(face.AdjacentFaces());
			FacePlane = plane;
		}
	}
	/// <summary>
	/// Adds the opposite cap to a FaceRecord. Offset is the perpendicular vector from the face's
	/// plane to the partner plane's origin: for a face plane at z = 0 and a partner origin (2,1,5),
	/// Offset is (0,0,5). It serves as the extrusion path and as a sort key.
	/// </summary>
	internal class MatchedFaceRecord : FaceRecord
	{
		internal BrepFace MatchFace;
		internal Vector3d Offset = Vector3d.Unset;
		internal MatchedFaceRecord(BrepFace face, Plane plane, BrepFace matchFace, Plane matchPlane) : base(face, plane)
		{
			Offset = matchPlane.Origin - plane.ClosestPoint(matchPlane.Origin);
			MatchFace = matchFace;
		}
	}
	/// <summary>
	/// Splits a face's joined boundary loops into one outline and the remaining holes, each passed
	/// through CurveApproximation.bez. The outline is the loop with the largest bounding-box
	/// diagonal; a displaced outline becomes a hole. The holes are kept in ascending length order,
	/// with the lengths list holding the matching lengths, so the two faces' holes can be compared
	/// by position.
	/// </summary>
	internal class ProfileCurveSet
	{
		internal Curve Outline;
		internal List<Curve> Holes = new List<Curve>();
		internal ProfileCurveSet(Curve[] boundary, double tol, double radian)
		{
			Outline = CurveApproximation.bez(boundary[0], tol, radian);
			double longest = Outline.GetLength();
			List<double> lengths = new List<double>();
			BoundingBox bb = Outline.GetBoundingBox(true);
			double fixedAuxValue = bb.Diagonal.Length;
			for (int i = 1; i < boundary.Length; i++)
			{
				Curve q = CurveApproximation.bez(boundary[i], tol, radian);
				double len = q.GetLength();
				bb = q.GetBoundingBox(true);
				if (bb.Diagonal.Length > fixedAuxValue)
				{
					fixedAuxValue = bb.Diagonal.Length;
					Curve tmp = Outline;
					double tmp2 = longest;
					Outline = q;
					longest = len;
					q = tmp;
					len = tmp2;
				}
				int j = 0;
				for (; j < Holes.Count; j++)
				{
					if (lengths[j] > len)
						break;
				}
				Holes.Insert(j, q);
				lengths.Insert(j, len);
			}
		}
	}
	/// <summary>
	/// Settings for CreateExtrusionFromBrep. Tolerance and AngleTolerance, in radians, drive every
	/// geometric comparison. A NaN TargetLength switches off the length preference, and a null
	/// Profile switches off profile alignment. The copy constructor copies all seven settings,
	/// which is how the rerun without a profile is made.
	/// </summary>
	internal class ExtrusionOptions
	{
		internal double Tolerance;
		internal bool SortDescending;
		internal bool MergeCoplanar;
		internal bool PreferLowerFaces;
		internal IfcProfileDef Profile { get; set; }
		internal double AngleTolerance = 0.0017453292519943296;
		internal double TargetLength = double.NaN;
		internal ExtrusionOptions(double tolerance)
		{
			Tolerance = tolerance;
		}
		internal ExtrusionOptions(ExtrusionOptions options)
		{
			Tolerance = options.Tolerance;
			AngleTolerance = options.AngleTolerance;
			SortDescending = options.SortDescending;
			MergeCoplanar = options.MergeCoplanar;
			TargetLength = options.TargetLength;
			Profile = options.Profile;
			PreferLowerFaces = options.PreferLowerFaces;
		}
	}
}
