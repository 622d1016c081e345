/*
 * Tests the Rhino start-up path: the constructor loads both plug-in assemblies, and the tests then
 * run commands by name through RhinoApp.RunScript while console output is captured. Each test gets
 * its own settings folder through XDG_CONFIG_HOME. Dispose puts back the console and the variable
 * and deletes the folder. The command tests check the return value and the printed text.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Xunit;

namespace ZenviNia.Tests
{
    /// <summary>The Rhino start (examples/RhinoHost): both plug-ins loaded through the stand-in, then typed commands.
    /// Settings go to a fresh folder per test (Mono caches HOME, but reads XDG_CONFIG_HOME on each call).</summary>
    public class RhinoHostTests : IDisposable
    {
        /// <summary>
        /// A unique name per instance, so each test writes its settings to its own folder.
        /// </summary>
        readonly string _config = Path.Combine(Path.GetTempPath(), "rhinohost_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved before the constructor changes it, so Dispose can restore the earlier value, or
        /// remove the variable if it was unset.
        /// </summary>
        readonly string _savedConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly TextWriter _savedOut = Console.Out;
        readonly StringWriter _out = new StringWriter();
        /// <summary>
        /// Static, so each constructor overwrites them with the plug-ins loaded for that test.
        /// </summary>
        static PlugIn _common, _robot;

        public RhinoHostTests()
        {
            Directory.CreateDirectory(_config);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _config);
            // Redirected before the plug-ins load, so anything printed while loading is captured
            // too.
            Console.SetOut(_out);
            _common = PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            _robot = PlugIn.LoadPlugIn(typeof(ggPluginAssembly).Assembly);
        }

        public void Dispose()
        {
            Console.SetOut(_savedOut);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _savedConfig);
            // Deleted recursively, because SaveSettings leaves a file inside the folder.
            Directory.Delete(_config, true);
        }

        /// <summary>
        /// Clears earlier output first, so the assertions see only the text printed by this script.
        /// </summary>
        bool Run(string line) { _out.GetStringBuilder().Clear(); return RhinoApp.RunScript(line, true); }

        [Fact]
        public void StartLoadsBothPlugInsRegistersTheCommandsAndInitializesOnAFreshMachine()
        {
            Assert.IsType<ggPlugin>(_common);
            Assert.IsType<ggPluginAssembly>(_robot);
            var names = Command.RegisteredCommands.Select(c => c.EnglishName).ToList();
            foreach (var s in new[] { "Version", "SaveSettings", "DisableEventWatcher", "ZZLicenseRequest", "ZZLicenseUpdate", "ConvertToIFC", "ConvertFromIFC" })
                Assert.Contains("ggRobot" + s, names);
            Assert.Contains("ggInterpretRobot", names);
            string err = null;
            // On this empty settings folder, Initialize must succeed and leave err null.
            Assert.Equal(LoadReturnCode.Success, GGRhinoUtil.Instance.Initialize(ref err));
            Assert.Null(err);
        }

        [Fact]
        public void VersionPrintsTheAssemblysNameVersionAndLocation()
        {
            Assert.True(Run("ggRobotVersion"));
            var asm = typeof(ggPluginAssembly).Assembly;
            Assert.Contains(asm.FullName, _out.ToString());
            Assert.Contains(asm.GetName().Version.ToString(), _out.ToString());
            Assert.Contains(asm.Location, _out.ToString());
        }

        [Fact]
        public void SaveSettingsWritesTheFileItNamesAndTheNextStartReadsIt()
        {
            Assert.True(Run("ggRobotSaveSettings"));
            // The path follows the 18-character label on its own line; Trim removes any carriage
            // return left by the split on '\n'.
            string path = _out.ToString().Split('\n').Select(l => l.Trim()).Single(l => l.StartsWith("Settings Saved to:")).Substring(18);
            Assert.StartsWith(_config, path);
            Assert.True(File.Exists(path));
            string err = null;
            // A second Initialize, now with the saved file present, must still succeed.
            Assert.Equal(LoadReturnCode.Success, GGRhinoUtil.Instance.Initialize(ref err));
        }

        [Fact]
        public void DisableEventWatcherStopsTheWatcher()
        {
            var util = GGRhinoUtil.Instance;
            // The watcher is started first so the command has something to stop; the finally block
            // starts it again for later tests.
            util.InitEventWatcher();
            Assert.True(util.eventWatcher.aol);
            try
            {
                Assert.True(Run("ggRobotDisableEventWatcher"));
                Assert.False(util.eventWatcher.aol);
            }
            finally { util.InitEventWatcher(); }
        }

        [Fact]
        public void LicenseUpdateWithANonLicenceFileIsRefused()
        {
            string file = Path.Combine(_config, "not.lic");
            // The file holds plain text lines but no licence, so the update has content to refuse.
            File.WriteAllText(file, "first\nsecond\nno licence here\n");
            Assert.False(Run("ggRobotZZLicenseUpdate \"" + file + "\""));
            Assert.Contains(StringTable.qtp(57052), _out.ToString());
            Assert.NotEqual(LicenseManager.VALIDATE.VALID, LicenseManager.Instance.ValidateAndLog());
        }

        [Theory]
        [InlineData("ggRobotConvertToIFC")]
        [InlineData("ggRobotConvertFromIFC")]
        [InlineData("ggInterpretRobot")]
        public void LicenceGatedCommandsStopAtTheCheck(string command)
        {
            // No Licensed scope is used in this class, so each gated command must return false and
            // print StringTable entry 52508.
            Assert.False(Run(command));
            Assert.Contains(StringTable.qtp(52508), _out.ToString());
        }
    }
}
