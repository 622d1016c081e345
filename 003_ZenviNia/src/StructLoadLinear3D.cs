/*
 * Describes a linear load between two 3D points with separate start and end forces, applied to
 * panels by ID. The constructors take one panel, a list of panels or a list of IDs and set
 * Magnitude to 0. CanBakeRobot then creates a LINEAR_3D record in a Robot case. It targets the
 * joined IDs and writes both force vectors, any set offsets to the MX/MY/MZ slots, the local-axis
 * flag, Magnitude in the RELATIVE slot and both end points.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;
using RobotOM;

internal class StructLoadLinear3D : StructLoadDist
{
    /// <summary>
    /// Force at the end point; the start force is handed to the base constructor, and CanBakeRobot
    /// writes the inherited Direction to the first-point slots.
    /// </summary>
    internal Vector3d Direction2;
    internal double Magnitude;
    internal List<int> PanelIds = new List<int>();
    internal Point3d StartPoint = Point3d.Origin;
    internal Point3d EndPoint = Point3d.Origin;
    /// <summary>
    /// Unset until assigned; Unset fails IsValid, so CanBakeRobot skips the offset slots for either
    /// end left unset.
    /// </summary>
    internal Vector3d StartOffset = Vector3d.Unset;
    internal Vector3d EndOffset = Vector3d.Unset;
    internal StructLoadLinear3D() : base() { }
    internal StructLoadLinear3D(RobotPanel panel, int nCaseId, Point3d ptStart, Point3d ptEnd, Vector3d vStartForce, Vector3d vEndForce) : base("", nCaseId, false, false, vStartForce)
    {
        Magnitude = 0;
        StartPoint = ptStart;
        EndPoint = ptEnd;
        Direction2 = vEndForce;
        // As with faces, every constructor stores the panels' ID.
        PanelIds.Add(panel.ID);
    }
    internal StructLoadLinear3D(List<RobotPanel> panels, int nCaseId, Point3d ptStart, Point3d ptEnd, Vector3d vStartForce, Vector3d vEndForce) : base("", nCaseId, false, false, vStartForce)
    {
        Magnitude = 0;
        StartPoint = ptStart;
        EndPoint = ptEnd;
        Direction2 = vEndForce;
        PanelIds = panels.ConvertAll(x => x.ID);
    }
    internal StructLoadLinear3D(List<int> panels, int nCaseId, Point3d ptStart, Point3d ptEnd, Vector3d vStartForce, Vector3d vEndForce) : base("", nCaseId, false, false, vStartForce)
    {
        Magnitude = 0;
        StartPoint = ptStart;
        EndPoint = ptEnd;
        Direction2 = vEndForce;
        // Keeps the caller's list object itself, so later changes to that list also change this
        // load's targets.
        PanelIds = panels;
    }
    internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
    {
        int record = robotCase.Records.New(IRobotLoadRecordType.I_LRT_LINEAR_3D);
        IRobotLoadRecordLinear3D r = (IRobotLoadRecordLinear3D)robotCase.Records.Get(record);
        // Joins the raw stored IDs, while StructLoad2DFace maps them to panel numbers first.
        r.Objects.FromText(string.Join(StringTable.qtp(22315), PanelIds));
        r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_PX1, Direction.X);
        r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_PY1, Direction.Y);
        r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_PZ1, Direction.Z);
        r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_PX2, Direction2.X);
        r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_PY2, Direction2.Y);
        r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_PZ2, Direction2.Z);
        if (StartOffset.IsValid)
        {
            r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_MX1, StartOffset.X);
            r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_MY1, StartOffset.Y);
            r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_MZ1, StartOffset.Z);
        }
        if (EndOffset.IsValid)
        {
            r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_MX2, EndOffset.X);
            r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_MY2, EndOffset.Y);
            r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_MZ2, EndOffset.Z);
        }
        // Convert.ToInt32 turns the comparison into 1 for LOCAL and 0 otherwise.
        r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_LOCAL, Convert.ToInt32(mAxisRef == AxisReference.LOCAL));
        r.SetValue((int)IRobotLinear3DRecordValues.I_L3DRV_RELATIVE, Magnitude);
        r.SetPoint(1, StartPoint.X, StartPoint.Y, StartPoint.Z);
        r.SetPoint(2, EndPoint.X, EndPoint.Y, EndPoint.Z);
        return true;
    }
}
