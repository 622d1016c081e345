/*
 * Compares a base model with an incoming model one element table at a time, matching elements
 * through a native-id attribute, and collects the resulting TransferActions in a TransferPlan. The
 * planner indexes base elements by every native id they carry, then turns each incoming element
 * into an update, insert or node pairing, and turns unmatched base elements into deletes. Callers
 * can then reshape the plan (split updates, restrict it to given native ids), test whether nearly
 * everything is replaced, and resolve an action's ids back to model elements through the plan's
 * lookup methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core.Schema;

namespace Autodesk.SMX.Core
{
    /// <summary>The element tables of a model.</summary>
    public enum ETable
    {
        Node, Bar, Panel, Material, Section, PanelSection, Level, LoadCase, LoadCombination, Load,
        PointSupport, LineSupport, AreaSupport, PointSupportType, LineSupportType, AreaSupportType, RigidLink
    }

    /// <summary>One step of a transfer: what to do with which base (native-side) and incoming elements of one table.</summary>
    public class TransferAction
    {
        /// <summary>In the order the steps of one table are carried out: deletes, then inserts, then updates.</summary>
        public enum ActionKind { Delete, Insert, Update, ByUniqueId }

        public ActionKind Kind { get; internal set; }
        public ETable AffectedTable { get; private set; }
        public IList<int> BaseSmxIds { get; private set; }
        public IList<int> IncomingSmxIds { get; private set; }

        public TransferAction(ActionKind kind, ETable table, IEnumerable<int> baseSmxIds, IEnumerable<int> incomingSmxIds)
        {
            Kind = kind; AffectedTable = table;
            // Null id sequences become empty lists, so counts and lookups on an action never meet
            // null.
            BaseSmxIds = new List<int>(baseSmxIds ?? new int[0]);
            IncomingSmxIds = new List<int>(incomingSmxIds ?? new int[0]);
        }

        /// <summary>
        /// For example, an update of bar 7 from base bars 3 and 4 prints as "Update Bar base[3,4]
        /// incoming[7]".
        /// </summary>
        public override string ToString() { return Kind + " " + AffectedTable + " base[" + string.Join(",", BaseSmxIds) + "] incoming[" + string.Join(",", IncomingSmxIds) + "]"; }
    }

    /// <summary>The actions that bring the base model (what the native side holds) to the incoming model.</summary>
    public class TransferPlan
    {
        public List<TransferAction> Actions { get; private set; }
        public Model BaseModel { get; private set; }
        public Model IncomingModel { get; private set; }
        public string NativeIdName { get; private set; }

        public TransferPlan(Model baseModel, Model incomingModel, string nativeIdName, IEnumerable<TransferAction> actions)
        {
            BaseModel = baseModel; IncomingModel = incomingModel; NativeIdName = nativeIdName;
            // The actions are copied into a list here, so later reshaping changes this plan's list
            // rather than the caller's sequence.
            Actions = actions.ToList();
        }

        /// <summary>Each update becomes a delete of the base elements and an insert of the incoming ones.</summary>
        public void ChangeUpdatesToInserts()
        {
            // Each update is replaced in place by its delete followed by its insert, so the
            // relative order of actions is kept. The base ids go only to the delete and the
            // incoming ids only to the insert.
            Actions = Actions.SelectMany(a => a.Kind != TransferAction.ActionKind.Update ? new[] { a } : new[]
            {
                new TransferAction(TransferAction.ActionKind.Delete, a.AffectedTable, a.BaseSmxIds, null),
                new TransferAction(TransferAction.ActionKind.Insert, a.AffectedTable, null, a.IncomingSmxIds)
            }).ToList();
        }

        /// <summary>True when at least 90% of the elements on both sides are inserted or deleted rather than matched.</summary>
        public bool IsAlmostWholeModelChanging()
        {
            // Node actions are left out of both counts. Example: 18 single-element inserts plus
            // one update of one base and one incoming element give total 20 and replaced 18, and
            // 18 >= 18.0 returns true.
            var planned = Actions.Where(a => a.AffectedTable != ETable.Node).ToList();
            int total = planned.Sum(a => a.BaseSmxIds.Count + a.IncomingSmxIds.Count);
            int replaced = planned.Where(a => a.Kind == TransferAction.ActionKind.Insert || a.Kind == TransferAction.ActionKind.Delete)
                .Sum(a => a.BaseSmxIds.Count + a.IncomingSmxIds.Count);
            // An empty plan, or one with only node actions, has total 0 and returns false.
            return total > 0 && replaced >= 0.9 * total;
        }

        /// <summary>Drops the changes of base elements none of whose native ids is in the list (inserts stay).</summary>
        public void RestrictChangesToBaseNativeIds(IEnumerable<string> nativeIds)
        {
            var set = new HashSet<string>(nativeIds);
            Actions.RemoveAll(a => a.BaseSmxIds.Count > 0 && !getBaseEntitiesNativeIds(a).Any(set.Contains));
        }

        static IEnumerable<Element> Find(Model model, ETable table, IEnumerable<int> ids)
        {
            // Each id is looked up by a linear search of the table. Ids with no element are
            // dropped, and the result follows the order of the ids.
            var list = model.Data.Table(table).Cast<Element>().ToList();
            return ids.Select(id => list.FirstOrDefault(e => e.Id == id)).Where(e => e != null).ToList();
        }

        /// <summary>
        /// Returns the first found element, or null when no id resolves.
        /// </summary>
        public Element getIncomingEntity(TransferAction action) { return Find(IncomingModel, action.AffectedTable, action.IncomingSmxIds).FirstOrDefault(); }
        public Element getBaseEntity(TransferAction action) { return Find(BaseModel, action.AffectedTable, action.BaseSmxIds).FirstOrDefault(); }
        public IEnumerable<T> getIncomingEntities<T>(TransferAction action) where T : Element { return Find(IncomingModel, action.AffectedTable, action.IncomingSmxIds).OfType<T>(); }
        public IEnumerable<Element> getBaseEntities(TransferAction action) { return Find(BaseModel, action.AffectedTable, action.BaseSmxIds); }

        public string getBaseEntityNativeId(TransferAction action)
        {
            var e = getBaseEntity(action);
            return e == null ? null : ExternalParameters.GetSmxAttribute(e, NativeIdName);
        }

        public IList<string> getBaseEntitiesNativeIds(TransferAction action)
        {
            return getBaseEntities(action).SelectMany(e => ExternalParameters.GetSmxAttributeList(e, NativeIdName)).ToList();
        }
    }

    /// <summary>
    /// Compares two models by the native-id attribute: incoming elements whose native id is held by base elements are
    /// updates (nodes: ByUniqueId pairs), the other incoming elements inserts, and the unmatched base elements deletes.
    /// </summary>
    public class TransferPlanner
    {
        /// <summary>
        /// This default covers 11 of the 17 tables. Materials, sections and the support types are
        /// planned only when the caller names them.
        /// </summary>
        static readonly ETable[] PlannedTables =
        {
            ETable.Node, ETable.Bar, ETable.Panel, ETable.Level, ETable.LoadCase, ETable.LoadCombination, ETable.Load,
            ETable.PointSupport, ETable.LineSupport, ETable.AreaSupport, ETable.RigidLink
        };

        readonly Model _base, _incoming;
        readonly IEnumerable<ETable> _tables;
        readonly string _nativeIdName;
        readonly IObserver _observer;

        /// <param name="tables">Tables to plan; null plans every element table.</param>
        public TransferPlanner(Model baseModel, Model incomingModel, IEnumerable<ETable> tables, string nativeIdName, IObserver observer)
        {
            // A null table list falls back to PlannedTables.
            _base = baseModel; _incoming = incomingModel; _tables = tables ?? PlannedTables; _nativeIdName = nativeIdName; _observer = observer;
        }

        public TransferPlan CreatePlan()
        {
            var actions = new List<TransferAction>();
            foreach (var table in _tables)
            {
                // The observer is asked once per table, before that table is planned. An abort
                // throws away every action built so far.
                if (_observer != null && !_observer.ShouldContinue()) throw new ExceptionProcessAbort();
                var baseByNativeId = new Dictionary<string, List<Element>>();
                // A base element carrying several native ids is listed under each of them, and an
                // id shared by several base elements maps to all of them.
                foreach (var b in _base.Data.Table(table).Cast<Element>())
                    foreach (var id in ExternalParameters.GetSmxAttributeList(b, _nativeIdName))
                    {
                        List<Element> list;
                        if (!baseByNativeId.TryGetValue(id, out list)) baseByNativeId[id] = list = new List<Element>();
                        list.Add(b);
                    }
                var matchedBase = new HashSet<Element>();
                foreach (var inc in _incoming.Data.Table(table).Cast<Element>())
                {
                    // Distinct keeps a base element reached through two of the incoming element's
                    // ids from being listed twice.
                    var matches = ExternalParameters.GetSmxAttributeList(inc, _nativeIdName)
                        .SelectMany(id => baseByNativeId.ContainsKey(id) ? baseByNativeId[id] : new List<Element>()).Distinct().ToList();
                    if (matches.Count == 0)
                    {
                        // An unmatched incoming node gets no action.
                        if (table != ETable.Node) actions.Add(new TransferAction(TransferAction.ActionKind.Insert, table, null, new[] { inc.Id }));
                        continue;
                    }
                    // Several incoming elements can match the same base element. Each gets its own
                    // action, and the shared base element is then never deleted.
                    matchedBase.UnionWith(matches);
                    var kind = table == ETable.Node ? TransferAction.ActionKind.ByUniqueId : TransferAction.ActionKind.Update;
                    // Example: incoming bar 7 with ids "a" and "b", where base bar 3 holds "a" and
                    // base bar 4 holds "b", gives Update base[3,4] incoming[7].
                    actions.Add(new TransferAction(kind, table, matches.Select(m => m.Id), new[] { inc.Id }));
                }
                // Base nodes are never deleted, even when no incoming node matches them.
                if (table != ETable.Node)
                    foreach (var b in _base.Data.Table(table).Cast<Element>().Where(b => !matchedBase.Contains(b)))
                        actions.Add(new TransferAction(TransferAction.ActionKind.Delete, table, new[] { b.Id }, null));
            }
            return new TransferPlan(_base, _incoming, _nativeIdName, actions);
        }
    }
}
