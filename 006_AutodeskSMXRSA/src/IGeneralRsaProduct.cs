using System;
using RobotOM;

namespace Autodesk.SMX.RSA
{
    /// <summary>
    /// Interface to provide common functionality between all Autodesk
    /// Structural Analysis Products based on RSA.
    /// </summary>
    internal interface IGeneralRsaProduct : IDisposable
    {
        /// <summary>
        /// Gets the RobotOM ProjectPreferences object.
        /// </summary>
        /// <remarks>ProjectPreferences may not be available when no structure is opened.</remarks>
        RobotProjectPreferences ProjectPreferences { get; }

        /// <summary>
        /// Returns the product directory.
        /// </summary>
        string ExeDirectory { get; }

        /// <summary>
        /// Gets the RobotOM Structure interface for the product instance.
        /// </summary>
        IRobotStructure Structure { get; }

        /// <summary>
        /// Gets the RobotOM ComponentFactory interface for the product.
        /// </summary>
        IRobotComponentFactory CmpntFactory { get; }

        /// <summary>
        /// Gets the RobotOM CalcEngine interface for the product.
        /// </summary>
        IRobotCalcEngine CalcEngine { get; }

        /// <summary>
        /// Indicates whether the product is running with a user interface.
        /// </summary>
        bool Interactive { get; set; }

        /// <summary>
        /// Indicates whether the product supports reading and writing RDim input/output.
        /// </summary>
        bool SupportsRdim { get; }

        /// <summary>
        /// Called to create a new project.
        /// </summary>
        void NewProject();

        /// <summary>
        /// Called to open an RTD project.
        /// </summary>
        /// <param name="rtdFile">The RTD project file.</param>
        void LoadRtd(string rtdFile);

        /// <summary>
        /// Called to save the RTD file to a new location.
        /// </summary>
        /// <param name="rtdFile">The full path to the RTD file.</param>
        void SaveRtdAs(string rtdFile);

        /// <summary>
        /// Reports the version of the running analysis engine, which need not match the add-on's
        /// own version constants. Structure, CmpntFactory, CalcEngine and ProjectPreferences are
        /// read through the engine instance, so callers should call NewProject or LoadRtd before
        /// using them; ProjectPreferences in particular may be unavailable with no structure open.
        /// As the contract is disposable, these references should not be kept past Dispose.
        /// </summary>
        string GetProgramVersion();

    }
}
