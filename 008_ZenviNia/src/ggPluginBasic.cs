/*
 * Static settings shared across the plugin: a command prefix, a plugin identifier, model-type
 * labels, and the .rtd file extension with its descriptions.
 */
namespace ZenviNia
{
  internal class ggPluginBasic
  {
    internal static string strCmdPref = "ggRobot";
    public static System.Guid mPlugInID = new System.Guid("00982C9D-B46B-4b4a-A88F-52E9C00E1071");
    internal static string abrev = "ROBOT";
    internal static string mExt = ".rtd";
    internal static string mExtText = ".rtd";
    internal static string fileDesc = "Robot Structural Data (*.rtd)";
    internal static string dlgFileDesc = "Robot Structural Data (*.rtd)|*.rtd";
    internal static string mStrModelType = "ROBOT";
    internal static string mStrModelTypeAbrev = "ROBOT";
    /// <summary>
    /// Built from the prefix, so this gives "ggRobotZZLicenseRequest", and changing strCmdPref
    /// renames both request strings.
    /// </summary>
    internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
    internal static string mSupportRequest = strCmdPref + "ZZSupportRequest";

  }
  
}
