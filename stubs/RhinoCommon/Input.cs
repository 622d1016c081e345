// Stand-in for Rhino (RhinoCommon): command-line getters answered from the script's remaining words, then standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
  public enum GetResult
  {
    NoResult = 0, Cancel = 1, Nothing = 2, Option = 3, Number = 4, Color = 5, Undo = 6, Miss = 7, Point = 8, Point2d = 9, Line2d = 10, Rectangle2d = 11,
    Object = 12, String = 13, CustomMessage = 14, Timeout = 15, Circle = 16, Plane = 17, Cylinder = 18, Sphere = 19, Angle = 20, Distance = 21, Direction = 22, Frame = 23, ExitRhino = 0x0FFFFFFF
  }

  /// <summary>Answers for prompts: words left on the running script line, then one line of standard input per answer; none left = cancel.</summary>
  internal static class ScriptInput
  {
    static Queue<string> _words = new Queue<string>();
    internal static bool HasWords => _words.Count > 0;
    internal static bool Ended;
    internal static Queue<string> Push(IEnumerable<string> words) { var s = _words; _words = new Queue<string>(words); return s; }
    internal static void Pop(Queue<string> saved) => _words = saved;
    /// <summary>Splits a line into words; double quotes group words.</summary>
    public static List<string> Split(string line)
    {
      var r = new List<string>(); var cur = new System.Text.StringBuilder(); bool q = false, any = false;
      foreach (char ch in line)
      {
        if (ch == '"') { q = !q; any = true; continue; }
        if (char.IsWhiteSpace(ch) && !q) { if (any || cur.Length > 0) r.Add(cur.ToString()); cur.Clear(); any = false; continue; }
        cur.Append(ch);
      }
      if (any || cur.Length > 0) r.Add(cur.ToString()); return r;
    }
    /// <summary>Next answer; false when none is left (cancel).</summary>
    internal static bool Next(string prompt, out string answer)
    {
      if (_words.Count > 0) { answer = _words.Dequeue(); Ended = false; return true; }
      if (!string.IsNullOrEmpty(prompt)) RhinoApp.Write(prompt + ": ");
      string line; try { line = Console.In.ReadLine(); } catch (Exception) { line = null; }
      Ended = line == null; answer = line?.Trim(); if (answer != null && answer.Length > 1 && answer[0] == '"' && answer[answer.Length - 1] == '"') answer = answer.Substring(1, answer.Length - 2);
      return answer != null;
    }
    internal static bool IsCancel(string a) => a == null || string.Equals(a.TrimStart('_'), "Cancel", StringComparison.OrdinalIgnoreCase) || a == "\u001b";
    internal static bool IsEnter(string a) => a.Length == 0 || string.Equals(a.TrimStart('_'), "Enter", StringComparison.OrdinalIgnoreCase);
    internal static bool TryNumber(string a, out double v) => double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
  }
}

namespace Rhino.Input.Custom
{
  public class OptionToggle
  {
    public OptionToggle(bool initialValue, string offValue, string onValue) { CurrentValue = initialValue; OffValue = offValue; OnValue = onValue; }
    public bool CurrentValue { get; set; }
    internal string OffValue, OnValue;
  }
  public class OptionDouble
  {
    public OptionDouble(double initialValue) { CurrentValue = initialValue; }
    public double CurrentValue { get; set; }
  }
  public class OptionInteger
  {
    public OptionInteger(int initialValue) { CurrentValue = initialValue; }
    public int CurrentValue { get; set; }
  }
  public class CommandLineOption
  {
    internal object _opt;
    internal CommandLineOption(int index, string name) { Index = index; EnglishName = name; }
    public int Index { get; }
    internal string EnglishName { get; }
  }

