/*
 * Static plugin identity and file-type settings: a command prefix, a fixed plugin GUID, the ".rtd"
 * extension with its description and file-dialog filter, and request command names built from the
 * prefix.
 */
using System;

namespace ZenviNia
{
    internal class ggPluginBasic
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
        /// Static initializers run in textual order, so strCmdPref must stay declared above these
        /// two fields; if it were moved below, it would still be null here and both names would
        /// lose the prefix.
        /// </summary>
        internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
        internal static string mSupportRequest = strCmdPref + "ZZSupportRequest";
    }
}
