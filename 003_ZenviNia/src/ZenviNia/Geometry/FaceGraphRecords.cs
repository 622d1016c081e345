using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Geometry
{
	/// <summary>Vertex of a face graph: its number and position.</summary>
	internal class Vertex
	{
		internal int Index;
		internal Point3d Value;
		internal Vertex(int index, Point3d value) { Index = index; Value = value; }
	}

	/// <summary>Edge of a face graph between two vertices, used by one or two faces.</summary>
	internal class Edge
	{
		internal Vertex Start, End;
		internal Face Face1, Face2;
		internal string Id;
		/// <summary>Registers itself in its face's graph under its id.</summary>
		internal Edge(Face face, Vertex start, Vertex end)
		{
			Face1 = face;
			Start = start;
			End = end;
			int s = 0, e = 0;
			Id = getId(start, end, ref s, ref e);
			if (face?.Graph != null && !string.IsNullOrEmpty(Id))
				face.Graph.Edges[Id] = this;
		}
		/// <summary>
		/// Id of the edge between two vertices whatever their order ("low_high"), with the low and
		/// high vertex numbers; empty when both are the same vertex.
		/// </summary>
		internal static string getId(Vertex a, Vertex b, ref int startIndex, ref int endIndex)
		{
			if (a.Index == b.Index)
				return "";
			startIndex = System.Math.Min(a.Index, b.Index);
			endIndex = System.Math.Max(a.Index, b.Index);
			return startIndex + "_" + endIndex;
		}
	}

	/// <summary>Boundary loop of a face: its vertex numbers, edges and closed polyline.</summary>
	internal class Loop
	{
		internal Face Face;
		internal List<int> PtIndices;
		internal List<Edge> Edges;
		internal Polyline Points;
		internal Loop(Face face, List<int> ptIndices, List<Edge> edges, Polyline points) { Face = face; PtIndices = ptIndices; Edges = edges; Points = points; }
		/// <summary>Unit normal of the loop's polygon (Newell's method); zero when it has no area above tolerance.</summary>
		internal Vector3d getOriginalNormal(double tolerance)
		{
			Vector3d n = Vector3d.Zero;
			for (int i = 0; i < Points.Count - 1; i++)
			{
				Point3d a = Points[i], b = Points[i + 1];
				n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
			}
			if (n.Length / 2 <= tolerance * tolerance)
				return Vector3d.Zero;
			n.Unitize();
			return n;
		}
	}

	/// <summary>Face of a face graph: its number, plane, boundary loops (outer first) and neighbouring faces.</summary>
	internal class Face
	{
		internal FaceGraph Graph;
		internal int Index;
		internal Plane Plane;
		internal List<Loop> Contours = new List<Loop>();
		internal List<Face> AdjacentFaces = new List<Face>();
		/// <summary>Registers itself in the graph under its number.</summary>
		internal Face(FaceGraph graph, int index, Plane plane)
		{
			Graph = graph;
			Index = index;
			Plane = plane;
			if (graph != null)
				graph.Faces[index] = this;
		}
		/// <summary>
		/// Copies the face's edges and vertices into the shell graph and gives the numbers of the
		/// neighbouring faces not yet taken.
		/// </summary>
		internal List<int> disconnectFace(FaceGraph shell, HashSet<int> taken)
		{
			foreach (Loop loop in Contours)
				foreach (Edge edge in loop.Edges)
				{
					shell.Edges[edge.Id] = edge;
					shell.Vertices[edge.Start.Index] = edge.Start;
					shell.Vertices[edge.End.Index] = edge.End;
				}
			return AdjacentFaces.Where(x => !taken.Contains(x.Index)).Select(x => x.Index).ToList();
		}
	}
}
