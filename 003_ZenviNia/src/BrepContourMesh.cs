/*
 * Builds a mesh of a brep whose vertex colours follow each vertex's height measured along a given
 * plane, and keeps the brep copy and the plane beside it.
 */
using System;
using System.Linq;
using ZenviNia.Ifc ;
using Rhino.Geometry;
using ZenviNia;

[Serializable]
internal class BrepContourMesh : ZenviNia.Structure.StructObj
{
    internal Brep ContourBrep;
    internal Mesh ContourMesh = new Mesh();
    internal Plane BasePlane;
    public BrepContourMesh() : base()
    { }
    internal BrepContourMesh(Brep cut, Plane plane) : base()
    {
        BasePlane = plane;
        ContourBrep = cut.DuplicateBrep();
        Brep local = cut.DuplicateBrep();
        // The copy is meshed in the plane's frame so that Z is height along the plane; the last
        // step applies the change of basis with its arguments swapped, which returns the mesh to
        // the brep's frame.
        local.Transform(Transform.ChangeBasis(Plane.WorldXY, plane));
        Mesh[] meshes = Mesh.CreateFromBrep(local, MeshingParameters.Coarse);
        BoundingBox bb = local.GetBoundingBox(false);
        double max = bb.Max.Z, delt = max - bb.Min.Z;
        if (meshes != null)
        {
            for (int i = 0; i < meshes.Length; i++)
                ContourMesh.Append(meshes[i]);
            // Colours are added only after every mesh is appended, so there is one per vertex; the
            // value runs from 0 at the top to 1 at the bottom: with Z from 2 to 10, a vertex at 6
            // gets (10-6)/8 = 0.5.
            for (int i = 0; i < ContourMesh.Vertices.Count; i++)
                ContourMesh.VertexColors.Add(ggBasic.contourColour((max-ContourMesh.Vertices[i].Z)/delt));
        }
        ContourMesh.Transform(Transform.ChangeBasis(plane, Plane.WorldXY));
    }
}
