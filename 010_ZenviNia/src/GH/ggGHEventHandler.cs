/*
 * Hooks Rhino and Grasshopper events to keep the analysis database matched to the active
 * Grasshopper document and to run analysis components in stages. SetupDocument subscribes
 * OnSolutionStart and OnSolutionEnd per document, and a runtime id that differs from mActiveId
 * makes ggGHUtil.changeDatabase switch databases. When staging is needed, solution start locks the
 * unlocked analysis components into import, first, second, staged and solver groups; each solution
 * end unlocks the next non-empty group in that order and schedules a solution whose callback
 * expires it. mPartSolution stays set until every group is empty, so grouping happens once per
 * staged run.
 */
using ZenviNia.GGRhino;
using ZenviNia.Ifc;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZenviNia.GH
{
    /// <summary>
    /// Single instance, published through Instance by the constructor.
    /// </summary>
    internal class ggGHEventHandler
    {
        internal static ggGHEventHandler Instance;
        private bool mInitDocChangedRequired = true;
        internal IfcProduct.GeometryCache GeometryCache = null;
        /// <summary>
        /// mPartSolution is true while a staged run is in progress; setting mSolutionEventEnabled
        /// to false stops OnSolutionStart after the database check.
        /// </summary>
        internal bool mPartSolution = false, mSolutionEventEnabled = true, mDocClosed = false;
        internal bool mInitialized = false;
        internal bool mPoolIdChange = false;
        /// <summary>
        /// Staging groups, one per solution, run in the order import, first, second, staged,
        /// solvers; ExpireComponents clears each group once it has been expired.
        /// </summary>
        internal List<GH_Component> mImport = new List<GH_Component>(), mFirst = new List<GH_Component>(), mSecond = new List<GH_Component>();
        internal List<GH_Component> mStaged = new List<GH_Component>();
        internal List<GH_Component> mSolvers = new List<GH_Component>();
        private bool mIsRunningOnTrustedService = false;
        /// <summary>
        /// RuntimeID of the document whose database is selected; zero until SetupDocument or
        /// DocumentChangedHandler first runs.
        /// </summary>
        internal ulong mActiveId = 0;
        internal ggGHEventHandler()
        {
            Instance = this;
        }
        /// <summary>
        /// Both Rhino handlers recompute unit scales from the Rhino document, after a property
        /// change and after a file opens.
        /// </summary>
        public void RhinoDocPropChange(object sender, DocumentEventArgs e)
        {
            GGRhino.GGRhino.setScales(e.Document);
        }
        public void RhinoDocOpenEnd(object sender, DocumentOpenEventArgs e)
        {
            GGRhino.GGRhino.setScales(e.Document);
        }
        public void Initialize(GH_Document document)
        {
            mInitialized = true;
        }
        public void OnSolutionStart(Object sender, GH_SolutionEventArgs e)
        {
            // The geometry cache is null while a solution runs and is recreated in OnSolutionEnd.
            GeometryCache = null;
            if (!mInitialized)
                Initialize(e.Document);
            // A solution in a document other than the active one switches the database before
            // anything else.
            ulong id = e.Document.RuntimeID;
            if (id != mActiveId)
            {
                DocumentChangedHandler(e.Document);
            }
            if (!mSolutionEventEnabled)
                return;

            // Grouping is rebuilt only when no staged run is in progress, so the scheduled
            // solutions of a run reuse the same groups.
            if (!mPartSolution)
            {
                bool otherLab = false;
                mImport.Clear();
                mFirst.Clear();
                mSecond.Clear();
                mStaged.Clear();
                mSolvers.Clear();
                List<ggGHComp> analysisComp = new List<ggGHComp>();
                List<ggGHComp> nonSolveComp = new List<ggGHComp>();
                List<ggGHComp> allSolveComp = new List<ggGHComp>();
                foreach (IGH_DocumentObject o in e.Document.Objects)
                {
                    if (o is GH_Component comp && !comp.Locked)
                    {
                        if (o is ggGHComp ggcomp)
                        {
                            // Decompose components are never staged.
                            if (o is ggGHDecomposeComponent)
                                continue;
                            analysisComp.Add(ggcomp);
                            // otherLab marks that staging is needed: an enabled solver, an import
                            // or a first-solve component that is not in the Blank phase sets it.
                            // Enabled solvers in the Blank phase and ggGHStaged components are
                            // still collected on the solver side.
                            if (comp.Phase != GH_SolutionPhase.Blank)
                            {
                                if (o is ggGHSolveBase solve)
                                {
                                    if (solve.IsEnabled())
                                    {
                                        otherLab = true;
                                        allSolveComp.Add(solve);
                                        continue;
                                    }
                                }
                                if (o is ggGHImportModel || o is ggGHFirstSolve)
                                    otherLab = true;
                                else nonSolveComp.Add(ggcomp);
                            }
                            else
                            {
                                if (o is ggGHSolveBase thissolve && thissolve.IsEnabled())
                                    allSolveComp.Add(ggcomp);
                            }
                            if (o is ggGHStaged)
                                allSolveComp.Add(ggcomp);
                        }
                    }
                }
                // Otherwise staging is needed only when solver-side components coexist with other
                // computed analysis components; for example, an enabled solver in the Blank phase
                // plus one computed result component triggers it.
                if (!otherLab)
                {
                    if (allSolveComp.Count > 0 && nonSolveComp.Count > 0)
                        otherLab = true;
                }
                if (otherLab)
                {
                    ggGHSettingsDocObject.EnsureSettings(e.Document);
                    // Each unlocked analysis component is locked into one group, tested in the
                    // order import, first-solve, staged, solver, other, so the current solution
                    // skips it; an import component in the Blank phase is left unlocked and
                    // ungrouped.
                    foreach (GH_Component comp in analysisComp)
                    {
                        if (comp.Locked)
                            continue;
                        if (comp is ggGHImportModel)
                        {
                            if (comp.Phase != GH_SolutionPhase.Blank)
                            {
                                mImport.Add(comp);
                                comp.Locked = true;
                                mPartSolution = true;
                            }
                        }
                        else if (comp is ggGHFirstSolve)
                        {
                            mFirst.Add(comp);
                            comp.Locked = true;
                            mPartSolution = true;
                        }
                        else if (comp is ggGHStaged)
                        {
                            mStaged.Add(comp);
                            comp.Locked = true;
                            mPartSolution = true;
                        }
                        else if (comp is ggGHSolveBase)
                        {
                            mSolvers.Add(comp);
                            comp.Locked = true;
                            mPartSolution = true;
                        }
                        else
                        {
                            mSecond.Add(comp);
                            comp.Locked = true;
                            mPartSolution = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The if-else order here must match ExpireComponents, which expires and clears the first
        /// non-empty group; otherwise the group unlocked here and the group expired there would
        /// differ.
        /// </summary>
        public void OnSolutionEnd(Object sender, GH_SolutionEventArgs e)
        {
            // A fresh geometry cache is available between solutions.
            GeometryCache = new IfcProduct.GeometryCache();
            int timeDelay = 0;
            // With import, first and solver groups filled, a run takes four solutions: the first
            // computes only unlocked objects, then import, first-solve and solvers follow, and the
            // end of the last finds every group empty and clears mPartSolution.
            if (mPartSolution)
            {
                // Import components are unlocked only if still locked; if none were, the group is
                // cleared and ExpireComponents runs at once on the next non-empty group without
                // scheduling a solution.
                if (mImport.Count > 0)
                {
                    bool require = false;
                    foreach (GH_Component comp in mImport.ToList())
                    {
                        if (comp.Locked)
                        {
                            comp.Locked = false;
                            require = true;
                        }
                    }
                    if (require)
                        e.Document.ScheduleSolution(timeDelay, ExpireComponents);
                    else
                    {
                        mImport.Clear();
                        ExpireComponents(e.Document);
                    }
                }
                else if (mFirst.Count > 0)
                {
                    foreach (GH_Component comp in mFirst)
                    {
                        comp.Locked = false;
                    }
                    e.Document.ScheduleSolution(timeDelay, ExpireComponents);
                }
                else if (mSecond.Count > 0)
                {
                    foreach (GH_Component comp in mSecond)
                    {
                        comp.Locked = false;
                    }
                    e.Document.ScheduleSolution(timeDelay, ExpireComponents);
                }
                else if (mStaged.Count > 0)
                {
                    foreach (GH_Component comp in mStaged)
                    {
                        comp.Locked = false;
                    }
                    e.Document.ScheduleSolution(timeDelay, ExpireComponents);
                }
                else if (mSolvers.Count > 0)
                {
                    foreach (GH_Component comp in mSolvers)
                    {
                        comp.Locked = false;
                    }
                    e.Document.ScheduleSolution(timeDelay, ExpireComponents);
                }
                else mPartSolution = false;
            }
        }

        /// <summary>
        /// Callback of the scheduled solution: expires the first non-empty group without starting
        /// another solution, since the scheduled one follows, then clears the group so the next
        /// OnSolutionEnd moves on.
        /// </summary>
        private void ExpireComponents(GH_Document gh)
        {
            if (mImport.Count > 0)
            {
                foreach (GH_Component comp in mImport)
                {
                    comp.ExpireSolution(false);
                }
                mImport.Clear();
            }
            else if (mFirst.Count > 0)
            {
                foreach (GH_Component comp in mFirst)
                {
                    comp.ExpireSolution(false);
                }
                mFirst.Clear();
            }
            else if (mSecond.Count > 0)
            {
                foreach (GH_Component comp in mSecond)
                {
                    comp.ExpireSolution(false);
                }
                mSecond.Clear();
            }
            else if (mStaged.Count > 0)
            {
                foreach (GH_Component comp in mStaged)
                {
                    comp.ExpireSolution(false);
                }
                mStaged.Clear();
            }
            else if (mSolvers.Count > 0)
            {
                foreach (GH_Component comp in mSolvers)
                {
                    comp.ExpireSolution(false);
                }
                mSolvers.Clear();
            }
        }

        /// <summary>
        /// Null documents are ignored; settings are finished before the document is bound.
        /// </summary>
        public void OnDocumentAdded(GH_DocumentServer sender, GH_Document doc)
        {
            if (doc != null)
            {
                ggGHSettingsDocObject.FinishOpeningDoc(doc);
                SetupDocument(doc);
            }
        }
        /// <summary>
        /// Selects the document's database, records it as active and subscribes the solution
        /// handlers. The canvas DocumentChanged handler is attached at most once, on the first
        /// call, and only if a canvas exists then.
        /// </summary>
        internal void SetupDocument(GH_Document doc)
        {
            if (mInitDocChangedRequired)
            {
                GH_Canvas canvas = Instances.ActiveCanvas;
                if (canvas != null)
                    canvas.DocumentChanged += OnDocumentChanged;
                mInitDocChangedRequired = false;
            }
            ulong id = doc.RuntimeID;
            ggGHUtil.changeDatabase(id);
            mActiveId = id;
            doc.SolutionStart += OnSolutionStart;
            doc.SolutionEnd += OnSolutionEnd;
            GH_GGBakeStructure b = GH_GGBakeStructure.mBake;
            if(b!=null)
            {
            }
            // The static bake reference is cleared whenever a document is bound.
            GH_GGBakeStructure.mBake = null;
            // Without the Rhino user interface, unit scales come from the document's settings
            // object unless its units are None.
            if (Rhino.RhinoApp.IsRunningHeadless)
            {
                ggGHSettingsDocObject gso = ggGHSettingsDocObject.FindSettings(doc);
                if (gso != null && gso.DocumentUnits != UnitSystem.None)
                {
                    GGRhino.GGRhino.setScales(gso.DocumentUnits);
                }
            }
        }
        /// <summary>
        /// Clears cached data of the analysis components and closes the database keyed by the
        /// document's runtime id.
        /// </summary>
        public void OnDocumentRemoved(GH_DocumentServer sender, GH_Document doc)
        {
            foreach (IGH_DocumentObject obj in doc.Objects)
            {
                if (obj is ggGHComp ggghc)
                    ggghc.ClearData();
            }
            ulong id = doc.RuntimeID;
            ggGHUtil.closeDatabase(id);
        }
        public void OnDocumentChanged(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e)
        {
            DocumentChangedHandler(e.NewDocument);
        }
        /// <summary>
        /// Null documents and the already active document are ignored; otherwise the database for
        /// the new runtime id is selected.
        /// </summary>
        internal void DocumentChangedHandler(GH_Document newDocument)
        {
            if (newDocument != null)
            {
                string filename = string.IsNullOrEmpty(newDocument.FilePath) ? "" : Path.GetFileName(newDocument.FilePath);
                ulong id = newDocument.RuntimeID;
                if (id == mActiveId)
                    return;
                mActiveId = id;
                ggGHUtil.changeDatabase(id);
            }
        }
    }
}
