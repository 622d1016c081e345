using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Xunit;
using ZenviNia.Structure;

namespace ZenviNia.Tests
{
    /// <summary>
    /// A test's own way in behind the licence check: the status is set valid, with the cache window open, for the
    /// test's length only, and put back afterwards; the active model is a new one for the same length. No key, no file; the program itself is unchanged.
    /// </summary>
    internal sealed class Licensed : IDisposable
    {
        static readonly PropertyInfo until = typeof(LicenseManager).GetProperty("mForceLicenseRUpdateTo", BindingFlags.NonPublic | BindingFlags.Static);
        readonly LicenseManager.VALIDATE status = LicenseManager.Status;
        readonly object window = until.GetValue(null);
        readonly StructureAnalysisModel model = ggGHUtil.ActiveModel;

        public Licensed()
        {
            // The plug-ins load as Rhino loads them (once a run): ggPlugin makes the licence manager.
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPluginAssembly).Assembly);
            LicenseManager.Status = LicenseManager.VALIDATE.VALID;
            until.SetValue(null, DateTime.UtcNow.AddHours(1));
            ggGHUtil.ActiveModel = new StructureAnalysisModel();
        }
        public void Dispose() { LicenseManager.Status = status; until.SetValue(null, window); ggGHUtil.ActiveModel = model; }

        /// <summary>A component with its inputs in order: null leaves one as it is, a component is wired in, an array is a list.</summary>
        internal static T Comp<T>(params object[] inputs) where T : GH_Component, new()
        {
            var c = new T();
            for (int i = 0; i < inputs.Length; i++)
            {
                IGH_Param p = c.Params.Input[i];
                if (inputs[i] is GH_Component up)
                    p.AddSource(up.Params.Output[0]);
                else if (inputs[i] != null)
                    p.GetType().GetMethod("SetPersistentData", new[] { typeof(object[]) }).Invoke(p, new object[] { inputs[i] as object[] ?? new[] { inputs[i] } });
            }
            return c;
        }
        /// <summary>Places the components in a new document and solves it; the document is returned for further solutions.</summary>
        internal static GH_Document Solve(params GH_Component[] cs)
        {
            var doc = new GH_Document();
            foreach (var c in cs) doc.AddObject(c, false);
            doc.NewSolution(true);
            return doc;
        }
        internal static List<IGH_Goo> Out(GH_Component c, int i = 0) => c.Params.Output[i].VolatileData.AllData(true).ToList();
        internal static T One<T>(GH_Component c, int i = 0) => Assert.IsAssignableFrom<T>(Assert.Single(Out(c, i)));
        internal static string Errors(GH_Component c) => string.Join("\n", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Concat(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
    }
}
