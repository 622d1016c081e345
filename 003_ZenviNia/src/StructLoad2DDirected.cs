/*
 * Holds a load with a list expression, case ID, 2D direction and value, and builds it from one
 * text line: Parse splits the line with getFields and ParseFields reads the fields by position
 * once the keyword matches, ignoring case.
 */
using System;
using System.Collections.Generic;
using ZenviNia;
using ZenviNia.Structure.StructLoads;

internal class StructLoad2DDirected : StructLoad
{
    internal DIRECTION2d Direction;
    internal StructLoad2DDirected(string list, int caseID, DIRECTION2d direction, double load) : base(list, caseID, load) { Direction = direction; }
    internal static StructLoad2DDirected Parse(string str)
    {
        return ParseFields(getFields(str));
    }
    internal static StructLoad2DDirected ParseFields(List<string> fields)
    {
        if (fields == null)
            return null;
        string keyword = FieldTextUtil.cbl(fields[0]);
        if (string.Compare(keyword, StringTable.qtp(22485), true) != 0)
            return null;
        // Six fields mean index 1 is a name (keyword, name, list, case, direction, load); any
        // other count is read as keyword, list, case, direction, load, so fewer than five fields
        // throws.
        if (fields.Count == 6)
            return new StructLoad2DDirected(fields[2], int.Parse(fields[3]), (DIRECTION2d)Enum.Parse(typeof(DIRECTION2d), fields[4]), double.Parse(fields[5], ggBasic.ni)) { crn = FieldTextUtil.ccd(fields[0]), Name = fields[1] };
        return new StructLoad2DDirected(fields[1], int.Parse(fields[2]), (DIRECTION2d)Enum.Parse(typeof(DIRECTION2d), fields[3]), double.Parse(fields[4], ggBasic.ni)) { crn = FieldTextUtil.ccd(fields[0]) };
    }
}
