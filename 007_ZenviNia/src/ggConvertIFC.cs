/*
 * Defines two Rhino commands that convert the model to and from IFC by calling the GGRhinoUtil
 * singleton. Each command maps the boolean outcome onto Result.Success or Result.Failure.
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
    public class ggConvertToIFC : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("{A2B669C4-2CBF-43FF-A743-A02B8C5C8690}"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ConvertToIFC"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A true from ConvertToIFC becomes Result.Success, and a false becomes Result.Failure,
            // which is all Rhino learns about a failed conversion.
            return GGRhinoUtil.Instance.ConvertToIFC() ? Result.Success : Result.Failure;
        }
    }
    /// <summary>
    /// Handles the reverse direction with the same pattern, but calls convertFromIFC under its own
    /// Id and a name ending in ConvertFromIFC.
    /// </summary>
    public class ggConvertFromIFC : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("{9C796FE5-651A-4B77-A117-D71BE1C949D3}"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ConvertFromIFC"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.convertFromIFC() ? Result.Success : Result.Failure;
        }
    }
}
