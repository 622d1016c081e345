/*
 * Defines model objects that carry data into Robot. A named double value and a beam group only
 * copy what they are given; the group keeps the material name and beam IDs rather than the
 * objects. A lathe builds a revolved Rhino surface and can write itself as a Robot object. A rigid
 * link constraint packs its slave node IDs into one key string and writes a label plus a link.
 * Each Robot write method reads the fields set by its constructor and uses the Robot servers
 * passed to it.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Structure;
using RobotOM;
using Autodesk.SMX.Core;
using Rhino;
using Rhino.Geometry;
using System.Windows.Media.Media3D;
using Autodesk.SMX.Core.Schema;
using ZenviNia.Structure.Elements;

internal class StructDoubleObj : StructObj
{
    internal double Value;

    public StructDoubleObj() { }
    internal StructDoubleObj(int id, string name, double value) : base(id, name) { this.Value = value; }
}
internal class StructBeamGroup : StructObj
{
    internal string MaterialName = "", Notes = "", Tag = ""; internal List<int> BeamIds = new List<int>();
    public StructBeamGroup() { }


    /// <summary>
    /// Only the material's name and the beams' IDs are kept, so the group holds no references; a
    /// null material or beam list throws here.
    /// </summary>
    internal StructBeamGroup(int id, string name, StructMaterial material, List<IStructBeam> beams, string notes, string tag) : base(id, name) { this.MaterialName = material.Name; this.BeamIds = beams.ConvertAll(o => o.ID); this.Notes = notes; this.Tag = tag; }
    internal void ConfigureApplication(IRobotApplication application)
    {
    }

}
internal class StructLathe : StructObj
{
    internal Line Axis;
    internal double Angle;
    internal Polyline Profile;
    internal int Divisions;
    internal string Label;
    internal Surface Surface;

    public StructLathe() { }
    /// <summary>
    /// RevSurface.Create revolves the profile from 0 to Angle, and that call takes radians, so
    /// Angle is stored in radians.
    /// </summary>
    internal StructLathe(int id, Polyline profile, double angle, Line axis, string label, int divisions) : base(id)
    { this.Profile = profile; this.Angle = angle; this.Axis = axis; this.Label = label; this.Divisions = divisions; Line revolveAxis = Axis; this.Surface = RevSurface.Create(new PolylineCurve(Profile), revolveAxis, 0.0, Angle); }
    internal RobotObjObject CreateLatheObject(IRobotObjObjectServer server)
    {
        RobotObjObject obj = server.Create(server.FreeNumber);
        RobotGeoPolyline polyline = new RobotGeoPolyline();
        // Each profile vertex becomes one line segment whose P1 is that vertex; Round is set to 0
        // before the segment is added.
        for (int i = 0; i < Profile.Count; i++)
        {
            Point3d point = this.Profile[i]; var segment = new RobotGeoSegmentLine(); var start = segment.P1; start.Set(point.X, point.Y, point.Z);
            segment.Round = Convert.ToInt32(false); polyline.Add((RobotGeoSegment)segment);
        }
        polyline.Initialize(); obj.Main.Geometry = (RobotGeoObject)polyline;
        var lathe = new RobotObjModifLathe();
        lathe.AxsP1.Set(Axis.FromX, Axis.FromY, Axis.FromZ); lathe.AxsP2.Set(Axis.ToX, Axis.ToY, Axis.ToZ);
        // Robot receives the angle in degrees with its sign flipped; for example, Angle = π/2
        // becomes -90. NDiv is taken from Divisions.
        lathe.Angle = -Angle * 180 / Math.PI; lathe.NDiv = this.Divisions; obj.Main.AddModification((IRobotObjModification)lathe);
        // Meshing is switched on and the object is initialized before the panel thickness label is
        // set and Update commits the changes.
        obj.Main.Attribs.Meshed = Convert.ToInt32(true); obj.Initialize(); obj.SetLabel(IRobotLabelType.I_LT_PANEL_THICKNESS, this.Label); obj.Update();
        return obj;
    }
}
internal class RigidLinkConstraint : StructConstraint
{
    internal string LinkKey;

    public RigidLinkConstraint() { }
    /// <summary>
    /// slaves must hold at least one node, since slaves[0] is read unconditionally; an empty list
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    internal RigidLinkConstraint(string name, IStructNode master, List<StructNode> slaves, StructNodeRestraint restraint)
    {
        this.cdf = master.ID;
        string key = slaves[0].ID.ToString();
        // IDs are joined in list order with the StringTable.qtp(24487) text between them. For
        // example, slaves 3, 7 and 9 give "3", separator, "7", separator, "9", before
        // DelimitedStructList produces LinkKey.
        for (int i = 1; i < slaves.Count; i++) key += StringTable.qtp(24487) + slaves[i].ID.ToString();
        this.LinkKey = new DelimitedStructList(key).dpy; this.Name = name; this.cdg = restraint;
    }
    internal void WriteRigidLink(RobotLabelServer labels, RobotNodeRigidLinkServer links)
    {
        // The label is created under Name, filled from the six cdg flags and stored before
        // links.Set refers to it by that same Name, so the order matters.
        var label = labels.Create(IRobotLabelType.I_LT_NODE_RIGID_LINK, this.Name);
        var data = label.Data as RobotNodeRigidLinkData;
        data.UX = this.cdg.X;
        data.UY = this.cdg.Y;
        data.UZ = this.cdg.Z;
        data.RX = this.cdg.XX;
        data.RY = this.cdg.YY;
        data.RZ = this.cdg.ZZ;
        labels.Store(label);
        links.Set(this.cdf, this.LinkKey, this.Name);
    }
    public override string ToString()
    {
        // Name, cdf, LinkKey and cdg are joined with the same StringTable.qtp(24146) separator.
        return this.Name + StringTable.qtp(24146) + this.cdf.ToString() + StringTable.qtp(24146) + this.LinkKey + StringTable.qtp(24146) + this.cdg.ToString();
    }
}
