/*
 * Turns a connected face set into Rhino geometry and recognises when a brep is a straight prism.
 * fmu checks a face-count limit, puts its tolerances into generate options and hands off to fmv.
 * fmv builds one brep per face, joins them at the generation tolerance and returns the first
 * joined piece. fzk requires every face to be planar, then looks for a normal that has exactly two
 * parallel faces and is perpendicular to all the others, and rebuilds the solid as an extrusion
 * from that pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Geometry;

namespace ZenviNia.Ifc
{
    public partial class IfcConnectedFaceSet
    {
        /// <summary>Faces with coplanar neighbours merged (null when nothing was merged).</summary>
        internal List<IfcFace> fmq(GeometryOptimizeOptions options, NodeOctree octree) { return OptimizeFaces(options, octree); }
        /// <summary>Brep of the faces joined, when there are at most maxFaces of them.</summary>
        internal Brep fmu(int maxFaces, bool keepFaces, double tol, double angTol)
        {
            // A maxFaces of zero or less turns the limit off. For example, maxFaces 100 with 150
            // faces returns null before any brep is built.
            if (maxFaces > 0 && CfsFaces.Count > maxFaces) return null;
            return fmv(new GeometryGenerateOptions(tol, tol, angTol), keepFaces, null);
        }
        internal Brep fmv(GeometryGenerateOptions options, bool keepFaces, IfcProduct.GeometryCache cache)
        {
            List<Brep> faces = CfsFaces.Select(f => f.CreateBrep(options, cache)).Where(b => b != null).ToList();
            if (faces.Count == 0) return null;
            Brep[] joined = Brep.JoinBreps(faces, options.Tolerance);
            // If joining leaves several disconnected pieces, only the first is returned and the
            // rest are dropped.
            return joined == null || joined.Length == 0 ? null : joined[0];
        }
    }
    [Serializable]
    public partial class IfcOpenShell : IfcConnectedFaceSet, IfcShell
    {
        internal IfcOpenShell() : base() { }
        internal IfcOpenShell(DatabaseIfc db, IfcOpenShell s, DuplicateOptions options) : base(db, s, options) { }
        public IfcOpenShell(IEnumerable<IfcFace> faces) : base(faces) { }
    }
    public partial class IfcExtrudedAreaSolid
    {
        /// <summary>
        /// The brep as an extrusion when it is a prism: one planar face whose opposite cap is parallel
        /// and all other faces parallel to the extrusion direction. Null otherwise.
        /// </summary>
        internal static Extrusion fzk(Brep brep, double tol, bool cap, double deviation)
        {
            if (brep == null) return null;
            List<Plane> planes = new List<Plane>();
            foreach (BrepFace f in brep.Faces)
            {
                Plane p;
                // Planarity is tested against the larger of tol and deviation, and a single curved
                // face ends the search with null.
                if (!f.TryGetPlane(out p, Math.Max(tol, deviation))) return null;
                planes.Add(p);
            }
            for (int i = 0; i < planes.Count; i++)
            {
                Vector3d n = planes[i].Normal;
                List<int> caps = new List<int>();
                bool prism = true;
                for (int j = 0; j < planes.Count && prism; j++)
                {
                    // This is the absolute dot product of unit normals. Near 1 means parallel,
                    // which makes the face a cap candidate (the face itself always counts). Near 0
                    // means a side face. Any value in between rules out this direction.
                    double d = Math.Abs(n * planes[j].Normal);
                    if (d > 1 - 1e-6) caps.Add(j);
                    else if (d > 1e-6) prism = false;
                }
                // A box gives exactly two caps for each of its three normal directions, and the
                // first direction that qualifies wins.
                if (!prism || caps.Count != 2) continue;
                BrepFace baseFace = brep.Faces[caps[0]];
                Curve outer = baseFace.OuterLoop == null ? null : baseFace.OuterLoop.To3dCurve();
                if (outer == null) continue;
                Plane basePlane = planes[caps[0]];
                // This is the signed distance of the opposite cap's origin from the base plane. A
                // negative value means the cap lies behind the normal, so the plane is flipped to
                // keep the path running along +normal.
                double height = basePlane.DistanceTo(planes[caps[1]].Origin);
                if (height < 0) { basePlane.Flip(); height = -height; }
                Curve profile = outer.DuplicateCurve();
                profile.Transform(Transform.ChangeBasis(Plane.WorldXY, basePlane));
                Extrusion ex = new Extrusion();
                ex.SetOuterProfile(profile, true);
                ex.SetPathAndUp(basePlane.Origin, basePlane.Origin + basePlane.Normal * height, basePlane.YAxis);
                return ex;
            }
            return null;
        }
    }
}
