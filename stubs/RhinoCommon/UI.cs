// Stand-in for Rhino (RhinoCommon): UI and display without windows (messages go to standard output), host utilities, settings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Rhino.Geometry;

namespace Rhino.UI
{
  public enum ShowMessageButton { OK = 0, OKCancel = 1, AbortRetryIgnore = 2, YesNoCancel = 3, YesNo = 4, RetryCancel = 5 }
  public enum ShowMessageIcon { None = 0, Error = 16, Hand = 16, Stop = 16, Question = 32, Exclamation = 48, Warning = 48, Information = 64, Asterisk = 64 }
  public enum ShowMessageResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }

  public static class Dialogs
  {
    /// <summary>Writes the message to standard output; the first button answers.</summary>
    public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
    {
      RhinoApp.WriteLine(string.IsNullOrEmpty(title) ? message : title + ": " + message);
      switch (buttons) { case ShowMessageButton.YesNo: case ShowMessageButton.YesNoCancel: return ShowMessageResult.Yes; case ShowMessageButton.AbortRetryIgnore: return ShowMessageResult.Abort; case ShowMessageButton.RetryCancel: return ShowMessageResult.Retry; default: return ShowMessageResult.OK; }
    }
  }

  /// <summary>Answers with the next script word or standard-input line as the file name; none = cancelled.</summary>
  public class OpenFileDialog
  {
    public string FileName { get; set; }
    public string Filter { get; set; }
    public bool ShowOpenDialog()
    {
      if (!Rhino.Input.ScriptInput.Next("File name to open", out string a) || Rhino.Input.ScriptInput.IsCancel(a) || a.Length == 0) return false;
      FileName = a; return true;
    }
  }

  /// <summary>Answers like OpenFileDialog; a name without extension takes DefaultExt.</summary>
  public class SaveFileDialog
  {
    public string FileName { get; set; }
    public string Filter { get; set; }
    public string DefaultExt { get; set; }
    public bool ShowSaveDialog()
    {
      if (!Rhino.Input.ScriptInput.Next("File name to save", out string a) || Rhino.Input.ScriptInput.IsCancel(a) || a.Length == 0) return false;
      FileName = Path.HasExtension(a) || string.IsNullOrEmpty(DefaultExt) ? a : a + "." + DefaultExt.TrimStart('.'); return true;
    }
  }

  public static class RhinoEtoApp
  {
    /// <summary>No main window: the stand-in host has no Eto platform.</summary>
    public static Eto.Forms.Window MainWindow => null;
  }
}

namespace Rhino.UI.Controls
{
  /// <summary>Holder of collapsible sections (no window here).</summary>
  public class CollapsibleSectionHolder { }
}

namespace Rhino.Display
{
  public enum PointStyle { Simple = 0, ControlPoint = 1, ActivePoint = 2, X = 3, RoundSimple = 4, RoundControlPoint = 5, RoundActivePoint = 6, Square = 7, Circle = 8, Triangle = 9, Heart = 10, Chevron = 11, Clover = 12, Tag = 13, Asterisk = 14, Pin = 15, ArrowTail = 16, ArrowTip = 17 }

  public class DisplayMaterial
  {
  }

  /// <summary>A display pipeline with nothing to draw on: the draw calls do nothing.</summary>
  public class DisplayPipeline
  {
    public void DrawBrepShaded(Brep brep, DisplayMaterial material) { }
    public void DrawBrepWires(Brep brep, Color color) { }
    public void DrawBrepWires(Brep brep, Color color, int wireDensity) { }
    public void DrawCurve(Curve curve, Color color) { }
    public void DrawCurve(Curve curve, Color color, int thickness) { }
    public void DrawMeshFalseColors(Mesh mesh) { }
    public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) { }
    public void DrawMeshWires(Mesh mesh, Color color, int thickness) { }
    public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) { }
    public void DrawPolyline(IEnumerable<Point3d> polyline, Color color, int thickness) { }
    public void DrawLine(Line line, Color color) { }
  }
}

namespace Rhino.Runtime
{
  public static class HostUtils
  {
    public static bool RunningOnOSX => false;
    public static bool RunningAsRhinoInside => false;
    public static bool DisplayOleAlerts(bool display) { bool old = _ole; _ole = display; return old; }
    static bool _ole = true;
    public static void GetCurrentProcessInfo(out string processName, out Version processVersion)
    {
      var p = System.Diagnostics.Process.GetCurrentProcess(); processName = p.ProcessName; processVersion = RhinoApp.Version;
    }
  }
}

namespace Rhino.Runtime.InteropWrappers
{
  /// <summary>Managed string holder (Rhino passes strings to native code through it).</summary>
  public class StringWrapper
  {
  }
}

namespace Rhino.ApplicationSettings
{
  public static class FileSettings
  {
    /// <summary>The folder the host's RhinoCommon assembly runs from.</summary>
    public static DirectoryInfo InstallFolder => new DirectoryInfo(Path.GetDirectoryName(typeof(FileSettings).Assembly.Location) ?? ".");
  }
}

namespace Rhino.NodeInCode
{
  /// <summary>Description of a component callable from code (none are registered here).</summary>
  public class ComponentFunctionInfo
  {
  }
}

namespace Rhino.Render
{
  /// <summary>Base of render content (materials, environments, textures).</summary>
  public abstract class RenderContent
  {
  }
}
