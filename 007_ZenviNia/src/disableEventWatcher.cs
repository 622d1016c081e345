/*
 * Registers a command that tells the GGRhinoUtil singleton to disable its event watcher, and
 * reports success whatever that call does.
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
    public class disableEventWatcher : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("{392CE0F0-1078-41f1-9A15-E8918A3E20A1}"); } }
        /// <summary>
        /// The name is strCmdPref plus "DisableEventWatcher", which gives
        /// ggRobotDisableEventWatcher.
        /// </summary>
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "DisableEventWatcher"; } }
        protected override Result RunCommand(RhinoDoc rdoc, RunMode mode)
        {
            GGRhinoUtil.Instance.disableEventWatcher();
            return Result.Success;
        }
    }
}
