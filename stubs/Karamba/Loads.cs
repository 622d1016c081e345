// Stand-in for Karamba (KarambaCommon): loads as plain data; mesh unit loads are spread over the vertices by area.
using System;
using System.Collections.Generic;
using Karamba.Geometry;
using Karamba.Loads;

namespace Karamba.Loads
{
    public enum LoadOrientation { global, local, proj }

    public abstract class Load
    {
        public string LcName;
        protected Load(string lcName) { LcName = lcName; }
    }

    public class GravityLoad : Load
    {
        public Vector3 force;
        public GravityLoad(Vector3 force, string lcName) : base(lcName) { this.force = force; }
    }

    public class PointLoad : Load
    {
        public int node_ind;
        public Vector3 force, moment;
        public bool local;
        public PointLoad(int node_ind, Vector3 force, Vector3 moment, string lcName, bool local) : base(lcName)
        {
            this.node_ind = node_ind; this.force = force; this.moment = moment; this.local = local;
        }
    }

    public abstract class ElementLoad : Load
    {
        public List<string> ElementIds;
        protected ElementLoad(List<string> elementIds, string lcName) : base(lcName) { ElementIds = new List<string>(elementIds); }
    }

    public class StrainLoad : ElementLoad
    {
        public Vector3 Strain, Curvature;
        public StrainLoad(string elemId, Vector3 strain, Vector3 curvature, string lcName) : base(new List<string> { elemId }, lcName)
        {
            Strain = strain; Curvature = curvature;
        }
    }

    /// <summary>Loads per unit area on a mesh: one vector for all faces, or one per face.</summary>
    public class MeshUnitLoad
    {
        public IMesh mesh;
        public LoadOrientation orientation;
        public List<Vector3> loads;
        public List<bool> options;
        public List<Vector3> VertexLoads = new List<Vector3>();
        public MeshUnitLoad(IMesh mesh, LoadOrientation orientation, List<Vector3> loads, List<bool> options)
        {
            this.mesh = mesh; this.orientation = orientation; this.loads = new List<Vector3>(loads); this.options = new List<bool>(options);
        }

        /// <summary>Each face's load times its area (for proj: the area seen along the load), a third to each corner;
        /// local loads are in the face frame (x along the first edge, z the normal).</summary>
        public void calculateMeshVertexLoads()
        {
            var res = new Vector3[mesh.Vertices.Count];
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                if (loads.Count == 0) break;
                Face3 f = mesh.Faces[i];
                Vector3 q = loads[i < loads.Count ? i : 0];
                Point3 pa = mesh.Vertices[f.A];
                Vector3 e1 = mesh.Vertices[f.B] - pa, e2 = mesh.Vertices[f.C] - pa, n = Vector3.Cross(e1, e2);
                double area = n.Length / 2;
                Vector3 nu = n.Unit(), force;
                if (orientation == LoadOrientation.local)
                {
                    Vector3 x = e1.Unit(), y = Vector3.Cross(nu, x);
                    force = (x * q.X + y * q.Y + nu * q.Z) * area;
                }
                else if (orientation == LoadOrientation.proj)
                    force = q * (area * Math.Abs(Vector3.Dot(nu, q.Unit())));
                else
                    force = q * area;
                foreach (int v in new[] { f.A, f.B, f.C })
                    res[v] = res[v] + force * (1.0 / 3);
            }
            VertexLoads = new List<Vector3>(res);
        }
    }

    public class ModelUnitLoads
    {
        public List<Point3> points;
        public List<string> elemIds;
        public MeshUnitLoad meshUnitLoad;
        public ModelUnitLoads(List<Point3> points, List<string> elemIds, MeshUnitLoad meshUnitLoad)
        {
            this.points = points; this.elemIds = elemIds; this.meshUnitLoad = meshUnitLoad;
        }
    }

    public class MeshLoad : Load
    {
        public List<Vector3> loads;
        public ModelUnitLoads modelUnitLoads;
        public MeshLoad(List<Vector3> loads, string lcName) : base(lcName) { this.loads = new List<Vector3>(loads); }
        public void SetModelUnitLoads(ModelUnitLoads unitLoads) { modelUnitLoads = unitLoads; }
    }
}

namespace Karamba.Loads.Beam
{
    /// <summary>Load along beams: Values[i] applies at Positions[i] (0..1 along the element), times Direction.</summary>
    public abstract class DistributedLoad : ElementLoad
    {
        public class LoadPositionValue
        {
            public double Position, Value;
            public LoadPositionValue(double position, double value) { Position = position; Value = value; }
        }
        public LoadOrientation LoadOrientation;
        public Vector3 Direction;
        public List<double> Positions = new List<double>(), Values = new List<double>();
        protected DistributedLoad(List<string> elementIds, string lcName, LoadOrientation orientation, Vector3 direction, List<LoadPositionValue> values)
            : base(elementIds, lcName)
        {
            LoadOrientation = orientation; Direction = direction;
            foreach (LoadPositionValue v in values) { Positions.Add(v.Position); Values.Add(v.Value); }
        }
    }

    public class DistributedForce : DistributedLoad
    {
        public List<Guid> ElementGuids;
        public DistributedForce(List<string> elementIds, List<Guid> elementGuids, string lcName, LoadOrientation orientation, Vector3 direction, List<LoadPositionValue> values)
            : base(elementIds, lcName, orientation, direction, values) { ElementGuids = new List<Guid>(elementGuids); }
    }

    /// <summary>Force Values at Position (0..1 along the element).</summary>
    public class ConcentratedForce : ElementLoad
    {
        public double Position;
        public Vector3 Values;
        public ConcentratedForce(List<string> elementIds, string lcName, double position, Vector3 values) : base(elementIds, lcName)
        {
            Position = position; Values = values;
        }
    }
}
