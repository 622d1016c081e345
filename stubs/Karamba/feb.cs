// Stand-in for Karamba (feb.dll, its finite-element core): shell meshes of triangles as plain data.
using System.Collections.Generic;

namespace feb
{
    public class Node
    {
        private readonly int _ind;
        private readonly double _x, _y, _z;
        public Node(int ind, double x, double y, double z) { _ind = ind; _x = x; _y = y; _z = z; }
        public int ind() => _ind;
        public double x() => _x;
        public double y() => _y;
        public double z() => _z;
    }

    public class TriMembrane3D
    {
        private readonly Node[] _nodes;
        public TriMembrane3D(Node n0, Node n1, Node n2) { _nodes = new[] { n0, n1, n2 }; }
        public Node node(int i) => _nodes[i];
    }

    public class ShellMesh
    {
        public List<TriMembrane3D> elems = new List<TriMembrane3D>();
        public int numberOfElems() => elems.Count;
        public TriMembrane3D elem(int i) => elems[i];
    }

    /// <summary>The finite-element model: shell meshes by the shell element's fe_id.</summary>
    public class Model
    {
        public Dictionary<int, ShellMesh> triMeshes = new Dictionary<int, ShellMesh>();
        public ShellMesh triMesh(int fe_id) => triMeshes[fe_id];
    }
}
