/*
 * Reads and rewrites Robot-style selection lists. A definition is split on spaces, commas,
 * semicolons, tabs and line breaks. Each token is then read as a number or range, as a reference
 * to another list by name in braces or double quotes, or as a name pattern. Expand, IsExplicit and
 * Collect each follow references recursively and share a visited set, so cyclic references stop.
 * Compress turns sorted numbers back into compact ranges, and Retract uses it to rewrite fully
 * numeric lists. dqs matches names against the expanded numbers and against compiled patterns that
 * are built on first use and cached until dqt clears them. The nested gi keeps flags set per
 * number and falls back to its list's rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLists
{
    /// <summary>
    /// A named selection list in Robot's text form, e.g. "1to5 7 9to13by2". A token in braces or
    /// quotes names another list of the model; any other non-numeric token is a name pattern
    /// (wildcards * and ?) matched against the attribute names of nodes and elements.
    /// </summary>
    [Serializable]
    public class StructList : StructObj, IStructList
    {
        public enum SectionFlag { None = 0, Selected = 1 }
        /// <summary>
        /// Holds the list definition text (Def), not the list's title, which is mName.
        /// </summary>
        internal string name = "";
        internal StructListType mType;
        /// <summary>
        /// Compiled name patterns; null means they have not been compiled yet.
        /// </summary>
        List<Regex> mPatterns;

        public StructListType Type { get => mType; set => mType = value; }
        public string Def => name;
        internal string ListExpression => name;

        public StructList() { }
        public StructList(int ind, string n, StructListType type, string def) : base(ind, n)
        {
            mType = type;
            name = def ?? "";
        }
        public StructList(int ind, string n, StructListType type, string def, StructureAnalysisModel model) : this(ind, n, type, def)
        {
            ModelContext = model;
        }
        protected StructList(SerializationInfo info, StreamingContext context)
        {
            // Reads back the four values GetObjectData writes; the pattern cache and the model are
            // left unset.
            mID = info.GetInt32("ID"); mName = info.GetString("Name"); mType = (StructListType)info.GetInt32("Type"); name = info.GetString("Def");
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ID", mID); info.AddValue("Name", mName); info.AddValue("Type", (int)mType); info.AddValue("Def", name);
        }
        public void Dispose() { }

        internal string GetTypeName() => mType.ToString();
        public override string ToString() => mName + "=\"" + name + "\"";
        /// <summary>Drops the angle brackets around the definition; true when there were any.</summary>
        internal bool removeAngleBrackets()
        {
            // The trimmed text is only stored when both brackets are present; for example " <1to3>
            // " becomes "1to3". Otherwise name is left untrimmed.
            string t = name.Trim();
            if (t.StartsWith("<") && t.EndsWith(">"))
            {
                name = t.Substring(1, t.Length - 2);
                return true;
            }
            return false;
        }
        /// <summary>Splits a list text into its tokens.</summary>
        internal static string[] drd(string s) => (s ?? "").Split(new[] { ' ', ',', ';', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        /// <summary>Drops the trailing separators of a written list.</summary>
        internal static string dre(string s) => (s ?? "").TrimEnd(' ', ',');
        /// <summary>
        /// Needs at least two characters with matching braces or double quotes at both ends, so
        /// "{}" counts and gives an empty name.
        /// </summary>
        static bool IsReference(string t) => t.Length > 1 && (t[0] == '{' && t[t.Length - 1] == '}' || t[0] == '"' && t[t.Length - 1] == '"');
        /// <summary>Reads "a", "atob" or "atobbyc"; false for any other token.</summary>
        internal static bool ParseRange(string t, List<int> ids)
        {
            // Ends may be negative, and "by" is only accepted after "to". Matching ignores case,
            // so "1TO5" is read too.
            Match m = Regex.Match(t, @"^(-?\d+)(?:to(-?\d+)(?:by(\d+))?)?$", RegexOptions.IgnoreCase);
            if (!m.Success)
                return false;
            int a = int.Parse(m.Groups[1].Value);
            int b = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : a;
            // A step below 1 is raised to 1, so "1to5by0" cannot loop forever.
            int step = m.Groups[3].Success ? Math.Max(1, int.Parse(m.Groups[3].Value)) : 1;
            // A reversed range is swapped and counted up from the lower end; for example "6to1by2"
            // gives 1, 3, 5.
            if (b < a)
            {
                int tmp = a; a = b; b = tmp;
            }
            for (int i = a; i <= b; i += step)
                ids.Add(i);
            return true;
        }
        /// <summary>The numbers the list names, with referenced lists expanded; sorted, no repeats.</summary>
        internal List<int> ExpandIds(StructListCollection lists) => Expand(lists, new HashSet<StructList>());
        List<int> Expand(StructListCollection lists, HashSet<StructList> visited)
        {
            List<int> ids = new List<int>();
            // Marks this list before recursing, so A referring to B referring to A stops at A.
            // Because the set is shared, a list reached by two paths is expanded only once.
            visited.Add(this);
            foreach (string t in drd(name))
            {
                if (ParseRange(t, ids))
                    continue;
                // A reference with no collection or an unknown name adds nothing, and pattern
                // tokens add no numbers either.
                if (IsReference(t) && lists != null)
                {
                    StructList other = lists.getByName(t.Substring(1, t.Length - 2));
                    if (other != null && !visited.Contains(other))
                        ids.AddRange(other.Expand(lists, visited));
                }
            }
            // Drops repeats and sorts the numbers; for example "5 1to3 2" gives 1, 2, 3, 5. dqs
            // relies on this order for its binary search.
            return ids.Distinct().OrderBy(x => x).ToList();
        }
        /// <summary>Robot's compact text of the numbers, e.g. "1to5 7 9to13by2".</summary>
        internal static string Compress(List<int> ids)
        {
            // Expects sorted, distinct numbers, as ExpandIds gives.
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < ids.Count)
            {
                int j = i + 1;
                if (j < ids.Count)
                {
                    // The step comes from the first two values, and the run extends while each
                    // following gap equals it.
                    int step = ids[j] - ids[i];
                    while (j + 1 < ids.Count && ids[j + 1] - ids[j] == step)
                        ++j;
                    // A run needs at least three values. For 1, 2, 3, 7 the run reaches j = 2,
                    // writes "1to3" and then "7"; 1, 2 stays "1 2"; and 9, 11, 13 gives
                    // "9to13by2".
                    if (j - i >= 2)
                    {
                        sb.Append(ids[i]).Append("to").Append(ids[j]);
                        if (step != 1)
                            sb.Append("by").Append(step);
                        sb.Append(' ');
                        i = j + 1;
                        continue;
                    }
                }
                sb.Append(ids[i]).Append(' ');
                ++i;
            }
            return sb.ToString().Trim();
        }
        /// <summary>
        /// Compact text of the expanded numbers, resolved with the model's lists; empty when
        /// nothing expands.
        /// </summary>
        internal string dpy => Compress(ExpandIds(ModelContext?.Data?.Lists));
        internal string mRobotString => dpy;
        internal string Expression => name;
        /// <summary>
        /// Falls back to the model's collection when no collection is passed.
        /// </summary>
        internal List<int> GetMembers(StructListCollection lists) => ExpandIds(lists ?? ModelContext?.Data?.Lists);
        /// <summary>Writes an explicit list in Robot's compact form.</summary>
        internal void Retract()
        {
            // Rewrites only a fully numeric list, since Compress keeps numbers and would lose any
            // pattern tokens.
            if (dqg(ModelContext?.Data?.Lists))
                name = Compress(ExpandIds(ModelContext?.Data?.Lists));
        }
        internal SectionFlag dqr(string[] names) => dqs(names, null, 0);
        /// <summary>Writes the list as an IFC group of the IFC items made for its members.</summary>
        internal void drc(ZenviNia.Ifc.IfcStructuralAnalysisModel model)
        {
            List<ZenviNia.Ifc.IfcObjectDefinition> objs = new List<ZenviNia.Ifc.IfcObjectDefinition>();
            // Collects only nodes that have an IFC connection and elements that have an IFC
            // member; other items are skipped.
            foreach (StructObj o in dqh())
            {
                if (o is StructNode n && n.IfcConnection != null)
                    objs.Add(n.IfcConnection);
                else if (o is ZenviNia.Structure.Elements.StructElem e && e.ifcMember != null)
                    objs.Add(e.ifcMember);
            }
            // Adds no group when there is no model or nothing was collected.
            if (model == null || objs.Count == 0)
                return;
            ZenviNia.Ifc.IfcGroup g = new ZenviNia.Ifc.IfcGroup(objs) { Name = mName };
            model.AddRelated(g);
        }
        /// <summary>The model items the list names, by its type.</summary>
        internal List<StructObj> dqh()
        {
            List<StructObj> ret = new List<StructObj>();
            ModelData d = ModelContext?.Data;
            if (d == null)
                return ret;
            // Each number is looked up in the collection that matches mType, and types not listed
            // fall back to Bars. Lookups that return null are dropped.
            foreach (int i in ExpandIds(d.Lists))
            {
                StructObj o;
                switch (mType)
                {
                    case StructListType.NODE: o = d.RobotNodes[i]; break;
                    case StructListType.REGION: case StructListType.GuidPanel: o = d.Panels[i]; break;
                    case StructListType.CASE: o = d.LoadCases[i]; break;
                    case StructListType.LINE: o = d.Lines[i]; break;
                    case StructListType.AREA: o = d.Areas[i]; break;
                    case StructListType.MEMBER: o = d.Members[i]; break;
                    default: o = d.Bars[i]; break;
                }
                if (o != null)
                    ret.Add(o);
            }
            return ret;
        }
        /// <summary>The numbers of the list written out one by one.</summary>
        internal string dqp(StructListCollection lists) => string.Join(" ", ExpandIds(lists));
        internal string dqn(StructListCollection lists) => name;
        internal string dql() => mName;
        /// <summary>True when every token is a number, a range or a list that is itself explicit.</summary>
        internal bool dqg(StructListCollection lists) => IsExplicit(lists, new HashSet<StructList>());
        bool IsExplicit(StructListCollection lists, HashSet<StructList> visited)
        {
            visited.Add(this);
            foreach (string t in drd(name))
            {
                // Numbers and ranges count as explicit.
                if (ParseRange(t, new List<int>()))
                    continue;
                // A pattern token, or a reference when no collection is given, makes the list
                // non-explicit.
                if (!IsReference(t) || lists == null)
                    return false;
                StructList other = lists.getByName(t.Substring(1, t.Length - 2));
                // A reference to an unknown or already visited list does not make the list
                // non-explicit.
                if (other != null && !visited.Contains(other) && !other.IsExplicit(lists, visited))
                    return false;
            }
            return true;
        }
        /// <summary>Forgets the compiled patterns.</summary>
        internal void dqt() => mPatterns = null;
        internal void dqy() => dqt();
        /// <summary>Compiles the name patterns of the list and of the lists it names; true when there are any.</summary>
        internal bool dqi(StructListCollection lists)
        {
            // The pattern list is rebuilt from scratch on each call.
            mPatterns = new List<Regex>();
            Collect(lists, new HashSet<StructList>());
            // Returns true even with no patterns if the list is purely numeric.
            return mPatterns.Count > 0 || dqg(lists);
        }
        void Collect(StructListCollection lists, HashSet<StructList> visited)
        {
            visited.Add(this);
            foreach (string t in drd(name))
            {
                if (ParseRange(t, new List<int>()))
                    continue;
                if (IsReference(t) && lists != null)
                {
                    StructList other = lists.getByName(t.Substring(1, t.Length - 2));
                    if (other != null && !visited.Contains(other))
                    {
                        other.Collect(lists, visited);
                        // A resolved reference adds its own patterns, not its name.
                        continue;
                    }
                }
                // Any other token becomes a case-insensitive regex through ggBasic.RegexPattern.
                // This includes a reference whose list is unknown or already visited, which is
                // matched by its own text.
                mPatterns.Add(new Regex(ggBasic.RegexPattern(t), RegexOptions.IgnoreCase));
            }
        }
        /// <summary>Selected when one of the names matches a number or a pattern of the list.</summary>
        internal SectionFlag dqs(string[] names, List<Point3d> points, double tol)
        {
            if (names == null)
                return SectionFlag.None;
            // Patterns are compiled once, so later edits to the definition need dqt to take
            // effect.
            if (mPatterns == null)
                dqi(ModelContext?.Data?.Lists);
            List<int> ids = ExpandIds(ModelContext?.Data?.Lists);
            foreach (string n in names)
            {
                if (n == null)
                    continue;
                // Quotes and spaces are stripped before the number test, so "'12'" is read as 12.
                string s = n.Trim('"', '\'', ' ');
                // The binary search works because ExpandIds returns sorted, distinct numbers.
                if (int.TryParse(s, out int id) && ids.BinarySearch(id) >= 0)
                    return SectionFlag.Selected;
                // Each pattern is tried on both the trimmed and the raw name.
                foreach (Regex r in mPatterns)
                    if (r.IsMatch(s) || r.IsMatch(n))
                        return SectionFlag.Selected;
            }
            return SectionFlag.None;
        }

        /// <summary>Selection flags by number, filled explicitly or by a list's rules.</summary>
        internal class gi
        {
            StructList mList;
            SectionFlag[] mFlags;
            internal gi(StructList list, int count)
            {
                mList = list;
                // Holds count + 1 slots, so the number count itself is a valid index.
                mFlags = new SectionFlag[Math.Max(count, 0) + 1];
            }
            internal void dsi(int id)
            {
                if (id < 0)
                    return;
                // Negative numbers are ignored; numbers past the end grow the array.
                if (id >= mFlags.Length)
                    Array.Resize(ref mFlags, id + 1);
                mFlags[id] = SectionFlag.Selected;
            }
            internal SectionFlag dsk(int id, string[] names)
            {
                // A flag set through dsi wins; otherwise the list's numbers and patterns decide.
                if (id >= 0 && id < mFlags.Length && mFlags[id] == SectionFlag.Selected)
                    return SectionFlag.Selected;
                if (mList != null && names != null)
                    return mList.dqs(names, null, 0);
                return SectionFlag.None;
            }
        }

        /// <summary>The model's lists.</summary>
        public class StructListCollection : StructureArray<StructList>
        {
            internal StructListCollection(StructureAnalysisModel model) : base(model, 0) { }
            /// <summary>
            /// Titles of the lists of one type, in collection order.
            /// </summary>
            internal string[] GetNames(StructListType type) => this.Where(x => x.mType == type).Select(x => x.mName).ToArray();
        }
    }
}
