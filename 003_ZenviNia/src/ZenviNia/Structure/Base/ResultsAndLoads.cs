using System;
using System.Collections.Generic;
using RobotOM;

namespace ZenviNia.Structure.Results
{
    /// <summary>Base of the extractors that read one kind of result for a list of ids and one case.</summary>
    public class ResultsExtract
    {
        internal List<int> indices = new List<int>();
        internal int mCase;
        internal StructureAnalysisModel model;
        internal List<int> mIDs => indices;
        internal List<int> ctf => indices;
        internal int mResultCase { get => mCase; set => mCase = value; }
        internal int ctg => mCase;
        internal StructureAnalysisModel cth => model;
        internal StructureAnalysisModel mModel => model;

        public ResultsExtract() { }
        public ResultsExtract(List<int> ids, int resultcase, StructureAnalysisModel mb)
        {
            indices = ids ?? new List<int>();
            mCase = resultcase;
            model = mb;
        }
        public ResultsExtract(int id, int resultcase, StructureAnalysisModel mb) : this(new List<int> { id }, resultcase, mb) { }
        /// <summary>Reads the results from Robot; the base reads nothing.</summary>
        internal virtual List<object> extractResult(IRobotApplication app, RobotResultServer resServer, RobotObjObjectServer objServer) => new List<object>();
        /// <summary>Name of the result kind: the extractor's class name and the case.</summary>
        internal string GetDescription() => GetType().Name + "-" + mCase.ToString();
        internal string _getReactionUnit() => GetDescription();
        /// <summary>Texts of the result sets.</summary>
        internal static class afy
        {
            internal static string qax(int id) => StringTable.qtp(id);
        }
    }

    public class ResultsExtract1d : ResultsExtract
    {
        internal Results1DOption mOptions1d = new Results1DOption();
        public ResultsExtract1d() { }
        public ResultsExtract1d(List<int> elements, int resultcase, Results1DOption opt, StructureAnalysisModel mb) : base(elements, resultcase, mb)
        {
            mOptions1d = opt ?? new Results1DOption();
        }
    }

    public class Results1DOption
    {
        public bool mMidPointOnly, mAbsolute;
        public Results1DOption() { }
        public Results1DOption(bool absolute) { mAbsolute = absolute; }
    }

    public class Results2DOption
    {
        public double mArbitraryValue, mFloor = double.NaN, mCeiling = double.NaN;
        public Result2dLayer mLayer = Result2dLayer.MIDDLE;
        public bool mAbsolute;
        public Results2DOption() { }
        /// <summary>Layer, arbitrary layer position, absolute values, and the range of values kept.</summary>
        public Results2DOption(Result2dLayer layer, double arbitraryValue, bool absolute, double floor, double ceiling)
        {
            mLayer = layer; mArbitraryValue = arbitraryValue; mAbsolute = absolute; mFloor = floor; mCeiling = ceiling;
        }
    }
}

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>A load applied at points (nodes).</summary>
    public interface IStructPointLoad { }
    /// <summary>A load spread over elements.</summary>
    public interface IStructDistributedLoad { }
    /// <summary>A load with a direction.</summary>
    public interface IStructLoadDirected { }
}
