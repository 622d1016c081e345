using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rhino;

namespace RhinoHost
{
    /// <summary>
    /// Does Rhino's part and no more: loads the two Rhino plug-ins through the Rhino stand-in, then
    /// runs each command line (the arguments, else the lines of standard input) with RunScript.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            foreach (string name in new[] { "ggRhinoCommon.dll", "ggRhinoRobot.dll" })
            {
                var plugIn = Rhino.PlugIns.PlugIn.LoadPlugIn(Assembly.LoadFrom(Path.Combine(dir, name)));
                Console.WriteLine("Loaded " + name + ": " + (plugIn == null ? "no plug-in" : plugIn.GetType().FullName));
            }
            int failed = 0;
            foreach (string line in args.Length > 0 ? (IEnumerable<string>)args : ReadLines())
            {
                Console.WriteLine("> " + line);
                if (!RhinoApp.RunScript(line, true))
                    failed++;
            }
            return failed == 0 ? 0 : 1;
        }

        static IEnumerable<string> ReadLines()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                if (line.Trim().Length > 0)
                    yield return line;
        }
    }
}