  /// <summary>Shared parts of the getters: prompt, options, result.</summary>
  public abstract class GetBaseClass : IDisposable
  {
    readonly List<CommandLineOption> _opts = new List<CommandLineOption>();
    protected string _prompt = ""; protected bool _acceptNothing;
    protected GetResult _result = GetResult.NoResult; CommandLineOption _lastOpt; protected double _number = RhinoMath.UnsetValue;
    public void SetCommandPrompt(string prompt) { _prompt = prompt ?? ""; }
    public void AcceptNothing(bool enable) { _acceptNothing = enable; }
    int AddOpt(string name, object opt) { var o = new CommandLineOption(_opts.Count + 1, name) { _opt = opt }; _opts.Add(o); return o.Index; }
    public int AddOptionDouble(string englishName, ref OptionDouble numberValue) => AddOpt(englishName, numberValue);
    /// <summary>
    /// The prompt argument is ignored in this stub, unlike RhinoCommon, which shows it when asking
    /// for the option's new value. Here the value is prompted with the option name and its current
    /// value.
    /// </summary>
    public int AddOptionDouble(string englishName, ref OptionDouble numberValue, string prompt) => AddOpt(englishName, numberValue);
    public int AddOptionInteger(string englishName, ref OptionInteger intValue) => AddOpt(englishName, intValue);
    /// <summary>
    /// As with AddOptionDouble, the prompt argument is ignored in this stub, unlike RhinoCommon.
    /// </summary>
    public int AddOptionInteger(string englishName, ref OptionInteger intValue, string prompt) => AddOpt(englishName, intValue);
    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) => AddOpt(englishName, toggleValue);
    public void ClearCommandOptions() => _opts.Clear();
    public CommandLineOption Option() => _result == GetResult.Option ? _lastOpt : null;
    public virtual Commands.Result CommandResult()
    {
      switch (_result)
      {
        case GetResult.Cancel: case GetResult.NoResult: return Commands.Result.Cancel;
        case GetResult.Nothing: return Commands.Result.Nothing;
        default: return Commands.Result.Success;
      }
    }
    /// <summary>
    /// Empty in this stub, unlike RhinoCommon, whose Dispose releases the native getter object that
    /// the managed class wraps.
    /// </summary>
    public void Dispose() { }
    protected string FullPrompt(string extra)
    {
      var s = _prompt + extra; if (_opts.Count == 0) return s;
      return s + " ( " + string.Join(" ", _opts.Select(o => o._opt is OptionToggle t ? $"{o.EnglishName}={(t.CurrentValue ? t.OnValue : t.OffValue)}" : o._opt is OptionDouble d ? $"{o.EnglishName}={d.CurrentValue.ToString(CultureInfo.InvariantCulture)}" : o._opt is OptionInteger n ? $"{o.EnglishName}={n.CurrentValue}" : o.EnglishName)) + " )";
    }
    /// <summary>Reads one answer. Returns true when it was consumed as a cancel/enter/option (result set), false when it is left for the getter.</summary>
    protected bool Common(string extraPrompt, out string answer)
    {
      if (!Rhino.Input.ScriptInput.Next(FullPrompt(extraPrompt), out answer) || Rhino.Input.ScriptInput.IsCancel(answer)) { _result = GetResult.Cancel; return true; }
      if (Rhino.Input.ScriptInput.IsEnter(answer)) { _result = GetResult.Nothing; return true; }
      var a = answer.TrimStart('_', '-'); string name = a, val = null; int eq = a.IndexOf('='); if (eq > 0) { name = a.Substring(0, eq); val = a.Substring(eq + 1); }
      var opt = _opts.FirstOrDefault(o => string.Equals(o.EnglishName, name, StringComparison.OrdinalIgnoreCase)); if (opt == null) return false;
      _lastOpt = opt; _result = GetResult.Option;
      switch (opt._opt)
      {
        case OptionToggle t:
          if (val == null) t.CurrentValue = !t.CurrentValue;
          else t.CurrentValue = string.Equals(val, t.OnValue, StringComparison.OrdinalIgnoreCase) || string.Equals(val, "true", StringComparison.OrdinalIgnoreCase) || (!string.Equals(val, t.OffValue, StringComparison.OrdinalIgnoreCase) && t.CurrentValue);
          break;
        case OptionDouble d:
          if (val == null && !Rhino.Input.ScriptInput.Next(opt.EnglishName + " <" + d.CurrentValue.ToString(CultureInfo.InvariantCulture) + ">", out val)) { _result = GetResult.Cancel; return true; }
          if (Rhino.Input.ScriptInput.TryNumber(val, out double dv)) d.CurrentValue = dv;
          break;
        case OptionInteger n:
          if (val == null && !Rhino.Input.ScriptInput.Next(opt.EnglishName + " <" + n.CurrentValue + ">", out val)) { _result = GetResult.Cancel; return true; }
          if (int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out int iv)) n.CurrentValue = iv;
          break;
      }
      return true;
    }
  }

  public class GetOption : GetBaseClass
  {
    public GetResult Get()
    {
      while (true)
      {
        if (Common("", out string a)) { if (_result == GetResult.Nothing && !_acceptNothing) continue; return _result; }
        RhinoApp.WriteLine("Unknown option: " + a);
      }
    }
  }

  public class GetInteger : GetBaseClass
  {
    int? _default;
    public void SetDefaultInteger(int defaultValue) => _default = defaultValue;
    public int Number() => (int)_number;
    public GetResult Get()
    {
      while (true)
      {
        if (Common(_default.HasValue ? " <" + _default.Value + ">" : "", out string a))
        {
          if (_result == GetResult.Nothing && _default.HasValue) { _number = _default.Value; return _result = GetResult.Number; }
          if (_result == GetResult.Nothing && !_acceptNothing) continue; return _result;
        }
        if (int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)) { _number = v; return _result = GetResult.Number; }
        RhinoApp.WriteLine("Invalid integer: " + a);
      }
    }
  }

  /// <summary>Objects are answered by id (comma-separated ids allowed) or "All"; pre-selected objects answer at once when pre-select is on.</summary>
  public class GetObject : GetBaseClass
  {
    readonly List<ObjRef> _objs = new List<ObjRef>(); bool _preselect = true;
    public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
    /// <summary>
    /// Stored but never read in this stub, so it changes nothing. In RhinoCommon it controls
    /// whether sub-objects such as faces or edges can be picked.
    /// </summary>
    public bool SubObjectSelect { get; set; } = true;
    /// <summary>
    /// The second argument is ignored in this stub. Pre-selected objects that fail Accept are
    /// always skipped, which RhinoCommon does only when that argument is true; when it is false,
    /// RhinoCommon discards the pre-selection if any of those objects is unacceptable.
    /// </summary>
    public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) => _preselect = enable;
    public void DisablePreSelect() => _preselect = false;
    public int ObjectCount => _objs.Count;
    public ObjRef Object(int index) => index >= 0 && index < _objs.Count ? _objs[index] : null;
    bool Accept(RhinoObject o)
    {
      if (o == null || o.IsHidden) return false; var t = o.ObjectType; var f = GeometryFilter;
      bool typeOk = f == ObjectType.AnyObject || (t & f) != 0 || (t == ObjectType.Extrusion && (f & (ObjectType.Surface | ObjectType.Brep)) != 0) || (t == ObjectType.Brep && (f & ObjectType.Surface) != 0 && ((Brep)o.Geometry).Faces.Count == 1);
      return typeOk;
    }
    public GetResult Get() => GetMultiple(1, 1);
    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      _objs.Clear(); var doc = RhinoDoc.ActiveDoc;
      if (_preselect)
      {
        var pre = doc.Objects.GetSelectedObjects(false, false).Where(Accept).ToList();
        if (pre.Count >= Math.Max(1, minimumNumber) && (maximumNumber <= 0 || pre.Count <= maximumNumber)) { _objs.AddRange(pre.Select(o => new ObjRef(o))); return _result = GetResult.Object; }
      }
      while (true)
      {
        if (Common("", out string a))
        {
          if (_result == GetResult.Nothing && _objs.Count > 0 && _objs.Count >= minimumNumber) return _result = GetResult.Object;
          if (_result == GetResult.Nothing && minimumNumber == 0 && !_acceptNothing) return _result = GetResult.Object;
          if (_result == GetResult.Nothing && !_acceptNothing) continue;
          if (_result == GetResult.Cancel && Rhino.Input.ScriptInput.Ended && _objs.Count > 0 && _objs.Count >= minimumNumber) return _result = GetResult.Object;
          return _result;
        }
        IEnumerable<RhinoObject> picked;
        if (string.Equals(a, "All", StringComparison.OrdinalIgnoreCase)) picked = doc.Objects.Where(Accept);
        else
        {
          var ids = a.Split(',').Select(s => Guid.TryParse(s.Trim(), out Guid g) ? g : Guid.Empty).ToList(); if (ids.Any(g => g == Guid.Empty)) { RhinoApp.WriteLine("Unknown object: " + a); continue; }
          picked = ids.Select(id => doc.Objects.Find(id)).Where(Accept);
        }
        foreach (var o in picked) if (!_objs.Any(r => r.ObjectId == o.Id)) _objs.Add(new ObjRef(o));
        if (maximumNumber > 0 && _objs.Count > maximumNumber) _objs.RemoveRange(maximumNumber, _objs.Count - maximumNumber);
        if (_objs.Count > 0 && (maximumNumber == 1 || (maximumNumber > 0 && _objs.Count >= maximumNumber))) return _result = GetResult.Object;
      }
    }
  }
}
