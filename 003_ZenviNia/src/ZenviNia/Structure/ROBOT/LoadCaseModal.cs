/*
 * Configures a Robot modal analysis case from a plain parameter object. StructLoadCaseModal keeps
 * the ModalParameters it was constructed with, and CanBake copies those values onto the case's
 * modal analysis params before handing them back with SetAnalysisParams. ModalParameters holds
 * defaults that its full constructor replaces. Its algorithm, mode and mass matrix enums are cast
 * straight onto Robot enums, so the order of their members has to match Robot's.
 */
using System;
using ZenviNia.Structure.StructLoads;
namespace ZenviNia.Structure.ROBOT
{
    public class StructLoadCaseModal : StructLoadCase
    {
        internal string DefaultTitle = "Modal";
        /// <summary>
        /// Set only by the constructor and read only in CanBake; a null value makes CanBake throw
        /// at its first field access.
        /// </summary>
        internal ModalParameters Parameters;
        public StructLoadCaseModal(int caseID, string title, TYPE type, NATURE nature, ModalParameters prms) : base(caseID, title, type, nature)
        {
            Parameters = prms;
        }

        /// <summary>
        /// The Robot case must already hold modal analysis params, otherwise the as-cast yields
        /// null and the next assignment throws. The bake options are not read here, and the method
        /// returns true whenever it runs to the end.
        /// </summary>
        internal override bool CanBake(RobotOM.IRobotSimpleCase robCase, StructureAnalysisModel.BakeOptions bo)
        {
            RobotOM.IRobotModalAnalysisParams modalRobot = robCase.GetAnalysisParams() as RobotOM.IRobotModalAnalysisParams;
            modalRobot.ModesCount = Parameters.mModeCount;
            modalRobot.IterationsCount = Parameters.mIterations;
            modalRobot.Tolerance = Parameters.mTolerance;

            RobotOM.RobotModalAnalysisBase basePrm = modalRobot.Base;
            basePrm.Add("", false, false, true);

            modalRobot.IncludeDampingInCalculations = Parameters.IncludeDamping;
            modalRobot.Damping = Parameters.Damping;
            // These enum casts pass the ordinal through unchanged, e.g. MASSMATRIXTYPE.LUMPED (2)
            // reaches Robot as value 2, so adding or reordering members in ModalParameters changes
            // what Robot receives.
            modalRobot.MassMatrix = (RobotOM.IRobotModalAnalysisMassMatrixType)Parameters.MassMatrix;
            modalRobot.DisregardDensity = Parameters.IgnoreDensity;
            modalRobot.SturmVerification = Parameters.SturmCheck;
            modalRobot.Mode = (RobotOM.IRobotModalAnalysisMode)Parameters.SolveMode;
            modalRobot.Method = (RobotOM.IRobotModalAnalysisMethod)Parameters.Algorithm;

            // Shift iterations are written only for the block subspace algorithm; for any other
            // algorithm ShiftIterations is ignored.
            if (Parameters.Algorithm == ModalParameters.ANALYSISALOGORITHM.BLOCK_SUBSPACE_ITERATION)
                modalRobot.Shifts.IterationsCount = Parameters.ShiftIterations;

            //now set the upper limit
            RobotOM.IRobotModalAnalysisLimits limits = modalRobot.Limits;

            // Only the limit selected by LimitMode is applied, and INACTIVE matches no branch,
            // leaving the limits untouched. Mass participation is set on the params directly,
            // while period, frequency and pulsation go through DefineLimits, e.g. PERIOD with its
            // default of 1.00.
            if (Parameters.LimitMode == ModalParameters.LIMITSETTING.PERCENT_MASS_PARTICIPATION)
                modalRobot.MassParticipation = Parameters.MassParticipationLimit;
            else if (Parameters.LimitMode == ModalParameters.LIMITSETTING.PERIOD)
                limits.DefineLimits(RobotOM.IRobotModalAnalysisLimitType.I_MALT_PERIOD, Parameters.PeriodLimit);
            else if (Parameters.LimitMode == ModalParameters.LIMITSETTING.FREQUENCY)
                limits.DefineLimits(RobotOM.IRobotModalAnalysisLimitType.I_MALT_FREQUENCY, Parameters.FrequencyLimit);
            else if (Parameters.LimitMode == ModalParameters.LIMITSETTING.PULSALTION)
                limits.DefineLimits(RobotOM.IRobotModalAnalysisLimitType.I_MALT_PULSATION, Parameters.PulsationLimit);

            // A zero eccentricity leaves that direction untouched. A negative value switches on
            // relative values and only the magnitude is stored, so eX = -0.05 gives IsDirX true,
            // RelativeValues true and ValueDirX 0.05. RelativeValues is a single flag for both
            // axes, so when both are non-zero the sign of eY decides it.
            RobotOM.IRobotMassEccentricities eccentr = modalRobot.MassEccentricities;
            double eX = Parameters.EccentricityX, eY = Parameters.EccentricityY;
            if (eX != 0)
            {
                eccentr.IsDirX = true;
                eccentr.RelativeValues= eX < 0;
                eccentr.ValueDirX= Math.Abs(eX);
            }
            if (eY != 0)
            {
                eccentr.IsDirY = true;
                eccentr.RelativeValues = eY < 0;
                eccentr.ValueDirY = Math.Abs(eY);
            }
            robCase.SetAnalysisParams(modalRobot);
            return true;
        }
    }
    /// <summary>
    /// Mutable settings for a modal case; the parameterless constructor keeps the field defaults
    /// below.
    /// </summary>
    public class ModalParameters
    {
        #region Robot equivalents
        public enum ANALYSISALOGORITHM { BLOCK_SUBSPACE_ITERATION, SUBSPACE_ITERATION, LANCZOS, BASE_REDUCTION, PCG_RITZ, PCG }
        public enum ANALYSISMODE { MODAL, SCEISMIC, SEISMIC_PSEUDO, STEPS_NUMBER };
        public enum MASSMATRIXTYPE { CONSISTENT, LUMPED_WITH_ROTATIONS, LUMPED, INCLUDE_MOBILE_MASSES };
        #endregion
        /// <summary>
        /// Selects which one of PeriodLimit, FrequencyLimit, PulsationLimit or
        /// MassParticipationLimit CanBake applies; the other three values are not sent.
        /// </summary>
        public enum LIMITSETTING { INACTIVE, PERIOD, FREQUENCY, PULSALTION, PERCENT_MASS_PARTICIPATION };

