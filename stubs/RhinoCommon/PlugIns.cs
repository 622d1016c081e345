// Stand-in for Rhino (RhinoCommon): RhinoApp, commands, plug-in loading, plug-in info and (never granted) licences.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino
{
  public static class RhinoApp
  {
    public static void Write(string message) { Console.Out.Write(message); Console.Out.Flush(); }
    public static void WriteLine(string message) => Write(message + Environment.NewLine);
    public static Version Version => new Version(8, 0, 0, 0);
    public static int ExeVersion => Version.Major;
    public static int ExeServiceRelease => Version.Minor;
    /// <summary>
    /// Here BuildDate is the last-write date of the assembly file that holds this stub, not the
    /// build date of Rhino.
    /// </summary>
    public static DateTime BuildDate => File.GetLastWriteTime(typeof(RhinoApp).Assembly.Location).Date;
    /// <summary>
    /// This is always true in this stub, whatever the host, whereas Rhino reports whether it
    /// actually runs without a user interface.
    /// </summary>
    public static bool IsRunningHeadless => true;
    public static bool IsCloudZooNode => false;
    public static string LicenseUserOrganization => "";
    public static object GetPlugInObject(Guid pluginId) => PlugIn.Find(pluginId)?.GetPlugInObject();
    /// <summary>Runs the command named by the first word among the loaded plug-ins' commands; the rest of the line answers its prompts.</summary>
    public static bool RunScript(string script, bool echo)
    {
      var words = Rhino.Input.ScriptInput.Split(script ?? ""); if (words.Count == 0) return false;
      var name = words[0].TrimStart('_', '-', '!', ' '); words.RemoveAt(0); if (name.Length == 0) return false;
      // Only commands of plug-ins loaded through LoadPlugIn are found. Unlike in Rhino, no
      // built-in command can run, and a name that matches none gives false.
      var cmd = Command.Registered.FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
      if (echo) WriteLine("Command: " + script);
      if (cmd == null) { WriteLine("Unknown command: " + name); return false; }
      var saved = Rhino.Input.ScriptInput.Push(words);
      try { return cmd.Run(RhinoDoc.ActiveDoc) == Result.Success; }
      finally { Rhino.Input.ScriptInput.Pop(saved); }
    }
  }
}

namespace Rhino.Commands
{
  public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3, UnknownCommand = 4, CancelModelessDialog = 5, ExitRhino = 0x0FFFFFFF }
  public enum RunMode { Interactive = 0, Scripted = 1 }
  [Flags] public enum Style { None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4, DoNotRepeat = 8, NotUndoable = 16 }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CommandStyleAttribute : Attribute
  {
    /// <summary>
    /// The styles argument is ignored in this stub, so Hidden, ScriptRunner and the other flags
    /// change nothing, unlike in Rhino, which applies them to the command.
    /// </summary>
    public CommandStyleAttribute(Style styles) { }
  }

  public abstract class Command
  {
    static readonly List<Command> _registered = new List<Command>(); static int _depth;
    internal static List<Command> Registered => _registered;
    protected Command() { }
    /// <summary>The commands of the loaded plug-ins, in load order.</summary>
    public static IEnumerable<Command> RegisteredCommands => _registered.ToArray();
    public abstract string EnglishName { get; }
    public virtual Guid Id => GetType().GUID;
    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    internal Result Run(RhinoDoc doc)
    {
      _depth++; Result r = Result.Failure;
      // As Rhino does, an exception from a command is caught and reported, and the command fails.
      try { r = RunCommand(doc, Rhino.Input.ScriptInput.HasWords ? RunMode.Scripted : RunMode.Interactive); }
      catch (Exception ex) { RhinoApp.WriteLine("Exception caught during RunCommand: " + ex.GetType().FullName + ": " + ex.Message); }
      finally { _depth--; }
      return r;
    }
    public static bool InCommand() => _depth > 0;
    internal static void Register(Command c) { if (!_registered.Any(x => x.GetType() == c.GetType())) _registered.Add(c); }
  }
}

namespace Rhino.PlugIns
{
  public enum LoadReturnCode { Success = 1, ErrorShowDialog = 0, ErrorNoDialog = -1 }
  public enum PlugInLoadTime { Disabled = 0, AtStartup = 1, WhenNeeded = 2, WhenNeededIgnoreDockingBars = 6, WhenNeededOrOptionsDialog = 10, WhenNeededOrTabbedDockBar = 18 }
  [Flags] public enum LicenseCapabilities { NoCapabilities = 0, CanBePurchased = 1, CanBeSpecified = 2, CanBeEvaluated = 4, EvaluationIsExpired = 8, SupportsRhinoAccounts = 16, SupportsStandalone = 32, SupportsZooPerUser = 64, SupportsZooPerCore = 128, SupportsLicenseDiscovery = 256 }
  public enum ValidateResult { Success = 1, ErrorShowMessage = 2, ErrorHideMessage = 3, ExistingLicenseNoRequired = 4 }

