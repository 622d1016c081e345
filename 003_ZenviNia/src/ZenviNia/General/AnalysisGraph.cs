using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Structure.ROBOT
{
	/// <summary>State of a node's edge while loops are walked.</summary>
	internal enum NodeState { Normal, Found, Remove }

	/// <summary>Edge of the topology graph: the bar id (crg) and the node it leads to (cre).</summary>
	internal class AnalysisEdge
	{
		internal AnalysisNode cre;
		internal int crg;
		internal AnalysisEdge(AnalysisNode end, int barId) { cre = end; crg = barId; }
	}

	/// <summary>
	/// Node of the frame topology graph: its edges (cqh) with a walk state (cqo) and a face centroid
	/// (cqq) per edge, the fitted plane (cqs), the loop neighbours (cqp), weights (cqt, cqu), the
	/// direction cqk, a use count (cqr) and the visited (cqi) and boundary (cqj) flags.
	/// </summary>
	internal class AnalysisNode
	{
		internal int crk;
		internal Point3d ModelPoint;
		internal Guid Guid;
		internal List<AnalysisEdge> cqh = new List<AnalysisEdge>();
		internal NodeState[] cqo = new NodeState[1];
		internal Point3d[] cqq = new Point3d[1];
		internal AnalysisNode[] cqp = new AnalysisNode[2];
		internal Plane cqs = Plane.Unset;
		internal Vector3d cqk = Vector3d.Unset;
		internal double cqt, cqu;
		internal int cqr;
		internal bool cqi, cqj;

		internal AnalysisNode(int id, Point3d point) { crk = id; ModelPoint = point; }

		void Insert(int index, AnalysisNode other, int barId)
		{
			cqh.Insert(index, new AnalysisEdge(other, barId));
			if (cqo.Length < cqh.Count + 1)
				Array.Resize(ref cqo, cqh.Count + 1);
			if (cqq.Length < cqh.Count + 1)
				Array.Resize(ref cqq, cqh.Count + 1);
		}
		/// <summary>Adds an edge to other after the existing ones.</summary>
		internal void cqx(AnalysisNode other, int barId) => Insert(cqh.Count, other, barId);
		/// <summary>Adds an edge to other, keeping the edges in anticlockwise order about the node's plane.</summary>
		internal void cqw(AnalysisNode other, int barId)
		{
			if (!cqs.IsValid || other == null)
			{
				cqx(other, barId);
				return;
			}
			double a = Angle(other);
			int i = 0;
			while (i < cqh.Count && Angle(cqh[i].cre) <= a)
				i++;
			Insert(i, other, barId);
		}
		double Angle(AnalysisNode other)
		{
			cqs.ClosestParameter(other.ModelPoint, out double u, out double v);
			double a = Math.Atan2(v, u);
			return a < 0 ? a + 2 * Math.PI : a;
		}
		/// <summary>Index of the edge that follows, in order, the edge to node id (the edge to take when arriving from it).</summary>
		internal int cra(int id)
		{
			int i = cqh.FindIndex(e => e.cre != null && e.cre.crk == id);
			return cqh.Count == 0 ? -1 : (i + 1) % cqh.Count;
		}
		internal int cqz(int id) => cra(id);
		/// <summary>Marks the node visited and gives the ids of its neighbours.</summary>
		internal List<int> cqy()
		{
			cqi = true;
			return cqh.Where(e => e.cre != null).Select(e => e.cre.crk).ToList();
		}
	}
}

/// <summary>A finite element read back from Robot: a surface element under the name the result and panel code use.</summary>
internal class FiniteElement : SurfaceElement
{
	internal FiniteElement(int id, int property, int[] nodes) : base(id, property, nodes) { }
}
