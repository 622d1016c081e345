/*
 * Models a force that varies linearly along bars between a start and an end position, and exports
 * it to Robot and IFC. The start force is the inherited Direction and the end force is endForce,
 * while startValue and endValue locate the two ends. CanBakeRobot writes all of these into one
 * trapezoidal bar load record. AssignToIfc builds one or two IFC linear force objects and a curve
 * action for each id in the element list, resolving negative positions against each bar's axis
 * length.
 */
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;
using RobotOM;
using System;
using System.Collections.Generic;

internal class StructLoadBeamLinear : StructLoadDist
{
    /// <summary>
    /// Start position of the load. A non-negative value is used as given, while AssignToIfc reads a
    /// negative one as a fraction of each bar's axis length.
    /// </summary>
    internal double startValue;
    internal double endValue;
    /// <summary>
    /// Force vector at the end of the load; the start force is the inherited Direction, set from
    /// the constructor's ip argument.
    /// </summary>
    internal Vector3d endForce;
    internal StructLoadBeamLinear(string list, int caseID, bool global, bool proj, double ipStart, Vector3d ip, double ipEnd, Vector3d ip2) : base(list, caseID, global, proj, ip)
    {
        startValue = ipStart;
        endValue = ipEnd;
        endForce = ip2;
    }
    internal static StructLoadBeamLinear Parse(string str)
    {
        return FromFields(StructObj.getFields(str), new StructureModel.ScaleFactors());
    }
    internal static StructLoadBeamLinear FromFields(List<string> strs, StructureModel.ScaleFactors scale)
    {
        if (strs == null)
            return null;
        string f = FieldTextUtil.cbl(strs[0]);
        string.Compare(f, StringTable.qtp(22453), true);
        return null;
    }
    /// <summary>
    /// Fills one trapezoidal bar record. Value 11 is 1 for local axes and 12 is 1 when the load is
    /// projected. Values 7 and 6 hold the magnitudes of the start and end positions, 3 to 5 the
    /// start force and 0 to 2 the end force. The signs of the positions are dropped here.
    /// </summary>
    internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
    {
        IRobotLoadRecordMngr mngr = robotCase.Records;
        int id = mngr.New(IRobotLoadRecordType.I_LRT_BAR_TRAPEZOIDALE);
        IRobotLoadRecord record = mngr.Get(id);
        record.Objects.FromText(ListExpression);
        record.SetValue(11, mAxisRef == AxisReference.LOCAL ? 1 : 0);
        record.SetValue(13, !(endValue > 0) ? 1.0 : 0.0);
        record.SetValue(12, mProjected ? 1.0 : 0.0);
        record.SetValue(7, Math.Abs(startValue));
        record.SetValue(6, Math.Abs(endValue));
        record.SetValue(3, Direction.X);
        record.SetValue(0, endForce.X);
        record.SetValue(4, Direction.Y);
        record.SetValue(1, endForce.Y);
        record.SetValue(5, Direction.Z);
        record.SetValue(2, endForce.Z);
        return true;
    }
    internal override void AssignToIfc(IfcStructuralAnalysisModel m, IfcStructuralLoadCase lc)
    {
        List<int> ids = getIDs(ZenviNia.Structure.StructLists.StructListType.ELEMENT);
        if (ids == null)
            return;
        bool isglobal = mAxisRef != AxisReference.LOCAL;
        bool isprojected = mProjected;
        Vector3d v1 = Direction, v2 = Vector3d.Zero, v3 = endForce, v4 = Vector3d.Zero;
        IfcStructuralLoadLinearForce llf = new IfcStructuralLoadLinearForce(m.ehg) { Name = StringTable.qtp(22097) + LoadCaseId.ToString() + StringTable.qtp(22109) + Name };
        if (!v1.IsZero)
            llf.LinearForce = v1;
        if (!v2.IsZero)
            llf.LinearMoment = v2;
        IfcStructuralLoadLinearForce llf2 = null;
        // When start and end forces are equal (within 1e-9), one IFC load object is
        // shared for both ends.
        if ((v1 - v3).Length < 1e-9 && (v2 - v4).Length < 1e-9)
            llf2 = llf;
        else
        {
            llf2 = new IfcStructuralLoadLinearForce(m.ehg) { Name = StringTable.qtp(22097) + LoadCaseId.ToString() + StringTable.qtp(22109) + Name };
            if (!v3.IsZero)
                llf2.LinearForce = v3;
            if (!v4.IsZero)
                llf2.LinearMoment = v4;
        }
        IfcStructuralLoadConfiguration config = null;
        // When both positions are non-negative, one configuration is shared by all bars; otherwise
        // it is built per bar inside the loop.
        if (startValue >= 0 && endValue >= 0)
            config = new IfcStructuralLoadConfiguration(llf, startValue, llf2, endValue);
        List<IfcStructuralAction> actions = new List<IfcStructuralAction>();
        for (int i = 0; i < ids.Count; ++i)
        {
            IfcStructuralLoadConfiguration wconfig = config;
            ZenviNia.Structure.Elements.StructElem se = ModelContext.Data.Bars[ids[i]];
            // Negative positions are negated and scaled by the bar's axis length; for example,
            // startValue -0.25 and endValue -0.75 on a bar of length 8 give positions 2 and 6.
            if (startValue < 0 || endValue < 0)
            {
                Line l1 = se.GetAxisLine();
                double length = l1.Length;
                wconfig = new IfcStructuralLoadConfiguration(llf, -startValue * length, llf2, -endValue * length);
            }
            actions.Add(new IfcStructuralCurveAction(lc, se.ifcMember as IfcStructuralCurveMember, wconfig, isglobal, isprojected, IfcStructuralCurveActivityTypeEnum.LINEAR));
        }
    }
}
