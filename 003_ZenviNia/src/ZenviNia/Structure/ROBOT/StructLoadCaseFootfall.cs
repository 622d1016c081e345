/*
 * Configures a Robot footfall analysis case from a FootfallParameters object.
 * StructLoadCaseFootfall keeps the parameters it was constructed with. CanBake copies them onto
 * the case's footfall params, including the nested modal settings, the damping and two node
 * selections, then hands them back with SetAnalysisParams. FootfallParameters holds defaults that
 * its full constructor replaces.
 */
using System;
using ZenviNia.Structure.StructLoads;
namespace ZenviNia.Structure.ROBOT
{
    public class StructLoadCaseFootfall : StructLoadCase
    {
        internal FootfallParameters Parameters;
        public StructLoadCaseFootfall(int caseID, string title, TYPE type, NATURE nature, FootfallParameters prms) : base(caseID, title, type, nature)
        {
            Parameters = prms;
        }
        /// <summary>
        /// The case must already hold footfall params, otherwise the as-cast yields null and the
        /// first assignment throws. The bake options are needed only when a node list is given, to
        /// create a selection on their robotStructure.
        /// </summary>
        internal override bool CanBake(RobotOM.IRobotSimpleCase robCase, StructureAnalysisModel.BakeOptions bo)
        {
            RobotOM.IRobotFootfallAnalysisParams rfParams= robCase.GetAnalysisParams() as RobotOM.IRobotFootfallAnalysisParams;
            // Both excitation enums are shifted up by one on the way to Robot, so CONCRETE_CENTRE
            // (0) is sent as 1 and SELF_EXCITATION (0) as 1. Reordering their members changes what
            // Robot receives.
            rfParams.ExcitationForces = (RobotOM.IRobotFootfallAnalysisExcitationForces)(Parameters.ExcitationForces + 1);
            rfParams.ExcitationMethod = (RobotOM.IRobotFootfallAnalysisExcitationMethod)(Parameters.ExcitationMethod + 1);
            rfParams.FootstepsNumber = Parameters.FootstepsCount;
            rfParams.MinWalkingFrequency = Parameters.MinWalkingFrequency;
            rfParams.MaxWalkingFrequency = Parameters.MaxWalkingFrequency;
            // Scales by standard gravity, so the default 70.00 reaches Robot as 686.4655.
            rfParams.WalkersWeight = Parameters.WalkersWeight * 9.80665;
            rfParams.ModalParams.FrequencyLimit = Parameters.FrequencyLimit;
            rfParams.ModalParams.IgnoreDensity = Parameters.IgnoreDensity;
            rfParams.ModalParams.IncludeMassForDirX = Parameters.IncludeMassX;
            rfParams.ModalParams.IncludeMassForDirY = Parameters.IncludeMassY;
            rfParams.ModalParams.IncludeMassForDirZ = Parameters.IncludeMassZ;
            rfParams.Damping.ConstValue = Parameters.Damping;
            // A null list means all nodes. Otherwise the existing selection is cleared before one
            // new node selection, built from the list's mRobotString, is added, so baking again
            // does not stack selections.
            if (Parameters.ExcitationNodes == null)
                rfParams.ExcitationNodes.Type = RobotOM.IRobotFootfallAnalysisNodeSelectionType.I_FANST_ALL_NODES;
            else
            {
                rfParams.ExcitationNodes.Type = RobotOM.IRobotFootfallAnalysisNodeSelectionType.I_FANST_SELECTED_NODES;
                rfParams.ExcitationNodes.SelectedNodes.Clear();
                RobotOM.RobotSelection sel = bo.robotStructure.Selections.Create(RobotOM.IRobotObjectType.I_OT_NODE);
                sel.AddText(Parameters.ExcitationNodes.mRobotString);
                rfParams.ExcitationNodes.SelectedNodes.Add(sel);
            }
            // Response nodes follow the same rule as excitation nodes, with null meaning all
            // nodes.
            if (Parameters.ResponseNodes == null)
                rfParams.ResponseNodes.Type = RobotOM.IRobotFootfallAnalysisNodeSelectionType.I_FANST_ALL_NODES;
            else
            {
                rfParams.ResponseNodes.Type = RobotOM.IRobotFootfallAnalysisNodeSelectionType.I_FANST_SELECTED_NODES;
                rfParams.ResponseNodes.SelectedNodes.Clear();
                RobotOM.RobotSelection sel = bo.robotStructure.Selections.Create(RobotOM.IRobotObjectType.I_OT_NODE);
                sel.AddText(Parameters.ResponseNodes.mRobotString);
                rfParams.ResponseNodes.SelectedNodes.Add(sel);
            }
            robCase.SetAnalysisParams(rfParams);
            return true;
        }
    }
    /// <summary>
    /// Settings for a footfall case. The parameterless constructor keeps the defaults below,
    /// including null node lists, which CanBake treats as all nodes.
    /// </summary>
    public class FootfallParameters
    {
        #region Robot miror
        public enum EXICITATIONMETHOD { SELF_EXCITATION, FULL_EXCITATION, RESONANT_BUILDUP_BRASATEC_METHOD };
        public enum EXICITATIONFORCES { CONCRETE_CENTRE, SCI_P354, FIXED_HARMONIC_AMPLITUDE };
        /// <summary>
        /// Unlike the two enums above, this one is numbered from 1.
        /// </summary>
        public enum NODESELECTIONTYPE { ALL_NODES = 1, SELECTED_NODES = 2, NODES_BELONGING_TO_SELECTED_PANELS = 3 };
        #endregion
        /// <summary>
        /// Has no initializer, so it defaults to the first member, SELF_EXCITATION.
        /// </summary>
        internal FootfallParameters.EXICITATIONMETHOD ExcitationMethod;
        internal FootfallParameters.EXICITATIONFORCES ExcitationForces= FootfallParameters.EXICITATIONFORCES.CONCRETE_CENTRE;
        internal FootfallParameters.NODESELECTIONTYPE NodeSelection = FootfallParameters.NODESELECTIONTYPE.ALL_NODES;
        internal int FootstepsCount = 100;
        internal double MinWalkingFrequency = 1.00;
        internal double MaxWalkingFrequency= 2.80;
        /// <summary>
        /// Multiplied by 9.80665 in CanBake before it is sent to Robot.
        /// </summary>
        internal double WalkersWeight= 70.00;
        internal ZenviNia.Structure.StructLists.StructList ExcitationNodes = null;
        internal ZenviNia.Structure.StructLists.StructList ResponseNodes = null;
        internal double FrequencyLimit = 15.00;
        internal bool IgnoreDensity = false;
        internal bool IncludeMassX = false;
        internal bool IncludeMassY = false;
        internal bool IncludeMassZ = true;
        internal double Damping = 0.05;
        public FootfallParameters() { }

        /// <summary>
        /// Sets every field except NodeSelection from its arguments, with no check that minWalkFreq
        /// is below maxWalkFreq.
        /// </summary>
        public FootfallParameters(EXICITATIONMETHOD excitationMethod, EXICITATIONFORCES excitationForce, int numFootsteps, double walkersWeight, double minWalkFreq, double maxWalkFreq, ZenviNia.Structure.StructLists.StructList excitationNodes, ZenviNia.Structure.StructLists.StructList responseNodes,
                           double dampingconst, double freqlimit, bool ignoredensity, bool includeX, bool includeY, bool includeZ)
        {
            ExcitationForces = excitationForce;
            ExcitationMethod = excitationMethod;
            FootstepsCount = numFootsteps;
            MinWalkingFrequency = minWalkFreq;
            MaxWalkingFrequency = maxWalkFreq;
            WalkersWeight = walkersWeight;

            Damping = dampingconst;
            FrequencyLimit = freqlimit;
            IgnoreDensity = ignoredensity;
            IncludeMassX = includeX;
            IncludeMassY = includeY;
            IncludeMassZ = includeZ;

            ExcitationNodes = excitationNodes;
            ResponseNodes = responseNodes;
        }
    }
}
