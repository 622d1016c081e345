/*
 * Registers a Rhino command that hands license requesting to the shared GGRhinoUtil singleton and
 * returns its result unchanged.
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
    public class BRASATECRequestLicense : Rhino.Commands.Command
    {
        public override Guid Id { get { return new Guid("{CF701EF3-9026-48fb-82D2-4E0FFC097C0D}"); } }
        /// <summary>
        /// The command name comes from ggPluginAssembly.mLicRequest, which is strCmdPref plus
        /// "ZZLicenseRequest".
        /// </summary>
        public override string EnglishName { get { return ggPluginAssembly.mLicRequest; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.requestLicense();
        }
    }
}
