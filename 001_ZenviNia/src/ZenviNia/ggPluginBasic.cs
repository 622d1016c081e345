/*
 * Static fields hold the plugin's fixed settings: its version, command prefix, plug-in ID, data
 * file extension and dialog filter, model type labels, and request command names built from the
 * prefix.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Input.Custom;

namespace ZenviNia
{
    class ggAssemblyInfo
    {
        static internal string mName = "Unknown";
        static internal string mVersion = "26.4.20.8";
        /// <summary>
        /// Returns mVersion, which matches the assembly's informational version, though each value
        /// is set on its own.
        /// </summary>
        static internal string Version
        {
            get { return mVersion; }
        }
    }

    class ggPluginBasic
    {
        // The Command prefix
        static internal string strCmdPref = "ggRobot";

        // The Unique ID of this plugin - MUST be unique for every plugin!
        public static System.Guid mPlugInID = new System.Guid("00982C9D-B46B-4b4a-A88F-52E9C00E1071");

        static internal string abrev = "ROBOT";

        static internal string mExt = ".rtd";
        static internal string mExtText = ".rtd";
        static internal string fileDesc = "Robot Structural Data (*.rtd)";
        /// <summary>
        /// Description and pattern are joined by a pipe, as file dialog filters expect.
        /// </summary>
        static internal string dlgFileDesc = "Robot Structural Data (*.rtd)|*.rtd";

        static internal string mStrModelType = "ROBOT";
        static internal string mStrModelTypeAbrev = "ROBOT";
        
        /// <summary>
        /// Static fields initialize in declaration order, so strCmdPref is already set and this
        /// gives "ggRobotZZLicenseRequest".
        /// </summary>
        static internal string mLicRequest = strCmdPref + "ZZLicenseRequest";
        static internal string mSupportRequest = strCmdPref + "ZZSupportRequest";
    }
}
