// Stand-in for Grasshopper: documents and their solutions, the document and component servers, plug-in loading, Instances.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static class Instances
    {
        private static GH_ComponentServer s_components;
        private static GH_DocumentServer s_documents;
        /// <summary>
        /// Created empty on first use and filled only when a host calls LoadAssembly, whereas
        /// Grasshopper fills its component server from the installed plug-ins when it starts.
        /// </summary>
        public static GH_ComponentServer ComponentServer => s_components ?? (s_components = new GH_ComponentServer());
        public static GH_DocumentServer DocumentServer => s_documents ?? (s_documents = new GH_DocumentServer());
        /// <summary>No canvas exists without the Grasshopper window: null unless a host sets one.</summary>
        public static GH_Canvas ActiveCanvas { get; set; }
    }
}

namespace Grasshopper.Kernel
{
    public class GH_SolutionEventArgs : EventArgs
    {
        public GH_SolutionEventArgs(GH_Document document) { Document = document; }
        public GH_Document Document { get; }
    }

    /// <summary>Holds top-level objects (components, floating params) and solves them upstream-first.</summary>
    public class GH_Document
    {
        public delegate void SolutionStartEventHandler(object sender, GH_SolutionEventArgs e);
        public delegate void SolutionEndEventHandler(object sender, GH_SolutionEventArgs e);
        public delegate void GH_ScheduleDelegate(GH_Document doc);
        private static long s_nextId;
        private readonly List<IGH_DocumentObject> m_objects = new List<IGH_DocumentObject>();
        private readonly List<GH_ScheduleDelegate> m_scheduled = new List<GH_ScheduleDelegate>();
        private bool m_running, m_again;
        public GH_Document() { RuntimeID = (ulong)Interlocked.Increment(ref s_nextId); }
        public event SolutionStartEventHandler SolutionStart;
        public event SolutionEndEventHandler SolutionEnd;
        public ulong RuntimeID { get; }
        public string FilePath { get; set; }
        public bool IsModified { get; set; }
        public bool Enabled { get; set; } = true;
        public ReadOnlyCollection<IGH_DocumentObject> Objects => m_objects.AsReadOnly();
        public void Modified() => IsModified = true;

        public bool AddObject(IGH_DocumentObject obj, bool update, int index = -1)
        {
            if (obj == null || m_objects.Contains(obj)) return false;
            if (index < 0 || index > m_objects.Count) m_objects.Add(obj); else m_objects.Insert(index, obj);
            if (obj is GH_DocumentObject d) d.m_document = this;
            if (update) Modified();
            return true;
        }
        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            if (!m_objects.Remove(obj)) return false;
            var ps = obj is GH_Component c ? c.Params.Input.Concat(c.Params.Output) : obj is IGH_Param ip ? new[] { ip } : Enumerable.Empty<IGH_Param>();
            foreach (var p in ps.ToList())
            {
                p.RemoveAllSources();
                foreach (var r in p.Recipients.ToList()) r.RemoveSource(p);
            }
            if (obj is GH_DocumentObject d) d.m_document = null;
            if (update) Modified();
            return true;
        }

