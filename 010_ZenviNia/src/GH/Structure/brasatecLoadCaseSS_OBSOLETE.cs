/*
 * Builds a structural load case from a name, an integer ID and a load case type, and outputs it
 * wrapped as GH_LoadCase. Each case is also registered through ggGHUtil.allocateLoadCase, and its
 * ID is kept in mExistData. ClearData later releases every kept ID. If any of the three inputs
 * cannot be read, nothing is output or registered. The component is hidden and obscure in the
 * ribbon.
 */
using System;
using System.Drawing;
using ZenviNia.Structure;
using Grasshopper.Kernel;

namespace ZenviNia.GH.Structure
{
    public class brasatecLoadCaseSS_OBSOLETE : ggGHComp
    {
        public brasatecLoadCaseSS_OBSOLETE() : base(ggGH.mPref + "LoadCase", "ggLC", "Create LoadCase", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure => GH_Exposure.obscure | GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddIntegerParameter("ID", "I", "ID", GH_ParamAccess.item);
            ParamLoadCaseType plcType = new ParamLoadCaseType();
            // The type input starts with a default-constructed GH_LoadCaseType as its stored
            // value.
            plcType.SetPersistentData(new object[] { new GH_LoadCaseType() });
            pManager.AddParameter(plcType, "Load Case Type", "T", "Load Case Type", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Struct Load Case", "C", "Struct Load Case", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Grasshopper.Kernel.Types.GH_String name = null;
            if (da.GetData(0, ref name))
            {
                Grasshopper.Kernel.Types.GH_Integer id = new Grasshopper.Kernel.Types.GH_Integer(0);
                if (da.GetData(1, ref id))
                {
                    GH_LoadCaseType type = null;
                    if (da.GetData(2, ref type))
                    {
                        // The fourth constructor argument comes from this fixed false value, not
                        // from any input.
                        Grasshopper.Kernel.Types.GH_Boolean trans = new Grasshopper.Kernel.Types.GH_Boolean(false);
                        ZenviNia.Structure.StructLoads.StructLoadCase lc = new ZenviNia.Structure.StructLoads.StructLoadCase(id.Value, name.Value, type.Value, trans.Value);
                        GH_LoadCase c = new GH_LoadCase(lc);
                        da.SetData(0, c);
                        ggGHUtil.allocateLoadCase(lc);
                        // One ID is recorded per solved item so ClearData can release each
                        // registered case.
                        mExistData.Add(lc.ID);
                    }
                }
            }
        }
        public override Guid ComponentGuid => new Guid("{f28ca469-7a34-4842-b308-89d43c9a1f1a}");
        protected override Bitmap Icon => ZenviNia.Properties.Resources.TributoryLoad;
        /// <summary>
        /// Releases in insertion order, then empties the list so no case is released twice by a
        /// later clear, before the base clearing runs.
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
