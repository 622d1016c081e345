using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Geometry
{
	/// <summary>A stored point position.</summary>
	public class PointLocation
	{
		internal Point3d Location;
		internal PointLocation(Point3d location) { Location = location; }
	}

	/// <summary>Entry of the point index: its number (nodeIndex, also read as Id, Key and Reference) and position.</summary>
	public class TreeNode<TKey, TLocation>
	{
		internal TKey nodeIndex;
		internal TLocation location;
		internal TreeNode(TKey key, TLocation location) { nodeIndex = key; this.location = location; }
		internal TKey Id => nodeIndex;
		internal TKey Key => nodeIndex;
		internal TKey Reference => nodeIndex;
	}

	/// <summary>
	/// Point index for merging coincident points: points go into cubic cells as large as the
	/// tolerance, so a lookup only compares the points of the cells around it. A lookup gives the
	/// nearest stored point within the tolerance, or null.
	/// </summary>
	public class NodeOctree
	{
		readonly double mTolerance;
		readonly Dictionary<(long, long, long), List<TreeNode<int, PointLocation>>> mCells = new Dictionary<(long, long, long), List<TreeNode<int, PointLocation>>>();
		readonly List<TreeNode<int, PointLocation>> mNodes = new List<TreeNode<int, PointLocation>>();
		/// <summary>Points per cell before it would split; the cells here never split, so it is only kept.</summary>
		internal int mNodeCapacity = 8;

		internal NodeOctree(double tolerance) { mTolerance = tolerance > 0 ? tolerance : 1e-8; }
		internal NodeOctree(double tolerance, BoundingBox bounds) : this(tolerance) { }

		internal int Count => mNodes.Count;

		(long, long, long) Cell(Point3d p) => ((long)Math.Floor(p.X / mTolerance), (long)Math.Floor(p.Y / mTolerance), (long)Math.Floor(p.Z / mTolerance));

		internal void insert(TreeNode<int, PointLocation> node)
		{
			var key = Cell(node.location.Location);
			if (!mCells.TryGetValue(key, out var list))
				mCells[key] = list = new List<TreeNode<int, PointLocation>>();
			list.Add(node);
			mNodes.Add(node);
		}
		internal void Add(TreeNode<int, PointLocation> node) => insert(node);
		internal TreeNode<int, PointLocation> add(int id, Point3d point)
		{
			TreeNode<int, PointLocation> node = new TreeNode<int, PointLocation>(id, new PointLocation(point));
			insert(node);
			return node;
		}
		internal TreeNode<int, PointLocation> Add(int id, Point3d point) => add(id, point);
		internal void AddPoint(int id, Point3d point) => add(id, point);
		/// <summary>Adds the polyline's points that are not yet stored, numbered on from Count.</summary>
		internal void AddPolyline(Polyline polyline)
		{
			foreach (Point3d p in polyline)
				if (Find(p) == null)
					Add(Count + 1, p);
		}
		internal void ate(Polyline polyline) => AddPolyline(polyline);
		internal void Remove(TreeNode<int, PointLocation> node)
		{
			if (mCells.TryGetValue(Cell(node.location.Location), out var list))
				list.Remove(node);
			mNodes.Remove(node);
		}

		/// <summary>Nearest stored point within tolerance of p, or null.</summary>
		internal TreeNode<int, PointLocation> Find(Point3d p, double tolerance)
		{
			long r = Math.Max(1, (long)Math.Ceiling(tolerance / mTolerance));
			TreeNode<int, PointLocation> best = null;
			double bestDistance = tolerance;
			// A tolerance much larger than the cells would visit more cells than there are points.
			if (Math.Pow(2 * r + 1, 3) > mNodes.Count)
			{
				foreach (var node in mNodes)
				{
					double d = node.location.Location.DistanceTo(p);
					if (d <= bestDistance)
					{
						best = node;
						bestDistance = d;
					}
				}
				return best;
			}
			var c = Cell(p);
			for (long i = c.Item1 - r; i <= c.Item1 + r; i++)
				for (long j = c.Item2 - r; j <= c.Item2 + r; j++)
					for (long k = c.Item3 - r; k <= c.Item3 + r; k++)
						if (mCells.TryGetValue((i, j, k), out var list))
							foreach (var node in list)
							{
								double d = node.location.Location.DistanceTo(p);
								if (d <= bestDistance)
								{
									best = node;
									bestDistance = d;
								}
							}
			return best;
		}
		internal TreeNode<int, PointLocation> Find(Point3d p) => Find(p, mTolerance);
		internal TreeNode<int, PointLocation> Search(Point3d p) => Find(p, mTolerance);
		internal TreeNode<int, PointLocation> checkDuplicate(Point3d p) => Find(p, mTolerance);
		internal TreeNode<int, PointLocation> FindNARC(Point3d p) => Find(p, mTolerance);
		internal List<Point3d> GetPoints() => mNodes.Select(x => x.location.Location).ToList();
		internal IEnumerable<Point3d> atf() => GetPoints();
	}
}
