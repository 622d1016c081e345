// Stand-in for Autodesk Robot Structural Analysis (RobotOM COM interop): the in-memory structure (nodes, bars,
// objects/panels, finite elements, selections parsed from Robot list text, groups, storeys, cache, external parameters).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RobotOM
{
    public interface IRobotDataObject { }
    public interface IRobotCollection { int Count { get; } object Get(int idx); }
    public class RobotCollection : IRobotCollection
    {
        public List<object> Items = new List<object>();
        public RobotCollection() { }
        public RobotCollection(IEnumerable<object> items) { Items = items.ToList(); }
        public int Count => Items.Count;
        public object Get(int idx) => Items[idx - 1];
    }
    public interface IRobotNumbersArray { int Count { get; } int Get(int idx); }
    public class RobotNumbersArray : IRobotNumbersArray
    {
        public List<int> Values = new List<int>();
        public RobotNumbersArray() { }
        public RobotNumbersArray(IEnumerable<int> v) { Values = v.ToList(); }
        public int Count => Values.Count;
        public int Get(int idx) => Values[idx - 1];
        public void Set(int idx, int value) { while (Values.Count < idx) Values.Add(0); Values[idx - 1] = value; }
        public void SetSize(int size) { while (Values.Count < size) Values.Add(0); if (Values.Count > size) Values.RemoveRange(size, Values.Count - size); }
    }
    public class RobotNumbersArrayClass : RobotNumbersArray { }
    public class RobotNumbersCollection : RobotNumbersArray
    {
        public RobotNumbersCollection() { }
        public RobotNumbersCollection(IEnumerable<int> v) : base(v) { }
    }
    public class RobotNamesArray
    {
        public List<string> Names = new List<string>();
        public RobotNamesArray() { }
        public RobotNamesArray(IEnumerable<string> n) { Names = n.ToList(); }
        public int Count => Names.Count;
        public string Get(int idx) => Names[idx - 1];
    }

    // Robot list text: "1to5 7 9to13by2", "all"; numbers separated by blanks or commas.
    public interface IRobotSelection
    {
        void AddOne(int number);
        string ToText();
    }
    public class RobotSelection : IRobotSelection
    {
        public IRobotObjectType Type { get; set; }
        public SortedSet<int> Numbers = new SortedSet<int>();
        public RobotStructure Owner;
        public RobotSelection() { }
        public RobotSelection(IRobotObjectType type, RobotStructure owner) { Type = type; Owner = owner; }
        public int Count => Numbers.Count;
        public int Get(int idx) => Numbers.ElementAt(idx - 1);
        public void AddOne(int number) => Numbers.Add(number);
        public void FromText(string text) { Numbers.Clear(); AddText(text); }
        public void AddText(string text) { foreach (int n in Parse(text, Owner, Type)) Numbers.Add(n); }
        public void Clear() => Numbers.Clear();
        public void Add(RobotSelection sel) { foreach (int n in sel.Numbers) Numbers.Add(n); }
        public void And(RobotSelection sel) => Numbers.IntersectWith(sel.Numbers);
        public string ToText() => Format(Numbers);

        public static IEnumerable<int> Parse(string text, RobotStructure owner, IRobotObjectType type)
        {
            if (string.IsNullOrWhiteSpace(text)) yield break;
            foreach (string raw in text.Split(new[] { ' ', ',', ';', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string t = raw.ToLowerInvariant();
                if (t == "all")
                {
                    if (owner != null) foreach (int n in owner.AllNumbers(type)) yield return n;
                    continue;
                }
                int step = 1, by = t.IndexOf("by", StringComparison.Ordinal);
                if (by >= 0) { step = Math.Max(1, int.Parse(t.Substring(by + 2), CultureInfo.InvariantCulture)); t = t.Substring(0, by); }
                int to = t.IndexOf("to", StringComparison.Ordinal);
                if (to < 0) { yield return int.Parse(t, CultureInfo.InvariantCulture); continue; }
                int a = int.Parse(t.Substring(0, to), CultureInfo.InvariantCulture), b = int.Parse(t.Substring(to + 2), CultureInfo.InvariantCulture);
                for (int n = a; n <= b; n += step) yield return n;
            }
        }
        public static string Format(IEnumerable<int> numbers)
        {
            var l = numbers.Distinct().OrderBy(n => n).ToList();
            var sb = new StringBuilder();
            for (int i = 0; i < l.Count;)
            {
                int j = i;
                while (j + 1 < l.Count && l[j + 1] == l[j] + 1) j++;
                if (sb.Length > 0) sb.Append(' ');
                sb.Append(j - i >= 2 ? l[i] + "to" + l[j] : l[i].ToString(CultureInfo.InvariantCulture));
                if (j - i == 1) sb.Append(' ').Append(l[j]);
                i = j + 1;
            }
            return sb.ToString();
        }
    }
    public class RobotSelectionFactory
    {
        public RobotStructure Owner;
        public RobotSelection Create(IRobotObjectType type) => new RobotSelection(type, Owner);
        public RobotSelection CreateFull(IRobotObjectType type) { var s = Create(type); s.FromText("all"); return s; }
    }

    public interface IRobotStructure
    {
        RobotNodeServer Nodes { get; }
        RobotBarServer Bars { get; }
        RobotObjObjectServer Objects { get; }
        RobotLabelServer Labels { get; }
        RobotCaseServer Cases { get; }
        RobotSelectionFactory Selections { get; }
        RobotStoreyMngr Storeys { get; }
        RobotParamServer ExtParams { get; }
        IRobotProjectType Type { get; }
        RobotStructureCache CreateCache();
        RobotStructureApplyInfo ApplyCache(RobotStructureCache cache);
    }
    public class RobotStructure : IRobotStructure
    {
        public RobotNodeServer Nodes { get; set; }
        public RobotBarServer Bars { get; set; }
        public RobotObjObjectServer Objects { get; set; }
        public RobotFiniteElementServer FiniteElems { get; set; }
        public RobotLabelServer Labels { get; set; }
        public RobotCaseServer Cases { get; set; }
        public RobotResultServer Results { get; set; } = new RobotResultServer();
        public RobotSelectionFactory Selections { get; set; }
        public RobotGroupServer Groups { get; set; } = new RobotGroupServer();
        public RobotStoreyMngr Storeys { get; set; } = new RobotStoreyMngr();
        public RobotParamServer ExtParams { get; set; } = new RobotParamServer();
        public IRobotProjectType Type { get; set; }
        public RobotStructure()
        {
            Nodes = new RobotNodeServer { Owner = this }; Bars = new RobotBarServer { Owner = this }; Objects = new RobotObjObjectServer { Owner = this };
            FiniteElems = new RobotFiniteElementServer { Owner = this }; Labels = new RobotLabelServer { Owner = this };
            Cases = new RobotCaseServer { Owner = this }; Selections = new RobotSelectionFactory { Owner = this };
        }
        // A project keeps one structure object, as Robot does: New, Open and Close put the new contents into it.
        internal void Take(RobotStructure s)
        {
            foreach (var p in typeof(RobotStructure).GetProperties()) p.SetValue(this, p.GetValue(s));
            Nodes.Owner = Bars.Owner = Objects.Owner = FiniteElems.Owner = Labels.Owner = Cases.Owner = Selections.Owner = this;
        }
        public RobotStructureCache CreateCache() => new RobotStructureCache { Owner = this };
        public RobotStructureApplyInfo ApplyCache(RobotStructureCache cache)
        {
            var info = new RobotStructureApplyInfo();
            foreach (var n in cache.CachedNodes) Nodes.Create(n.Number, n.X, n.Y, n.Z);
            foreach (var b in cache.CachedBars)
            {
                var bar = Bars.Create(b.Number, b.StartNode, b.EndNode);
                bar.Gamma = b.Gamma;
                if (!string.IsNullOrEmpty(b.Section)) bar.SetLabel(IRobotLabelType.I_LT_BAR_SECTION, b.Section);
                if (!string.IsNullOrEmpty(b.Material)) bar.SetLabel(IRobotLabelType.I_LT_MATERIAL, b.Material);
                info.Bars.Values.Add(bar.Number);
            }
            cache.CachedNodes.Clear(); cache.CachedBars.Clear();
            return info;
        }
        internal IEnumerable<int> AllNumbers(IRobotObjectType type)
        {
            switch (type)
            {
                case IRobotObjectType.I_OT_NODE: return Nodes.Items.Keys;
                case IRobotObjectType.I_OT_BAR: return Bars.Items.Keys;
                case IRobotObjectType.I_OT_CASE: return Cases.Items.Keys;
                case IRobotObjectType.I_OT_FINITE_ELEMENT: return FiniteElems.Items.Keys;
                default: return Objects.Items.Keys;
            }
        }
    }
    public class RobotStructureApplyInfo { public RobotNumbersArray Bars = new RobotNumbersArray(); }
    public class RobotStructureCache
    {
        public class CNode { public int Number; public double X, Y, Z; }
        public class CBar { public int Number, StartNode, EndNode; public string Section, Material; public double Gamma; }
        public RobotStructure Owner;
        public List<CNode> CachedNodes = new List<CNode>();
        public List<CBar> CachedBars = new List<CBar>();
        public void AddNode(int number, double x, double y, double z) => CachedNodes.Add(new CNode { Number = number, X = x, Y = y, Z = z });
        public void AddBar(int number, int startNode, int endNode, string section, string material, double gamma)
            => CachedBars.Add(new CBar { Number = number, StartNode = startNode, EndNode = endNode, Section = section, Material = material, Gamma = gamma });
        // Number of the node at (x, y, z), cached or already in the structure; a new cached node when there is none.
        public int EnsureNodeExist(double x, double y, double z)
        {
            const double tol = 1e-6;
            bool at(double nx, double ny, double nz) => Math.Abs(nx - x) < tol && Math.Abs(ny - y) < tol && Math.Abs(nz - z) < tol;
            foreach (var n in CachedNodes) if (at(n.X, n.Y, n.Z)) return n.Number;
            foreach (var n in Owner.Nodes.Items.Values) if (at(n.X, n.Y, n.Z)) return n.Number;
            int num = Math.Max(Owner.Nodes.Items.Count == 0 ? 0 : Owner.Nodes.Items.Keys.Max(), CachedNodes.Count == 0 ? 0 : CachedNodes.Max(c => c.Number)) + 1;
            AddNode(num, x, y, z);
            return num;
        }
    }

    // Objects that carry labels (nodes, bars, objects, edges, elements).
    public abstract class RobotLabeled
    {
        public RobotStructure Owner;
        public Dictionary<IRobotLabelType, string> LabelNames = new Dictionary<IRobotLabelType, string>();
        public void SetLabel(IRobotLabelType type, string name) => LabelNames[type] = name;
        public int HasLabel(IRobotLabelType type) => LabelNames.ContainsKey(type) ? 1 : 0;
        public string GetLabelName(IRobotLabelType type) => LabelNames.TryGetValue(type, out var n) ? n : "";
        public void RemoveLabel(IRobotLabelType type) => LabelNames.Remove(type);
        public IRobotLabel GetLabel(IRobotLabelType type) => LabelNames.TryGetValue(type, out var n) ? Owner?.Labels.Get(type, n) : null;
    }

    public interface IRobotNode : IRobotDataObject
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        void SetLabel(IRobotLabelType type, string name);
        void RemoveLabel(IRobotLabelType type);
    }
    public class RobotNode : RobotLabeled, IRobotNode
    {
        public int Number { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
    public interface IRobotNodeServer
    {
        RobotCollection GetAll();
    }
    public class RobotNodeServer : IRobotNodeServer
    {
        public RobotStructure Owner;
        public SortedDictionary<int, RobotNode> Items = new SortedDictionary<int, RobotNode>();
        public RobotNodeRigidLinkServer RigidLinks { get; set; } = new RobotNodeRigidLinkServer();
        public RobotNode Create(int number, double x, double y, double z)
        {
            var n = new RobotNode { Number = number, X = x, Y = y, Z = z, Owner = Owner };
            Items[number] = n;
            return n;
        }
        public RobotNode Get(int number) => Items.TryGetValue(number, out var n) ? n : null;
        public RobotCollection GetAll() => new RobotCollection(Items.Values);
        public RobotNumbersArray GetConnectedBars(string nodes)
        {
            var set = new HashSet<int>(RobotSelection.Parse(nodes, Owner, IRobotObjectType.I_OT_NODE));
            return new RobotNumbersArray(Owner.Bars.Items.Values.Where(b => set.Contains(b.StartNode) || set.Contains(b.EndNode)).Select(b => b.Number));
        }
    }
    public class RobotNodeRigidLinkDef { public int Master { get; set; } public string Slaves { get; set; } = ""; public string Label { get; set; } = ""; }
    public class RobotNodeRigidLinkServer
    {
        public List<RobotNodeRigidLinkDef> Links = new List<RobotNodeRigidLinkDef>();
        public int Count => Links.Count;
        public RobotNodeRigidLinkDef Get(int idx) => Links[idx - 1];
        public void Remove(int idx) => Links.RemoveAt(idx - 1);
        public void Set(int master, string slaves, string label) => Links.Add(new RobotNodeRigidLinkDef { Master = master, Slaves = slaves, Label = label });
    }

    public interface IRobotBar : IRobotDataObject
    {
        int Number { get; }
        int StartNode { get; set; }
        int EndNode { get; set; }
        void GetLCS(RobotGeoPoint3D x, RobotGeoPoint3D y, RobotGeoPoint3D z);
    }
    public class RobotBar : RobotLabeled, IRobotBar
    {
        public int Number { get; set; }
        public int StartNode { get; set; }
        public int EndNode { get; set; }
        public double Gamma { get; set; }
        public string Name { get; set; } = "";
        public string NameTemplate { get; set; } = "";
        public IRobotObjectStructuralType StructuralType { get; set; }
        public IRobotBarTensionCompression TensionCompression { get; set; }
        public bool TrussBar { get; set; }
        public bool InactiveBar { get; set; }
        public bool ShearForces { get; set; }
        public bool IsSuperBar { get; set; }
        public string SimpleBars = "";
        public RobotSelection GetSimpleBars() { var s = new RobotSelection(IRobotObjectType.I_OT_BAR, Owner); s.FromText(SimpleBars); return s; }
        public void SetOffset(string label, bool atStart) => SetLabel(IRobotLabelType.I_LT_BAR_OFFSET, label);
        // Local axes of the bar: x along it, y horizontal (global Y for vertical bars), z = x × y, turned by Gamma (degrees) about x.
        public void GetLCS(RobotGeoPoint3D x, RobotGeoPoint3D y, RobotGeoPoint3D z)
        {
            RobotNode a = Owner.Nodes.Get(StartNode), b = Owner.Nodes.Get(EndNode);
            double[] vx = { b.X - a.X, b.Y - a.Y, b.Z - a.Z };
            Norm(vx);
            double[] vy = Math.Abs(vx[2]) > 1 - 1e-9 ? new double[] { 0, 1, 0 } : new[] { -vx[1], vx[0], 0.0 };
            Norm(vy);
            double[] vz = Cross(vx, vy);
            double g = Gamma * Math.PI / 180, c = Math.Cos(g), s = Math.Sin(g);
            double[] ry = { c * vy[0] + s * vz[0], c * vy[1] + s * vz[1], c * vy[2] + s * vz[2] };
            double[] rz = Cross(vx, ry);
            x?.Set(vx[0], vx[1], vx[2]); y?.Set(ry[0], ry[1], ry[2]); z?.Set(rz[0], rz[1], rz[2]);
        }
        static void Norm(double[] v) { double l = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]); if (l > 0) for (int i = 0; i < 3; i++) v[i] /= l; }
        static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
    }
    public interface IRobotBarServer
    {
        RobotBar Create(int number, int startNode, int endNode);
        RobotBar Get(int number);
        RobotCollection GetAll();
    }
    public class RobotBarServer : IRobotBarServer
    {
        public RobotStructure Owner;
        public SortedDictionary<int, RobotBar> Items = new SortedDictionary<int, RobotBar>();
        public int NextUniqueId = 1;
        public Dictionary<int, int> UniqueIds = new Dictionary<int, int>();
        public RobotBar Create(int number, int startNode, int endNode)
        {
            var b = new RobotBar { Number = number, StartNode = startNode, EndNode = endNode, Owner = Owner };
            Items[number] = b; UniqueIds[number] = NextUniqueId++;
            return b;
        }
        // A super bar made of the bars in the list text, from the first one's start node to the last one's end node.
        public RobotBar CreateSuperBar(int number, string bars)
        {
            var parts = RobotSelection.Parse(bars, Owner, IRobotObjectType.I_OT_BAR).Select(Get).Where(b => b != null).ToList();
            var sb = Create(number, parts.Count > 0 ? parts[0].StartNode : 0, parts.Count > 0 ? parts[parts.Count - 1].EndNode : 0);
            sb.IsSuperBar = true; sb.SimpleBars = RobotSelection.Format(parts.Select(p => p.Number));
            return sb;
        }
        public RobotBar Get(int number) => Items.TryGetValue(number, out var b) ? b : null;
        public RobotCollection GetAll() => new RobotCollection(Items.Values);
        public int FreeNumber => Items.Count == 0 ? 1 : Items.Keys.Max() + 1;
        public int GetUniqueId(int number) => UniqueIds.TryGetValue(number, out var u) ? u : 0;
        public void DeleteMany(RobotSelection sel) { foreach (int n in sel.Numbers) Items.Remove(n); }
        /// <summary>
        /// Update does nothing here. In Robot, it applies pending changes to the bars.
        /// </summary>
        public void Update() { }
        public void BeginMultiOperation() { }
        public void EndMultiOperation() { }
    }

    public interface IRobotFiniteElementNodes { RobotNumbersArray GetAll(); }
    public class RobotFiniteElementNodes : IRobotFiniteElementNodes
    {
        public List<int> Numbers = new List<int>();
        public int Count => Numbers.Count;
        public int Get(int idx) => Numbers[idx - 1];
        public RobotNumbersArray GetAll() => new RobotNumbersArray(Numbers);
    }
    public class RobotFiniteElement : RobotLabeled, IRobotDataObject
    {
        public int Number { get; set; }
        public RobotFiniteElementNodes Nodes { get; set; } = new RobotFiniteElementNodes();
    }
    public interface IRobotFiniteElementServer { RobotCollection GetAll(); }
    public class RobotFiniteElementServer : IRobotFiniteElementServer
    {
        public RobotStructure Owner;
        public SortedDictionary<int, RobotFiniteElement> Items = new SortedDictionary<int, RobotFiniteElement>();
        public RobotFiniteElement Create(int number, IRobotNumbersArray nodes, bool check)
        {
            var fe = new RobotFiniteElement { Number = number, Owner = Owner };
            for (int i = 1; i <= nodes.Count; i++) fe.Nodes.Numbers.Add(nodes.Get(i));
            Items[number] = fe;
            return fe;
        }
        public RobotFiniteElement Get(int number) => Items.TryGetValue(number, out var f) ? f : null;
        public RobotCollection GetAll() => new RobotCollection(Items.Values);
        /// <summary>
        /// Update does nothing here. In Robot, it applies pending changes to the finite elements.
        /// </summary>
        public void Update() { }
    }

    public class RobotGroup { public IRobotObjectType Type; public string Name = "", List = ""; public int Color; }
    public class RobotGroupServer
    {
        public List<RobotGroup> Items = new List<RobotGroup>();
        public int Create(IRobotObjectType type, string name, string list, int color) { Items.Add(new RobotGroup { Type = type, Name = name, List = list, Color = color }); return Items.Count; }
    }
    public class RobotStorey { public string Name { get; set; } = ""; public double Level { get; set; } public bool AutomaticSelection { get; set; } = true; }
    public class RobotStoreyMngr
    {
        public List<RobotStorey> Items = new List<RobotStorey>();
        public double BaseLevel { get; set; }
        public int Count => Items.Count;
        public int Create2(string name, double level) { Items.Add(new RobotStorey { Name = name, Level = level }); return Items.Count; }
        public RobotStorey Get(int idx) => Items[idx - 1];
        public void DeleteAll() => Items.Clear();
    }

    public class RobotParamSchema
    {
        public string Name = "";
        public Dictionary<string, string> Values = new Dictionary<string, string>();
        public void SetParam(int index, string name, string value) => Values[index + "|" + name] = value;
        public int GetParam(int index, string name, out string value) => Values.TryGetValue(index + "|" + name, out value) ? 1 : 0;
    }
    public class RobotParamSchemaMngr
    {
        public Dictionary<string, RobotParamSchema> Items = new Dictionary<string, RobotParamSchema>();
        public RobotParamSchema Create(string name) => Items[name] = new RobotParamSchema { Name = name };
        public bool Exist(string name) => Items.ContainsKey(name);
        public RobotParamSchema GetByName(string name) => Items.TryGetValue(name, out var s) ? s : null;
        public void RemoveByName(string name) => Items.Remove(name);
    }
    public interface IRobotParamServer { void SetParam(int uniqueId, string name, string value); }
    // Named parameters attached to an object's unique id, and the parameter schemas.
    public class RobotParamServer : IRobotParamServer
    {
        public RobotParamSchemaMngr Schemas { get; set; } = new RobotParamSchemaMngr();
        public Dictionary<string, string> Params = new Dictionary<string, string>();
        public void SetParam(int uniqueId, string name, string value) => Params[uniqueId + "|" + name] = value;
    }
}
