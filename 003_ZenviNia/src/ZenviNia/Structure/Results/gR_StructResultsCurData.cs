/*
 * Holds the 2D result layer choice and a reduced panel result built on Result. The panel result
 * adds a cut position, sizes, corner node ids and force values. Its constructor copies only three
 * values from the Robot reduced result.
 */
using ZenviNia.Structure.GSA;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLists;
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public enum Result2dLayer
    {
        UPPER,
        MIDDLE,
        LOWER,
        ARBITRARY
    }
    public class ResultPanelReduced : Result
    {
        /// <summary>
        /// Codes start at 1, so an unassigned mCutPosition holds 0, which matches no member.
        /// </summary>
        public enum PanelResultReducedCutPosition
        {
            HORIZONTAL_BOTTOM = 1,
            HORIZONTAL_MIDDLE = 2,
            HORIZONTAL_TOP = 3,
            VERTICAL_LEFT = 4,
            VERTICAL_MIDDLE = 5,
            VERTICAL_RIGHT = 6
        }

        public PanelResultReducedCutPosition mCutPosition;
        public double mHeight;
        public double mLength;
        public double mMomentY, mMomentZ, mInPlane;

        public int mNodeLeftBottom, mNodeLeftTop, mNodeRightBottom, mNodeRightTop;
        public double mSRe, mSRo, mTr, mTy, mTz;
        /// <summary>
        /// Passes id and load case to the base and copies the two moments and the in-plane value.
        /// Every other field stays at its default until a caller sets it.
        /// </summary>
        public ResultPanelReduced(int id, int loadCase, RobotOM.IRobotFeResultReduced r) : base(id, loadCase) { mMomentY = r.MomentY; mMomentZ = r.MomentZ; mInPlane = r.InPlane; }
    }
    
}
