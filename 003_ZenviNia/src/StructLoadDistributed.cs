/*
 * Distributed load carrying a Load value; Parse splits a text line with getFields and passes the
 * fields, with a new ScaleFactors, to ParseFields7, which returns null for a null list or a first
 * field whose cbl text differs from its keyword.
 */
using System.Collections.Generic;
using ZenviNia.Structure.StructLoads;
using static ZenviNia.Structure.StructureModel;

internal class StructLoadDistributed : StructLoadDist, IStructDistributedLoad
{
    internal double Load;
    public StructLoadDistributed() : base() { }
    internal static StructLoadDistributed Parse(string str)
    {
        return ParseFields7(getFields(str), new ScaleFactors());
    }
    internal static StructLoadDistributed ParseFields7(List<string> fields, ScaleFactors scale)
    {
        if (fields == null)
            return null;
        if (string.Compare(FieldTextUtil.cbl(fields[0]), "ptute", true) != 0)
            return null;
        return null;
    }
}
