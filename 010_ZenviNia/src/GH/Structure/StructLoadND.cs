/*
 * Defines three Grasshopper components that build structural load objects: a footfall load case, a
 * modal load case, and a load-to-mass conversion attached to an existing load case. Each
 * SolveInstance reads its inputs by index in the order they were registered. Any input that yields
 * no data keeps a local default. The values go into a parameter object, and the result is wrapped
 * in a Grasshopper goo type for the output and registered through ggGHUtil. The ID of each
 * registered item is appended to mExistData, and ClearData passes those IDs back to ggGHUtil
 * before calling the base ClearData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Rhino.Geometry;
using Robot= ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure;
using Grasshopper.Kernel.Parameters;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component that turns footfall analysis settings into a StructLoadCaseFootfall, outputs it as
    /// a GH_LoadCase and registers it with ggGHUtil.
    /// </summary>
    public class ggLoadCaseFootfall : ggGHComp
    {
        /// <summary>
        /// The output name is built as "Load" + mName, giving "LoadCase", and mAbrev is its
        /// nickname; each class here declares its own copies.
        /// </summary>
        internal static string mName = "Case";
        internal static string mAbrev = "C";

        /// <summary>
        /// The registered name is ggGH.mPref followed by "LoadCaseFootfall", and the component is
        /// placed under the shared subcategory with "Loads" appended.
        /// </summary>
        public ggLoadCaseFootfall() : base(ggGH.mPref + "LoadCaseFootfall", "ggLC", "Create Footfall Load Case",ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        /// <summary>
        /// Inputs are registered in a fixed order, and that order is the index scheme used by
        /// SolveInstance and by the pManager[n] lookups below: 0 Name, 1 ID, 2 Type, 3 method, 4
        /// forces, 5 and 6 node lists, 7 to 16 the numeric and boolean settings.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddIntegerParameter("ID", "I", "ID", GH_ParamAccess.item, 1);
            // The persistent value 0 gives the type input data even when nothing is wired, so
            // GetData(2) succeeds and picks the enum at position 0.
            ParamLoadCaseType pLoadType = new ParamLoadCaseType();
            pLoadType.SetPersistentData(0);
            string[] enumNames = Enum.GetNames(typeof(StructLoadCase.TYPE));
            ggGHBasic.setIntParameterWithEnum(pLoadType, enumNames);
            pManager.AddParameter(pLoadType, "Load Case Type", "T", "Load Case Type " + ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item);

            enumNames = Enum.GetNames(typeof(FootfallParameters.EXICITATIONMETHOD));
            pManager.AddIntegerParameter("Excitation Method", "E", "Excitation Method"+ ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item, 0);
            // pManager[3] is the Excitation Method input added on the previous line; inserting an
            // input before it would attach these enum names to the wrong parameter.
            ggGHBasic.setIntParameterWithEnum(pManager[3] as Param_Integer, enumNames);

            enumNames = Enum.GetNames(typeof(FootfallParameters.EXICITATIONFORCES));
            pManager.AddIntegerParameter("Excitation Force", "E", "Excitation Force" + ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item, 0);
            ggGHBasic.setIntParameterWithEnum(pManager[4] as Param_Integer, enumNames);
            // Node inputs are generic items; SolveInstance expects a GH_List whose Value is a
            // StructList.
            pManager.AddGenericParameter("Excitation Nodes", "E", "Optional Structural List of Excitation Nodes (Defaults to all if not provided)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Response Nodes", "R", "Response Nodes", GH_ParamAccess.item);

            pManager.AddIntegerParameter("Number of Steps", "S", "Number of Steps", GH_ParamAccess.item, 100);
            pManager.AddNumberParameter("Walker Mass", "M", "Walker Mass (kg)", GH_ParamAccess.item, 70);
            pManager.AddNumberParameter("Walking Frequency Min", "L", "The minimum walking frequency to be considered", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Walking Frequency Max", "H", "The maximum walking frequency to be considered", GH_ParamAccess.item, 2.8);
            // A single damping ratio is used for every mode.
            pManager.AddNumberParameter("Damping", "D", "Constant Damping Value. ***Rayleigh and Varying for each mode not Implemented. Contact support@vendor.example", GH_ParamAccess.item, 0.05);
            pManager.AddNumberParameter("Modal Frequency Limit", "D", "Modal Frequency Limit (Hz)", GH_ParamAccess.item, 15);
            pManager.AddBooleanParameter("Include X", "X", "Include X in the active mass direction of the analysis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Include Y", "Y", "Include Y in the active mass direction of the analysis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Include Z", "Z", "Include Z in the active mass direction of the analysis", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Ignore Density", "D", "Ignore Density", GH_ParamAccess.item, false);
            // The loop runs I = 3 to 15 (the bound 17 - 1 is 16, exclusive), and the next line
            // marks index 16, so only Name, ID and Type are left required.
            for (int I = 3; I < 17 - 1; I++) pManager[I].Optional = true;
            pManager[pManager.ParamCount - 1].Optional = true;
        }
        /// <summary>
        /// A single generic output carries the wrapped load case.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Load" + mName, mAbrev, "Structural Load " + mName, GH_ParamAccess.item); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a name or an ID the solve ends here, with no output and nothing registered
            // or added to mExistData.
            string name = "";  if (DA.GetData(0, ref name) == false) return;
            int id = 0;  if (DA.GetData(1, ref id) == false) return;
            
            StructLoadCase.TYPE type = StructLoadCase.TYPE.NONE;
            int iIn = 0;
            // The type is a position in the enum's values (NONE, -1, is last); an index outside it
            // throws and keeps NONE. The other casts below take the value as it is.
            if (DA.GetData(2, ref iIn)) { try { type = ggGHBasic.enumAtPosition<StructLoadCase.TYPE>(iIn); } catch (Exception) { } }

            // Footfall cases are always tagged NATURE.DYNAMIC_FOOTFALL, whatever type is chosen.
            StructLoadCase.NATURE nature = StructLoadCase.NATURE.DYNAMIC_FOOTFALL;

            iIn = 0;
            // This default is used only when input 3 yields no data; otherwise the integer is cast
            // straight to the enum.
            FootfallParameters.EXICITATIONMETHOD exitationMethod = FootfallParameters.EXICITATIONMETHOD.RESONANT_BUILDUP_BRASATEC_METHOD;
            if (DA.GetData(3, ref iIn)) { try { exitationMethod = (FootfallParameters.EXICITATIONMETHOD)iIn; } catch (Exception) { } }

            FootfallParameters.EXICITATIONFORCES exitationForces = FootfallParameters.EXICITATIONFORCES.FIXED_HARMONIC_AMPLITUDE;

            iIn = 0;
            if (DA.GetData(4, ref iIn)) { try { exitationForces = (FootfallParameters.EXICITATIONFORCES)iIn; } catch (Exception) { } }

            GH_List exitationNodes = null, responseNodes = null;
            StructList exitationNodesList = null, respsoneNodesList = null;
            // The as cast turns anything that is not a StructList into null, the same as an
            // unwired input, and these nulls are passed on to FootfallParameters unchanged.
            if (DA.GetData(5, ref exitationNodes)) exitationNodesList = exitationNodes.Value as StructList;
            if (DA.GetData(6, ref responseNodes)) respsoneNodesList = responseNodes.Value as StructList;
            // These locals repeat the registered defaults; GetData leaves a variable untouched
            // when it gets no data, so the values below survive for any input that yields nothing.
            double dampingRatio = 0.05;
            int numberOfSteps = 100;
            double walkerMass = 70;
            double walkingFrequencyMinimimum = 1, walkingFrequencyMaximum = 2.8;
            double maximumModalFrequency = 15;

            bool analyseMassX = false;
            bool analyseMassY = false;
            bool analyseMassZ = true;
            bool ignoreDensityData = false;


            DA.GetData(7, ref numberOfSteps);
            DA.GetData(8, ref walkerMass);
            DA.GetData(9, ref walkingFrequencyMinimimum);
            DA.GetData(10, ref walkingFrequencyMaximum);
            DA.GetData(11, ref dampingRatio);

            DA.GetData(12, ref maximumModalFrequency);

            DA.GetData(13, ref analyseMassX);
            DA.GetData(14, ref analyseMassY);
            DA.GetData(15, ref analyseMassZ);
            DA.GetData(16, ref ignoreDensityData);


            // Arguments are positional: the two node lists come after the frequency range and
            // before damping, so this call must change along with the constructor's parameter
            // order.
            FootfallParameters footfallProp = new FootfallParameters(exitationMethod, exitationForces, numberOfSteps, walkerMass, walkingFrequencyMinimimum, walkingFrequencyMaximum, exitationNodesList, respsoneNodesList,
                dampingRatio, maximumModalFrequency, ignoreDensityData, analyseMassX, analyseMassY, analyseMassZ);

            // The concrete footfall case is held as its base StructLoadCase, which is the type
            // GH_LoadCase and allocateLoadCase take.
            StructLoadCase footfallLoadcase = new StructLoadCaseFootfall(id, name, type, nature, footfallProp);
            GH_LoadCase gh_lc = new GH_LoadCase(footfallLoadcase);
            DA.SetData(0, gh_lc);
            // The case is registered only after the output is set, and its ID is recorded so that
            // ClearData can release it.
            ggGHUtil.allocateLoadCase(footfallLoadcase);
        mExistData.Add(footfallLoadcase.ID);
        }
        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so changing it
        /// stops existing files from finding the component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{3D3DB96A-758A-45BE-B1BD-734C867C6B90}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.TributoryLoad; } }
        /// <summary>
        /// Releases every load case ID this component has registered, empties the list, and then
        /// lets the base class clear its data.
        /// </summary>
        public override void ClearData() { for (int I = 0; I < mExistData.Count; I++) ggGHUtil.releaseLoadCase(mExistData[I]); mExistData.Clear(); base.ClearData(); }

    }
    
    /// <summary>
    /// Component that collects modal analysis settings into ModalParameters and outputs a
    /// StructLoadCaseModal, registered with ggGHUtil in the same way as the footfall case.
    /// </summary>
    public class ggLoadCaseModal : ggGHComp
    {
        internal static string mName = "Case";
        internal static string mAbrev = "C";

        public ggLoadCaseModal() : base(ggGH.mPref + "LoadCaseModal", "ggLCM", "Create Modal Load Case", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddIntegerParameter("ID", "I", "ID", GH_ParamAccess.item, 1);
            ParamLoadCaseType pLoadType = new ParamLoadCaseType();
            pLoadType.SetPersistentData(0);
            string[] enumNames = Enum.GetNames(typeof(StructLoadCase.TYPE));
            ggGHBasic.setIntParameterWithEnum(pLoadType, enumNames);
            pManager.AddParameter(pLoadType, "Load Case Type", "T", "Load Case Type " + ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item);
            
            // Inputs follow the index scheme read in SolveInstance: 3 to 5 are the solver counts
            // and tolerance, 6 to 12 the options and enums, 13 to 18 the limits and damping, 19
            // and 20 the eccentricities.
            pManager.AddIntegerParameter("ModeCount", "C", "Number of Modes", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("Iterations", "I", "Number of Modes", GH_ParamAccess.item, 40);
            pManager.AddNumberParameter("Tolerance", "T", "Modal Tolerance", GH_ParamAccess.item, 0.0001);

            enumNames = Enum.GetNames(typeof(ModalParameters.MASSMATRIXTYPE));
            pManager.AddIntegerParameter("Mass Matrix", "M", "Mass Matrix Calculation Method" + ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item, 0);
            // pManager[6] is the Mass Matrix input added on the previous line; pManager[9], [10]
            // and [12] below also depend on the exact registration order.
            ggGHBasic.setIntParameterWithEnum(pManager[6] as Param_Integer, enumNames);
            pManager.AddBooleanParameter("Ignore Density", "D", "Ignore Density", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Sturm Check", "D", "Ignore Density", GH_ParamAccess.item, false);

            enumNames = Enum.GetNames(typeof(ModalParameters.ANALYSISMODE));
            pManager.AddIntegerParameter("Analysis Mode", "M", "Analysis Mode" + ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item, 0);
            ggGHBasic.setIntParameterWithEnum(pManager[9] as Param_Integer, enumNames);
            enumNames = Enum.GetNames(typeof(ModalParameters.ANALYSISALOGORITHM));
            pManager.AddIntegerParameter("Alogorithm", "A", "Modal Analysis Alogorithm" + ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item, 1);
            ggGHBasic.setIntParameterWithEnum(pManager[10] as Param_Integer, enumNames);
            pManager.AddIntegerParameter("Shift Increments", "I", "Shift Increments when using Alogorithm Type - Block Subspace iteration", GH_ParamAccess.item, 0);
             
            enumNames = Enum.GetNames(typeof(ModalParameters.LIMITSETTING));
            pManager.AddIntegerParameter("Limit Setting", "M", "Choose which value provides the limit to the modal analysis. Defaults to Inactive" + ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item, 0);
            ggGHBasic.setIntParameterWithEnum(pManager[12] as Param_Integer, enumNames);

            pManager.AddNumberParameter("Period Limit", "L", "Period Limit", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Frequency Limit", "H", "Frequency Limit", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Pulsation Limit", "H", "Pulsation Limit", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Percent Mass Participation", "H", "Percent of mass participation", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Damping", "D", "Constant Damping Value", GH_ParamAccess.item, 0.05);
            pManager.AddBooleanParameter("Include Damping", "D", "Include Damping in calculations (according to PS92)", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Eccentricity X", "X", "Eccentricity in X. Positive for Absolute, Negative for Relative", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Eccentricity Y", "Y", "Eccentricity in Y. Positive for Absolute, Negative for Relative", GH_ParamAccess.item, 0);
            // Only input 11 is marked optional; the other settings carry registered defaults, so
            // unwired inputs still yield data.
            pManager[11].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Load" + mName, mAbrev, "Structural Load " + mName, GH_ParamAccess.item); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";  if (DA.GetData(0, ref name) == false) return;
            int id = 0;  if (DA.GetData(1, ref id) == false) return;
            
            StructLoadCase.TYPE type = StructLoadCase.TYPE.NONE;
            int iIn = 0;
            if (DA.GetData(2, ref iIn)) { try { type = ggGHBasic.enumAtPosition<StructLoadCase.TYPE>(iIn); } catch (Exception) { } }

            // Modal cases are always tagged NATURE.MODAL, whatever type is chosen.
            StructLoadCase.NATURE nature = StructLoadCase.NATURE.MODAL;

            int modeCount = 10, iterations = 40;
            double dampingRatio = 0.05, tolerance = 1e-4;
            int shiftIncrements = 10;

            DA.GetData(3, ref modeCount);
            DA.GetData(4, ref iterations);
            DA.GetData(5, ref tolerance);

            iIn = 0;
            ModalParameters.MASSMATRIXTYPE massMatrixType = ModalParameters.MASSMATRIXTYPE.INCLUDE_MOBILE_MASSES;
            // Like the other enum reads in this method, the integer is cast directly, and the
            // default applies only when input 6 yields no data.
            if (DA.GetData(6, ref iIn)) { try { massMatrixType = (ModalParameters.MASSMATRIXTYPE)iIn; } catch (Exception) { } }
            bool ignoreDensityData = false, sturmCheck = false;
            DA.GetData(7, ref ignoreDensityData);
            DA.GetData(8, ref sturmCheck);
            // These three flags have no inputs and are always passed to ModalParameters as true.
            bool maintainOrder = true, massOptimisation = true, massRedistribution = true;

            iIn = 0;
            ModalParameters.ANALYSISMODE mode = ModalParameters.ANALYSISMODE.STEPS_NUMBER;
            if (DA.GetData(9, ref iIn)) { try { mode = (ModalParameters.ANALYSISMODE)iIn; } catch (Exception) { } }
            // iIn is preset to 1, the same value as the registered default for the algorithm
            // input.
            iIn = 1;
            ModalParameters.ANALYSISALOGORITHM analysisAlgorithm = ModalParameters.ANALYSISALOGORITHM.BLOCK_SUBSPACE_ITERATION;
            if (DA.GetData(10, ref iIn)) { try { analysisAlgorithm = (ModalParameters.ANALYSISALOGORITHM)iIn; } catch (Exception) { } }
            DA.GetData(11, ref shiftIncrements);
            iIn = 0;
            // The limit setting picks the active limit; every limit value below defaults to 0 and
            // is passed on as read.
            ModalParameters.LIMITSETTING lsettings = ModalParameters.LIMITSETTING.INACTIVE;
            if (DA.GetData(12, ref iIn)) { try { lsettings = (ModalParameters.LIMITSETTING)iIn; } catch (Exception) { } }
            double periodLimit = 0, frequencyLimit = 0, pulsationLimit = 0, participationLimit = 0;
            DA.GetData(13, ref frequencyLimit);
            DA.GetData(14, ref periodLimit);
            DA.GetData(15, ref pulsationLimit);
            DA.GetData(16, ref participationLimit);
            DA.GetData(17, ref dampingRatio);
            bool includeConstantDamping = false;
            DA.GetData(18, ref includeConstantDamping);
            double eccentricityX = 0, eccentricityY = 0;
            // Eccentricities go through unchanged; the sign convention, positive for absolute and
            // negative for relative, is the one stated on the inputs.
            DA.GetData(19, ref eccentricityX);
            DA.GetData(20, ref eccentricityY);
            // The argument list is positional and long, so any change to the ModalParameters
            // constructor must be matched here in the same order.
            ModalParameters modalProp = new ModalParameters(analysisAlgorithm, mode, massMatrixType, modeCount, iterations, tolerance, ignoreDensityData, sturmCheck, maintainOrder, massOptimisation, massRedistribution,
                 shiftIncrements, lsettings, frequencyLimit, pulsationLimit, periodLimit, participationLimit, dampingRatio, includeConstantDamping, eccentricityX, eccentricityY);

            StructLoadCase modalLC = new StructLoadCaseModal(id, name, type, nature, modalProp);
            GH_LoadCase gh_lc = new GH_LoadCase(modalLC);
            DA.SetData(0, gh_lc);
            // Registration and ID tracking follow the same pattern as the footfall component, so
            // ClearData releases each modal case it created.
            ggGHUtil.allocateLoadCase(modalLC);
        mExistData.Add(modalLC.ID);
        }
        public override Guid ComponentGuid { get { return new Guid("{E12DA1F3-E8C0-4FF3-ABDC-E56A5621A074}"); } }
        protected override System.Drawing.Bitmap Icon {  get {  return Properties.Resources.TributoryLoad; } }
        public override void ClearData() { for (int I = 0; I < mExistData.Count; I++) ggGHUtil.releaseLoadCase(mExistData[I]); mExistData.Clear(); base.ClearData(); }
    }
    /// <summary>
    /// Component that asks ggGHUtil to create a load-to-mass conversion for a given load case,
    /// along one axis and with a coefficient, and outputs it as a GH_StructLoad.
    /// </summary>
    public class ggLoadToMassConversion : ggGHComp
    {
        public ggLoadToMassConversion() : base(ggGH.mPref + "LoadToMassConverion", "ggLMC", "Set an auto Load to Mass conversion in Robot", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case for Mass Conversion", GH_ParamAccess.item);
            string[] enumNames = Enum.GetNames(typeof(CARTAXIS));
            // The default 2 is the axis index; SolveInstance casts the integer directly to
            // CARTAXIS.
            pManager.AddIntegerParameter("Direction", "D", "Cartesian Axis for Mass Conversion" + ggGHBasic.summarizeEnum(enumNames), GH_ParamAccess.item,2);
            ggGHBasic.setIntParameterWithEnum(pManager[1] as Param_Integer, enumNames);
            // The coefficient defaults to -1; the input description reads a negative value as
            // converting along negative Z.
            pManager.AddNumberParameter("Cooeficient", "L", "Coefficient of Mass Conversion Negative for Negative Z", GH_ParamAccess.item,-1);

            pManager.AddBooleanParameter("Mass X", "X", "Include X Mass Direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Mass Y", "Y", "Include Y Mass Direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Mass Z", "Z", "Include Z Mass Direction", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Mass Type", "T", "Mass Case to Add Mass To. XXX This defaults to Dynamic Mass." + ggGHBasic.NotImplementedMsg(), GH_ParamAccess.item, 0);
            // Only the Mass Type input, index 6, is marked optional; SolveInstance reads indices 0
            // to 5.
            pManager[6].Optional = true;
        }

        /// <summary>
        /// The output is registered with list access, while SolveInstance sets a single
        /// GH_StructLoad on it.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Load Conversion", "L", "Load to Mass Conversion for Load Case", GH_ParamAccess.list); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase gh_lc = null;
            int axisIndex = 0;
            double coefficient = -1;
            bool massX = true, massY = true, massZ = true;
            // When no load case arrives, nothing is read, allocated or output.
            if (DA.GetData(0, ref gh_lc))
            {
                DA.GetData(1, ref axisIndex);
                DA.GetData(2, ref coefficient);
                DA.GetData(3, ref massX);
                DA.GetData(4, ref massY);
                DA.GetData(5, ref massZ);
                // The wrapped value is taken with an as cast to StructLoadCase, and the axis
                // integer is cast to CARTAXIS without a range check.
                StructLoad load = ggGHUtil.allocateLoadToMassConversion(gh_lc.Value as StructLoadCase, coefficient, (CARTAXIS)axisIndex, massX, massY, massZ);
                // The returned load's ID is recorded before wrapping so that ClearData can hand it
                // back through clearLoads.
                mExistData.Add(load.ID);
                GH_StructLoad gh_load = new GH_StructLoad(load);
                DA.SetData(0, gh_load);
            }
        }
        /// <summary>
        /// The whole ID list is passed to clearLoads in one call, unlike the per-ID releaseLoadCase
        /// loop in the two load-case components.
        /// </summary>
        public override void ClearData() { ggGHUtil.clearLoads(mExistData); mExistData.Clear(); base.ClearData(); }
        public override Guid ComponentGuid
        {
            get { return new Guid("{D9CB942F-B612-4019-9468-704FE005BB68}"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.TributoryLoad; } }
    }

}
