/*
 * Abstract edge feature that adds an optional feature length after the subtraction feature's STEP
 * arguments. The length is copied on duplication, written as an optional double, and read back
 * from the same position.
 */
using System;
using System.Collections.Concurrent;
using ZenviNia.STEP;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
    [Serializable]

    [Obsolete("DEPRECATED IFC4", false)]
    public abstract class IfcEdgeFeature : IfcFeatureElementSubtraction
    {
        /// <summary>
        /// Written through DoubleOptionalToString, so that helper decides how an absent value is
        /// written.
        /// </summary>
        internal double mFeatureLength;//:OPTIONAL IfcPositiveLengthMeasure;
        protected IfcEdgeFeature() : base() { }
        protected IfcEdgeFeature(DatabaseIfc db, IfcEdgeFeature f, DuplicateOptions options) : base(db, f, options) { mFeatureLength = f.mFeatureLength; }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleOptionalToString( mFeatureLength);
        }
        internal override void ParseStepArguments(string strDef, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(strDef, ref pos, release, len, dictionary);
            mFeatureLength = ParserSTEP.StripDouble(strDef, ref pos, len);
        }
    }
}
