using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Geometry;

namespace ZenviNia.Structure
{
	/// <summary>
	/// The model data's node index: finds a node's number from a position within a tolerance
	/// (0 when there is none).
	/// </summary>
	internal class PointIndex
	{
		readonly NodeOctree mTree;
		readonly Dictionary<int, TreeNode<int, PointLocation>> mByIndex = new Dictionary<int, TreeNode<int, PointLocation>>();
		internal double mIntersectionTol1;

		internal PointIndex(ModelData data, bool robotNodes) : this(data, robotNodes, 0.001) { }
		internal PointIndex(ModelData data, bool robotNodes, double tolerance)
		{
			mIntersectionTol1 = tolerance;
			mTree = new NodeOctree(tolerance);
		}
		internal void addPoint(StructNode node, double tolerance)
		{
			removePoint(node);
			TreeNode<int, PointLocation> entry = mTree.add(node.Index, node.ModelPoint);
			mByIndex[node.Index] = entry;
		}
		internal void removePoint(StructNode node)
		{
			if (node != null && mByIndex.TryGetValue(node.Index, out TreeNode<int, PointLocation> entry))
			{
				mTree.Remove(entry);
				mByIndex.Remove(node.Index);
			}
		}
		internal int getIndex(Point3d p, double tolerance)
		{
			TreeNode<int, PointLocation> entry = mTree.Find(p, tolerance);
			return entry == null ? 0 : entry.nodeIndex;
		}
	}
}

namespace ZenviNia
{
	/// <summary>A row of picked points: the distinct positions in order along the row, and the point object at a position.</summary>
	internal class PointSequence
	{
		readonly List<PointObject> mPoints;
		internal PointSequence(List<PointObject> points) { mPoints = points; }

		/// <summary>
		/// The positions with those within tolerance merged, ordered from the one farthest from
		/// their centre, each followed by the nearest one not yet taken.
		/// </summary>
		internal List<Point3d> getPoints(double tolerance)
		{
			List<Point3d> left = new List<Point3d>();
			foreach (PointObject po in mPoints)
			{
				Point3d p = po.PointGeometry.Location;
				if (!left.Any(x => x.DistanceTo(p) <= tolerance))
					left.Add(p);
			}
			return CurveApproximation.ChainFromFarthest(left);
		}
		/// <summary>The point object nearest to p.</summary>
		internal PointObject findInPoints(Point3d p) => mPoints.OrderBy(x => x.PointGeometry.Location.DistanceTo(p)).FirstOrDefault();
	}
}
