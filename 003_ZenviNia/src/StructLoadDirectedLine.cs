/*
 * Reads a directed line load from text: Parse splits the line, and ParseFields5 checks the
 * keyword, works out whether a name field is present, then fills list, case, direction and load
 * plus an optional trailing offset.
 */
using System;
using System.Collections.Generic;
using ZenviNia;
using ZenviNia.Structure.StructLoads;
using static ZenviNia.Structure.StructureModel;

internal class StructLoadDirectedLine : StructLoad
{
    internal DIRECTION2d Direction;
    /// <summary>
    /// NaN means no offset field was read; only a field after the load value sets it.
    /// </summary>
    internal double Offset = double.NaN;
    internal StructLoadDirectedLine(string list, int caseID, DIRECTION2d direction, double load) : base(list, caseID, load) { Direction = direction; }
    internal static StructLoadDirectedLine Parse(string str, ScaleFactors scale)
    {
        return ParseFields5(getFields(str), scale);
    }
    internal static StructLoadDirectedLine ParseFields5(List<string> fields, ScaleFactors scale)
    {
        if (fields == null)
            return null;
        string keyword = FieldTextUtil.cbl(fields[0]);
        StructLoadDirectedLine load = null;
        if (string.Compare(keyword, StringTable.qtp(22513), true) != 0)
            return load;
        // Every path assigns direction again. The number test below runs first because
        // Enum.TryParse also accepts numeric text such as "5", which would read a load value as a
        // direction.
        DIRECTION2d direction = DIRECTION2d.BOTH;
        // If index 4 is a direction name (not a number, which would be the load value), the fields
        // include a name; otherwise the name is absent and every index moves down by one.
        if (!double.TryParse(fields[4], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, ggBasic.ni, out _) && Enum.TryParse(fields[4], out direction))
        {
            load = new StructLoadDirectedLine(fields[2], int.Parse(fields[3]), direction, double.Parse(fields[5], ggBasic.ni)) { crn = FieldTextUtil.ccd(fields[0]), Name = fields[1] };
            // Example: keyword, name, list, case, direction, load, offset makes seven fields, so
            // index 6 is the offset.
            if (fields.Count > 6)
                load.Offset = double.Parse(fields[6], ggBasic.ni);
            return load;
        }
        // The result is not checked; if fields[3] is not a direction name, Enum.TryParse leaves
        // the enum's zero value.
        Enum.TryParse(fields[3], out direction);
        load = new StructLoadDirectedLine(fields[1], int.Parse(fields[2]), direction, double.Parse(fields[4], ggBasic.ni)) { crn = FieldTextUtil.ccd(fields[0]) };
        if (fields.Count > 5)
            load.Offset = double.Parse(fields[5], ggBasic.ni);
        return load;
    }
}
