/*
 * Wraps a Rhino mesh and an integer ID as Grasshopper geometric data that can be previewed, baked
 * and cast to mesh types. The mesh in Value drives the bounding boxes, validity, viewport drawing
 * and baking. When the mesh is null, boxes come back empty, nothing is drawn and nothing is baked.
 * Transform and Morph never move the mesh: they return an unchanged copy or the same object.
 * Reading from a file restores nothing, and ClearCaches drops the mesh.
 */
using System;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI;

namespace ZenviNia.GH.Structure
{
    public class GH_LoadIntensity : GH_GeometricGoo<Mesh>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Carried into every copy made through the copy constructor.
        /// </summary>
        internal int mID;
        internal GH_LoadIntensity() { }
        internal GH_LoadIntensity(int id, Mesh m) : base(m) { mID = id; }
        /// <summary>
        /// Duplicate, DuplicateGeometry and Transform all go through here, passing the same ID and
        /// mesh into the other constructor.
        /// </summary>
        internal GH_LoadIntensity(GH_LoadIntensity li) : this(li.mID, li.Value) { }
        /// <summary>
        /// A duplicate is transformed, so the stored mesh stays where it is; a translation of 10
        /// along X gives a box shifted by 10 while Value is unchanged.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if (Value != null)
            {
                Mesh b = Value.DuplicateMesh();
                b.Transform(xform);
                return b.GetBoundingBox(false);
            }
            else
                return BoundingBox.Empty;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xMorph) { return this; }
        public override IGH_GeometricGoo DuplicateGeometry() { return new GH_LoadIntensity(this); }
        public BoundingBox CalculateBoundingBox() { return Boundingbox; }
        /// <summary>
        /// The transform is ignored, so the returned copy keeps the mesh exactly where it was.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform) { return new GH_LoadIntensity(this); }
        public override bool LoadGeometry() { return false; }
        public override bool LoadGeometry(RhinoDoc doc) { return false; } 
        public override BoundingBox Boundingbox
        {
            get
            {
                if (Value != null)
                    return Value.GetBoundingBox(false);
                else
                    return BoundingBox.Empty;
            }
        }
        /// <summary>
        /// With Value set to null, IsValid turns false, so Write, BakeGeometry and both preview
        /// methods skip the mesh.
        /// </summary>
        public override void ClearCaches()
        {
            Value = null;
        }
        public override bool IsGeometryLoaded { get { return true; } }
        public override bool IsReferencedGeometry { get { return false; } }
        public override Guid ReferenceID { get { return Guid.Empty; } set { } }
        public override bool CastFrom(object source) { return false; }
        /// <summary>
        /// The GH_Mesh check runs first and also matches any base type of GH_Mesh, so a request for
        /// object gets a GH_Mesh wrapper, and the raw Mesh is returned only for types GH_Mesh is
        /// not assignable to, such as Mesh itself.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_mesh))
            {
                object o = new GH_Mesh(Value);
                target = (T)o;
                return true;
            }
            else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_mesh))
            {
                object o = Value;
                target = (T)o;
                return true;
            }
            else
            {
                target = default(T);
                return false;
            }
        }
        public override IGH_Goo Duplicate() { return new GH_LoadIntensity(this); }
        public override bool IsValid { get { return Value != null; } }
        public override string TypeDescription { get { return "Structural Load Intensity"; } }
        public override string TypeName { get { return "StructLoadIntensity"; } }
        public bool Read(GH_IReader reader) { return true; }
        /// <summary>
        /// Only a text form of the mesh is written, under "Beam" in a "ReferenceData" chunk, and
        /// only when valid; Read ignores it, so the mesh is not restored on load.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            if (IsValid)
            {
                GH_IWriter chunk = writer.CreateChunk("ReferenceData");
                chunk.SetString("Beam", Value.ToString());
            }
            return true;
        }
        /// <summary>
        /// On success the new object's Guid is returned through obj_guid; without a mesh it is
        /// Guid.Empty and the result is false.
        /// </summary>
        public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            if (IsValid)
            {
                obj_guid = doc.Objects.AddMesh(Value, att);
                return true;
            }
            else
            {
                obj_guid = Guid.Empty;
                return false;
            }
        }
        public BoundingBox ClippingBox { get { return Boundingbox; } }
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            if (Value != null)
                args.Pipeline.DrawMeshFalseColors(Value);
        }
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (Value != null)
                args.Pipeline.DrawMeshWires(Value, args.Color, args.Thickness);
        }
        public override string ToString() { return "StructuralLoadIntensity"; }
    }
}
