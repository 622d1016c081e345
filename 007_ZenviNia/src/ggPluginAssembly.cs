/*
 * Declares the plugin itself, which loads at Rhino startup. On load it creates the GGRhinoUtil
 * singleton and hands initialization, shutdown and the scripting object to it. Static fields hold
 * the command-name prefix, file filters and labels for the Robot .str format that the commands
 * read.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using System.Reflection;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.Input;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace ZenviNia
{
    public class ggPluginAssembly : Rhino.PlugIns.PlugIn
    {
        /// <summary>
        /// This prefix is shared by the command names, so they become ggRobotVersion,
        /// ggRobotConvertToIFC and so on.
        /// </summary>
        internal static string strCmdPref = "ggRobot";

        public static Guid mPlugInID = new Guid("00982C9D-B46B-4b4a-A88F-52E9C00E1071");
        internal static string mName = "ggRhinoRobot";

        internal static string fileDesc = "Robot Structural Data (*.str)";
        internal static string dlgFileDesc = "Robot Structural Data (*.str)|*.str";
        internal static string abrev = "Robot";
        internal static string mExt = ".str";
        internal static string mStrModelType = "Robot";
        internal static string mStrModelTypeAbrev = "str";
        /// <summary>
        /// This evaluates to "ggRobot" from "gg" plus abrev. Static initializers run in textual
        /// order, so abrev must stay declared above this line.
        /// </summary>
        internal static string mSSITAG = "gg" + abrev;
        internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
        internal static string mVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        internal static bool mInit = true;
        public override Rhino.PlugIns.PlugInLoadTime LoadTime { get { return Rhino.PlugIns.PlugInLoadTime.AtStartup; } }

        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            try
            {
                // The next line reads GGRhinoUtil.Instance, so this constructor call must come
                // first.
                new GGRhinoUtil(this);
                return GGRhinoUtil.Instance.Initialize(ref errorMessage);
            }
            catch (Exception e)
            {
                errorMessage = "Exception " + mName + " " + e.Message;
            }

            // An exception fills errorMessage and loading reports an error.
            return Rhino.PlugIns.LoadReturnCode.ErrorShowDialog;
        }
        protected override void OnShutdown()
        {
            GGRhinoUtil.Instance.unload();
        }
        public override object GetPlugInObject()
        {
            // An empty Guid is passed by reference to the static lookup, which can overwrite it.
            Guid guid = Guid.Empty;
            return GGRhinoUtil.GetPlugInObjectInterface(ref guid);
        }
    }
    class ggAssemblyInfo
    {
        internal static string mVersion = "26.5.29.8";
    }
}
