/*
 * Holds the analysis-task side of a structural model. A StructTask pairs a task number with a
 * Result selection and a list of StructAnalysisCase objects, each of which points back to its task
 * by id. Result is a set of flags for which result quantities are wanted, and its ToString renders
 * the set flags as text. StructLoadDirection pairs an axis reference with a direction.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using ZenviNia.Ifc;
using SolviFen = ZenviNia.GGRhino.GGRhino;

using Rhino;
using ZenviNia.Structure.Elements;
using Rhino.UI.Controls;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Analytical;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure.StructLoads
{
    public class StructTask : StructObj
    {
        /// <summary>
        /// Set from the constructor's third argument; the first argument goes to the base id
        /// instead.
        /// </summary>
        internal int TaskId;
        public Result mResult = new Result();

        internal List<StructAnalysisCase> AnalysisCases = new List<StructAnalysisCase>();

        public StructTask()
        { }

        internal StructTask(int id, string n, int tty) : base(id, n)
        {
            TaskId = tty;
        }

        /// <summary>
        /// FromFields always returns null, so parsing a task string yields null whatever the input.
        /// </summary>
        internal static StructTask Parse(string str)
        {
            return FromFields(getFields(str));
        }

        internal static StructTask FromFields(List<string> Fields)
        {
            return null;
        }

        /// <summary>
        /// Table prefix plus a solution label. Four solution kinds (MODAL_PD, STATIC_NL_PD,
        /// STATIC_PD, RITZ_PD) get table strings. Any other value falls through the chained
        /// conditionals to its enum name, so an unlisted kind gives the prefix followed by that
        /// name.
        /// </summary>
        internal string DescribeSolution(SOLUTION sol)
        {
            string sol_str = StringTable.Get(20740);
            string sol_str2 = sol == SOLUTION.MODAL_PD ? StringTable.Get(20946) :
                             sol == SOLUTION.STATIC_NL_PD ? StringTable.Get(20785) :
                             sol == SOLUTION.STATIC_PD ? StringTable.Get(20931) :
                             sol == SOLUTION.RITZ_PD ? StringTable.Get(20772) :
                             sol.ToString();
            return sol_str + sol_str2;
        }
    }

    /// <summary>
    /// Flags for which result quantities a task should produce. The field initializers are all
    /// false, and both constructors overwrite every flag.
    /// </summary>
    public class Result
    {
        internal bool Displacements = false;
        internal bool Velocities = false;
        internal bool Accelerations = false;
        internal bool Reactions = false;
        internal bool Constraints = false;
        internal bool Mass = false;
        internal bool ElementDisplacements = false;
        internal bool ForcesAndMoments = false;
        internal bool NDforcesNQAndMoments = false;
        internal bool S2DStresses = false;
        internal bool Q2DStressesGlobal = false;
        internal bool B3DStresses = false;

        internal bool H3DStressesGlobal = false;
        internal bool UStrainEnergy = false;

        /// <summary>
        /// Default selection: displacements, reactions, constraints, element displacements, force
        /// and stress outputs, and strain energy are on. Velocities, accelerations, mass, B3D and
        /// H3D stresses are off.
        /// </summary>
        public Result()
        {
            Displacements = true;
            Velocities = false;
            Accelerations = false;
            Reactions = true;
            Constraints = true;
            Mass = false;
            ElementDisplacements = true;
            ForcesAndMoments = true;
            NDforcesNQAndMoments = true;
            S2DStresses = true;
            Q2DStressesGlobal = true;
            B3DStresses = false;
            H3DStressesGlobal = false;
            UStrainEnergy = true;
        }
        /// <summary>
        /// Most parameters share their field's name, so those fields must be written through this;
        /// the first parameter is lowercase and is assigned directly.
        /// </summary>
        public Result(bool displacements, bool Velocities, bool Accelerations, bool Reactions,
               bool Constraints, bool Mass, bool ElementDisplacements, bool ForcesAndMoments, bool NDforcesNQAndMoments, bool S2DStresses, bool Q2DStressesGlobal,
               bool B3DStresses, bool H3DStressesGlobal, bool UStrainEnergy)
        {
            Displacements = displacements;
            this.Velocities = Velocities;
            this.Accelerations = Accelerations;
            this.Reactions = Reactions;
            this.Constraints = Constraints;
            this.Mass = Mass;
            this.ElementDisplacements = ElementDisplacements;
            this.ForcesAndMoments = ForcesAndMoments;
            this.NDforcesNQAndMoments = NDforcesNQAndMoments;
            this.S2DStresses = S2DStresses;
            this.Q2DStressesGlobal = Q2DStressesGlobal;
            this.B3DStresses = B3DStresses;
            this.H3DStressesGlobal = H3DStressesGlobal;
            this.UStrainEnergy = UStrainEnergy;
        }
        /// <summary>
        /// Appends one table string per true flag, in field order, with no separator added here.
        /// With every flag false the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            return (Displacements ? StringTable.Get(20960) : "") + (Velocities ? StringTable.Get(20962) : "") +
                (Accelerations ? StringTable.Get(20964) : "") + (Reactions ? StringTable.Get(20966) : "") +
                (Constraints ? StringTable.Get(20968) : "") + (Mass ? StringTable.Get(20970) : "") +
                (ElementDisplacements ? StringTable.Get(20974) : "") + (ForcesAndMoments ? StringTable.Get(20880) : "") +
                (NDforcesNQAndMoments ? StringTable.Get(20682) : "") + (S2DStresses ? StringTable.Get(20684) : "") +
                (Q2DStressesGlobal ? StringTable.Get(20686) : "") + (B3DStresses ? StringTable.Get(12862) : "") +
                (H3DStressesGlobal ? StringTable.Get(12992) : "") + (UStrainEnergy ? StringTable.Get(12994) : "");
        }
    }

    public class StructAnalysisCase : StructLoadAggregate
    {
        internal string CaseDescription = "";
        /// <summary>
        /// Id of the StructTask this case belongs to; the case itself holds no reference to the
        /// task object.
        /// </summary>
        internal int AnalysisTaskId;
        public StructAnalysisCase() { }
        public StructAnalysisCase(StructAnalysisCase c) : base(c)
        {
            CaseDescription = c.CaseDescription;
            AnalysisTaskId = c.AnalysisTaskId;
        }
        public StructAnalysisCase(int id, string name, int taskID, string desc) : base(id, name)
        {
            AnalysisTaskId = taskID;
            CaseDescription = desc;
        }
    }

    /// <summary>
    /// Value type, so copies are independent; mDefinedBy gives the frame in which mDir is read.
    /// </summary>
    public struct StructLoadDirection
    {
        public AxisReference mDefinedBy;
        public DIRECTION mDir;
        public StructLoadDirection(AxisReference reference, DIRECTION axis)
        {
            mDefinedBy = reference;
            mDir = axis;
        }
    }

}
