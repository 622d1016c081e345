// Stand-in for Karamba (KarambaCommon): builder and model elements as plain data.
using System;
using System.Collections.Generic;
using Karamba.CrossSections;
using Karamba.Geometry;
using Karamba.Joints;
using Karamba.Loads;
using Karamba.Models;

namespace Karamba.Elements
{
    public abstract class BuilderElement
    {
        public string id = "";
    }

    public class BuilderBeam : BuilderElement
    {
        public List<int> node_inds;
        public bool bending_stiff = true;
        public BuilderBeam(int node0, int node1) { node_inds = new List<int> { node0, node1 }; }
    }

    public class BuilderShell : BuilderElement
    {
        public IMesh mesh;
        public BuilderShell(IMesh mesh) { this.mesh = mesh; }
    }

    public class ElemSet
    {
        public string id = "";
        public List<string> elem_ids = new List<string>();
    }

    public abstract class ModelElement
    {
        public string id = "";
        public int ind, fe_id;
        public bool IsActive = true;
        public List<int> node_inds = new List<int>();
        public CroSec crosec;
        public Vector3 ecce_loc, ecce_glo;
        public List<ElementLoad> Elem_loads = new List<ElementLoad>();

        /// <summary>Start node (moved by the global eccentricity) plus the unit local z axis. Local x runs from the first
        /// to the second node, local y lies in the global XY plane and z = x × y points upwards; a vertical element
        /// takes global X as its local z.</summary>
        public Point3 referencePointOnZAxis(Model model)
        {
            Point3 p0 = model.nodes[node_inds[0]].pos + ecce_glo;
            Vector3 x = (model.nodes[node_inds[node_inds.Count - 1]].pos - model.nodes[node_inds[0]].pos).Unit();
            Vector3 z;
            if (Math.Sqrt(x.X * x.X + x.Y * x.Y) < 1e-8)
                z = Vector3.XAxis;
            else
            {
                Vector3 y = Vector3.Cross(new Vector3(0, 0, 1), x).Unit();
                z = Vector3.Cross(x, y);
            }
            return p0 + z;
        }
    }

    public class ModelBeam : ModelElement
    {
        public Joint joint;
    }

    public class ModelTruss : ModelElement { }

    public class ModelSpring : ModelElement { }

    public class ModelShell : ModelElement
    {
        public new CroSec_Shell crosec { get => base.crosec as CroSec_Shell; set => base.crosec = value; }
    }
}
