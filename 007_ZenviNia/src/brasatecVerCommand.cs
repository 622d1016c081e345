/*
 * Prints the plugin assembly's name, version and file location to the Rhino command line, and
 * always reports success.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.DocObjects;

namespace ZenviNia
{
    public class brasatecVerCommand : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("{9407ADA5-9BF9-4ca9-BA4B-BD74015FDD51}"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "Version"; } }
        protected override Result RunCommand(RhinoDoc rdoc, RunMode mode)
        {
            // GetType().Assembly is the assembly holding this command class, so the output
            // describes the plugin's own build rather than Rhino's.
            System.Reflection.Assembly ass = this.GetType().Assembly;
            RhinoApp.Write(ass.GetName() + " Version " + ass.GetName().Version.ToString() + " Location " + ass.Location + "\n");
            return Result.Success;
        }
    }
}
