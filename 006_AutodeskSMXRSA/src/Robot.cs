/*
 * Wraps a Robot application object behind IGeneralRsaProduct and reads the structure, component
 * factory, calculation engine and preferences from the current project on each access instead of
 * caching them, so they follow the project replaced by NewProject or LoadRtd.
 */
using System;

using RobotOM;

namespace Autodesk.SMX.RSA
{
    /// <summary>
    /// Encapsulates access to Robot's object model.
    /// </summary>
    internal class Robot : IGeneralRsaProduct, IDisposable
    {
        IRobotApplication _robot;

        public Robot(RobotApplication robotApp)
        {
            _robot = robotApp;
        }
        public bool SupportsRdim { get { return true; } }
        public RobotProjectPreferences ProjectPreferences { get { return _robot.Project.Preferences; } }
        public string ExeDirectory { get { return _robot.Preferences.GetDirectory(RobotOM.IRobotDirectory.I_D_EXECUTDLL_APP); } }
        public IRobotStructure Structure{	get { return this._robot.Project.Structure; }}
        public IRobotComponentFactory CmpntFactory{	get { return this._robot.CmpntFactory; }}
        public IRobotCalcEngine CalcEngine { get { return this._robot.Project.CalcEngine; } }
        public void NewProject()
        {
            _robot.Project.New(IRobotProjectType.I_PT_BAR);
        }
        public void LoadRtd(string rtdFile)
        {
            _robot.Project.Open(rtdFile);
        }
        public void SaveRtdAs(string rtdFile)
        {
            _robot.Project.SaveAs(rtdFile);
        }
        /// <summary>
        /// Converts between bool and Robot's integer flag: true writes 1, and any nonzero value
        /// reads as true.
        /// </summary>
        public bool Interactive 
        {
            get { return _robot.Interactive != 0; }
            set { _robot.Interactive = value ? 1 : 0; }
        }
        public string GetProgramVersion()
        {
            return _robot.ProgramVersion;
        }
        /// <summary>
        /// Releases nothing; the wrapped application object is not released here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
