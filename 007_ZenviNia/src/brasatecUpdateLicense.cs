/*
 * Registers a Rhino command that triggers a license update through the GGRhinoUtil singleton and
 * passes the outcome back to Rhino.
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
    public class BRASATECUpdateLicense : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("{96AB94DD-0533-4f74-8DE6-86BDFE614B64}"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ZZLicenseUpdate"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The explicit cast turns updateLicense's return value into a Rhino Result before it
            // goes back to the command system.
            return (Rhino.Commands.Result)GGRhinoUtil.Instance.updateLicense();
        }
    }
}
