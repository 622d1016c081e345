/*
 * Holds the start and end releases of a bar and turns them into a Robot bar-release label.
 * DescribeReleases gives a twelve-character key for a pair of releases. StoreReleaseLabel writes
 * the pair into a new label and stores it through the supplied label server.
 */
using Rhino.Geometry;
using ZenviNia.Ifc;
using Newtonsoft.Json;

internal class ElementReleasePair
{
    /// <summary>
    /// Release at start
    /// </summary>
    internal ZenviNia.Structure.Elements.StructElementRelease StartRelease;
    /// <summary>
    /// Release at end
    /// </summary>
    internal ZenviNia.Structure.Elements.StructElementRelease EndRelease;
    public ElementReleasePair() : base() { }

    /// <summary>
    /// The key is the start release's x, y, z, xx, yy and zz flags followed by the end release's
    /// same six flags, each written as "1" or "0". For example, a pin that frees only zz at both
    /// ends gives "000001000001". Equal release pairs always give equal keys, so the key can serve
    /// to look up an existing label.
    /// </summary>
    internal static string DescribeReleases(ZenviNia.Structure.Elements.StructElementRelease beg, ZenviNia.Structure.Elements.StructElementRelease end)
    {
        return (beg.x ? "1" : "0") + (beg.y ? "1" : "0") + (beg.z ? "1" : "0")
            + (beg.xx ? "1" : "0") + (beg.yy ? "1" : "0") + (beg.zz ? "1" : "0")
            + (end.x ? "1" : "0") + (end.y ? "1" : "0") + (end.z ? "1" : "0")
            + (end.xx ? "1" : "0") + (end.yy ? "1" : "0") + (end.zz ? "1" : "0");
    }
    internal ElementReleasePair(ZenviNia.Structure.Elements.StructElementRelease beg, ZenviNia.Structure.Elements.StructElementRelease end) { this.StartRelease = beg; this.EndRelease = end; }
    /// <summary>
    /// The same release object serves as the start release, and the end release is whatever
    /// elem.copy() returns.
    /// </summary>
    internal ElementReleasePair(ZenviNia.Structure.Elements.RobotElementRelease elem) { StartRelease = elem; EndRelease = elem.copy(); }
    /// <summary>
    /// Each released freedom maps to I_BERV_STD and each fixed one to I_BERV_NONE, at both nodes.
    /// Store is called only after all twelve values are set, so the stored label holds the full
    /// pair under the given tag.
    /// </summary>
    internal void StoreReleaseLabel(RobotOM.IRobotLabelServer ls, string tag)
    {
        RobotOM.IRobotLabel lab = ls.Create(RobotOM.IRobotLabelType.I_LT_BAR_RELEASE, tag);
        RobotOM.IRobotBarReleaseData rel = (RobotOM.IRobotBarReleaseData)lab.Data;
        rel.StartNode.UX = (StartRelease.x ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE);
        rel.StartNode.UY = StartRelease.y ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;
        rel.StartNode.UZ = StartRelease.z ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;

        rel.StartNode.RX = StartRelease.xx ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;
        rel.StartNode.RY = StartRelease.yy ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;
        rel.StartNode.RZ = StartRelease.zz ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;

        rel.EndNode.UX = EndRelease.x ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;
        rel.EndNode.UY = EndRelease.y ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;
        rel.EndNode.UZ = EndRelease.z ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;
        rel.EndNode.RX = EndRelease.xx ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;

        rel.EndNode.RY = EndRelease.yy ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;
        rel.EndNode.RZ = EndRelease.zz ? RobotOM.IRobotBarEndReleaseValue.I_BERV_STD : RobotOM.IRobotBarEndReleaseValue.I_BERV_NONE;
        ls.Store(lab);
    }
}
