/*
 * Declares the contracts for structural elements in a Rhino model. A base element has a property
 * id and two end nodes, and must be serializable and disposable. Beams add a curve, mesh,
 * orientation plane and Brep, and finite elements add a mesh face. Beam end data sits in a
 * separate attribute interface.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Collections;

using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure.Elements
{
	public interface IStructBeam : IStructElement
    {
        Curve Curve { get; }
        Mesh MeshRep { get; }
        Plane OrientationPlane();
        Brep GetBrep(bool accurate);
    }
    public interface IStructBeamAtts
    {
        string Name { get; set; }
        int Group { get; set; }
        StructElementRelease ReleaseA { get; set; }
        StructElementRelease ReleaseB { get; set; }
        Vector3d OffsetA { get; set; }
        Vector3d OffsetB { get; set; }
        Color Color { get; set; }
        bool Dummy { get; set; }
    }
    public interface IStructElement : IStructObj, ISerializable, IDisposable
    {
        int PropID { get; }
        int NodeA { get; }
        int NodeB { get; }
    }
    /// <summary>
    /// Adds NodeC and NodeD to the two inherited nodes, so a face element can carry four corner
    /// nodes.
    /// </summary>
    public interface IStructFiniteElement : IStructElement
    {
        Mesh Face { get; }
        int NodeC { get; }
        int NodeD { get; }
    }
    /// <summary>
    /// Does not extend IStructElement, so a rigid link has no PropID or node ids, only its lines.
    /// </summary>
    public interface IStructRigidLink : IStructObj, ISerializable, IDisposable
    {
        List<Line> LinkLines { get; }
    }
    public enum ORIENTLOCALAXIS
    {
        LocalY,
        LocalZ
    }
}
