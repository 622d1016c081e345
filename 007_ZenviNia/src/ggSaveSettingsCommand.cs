/*
 * Registers a command that asks the GGRhinoUtil singleton to save its application settings, then
 * reports success without checking any outcome.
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
    public class ggSaveSettingsCommand : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("{874FE3DC-4688-4CB1-A113-CB8E049BBED4}"); } }
        /// <summary>
        /// The name resolves to ggRobotSaveSettings through the shared strCmdPref prefix.
        /// </summary>
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "SaveSettings"; } }
        protected override Result RunCommand(RhinoDoc rdoc, RunMode mode)
        {
            GGRhinoUtil.Instance.SaveAppSettings();
            return Result.Success;
        }
    }
}
