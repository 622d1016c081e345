/*
 * Builds a structural load case from a name, an ID, a type index and a nature index, outputs it,
 * and registers it through ggGHUtil.allocateLoadCase. The case's ID is recorded in mExistData, and
 * ClearData releases every recorded ID. The name and ID must both be read. Type and nature arrive
 * as integers and are turned into enum members by position; if either is unreadable or out of
 * range, it keeps enum value 0.
 */
using System;
using System.Drawing;
using ZenviNia.Structure;
using Grasshopper.Kernel;

namespace ZenviNia.GH.Structure
{
    public class ggLoadCase : ggGHComp
    {
        /// <summary>
        /// Static text shared by all instances and used to build the output's name, nickname and
        /// description; "Case" gives the output name "LoadCase".
        /// </summary>
        internal static string mName = "Case";
        internal static string mAbrev = "C";
        public ggLoadCase() : base(ggGH.mPref + "LoadCase", "ggLC", "Create Load Case", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            // The ID falls back to 1 when nothing is connected.
            pManager.AddIntegerParameter("ID", "I", "ID", GH_ParamAccess.item, 1);
            ParamLoadCaseType plcType = new ParamLoadCaseType();
            // A stored value of 0 is the position that reaches enumAtPosition when nothing is
            // connected.
            plcType.SetPersistentData(new object[] { 0 });
            string[] names = System.Enum.GetNames(typeof(ZenviNia.Structure.StructLoads.StructLoadCase.TYPE));
            ggGHBasic.setIntParameterWithEnum(plcType, names);
            pManager.AddParameter(plcType, "Load Case Type", "T", "Load Case Type " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item);
            ParamLoadCaseNature n = new ParamLoadCaseNature();
            n.SetPersistentData(new object[] { 0 });
            names = System.Enum.GetNames(typeof(ZenviNia.Structure.StructLoads.StructLoadCase.NATURE));
            ggGHBasic.setIntParameterWithEnum(n, names);
            pManager.AddParameter(n, "Load Case Nature", "N", "Load Case Nature" + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Load" + mName, mAbrev, "Structural Load " + mName, GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string nam = "";
            if (DA.GetData(0, ref nam))
            {
                int id = 0;
                if (DA.GetData(1, ref id))
                {
                    ZenviNia.Structure.StructLoads.StructLoadCase.TYPE typ = 0;
                    int iType = 0;
                    if (DA.GetData(2, ref iType))
                    {
                        try
                        {
                            // The index is a position in the enum's values (NONE, -1, is last);
                            // an out-of-range index throws and keeps the default.
                            typ = ggGHBasic.enumAtPosition<ZenviNia.Structure.StructLoads.StructLoadCase.TYPE>(iType);
                        }
                        catch (Exception) { }
                    }
                    ZenviNia.Structure.StructLoads.StructLoadCase.NATURE nature = 0;
                    // iType is reused for the nature index; nature is assigned only when this read
                    // succeeds, so a leftover type index never becomes the nature.
                    if (DA.GetData(3, ref iType))
                    {
                        try
                        {
                            nature = ggGHBasic.enumAtPosition<ZenviNia.Structure.StructLoads.StructLoadCase.NATURE>(iType);
                        }
                        catch (Exception) { }
                    }
                    ZenviNia.Structure.StructLoads.StructLoadCase lc = new ZenviNia.Structure.StructLoads.StructLoadCase(id, nam, typ, nature);
                    GH_LoadCase c = new GH_LoadCase(lc);
                    DA.SetData(0, c);
                    ggGHUtil.allocateLoadCase(lc);
                    // Registration happens after the output is set, and the ID is recorded so
                    // ClearData can release the case.
                    mExistData.Add(lc.ID);
                }
            }
        }
        public override Guid ComponentGuid => new Guid("{99987552-F26C-4677-AB6B-E3E7FAF333BA}");
        protected override Bitmap Icon => ZenviNia.Properties.Resources.TributoryLoad;
        /// <summary>
        /// Every recorded ID is released before the list is emptied and the base class clears its
        /// data.
        /// </summary>
        public override void ClearData()
        {
            for (int q = 0; q < mExistData.Count; q++)
                ggGHUtil.releaseLoadCase(mExistData[q]);
            mExistData.Clear();
            base.ClearData();
        }
    }
}
