using System;
using System.IO;
using System.Reflection;
using Rhino.PlugIns;
using Grasshopper.Kernel;

namespace ZenviNia
{
    internal class ggAssembly
    {
        internal static string mName = "ggRhinoRobot";
        internal static MelmeBexOptions mOptions = new MelmeBexOptions();
        private static string mVersion = "";
        internal static string Version
        {
            get
            {
                try
                {
                    if(string.IsNullOrEmpty(mVersion))
                    {
                        mVersion = "0.0.0.0";
                        try
                        {
                            mVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        }
                        catch(Exception) { }
                    }
                }
                catch(Exception) { }
                return mVersion;
            }
        }
    }
}

namespace ZenviNia.GH
{
    public class ggGHAssembly : GH_AssemblyPriority
    {
        public static ggGHAssembly Instance { get; private set; }
        internal ggGHEventHandler mEventHandler = new ggGHEventHandler();
        internal bool mInsideRevit = false;
        internal bool isLoaded = false;
        public ggGHAssembly()
        {
            Instance = this;
        }

        public override GH_LoadingInstruction PriorityLoad()
        {
            if(isLoaded)
                return GH_LoadingInstruction.Proceed;
            isLoaded = true;
            try
            {
                GH_ComponentServer oServer = Grasshopper.Instances.ComponentServer;
                oServer.AddCategoryShortName(ggGH.mGHCat, ggGH.mGHCatShortName);
                oServer.AddCategorySymbolName(ggGH.mGHCat, 'A');
                GH_DocumentServer oDocServer = Grasshopper.Instances.DocumentServer;
                if(oDocServer != null)
                {
                    oDocServer.DocumentAdded += this.mEventHandler.OnDocumentAdded;
                    oDocServer.DocumentRemoved += this.mEventHandler.OnDocumentRemoved;
                }
                Guid id = ggPluginBasic.mPlugInID;
                string[] folders = PlugIn.GetInstalledPlugInFolders();
                PlugInInfo pi = PlugIn.GetPlugInInfo(id);
                if(pi == null || !pi.IsLoaded)
                {
                    if(!Rhino.RhinoApp.IsRunningHeadless)
                    {
                        string location = GetType().Assembly.Location;
                        string folder = string.IsNullOrEmpty(location) ? "" : Path.GetDirectoryName(GetType().Assembly.Location);
                        string message = "XX Rhino Plugin related to " + ggAssembly.mName + " not loaded, check load protection in Rhino plugin options or contact support@samplevendor.example";
                        ggBasic.printMessage(message + " " + folder);
                        System.Windows.Forms.MessageBox.Show(message);
                    }
                    return GH_LoadingInstruction.Abort;
                }

                return GH_LoadingInstruction.Proceed;
            }
            catch(Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error in establishing " + ggAssembly.mName + ", please contact Sam." + "  " + e.Message + " " + e.StackTrace);
            }
            return GH_LoadingInstruction.Abort;
        }
    }

    public class sdrGHBanner : GH_AssemblyInfo
    {
        public override System.Drawing.Bitmap Icon { get { return Properties.Resources.robot_101; } }
        public override string Description { get { return "Components  to generate Robot Structural Analysis Data"; } }
        public override string Name => ggAssembly.mName;
        public override string Version { get { return ggAssembly.Version; } }
        public override string AssemblyVersion { get { return ggAssembly.Version; } }
        public override string AuthorContact { get { return "support@samplevendor.example"; } }
        public override string AuthorName { get { return "Sample Vendor Pty Ltd"; } }
    }
}
