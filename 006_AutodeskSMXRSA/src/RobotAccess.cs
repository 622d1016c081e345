using System;

using RobotOM;

using Autodesk.SMX.Core;
using Autodesk.SMX.RSA.ElementUtils;

namespace Autodesk.SMX.RSA
{
    /// <summary>
    /// Encapsulates access to Robot's object model.
    /// </summary>
    public class RobotAccess : IDisposable
    {
        IGeneralRsaProduct _rsaProduct;
        internal IRobotProjectPreferences ProjectPreferences { get { return _rsaProduct.ProjectPreferences; } }
        public string ExeDirectory { get { return _rsaProduct.ExeDirectory; } }
        internal IRobotStructure Structure { get { return _rsaProduct.Structure; } }
        internal IRobotComponentFactory CmpntFactory { get { return _rsaProduct.CmpntFactory; } }
        internal IRobotCalcEngine CalcEngine { get { return _rsaProduct.CalcEngine; } }
        internal bool SupportsRdim { get { return _rsaProduct.SupportsRdim; } }

        /// <summary>
        /// RobotAccess constructor.
        /// </summary>
        /// <param name="robotApp">Instance of Robot application</param>
        internal RobotAccess(RobotApplication robotApp)
        {
            // All Robot calls go through this wrapper, which holds the application given here.
            _rsaProduct = new Robot(robotApp);
        }
        /// <summary>
        /// Setting this to false suppresses Robot's interactive mode; SMXImporter saves the
        /// previous value and restores it in Dispose.
        /// </summary>
        internal bool RSA_Interactive
        {
            get
            {
                return _rsaProduct.Interactive;
            }
            set
            {
                _rsaProduct.Interactive = value;
            }
        }

        /// <summary>
        /// Always starts a bar-type project; labels are deleted only when asked, because a new
        /// project may still carry label definitions.
        /// </summary>
        internal void NewProject(bool clearAllRsaLabels)
        {
            _rsaProduct.NewProject();
            if (clearAllRsaLabels)
            {
                DeleteAllLabels();
            }
        }

        /// <summary>
        /// Deletes all labels in Robot.
        /// </summary>
        private void DeleteAllLabels()
        {
            // Walks every label type in the enum and deletes each name Robot reports as available
            // for that type.
            foreach (IRobotLabelType labelType in (IRobotLabelType[])Enum.GetValues(typeof(IRobotLabelType)))
            {
                foreach (string name in RobotBaseUtil.RobotNamesArray2Enumerable(Structure.Labels.GetAvailableNames(labelType)))
                { Structure.Labels.Delete(labelType, name); }
            }
        }

        /// <summary>
        /// Gets the RSA parameter value
        /// </summary>
        public string GetRobotParameter(string paramName)
        {
            // Returns null when the SMX schema does not exist yet, so callers must handle a
            // project that was never exported.
            string paramValue = null;
            if (Structure.ExtParams.Schemas.Exist("SMXParametersSchema"))
            {
                (Structure.ExtParams.Schemas.GetByName("SMXParametersSchema"))
                .GetParam(0, paramName, out paramValue);
            }
            return paramValue;
        }

        /// <summary>
        /// Sets the RSA parameter value
        /// </summary>
        public void SetRobotParameter(string paramName, string paramValue)
        {
            // Creates the schema on first write, so the first SetRobotParameter call on a fresh
            // project does not fail.
            RobotParamSchema parSch;
            if (Structure.ExtParams.Schemas.Exist("SMXParametersSchema"))
            {
                parSch = Structure.ExtParams.Schemas.GetByName("SMXParametersSchema");
            }
            else
            {
                parSch = Structure.ExtParams.Schemas.Create("SMXParametersSchema");
            }

            // Every SMX parameter is stored at index 0 of the same schema and told apart only by
            // its name.
            parSch.SetParam(0, paramName, paramValue);
        }

        public bool IsSMXSchema()
        {
            if (!Structure.ExtParams.Schemas.Exist("SMXParametersSchema"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the Schema of SMX Parameters
        /// </summary>
        public void RemoveSMXSchema()
        {
            if (Structure.ExtParams.Schemas.Exist("SMXParametersSchema"))
            {
                Structure.ExtParams.Schemas.RemoveByName("SMXParametersSchema");
            }
        }

        /// <summary>
        /// Valid only after a subclass constructor has assigned _strategy; the base constructor
        /// leaves it null.
        /// </summary>
        internal SessionData GetSessionDataFromParams()
        {
            return _strategy.GetSessionDataFromParams();
        }

        /// <summary>
        /// Gets the parameter value from RSA containing embeded SMX
        /// </summary>
        public Model GetEmbededSmxFromParams()
        {
            return _strategy.GetEmbededSmxFromParams();
        }

        /// <summary>
        /// Assigned by SMXExporter or SMXImporter in their constructors, and cast there to the
        /// concrete strategy type.
        /// </summary>
        internal SMXStrategy _strategy;

        /// <summary>
        /// Loads the RSA file to RobotOM
        /// </summary>
        /// <param name="rtdFile">Path to the file</param>
        public void LoadRtd(string rtdFile)
        {
            _rsaProduct.LoadRtd(rtdFile);
        }

        /// <summary>
        /// Saves the opened Robot file to new file
        /// </summary>
        /// <param name="rtdFile">Path to the file</param>
        public void SaveRtdAs(string rtdFile)
        {
            _rsaProduct.SaveRtdAs(rtdFile);
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            _rsaProduct.Dispose();
        }

        #endregion

        /// <summary>
        /// Return RSA version as string.
        /// </summary>
        internal string GetProgramVersion()
        {
            return _rsaProduct.GetProgramVersion();
        }
    }
}
