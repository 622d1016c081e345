/*
 * Shared static values for the component set: the Grasshopper category and its short name, toolbar
 * icons loaded from the project resources, and the label texts used for the application, beams,
 * nodes and load cases.
 */
using Grasshopper.Kernel;
using System.Drawing;

namespace ZenviNia.GH
{
    internal class ggGH
    {
        internal static string mGHCat = "GeomGymAnalysis";
        internal static string mGHCatShortName = "SA";
        internal static Bitmap mAddNode = Properties.Resources.NodeCreate;
        internal static Bitmap mAddBeam = Properties.Resources.BeamCreate;
        internal static Bitmap mAddFE = Properties.Resources.FEpoints;
        internal static Bitmap mGenFE = Properties.Resources.FEmesh;
        internal static Bitmap mNodeAtt = Properties.Resources.NodeAttribute;
        internal static Bitmap mNodeRestraint = Properties.Resources.NodeRestraint;
        internal static Bitmap mNodeSupport = Properties.Resources.NodeSupport;
        internal static Bitmap mCreateList = Properties.Resources.ListCreate;
        internal static Bitmap mBeamAtt = Properties.Resources.BeamAttribute;
        internal static Bitmap mBeamRel = Properties.Resources.BeamRelease;
        internal static Bitmap mBeamType = Properties.Resources.BeamType;
        internal static Bitmap mBake = Properties.Resources.BakeStructure;
        internal static Bitmap mTribLoad = Properties.Resources.TributoryLoad;
        internal static string mApplication = "Robot";
        internal static string mPref = "ggRobot";
        internal static string mGHSubCat = "Robot";
        internal static string mLabelBeam = "Bar";
        internal static string mLabelNode = "Node";
        internal static string mLabelLoadCase = "Case";
        internal static string mLabelLoadCaseAbr = "C";
    }
}
