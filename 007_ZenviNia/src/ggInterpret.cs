/*
 * Runs the robot model open as a script-runner command. It calls GGRhinoUtil with the current
 * document and an empty path, and sets interactivity from the run mode.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Geometry.Collections;
using Rhino.DocObjects;

namespace ZenviNia
{
    [CommandStyle(Style.ScriptRunner)]
    public class GGInterpret : Rhino.Commands.Command
    {
        public override string EnglishName { get { return "ggInterpretRobot"; } }
        public override Guid Id { get { return new Guid("{1FC3F915-1C60-4cbf-89F1-23697679D162}"); } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetOption go = new GetOption();
            // The interactive flag is true only for RunMode.Interactive, and a false return
            // becomes Result.Failure.
            if (GGRhinoUtil.Instance.openModel(doc, "", mode == RunMode.Interactive))
                return Result.Success;
            return Result.Failure;
        }
    }
}
