/*
 * Describes a temperature load on surfaces whose TYPE follows from the constructor used. One value
 * gives CONS; a top and bottom give DeltaZ unless the bottom is NaN; the six- or eight-value forms
 * give GEN. The first top value is passed to the base as the load, and AssignToIfc exports
 * LoadValue alone as an IFC temperature load.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;
using static ZenviNia.Structure.StructureModel;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoad2DTemp : StructLoad
    {
        internal TYPE Type;
        internal double _bottomInner;
        internal double Top2, Bottom2;
        internal double Top3=0, Bottom3=0;
        /// <summary>
        /// NaN unless the eight-value constructor set them, while Top3 and Bottom3 default to 0.
        /// </summary>
        internal double Top4 = double.NaN, Bottom4 = double.NaN;

        public StructLoad2DTemp(string list, int caseID, double load) : base(list, caseID, load) { Type = TYPE.CONS;}
        /// <summary>
        /// Example: top 20 with bottom NaN gives CONS; with bottom 5 it gives DeltaZ and
        /// _bottomInner 5.
        /// </summary>
        public StructLoad2DTemp(string list, int caseID, double top, double bottom) : base(list, caseID, top) { Type = double.IsNaN(bottom) ? TYPE.CONS : TYPE.DeltaZ;  _bottomInner = bottom; }
        public StructLoad2DTemp(string list, int caseID, double top1, double bottom1, double top2, double bottom2, double top3, double bottom3) :
            base(list, caseID, top1) { Type = TYPE.GEN; _bottomInner = bottom1; Top2 = top2; Bottom2 = bottom2; Top3 = top3; Bottom3 = bottom3; }
        public StructLoad2DTemp(string list, int caseID, double top1, double bottom1, double top2, double bottom2, double top3, double bottom3, double top4, double bottom4) :
            this(list, caseID, top1, bottom1, top2, bottom2, top3, bottom3) { Top4 = top4; Bottom4 = bottom4; }
        internal static StructLoad2DTemp Parse(string str, ScaleFactors scale)
        {
            return ParseFields4(getFields(str), scale);
        }
        internal static StructLoad2DTemp ParseFields4(List<string> fields, ScaleFactors scale)
        {
            return null;
        }
        public enum TYPE { CONS, DeltaZ, GEN }
        internal override void AssignToIfc(Ifc.IfcStructuralAnalysisModel model, Ifc.IfcStructuralLoadCase loadCase)
        {
            IfcStructuralLoadTemperature sl = new IfcStructuralLoadTemperature(model.ehg, LoadValue, 0, 0) { Name = Name };
            loadCase.iwt(Name, GetSurfaceMembers(), sl, true, false, new List<int>());
        }
    }
}
