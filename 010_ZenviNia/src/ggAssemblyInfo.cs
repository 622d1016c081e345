using Rhino;
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Ifc = ZenviNia.Ifc;
using ggic = ZenviNia.Structure;
using ZenviNia.GH;

namespace ZenviNia {
  internal class ggAssemblyInfo {
    /// <summary>
    /// The product name and version string are returned on their own and also show up in log text,
    /// such as the missing-installation message built in ggKarambaDetect.
    /// </summary>
    internal static string mName = "ggRhinoRobot"; internal static string Version { get { return mVersion; } } internal static string mVersion = "26.10.1.8"; } internal class ggPluginBasic {
    internal static string strCmdPref = "ggRobot";
    public static Guid mPlugInID = new Guid("00982C9D-B46B-4b4a-A88F-52E9C00E1071");
    /// <summary>
    /// dlgFileDesc is built from fileDesc and mExt as "description|*extension", which is the
    /// pattern a Windows Forms file dialog filter expects.
    /// </summary>
    internal static string abrev = "ROBOT"; internal static string mExt = ".rtd", mExtText = ".rtd", fileDesc = "Robot Structural Data (*.rtd)", dlgFileDesc = fileDesc + "|*" + mExt, mStrModelType = "ROBOT", mStrModelTypeAbrev = "ROBOT";
    /// <summary>
    /// The license and support command names are derived from strCmdPref, so changing that prefix
    /// renames both commands.
    /// </summary>
    internal static string mLicRequest = strCmdPref+"ZZLicenseRequest", mSupportRequest = strCmdPref+"ZZSupportRequest";
    }}
