/*
 * Static settings for a plugin that handles Robot Structural Data (.rtd) files: command prefix,
 * plugin identifier, file extension and dialog filter text.
 */
using System;

namespace ZenviNia
{ 
    class ggPluginBasic
    {
        internal static string strCmdPref = "ggRobot";
        public static Guid mPlugInID = new Guid("00982C9D-B46B-4b4a-A88F-52E9C00E1071");
        internal static string abrev = "ROBOT";
        internal static string mExt = ".rtd";
        internal static string mExtText = ".rtd";
        internal static string fileDesc = "Robot Structural Data (*.rtd)";
        internal static string dlgFileDesc = "Robot Structural Data (*.rtd)|*.rtd";
        internal static string mStrModelType = "ROBOT";
        internal static string mStrModelTypeAbrev = "ROBOT";
        /// <summary>
        /// Evaluates to "ggRobotZZLicenseRequest"; static fields initialize in textual order, so
        /// strCmdPref must stay declared above.
        /// </summary>
        internal static string mLicRequest = strCmdPref + "ZZLicenseRequest"; 
        internal static string mSupportRequest = strCmdPref + "ZZSupportRequest"; 
    }
}
