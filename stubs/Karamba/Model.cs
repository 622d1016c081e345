// Stand-in for Karamba (KarambaCommon): model, nodes, supports and joints as plain data.
using System.Collections.Generic;
using System.Linq;
using Karamba.CrossSections;
using Karamba.Elements;
using Karamba.Geometry;
using Karamba.Loads;
using Karamba.Materials;
using Karamba.Nodes;
using Karamba.Supports;

namespace Karamba.Nodes
{
    public class Node
    {
        public int ind;
        public Point3 pos;
        public Node(int ind, Point3 pos) { this.ind = ind; this.pos = pos; }
    }
}

namespace Karamba.Supports
{
    /// <summary>Condition: six fixities (x, y, z, rx, ry, rz); _displacement: six prescribed values, zero unless set.</summary>
    public class Support
    {
        public int node_ind;
        public List<bool> Condition;
        public List<double> _displacement = new List<double> { 0, 0, 0, 0, 0, 0 };
        private Plane3 _plane;
        public Support(int node_ind, List<bool> condition, Plane3 plane)
        {
            this.node_ind = node_ind;
            Condition = new List<bool>(condition);
            _plane = plane;
        }
        public Plane3 plane() => _plane;
    }
}

namespace Karamba.Joints
{
    /// <summary>Twelve end conditions, six per end (x, y, z, rx, ry, rz); null is rigid, a value a spring stiffness.</summary>
    public class Joint
    {
        public string name = "";
        public double?[] c = new double?[12];
        public List<string> elemIds = new List<string>();
        public Joint(double?[] c) { for (int i = 0; i < 12 && i < c.Length; i++) this.c[i] = c[i]; }
        public void AddElemId(string id) { if (!elemIds.Contains(id)) elemIds.Add(id); }
        public List<double?> c_condition(int end) => c.Skip(6 * end).Take(6).ToList();
    }
}

namespace Karamba.Models
{
    /// <summary>An assembled model; nodes are listed by their index.</summary>
    public class Model
    {
        public List<Node> nodes = new List<Node>();
        public List<ModelElement> elems = new List<ModelElement>();
        public List<ElemSet> beamsets = new List<ElemSet>();
        public List<CroSec> crosecs = new List<CroSec>();
        public List<FemMaterial> materials = new List<FemMaterial>();
        public List<Support> supports = new List<Support>();
        public List<PointLoad> ploads = new List<PointLoad>();
        public Dictionary<int, GravityLoad> gravities = new Dictionary<int, GravityLoad>();
        public feb.Model febmodel = new feb.Model();
        internal object MemberwiseCopy() => MemberwiseClone();
    }
}
