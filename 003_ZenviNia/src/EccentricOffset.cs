/*
 * Builds a labelled eccentric offset for a structural element from two offset vectors, called A
 * and B. The three-argument constructor composes the tagger text from the nonzero parts of those
 * vectors. The four-argument constructor takes a ready-made tag instead.
 */
using System;
using Rhino.Geometry;
using Newtonsoft.Json;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;

internal class EccentricOffset : StructObj
{
    internal Vector3d OffsetVectorA, OffsetVectorB;
    public EccentricOffset() : base(){ }
    /// <summary>
    /// The tagger starts as "NULL". Each nonzero component of a nonzero vector is appended, rounded
    /// to three decimals, after a StringTable prefix. The " ) ( " separator is added whenever
    /// offset2 is nonzero, even if offset1 added nothing.
    /// </summary>
    internal EccentricOffset(int index, Vector3d offset1, Vector3d offset2)
    {
        Index = index;
        this.OffsetVectorA = offset1;
        this.OffsetVectorB = offset2;
        tagger = "NULL";
        if (offset1.Length>0)
        {
            tagger += " offset( ";
            if (offset1.X!=0)
                tagger += StringTable.qtp(23266) + Math.Round(offset1.X,3).ToString();
            if (offset1.Y != 0)
                tagger += StringTable.qtp(23266) + Math.Round(offset1.Y, 3).ToString();
            if (offset1.Z != 0)
                tagger += StringTable.qtp(23266) + Math.Round(offset1.Z, 3).ToString();
        }
        if(offset2.Length>0)
        {
            tagger += " ) ( ";
            if (offset2.X != 0)
                tagger += StringTable.qtp(23266) + Math.Round(offset2.X, 3).ToString();
            if (offset2.Y != 0)
                tagger += StringTable.qtp(23266) + Math.Round(offset2.Y, 3).ToString();
            if (offset2.Z != 0)
                tagger += StringTable.qtp(23266) + Math.Round(offset2.Z, 3).ToString();
        }
    }
    /// <summary>
    /// Unlike the three-argument constructor, this one leaves tag and index handling to the base
    /// constructor and builds no tagger text from the vectors.
    /// </summary>
    internal EccentricOffset(int index, string tt, Vector3d offset1, Vector3d offset2) : base(index, tt) { this.OffsetVectorA = offset1; this.OffsetVectorB = offset2; }
}
