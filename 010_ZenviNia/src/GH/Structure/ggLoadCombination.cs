/*
 * Builds a load case combination from a name, a lowest acceptable ID, a list of cases or
 * combinations, optional factors and a type index, and outputs it. The candidates are reduced to
 * IDs and passed with the factors to ggGHUtil.allocateCaseCombination, which creates and registers
 * the combination. The combination's own ID goes into mExistData, and ClearData releases each one.
 * The name, ID, case list and type must all be read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;

namespace ZenviNia.GH.Structure
{
    public class ggLoadCombination : ggGHComp
    {
        public ggLoadCombination() : base(ggGH.mPref + "CaseCombination", "ggCC", "Create Case Combination", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            // Only a starting value; the combination's own ID, slc.ID, is what gets recorded and
            // output.
            pManager.AddIntegerParameter("ID", "I", "Lowest Acceptable ID", GH_ParamAccess.item, 1);
            pManager.AddGenericParameter("Cases or Combination String", "C", "Load or Analysis Cases", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factors", "F", "Optional Factors", GH_ParamAccess.list);
            pManager[3].Optional = true;
            ParamLoadComboType plcType = new ParamLoadComboType();
            plcType.SetPersistentData(new object[] { 0 });
            string[] names = System.Enum.GetNames(typeof(ZenviNia.Structure.StructLoads.StructLoadCaseCombination.Type));
            ggGHBasic.setIntParameterWithEnum(plcType, names);
            pManager.AddParameter(plcType, "Load Combo Type", "T", "Load Combo Type", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("CaseCombination", "C", "Struct Case Combination", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string nam = null;
            if (DA.GetData(0, ref nam))
            {
                int id = 0;
                if (DA.GetData(1, ref id))
                {
                    List<IGH_ComboCandidate> cs = new List<IGH_ComboCandidate>();
                    if (DA.GetDataList(2, cs))
                    {
                        List<double> factors = new List<double>() { };
                        // Factors are optional; when nothing is connected, an empty list is passed
                        // on.
                        DA.GetDataList(3, factors);
                        int iType = 0;
                        if (DA.GetData(4, ref iType))
                        {
                            ZenviNia.Structure.StructLoads.StructLoadCaseCombination.Type typ = 0;
                            // Unlike ggLoadCase, the integer is cast directly, so it is the enum's
                            // numeric value rather than a position; an int-to-enum cast does not
                            // throw, so any integer passes through.
                            try
                            {
                                typ = (ZenviNia.Structure.StructLoads.StructLoadCaseCombination.Type)iType;
                            }
                            catch (Exception) { }
                            // Each candidate contributes its ID, in input order, alongside the
                            // factors list as given.
                            StructLoadCaseCombination slc = ggGHUtil.allocateCaseCombination(id, nam, typ, cs.ConvertAll(x => x.ID), factors);
                            mExistData.Add(slc.ID);
                            DA.SetData(0, new GH_LoadCaseCombo(slc));
                        }
                    }
                }
            }
        }
        public override Guid ComponentGuid => new Guid("{2D051C81-9E82-4534-9D67-3CB9E46B1A94}");
        protected override Bitmap Icon => ZenviNia.Properties.Resources.TributoryLoad;
        public override void ClearData()
        {
            for (int q = 0; q < mExistData.Count; q++)
                ggGHUtil.releaseCaseCombination(mExistData[q]);
            mExistData.Clear();
            base.ClearData();
        }
    }
}