        /// <summary>
        /// Runs a solution: optionally expires everything, raises SolutionStart, computes each unlocked Blank object after
        /// its upstream objects, raises SolutionEnd; callbacks scheduled meanwhile run before a further solution (bounded).
        /// </summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (m_running) { m_again = true; return; }
            m_running = true;
            try
            {
                for (int round = 0; round < 1000; round++)
                    if (!SolveRound(ref expireAllObjects)) return;
            }
            finally { m_running = false; }
        }
        /// <summary>One round; true when another is wanted (callbacks scheduled or a new solution asked for meanwhile).</summary>
        private bool SolveRound(ref bool expireAllObjects)
        {
            var callbacks = m_scheduled.ToList();
            m_scheduled.Clear();
            foreach (var cb in callbacks) cb?.Invoke(this);
            if (expireAllObjects)
                foreach (var a in m_objects.OfType<GH_ActiveObject>().ToList()) a.ExpireSolution(false);
            expireAllObjects = false;
            m_again = false;
            SolutionStart?.Invoke(this, new GH_SolutionEventArgs(this));
            if (Enabled)
            {
                var visiting = new HashSet<GH_ActiveObject>();
                foreach (var a in m_objects.OfType<GH_ActiveObject>().ToList()) Solve(a, visiting);
            }
            SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(this));
            return m_scheduled.Count > 0 || m_again;
        }
        private static void Solve(GH_ActiveObject obj, HashSet<GH_ActiveObject> visiting)
        {
            if (obj.Phase != GH_SolutionPhase.Blank || obj.Locked || !visiting.Add(obj)) return;
            foreach (var up in obj.UpstreamObjects().ToList()) Solve(up, visiting);
            obj.ComputeData();
            obj.Phase = GH_SolutionPhase.Computed;
            if (obj is GH_Component c) foreach (var p in c.Params) p.Phase = GH_SolutionPhase.Computed;
        }
        /// <summary>Headless: the callback and a new solution run right after the current solution (or at once when idle).</summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            // The delay argument is ignored in this stub, whereas Grasshopper waits that many
            // milliseconds before it starts the scheduled solution.
            m_scheduled.Add(callback);
            if (!m_running) NewSolution(false);
        }
    }

    public class GH_DocumentServer
    {
        public delegate void DocumentAddedEventHandler(GH_DocumentServer sender, GH_Document doc);
        public delegate void DocumentRemovedEventHandler(GH_DocumentServer sender, GH_Document doc);
        private readonly List<GH_Document> m_docs = new List<GH_Document>();
        public event DocumentAddedEventHandler DocumentAdded;
        public event DocumentRemovedEventHandler DocumentRemoved;
        public void AddDocument(GH_Document doc)
        {
            if (doc == null || m_docs.Contains(doc)) return;
            m_docs.Add(doc);
            DocumentAdded?.Invoke(this, doc);
        }
        public GH_Document AddNewDocument() { var d = new GH_Document(); AddDocument(d); return d; }
        public void RemoveDocument(GH_Document doc)
        {
            if (m_docs.Remove(doc)) DocumentRemoved?.Invoke(this, doc);
        }
    }

    public interface IGH_ObjectProxy
    {
        Guid Guid { get; }
        Type Type { get; }
        IGH_DocumentObject CreateInstance();
    }

    /// <summary>Registration of a document object type: its component id and how to make one.</summary>
    public class GH_ObjectProxy : IGH_ObjectProxy
    {
        public GH_ObjectProxy(IGH_DocumentObject prototype) { Guid = prototype.ComponentGuid; Type = prototype.GetType(); }
        public Guid Guid { get; }
        public Type Type { get; }
        public IGH_DocumentObject CreateInstance() => (IGH_DocumentObject)Activator.CreateInstance(Type);
    }

    public abstract class GH_AssemblyPriority
    {
        public virtual GH_LoadingInstruction PriorityLoad() => GH_LoadingInstruction.Proceed;
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => GetType().Assembly.GetName().Name;
        public virtual Bitmap Icon => null;
        public virtual string Description => string.Empty;
        public virtual Guid Id => GetType().GUID;
        public virtual string AuthorName => string.Empty;
        public virtual string AuthorContact => string.Empty;
        public virtual string Version => GetType().Assembly.GetName().Version.ToString();
        public virtual string AssemblyVersion => GetType().Assembly.GetName().Version.ToString();
    }

    public class GH_ComponentServer
    {
        private readonly List<IGH_ObjectProxy> m_proxies = new List<IGH_ObjectProxy>();
        private readonly List<Assembly> m_loaded = new List<Assembly>();
        private readonly Dictionary<string, string> m_shortNames = new Dictionary<string, string>();
        private readonly Dictionary<string, char> m_symbols = new Dictionary<string, char>();
        public event EventHandler<Exception> LoadingException;
        public ReadOnlyCollection<IGH_ObjectProxy> ObjectProxies => m_proxies.AsReadOnly();
        public IReadOnlyDictionary<string, string> CategoryShortNames => m_shortNames;
        public IReadOnlyDictionary<string, char> CategorySymbolNames => m_symbols;
        public void AddCategoryShortName(string category, string shortName) => m_shortNames[category] = shortName;
        public void AddCategorySymbolName(string category, char symbol) => m_symbols[category] = symbol;

        /// <summary>
        /// Runs the assembly's GH_AssemblyPriority loaders (an Abort stops the load), then registers every public
        /// non-abstract document object type that has a public parameterless constructor.
        /// </summary>
        public void LoadAssembly(Assembly assembly)
        {
            if (assembly == null || m_loaded.Contains(assembly)) return;
            Type[] types;
            try { types = assembly.GetExportedTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null && t.IsPublic).ToArray(); }
            bool Concrete(Type t, Type b) => b.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null;
            foreach (var t in types.Where(t => Concrete(t, typeof(GH_AssemblyPriority))))
            {
                var loader = (GH_AssemblyPriority)Activator.CreateInstance(t);
                if (loader.PriorityLoad() == GH_LoadingInstruction.Abort) return;
            }
            m_loaded.Add(assembly);
            foreach (var t in types.Where(t => Concrete(t, typeof(IGH_DocumentObject))))
            {
                try
                {
                    var prototype = (IGH_DocumentObject)Activator.CreateInstance(t);
                    m_proxies.RemoveAll(p => p.Guid == prototype.ComponentGuid);
                    m_proxies.Add(new GH_ObjectProxy(prototype));
                }
                catch (Exception ex) { LoadingException?.Invoke(t, ex is TargetInvocationException ti && ti.InnerException != null ? ti.InnerException : ex); }
            }
        }
    }
}
