/*
 * On Grasshopper's priority load, registers the plugin category's short name and symbol and
 * subscribes mEventHandler to document add and remove events. It then checks that the companion
 * Rhino plugin, found by ggPluginBasic.mPlugInID, is loaded. If it is not and Rhino is headless,
 * it tries a GGRhinoUtil initialisation, logs to the console on failure, and still proceeds. In an
 * interactive session it reports the problem and aborts the load. Any exception during setup is
 * shown in a message box and also aborts.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.PlugIns;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ZenviNia.GH
{
    public class ggGHAssemblyPriority : GH_AssemblyPriority
    {

        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed instance.
        /// </summary>
        public static ggGHAssemblyPriority Instance { get; private set; }
        internal ggGHEventHandler mEventHandler = new ggGHEventHandler();
        internal bool mInsideRevit = false;
        internal bool isLoaded = false;

        public ggGHAssemblyPriority()
        {
            Instance = this;
        }

        public override GH_LoadingInstruction PriorityLoad()
        {
            GH_LoadingInstruction rc;
            // isLoaded is set before the work runs. Any later call takes the else branch and
            // returns Proceed, whatever this call returned.
            if (!isLoaded)
            {
                isLoaded = true;
                try
                {
                    GH_ComponentServer cs = Instances.ComponentServer;
                    cs.AddCategoryShortName(ggGH.mGHCat, ggGH.mGHCatShortName);
                    cs.AddCategorySymbolName(ggGH.mGHCat, 'A');
                    GH_DocumentServer ds = Instances.DocumentServer;
                    // With no document server the event hooks are skipped, but loading still
                    // continues.
                    if (ds != null)
                    {
                        ds.DocumentAdded += mEventHandler.OnDocumentAdded;
                        ds.DocumentRemoved += mEventHandler.OnDocumentRemoved;
                    }
                    Guid rhinoPluginID = ggPluginBasic.mPlugInID;
                    var pi = Rhino.PlugIns.PlugIn.GetPlugInInfo(rhinoPluginID);
                    // A null result means Rhino has no record of the plugin id; otherwise IsLoaded
                    // tells whether it is running.
                    if (pi == null || !pi.IsLoaded)
                    {
                        bool isHeadless = Rhino.RhinoApp.IsRunningHeadless;
                        if (isHeadless)
                        {
                            string errorMessage = "";
                            // GGRhinoUtil is built with a null argument. Its error text comes back
                            // through errorMessage, which feeds the console line below.
                            bool isInitialised = (new GGRhinoUtil(null).Initialize(ref errorMessage) == LoadReturnCode.Success);
                            if (!isInitialised)
                            {
                                Console.WriteLine("XX Error initializing " + ggAssemblyInfo.mName+ " " + errorMessage);
                            }
                        }
                        else
                        {
                            string locat = this.GetType().Assembly.Location;
                            // Assembly.Location can be empty, and an empty string is then used.
                            // The folder only appears in the printed message.
                            string loc = string.IsNullOrEmpty(locat) ? "" : Path.GetDirectoryName(this.GetType().Assembly.Location);
                            string msg = "XX Related Rhino Plugin related " + ggAssemblyInfo.mName + " not loaded, check load protection in Rhino plugin options or contact support@plugin-vendor.example";
                            ggBasic.printMessage(msg + " " + loc);
                            MessageBox.Show(msg);
                            return GH_LoadingInstruction.Abort;
                        }
                    }
                    rc = GH_LoadingInstruction.Proceed;
                }
                catch (Exception exc)
                {
                    string msg = "Error in establishing " + ggAssemblyInfo.mName + ", please contact Alex. " + exc.Message + " " + exc.StackTrace;
                    MessageBox.Show(msg);
                    rc = GH_LoadingInstruction.Abort;
                }
            }
            else
                rc = GH_LoadingInstruction.Proceed;
            return rc;
        }

    }
}
