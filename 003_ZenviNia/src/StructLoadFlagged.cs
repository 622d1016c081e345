/*
 * Writes a bar dilatation load record into a Robot load case: CanBakeRobot creates the record,
 * applies it to the objects in ListExpression and stores LoadValue in one of two value slots
 * chosen by UseSecondary.
 */
using System.Collections.Generic;
using ZenviNia.Structure.StructLoads;
using RobotOM;
using static ZenviNia.Structure.StructureModel;

internal class StructLoadFlagged : StructLoad
{
    /// <summary>
    /// Defaults to true, so the three-argument constructor writes to the DL slot; false selects the
    /// EPSILON slot.
    /// </summary>
    internal bool UseSecondary = true;
    internal StructLoadFlagged(string list, int caseID, double load) : base(list, caseID, load) { }
    internal static StructLoadFlagged Parse(string str, ScaleFactors scale)
    {
        return ParseFields6(getFields(str), scale);
    }
    internal static StructLoadFlagged ParseFields6(List<string> fields, ScaleFactors scale)
    {
        return null;
    }
    public StructLoadFlagged(string list, int caseID, double load, bool useSecondary) : base(list, caseID, load) { UseSecondary = useSecondary; }
    internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
    {
        int record = robotCase.Records.New(IRobotLoadRecordType.I_LRT_BAR_DILATATION);
        IRobotLoadRecord r = robotCase.Records.Get(record);
        r.Objects.FromText(ListExpression);
        if (UseSecondary)
            r.SetValue((int)IRobotBarDilatationRecordValues.I_BDRV_DL, LoadValue);
        else
            r.SetValue((int)IRobotBarDilatationRecordValues.I_BDRV_EPSILON, LoadValue);
        return true;
    }
}