  public class LicenseData
  {
  }

  public class LicenseLease
  {
    public string ProductId { get; set; }
    public string ProductTitle { get; set; }
    public string ProductEdition { get; set; }
    public string GroupName { get; set; }
    public string GroupId { get; set; }
    public string UserId { get; set; }
    public DateTime Expiration { get; set; }
  }

  public class LicenseLeaseChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Lease has no setter and is never assigned here, so it is always null, unlike in Rhino, where
    /// it carries the lease that changed.
    /// </summary>
    public LicenseLease Lease { get; }
  }

  public delegate ValidateResult ValidateProductKeyDelegate(string productKey, out LicenseData licenseData);
  public delegate void OnLeaseChangedDelegate(LicenseLeaseChangedEventArgs args, out Icon icon);

  public class PlugInInfo
  {
    internal PlugInInfo(bool loaded, Version v) { IsLoaded = loaded; Version = v?.ToString(); }
    public bool IsLoaded { get; }
    public string Version { get; }
  }

  public abstract class PlugIn
  {
    static readonly List<PlugIn> _loaded = new List<PlugIn>();
    PersistentSettings _settings;
    protected PlugIn() { }
    internal Assembly Assembly { get; private set; }
    internal Guid Id => IdOf(Assembly ?? GetType().Assembly);
    internal string Name => (Assembly ?? GetType().Assembly).GetName().Name;
    public PersistentSettings Settings => _settings ?? (_settings = new PersistentSettings());
    public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;
    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
    protected virtual void OnShutdown() { }
    public virtual object GetPlugInObject() => null;
    static Guid IdOf(Assembly a) { var g = a.GetCustomAttributes(typeof(GuidAttribute), false).OfType<GuidAttribute>().FirstOrDefault(); return g != null && Guid.TryParse(g.Value, out Guid id) ? id : Guid.Empty; }

    /// <summary>Host side: creates the assembly's plug-in, records it, runs OnLoad, then creates and registers its commands.
    /// Answers null (plug-in not loaded, no commands) when OnLoad does not report success.</summary>
    public static PlugIn LoadPlugIn(Assembly assembly)
    {
      if (assembly == null) return null; var existing = _loaded.FirstOrDefault(p => p.Assembly == assembly); if (existing != null) return existing;
      var type = assembly.GetTypes().FirstOrDefault(t => Derives(t, typeof(PlugIn))); if (type == null) return null;
      var p = (PlugIn)Activator.CreateInstance(type, true); p.Assembly = assembly; _loaded.Add(p);
      string msg = null; var rc = p.OnLoad(ref msg);
      if (rc != LoadReturnCode.Success)
      {
        _loaded.Remove(p); if (!string.IsNullOrEmpty(msg)) RhinoApp.WriteLine(msg); return null;
      }
      foreach (var t in assembly.GetTypes().Where(t => Derives(t, typeof(Command)) && !t.ContainsGenericParameters && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
      {
        Command.Register((Command)Activator.CreateInstance(t, true));
      }
      return p;
    }
    // A type whose fields name a type the runtime lacks (WPF under Mono) can't load: it is no plug-in or command.
    static bool Derives(Type t, Type b) { try { return b.IsAssignableFrom(t) && !t.IsAbstract; } catch (TypeLoadException) { return false; } }
    internal static PlugIn Find(Guid plugInId) => _loaded.FirstOrDefault(p => p.Id == plugInId);
    public static PlugInInfo GetPlugInInfo(Guid pluginId)
    {
      var p = Find(pluginId); if (p == null) return null; return new PlugInInfo(true, p.Assembly.GetName().Version);
    }
    /// <summary>
    /// Only plug-ins loaded in this process are listed, unlike in Rhino, which also lists installed
    /// plug-ins that are not loaded.
    /// </summary>
    public static Dictionary<Guid, string> GetInstalledPlugIns() => _loaded.ToDictionary(p => p.Id, p => p.Name);
    public static string[] GetInstalledPlugInFolders() => _loaded.Select(p => Path.GetDirectoryName(p.Assembly.Location)).Where(d => !string.IsNullOrEmpty(d)).Distinct().ToArray();

    // Licensing: the stand-in host has no licence service, so no licence is ever granted.
    protected bool GetLicense(LicenseCapabilities licenseCapabilities, string textMask, ValidateProductKeyDelegate validateProductKeyDelegate, OnLeaseChangedDelegate leaseChangedDelegate) => false;
  }
}