        internal ANALYSISALOGORITHM Algorithm = ANALYSISALOGORITHM.BLOCK_SUBSPACE_ITERATION;
        internal ANALYSISMODE SolveMode = ANALYSISMODE.MODAL;
        internal MASSMATRIXTYPE MassMatrix = MASSMATRIXTYPE.CONSISTENT;
        public int mModeCount = 10;
        public int mIterations= 40;
        public double mTolerance = 0.001;
        internal LIMITSETTING LimitMode = LIMITSETTING.INACTIVE;
        internal double PeriodLimit = 1.00;
        internal double PulsationLimit = 1.50;
        internal double FrequencyLimit = 15.00;
        internal double MassParticipationLimit = 0.005;
        internal bool IgnoreDensity = false;
        internal bool SturmCheck = false;
        internal bool IncludeX = false;
        internal bool IncludeY = false;
        internal bool IncludeZ = true;
        internal bool IncludeDamping = false;
        internal int ShiftIterations= 10;
        internal double Damping = 0.05;
        internal double EccentricityX = 0, EccentricityY = 0;    //relative to model
        public ModalParameters() { }
        /// <summary>
        /// Sets every field from its arguments without any range checks.
        /// </summary>
        public ModalParameters(ANALYSISALOGORITHM method, ANALYSISMODE analysismode, MASSMATRIXTYPE massmatrixtype, 
                                        int modeCount, int iterations, double tolerance,
                                        bool ignoredensity, bool sturmCheck, bool includeX, bool includeY, bool includeZ,
                                        int shiftIterations,
                                        LIMITSETTING limitSetting, double periodlimit, double pulsationlimit, double frequencylimit, double masspartlimit,
                                        double damping, bool includedamping, double eccentricityX, double eccentricityY)
        {
            Algorithm = method;
            SolveMode = analysismode;
            MassMatrix = massmatrixtype;

            mModeCount = modeCount;
            mIterations= iterations;
            mTolerance = tolerance;

            IgnoreDensity = ignoredensity;
            SturmCheck = sturmCheck;
            IncludeX = includeX;
            IncludeY = includeY;
            IncludeZ = includeZ;

            ShiftIterations = shiftIterations;

            LimitMode = limitSetting;
            PeriodLimit = periodlimit;
            PulsationLimit = pulsationlimit;
            FrequencyLimit = frequencylimit;
            MassParticipationLimit = masspartlimit;

            IncludeDamping = includedamping;
            Damping = damping;

            EccentricityX = eccentricityX;
            EccentricityY = eccentricityY;
        }
    }
}
