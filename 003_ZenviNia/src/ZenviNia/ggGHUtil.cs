/*
 * Static entry points that create, look up, release, bake and export structural analysis model
 * objects, all held in process-wide state. Models is a registry matched by cgw, and ActiveModel is
 * the model that the allocate, release, bake and result methods here act on, so changeDatabase
 * must run before those calls to target a given model. Allocate methods check the license first,
 * convert document-unit input into model units with mScaleFromCAD or mXformFromCAD, take the next
 * free ID from the target collection in ActiveModel.Data and add the new object there. Nodes are
 * found or created through GetOrAdd lookups and given a Reserved count per caller, and the release
 * methods remove an element before handing its node ids to releaseNode. Bake, solve and IFC
 * methods push the model into a Rhino document, a shared RobotApplication created on first use, or
 * an IFC database.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;              // just for Color
using System.Windows.Forms;        // just for error messages in GUI application
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.Models;

using RhinoApp = Rhino.RhinoApp;

namespace ZenviNia
{
    /// <summary>
    /// The class holds no instance state: every field and method is static, so all callers in the
    /// process share the same Models, ActiveModel, RobotApplication and license warning flag.
    /// </summary>
    public class ggGHUtil
    {
        /// <summary>
        /// Collects indices into numbered groups. A point index joins pointGroups only when the
        /// point lies within tolerance of Curve, and the first accepted point after a reset opens a
        /// new group in both pointGroups and elementGroups, which therefore stay index-aligned.
        /// Element indices are then appended to the open group with AddToCurrentGroup.
        /// </summary>
        internal class PointGrouper
        {
            /// <summary>
            /// tolerance is passed as the maximum distance to ClosestPoint, so it is in the same
            /// units as Curve and the tested points.
            /// </summary>
            internal PolylineCurve Curve; private double tolerance; internal PointGrouper(PolylineCurve curve, double tol) { tolerance = tol; Curve = curve; }
            internal List<List<int>> pointGroups = new List<List<int>>(); internal List<List<int>> elementGroups = new List<List<int>>();
            /// <summary>
            /// With currentGroup at -1, the next accepted AddPoint starts a new group instead of
            /// extending the last one; it always returns true.
            /// </summary>
            int currentGroup = -1; internal bool ResetGroup() { currentGroup = -1; return true; }
            /// <summary>
            /// PolylineCurve.ClosestPoint with a maximum distance returns false when no curve point
            /// lies within tolerance, so a far point is rejected and opens no group. Example: after
            /// ResetGroup, AddPoint(4, p) with p near the curve creates group 0 holding 4;
            /// AddPoint(5, q) with q also near adds 5 to group 0; after another ResetGroup the next
            /// hit opens group 1.
            /// </summary>
            internal bool AddPoint(int index, Point3d point) { double t; if (!Curve.ClosestPoint(point, out t, tolerance)) { return false; } if (currentGroup == -1) { this.elementGroups.Add(new List<int>()); currentGroup = this.elementGroups.Count - 1; this.pointGroups.Add(new List<int>()); } this.pointGroups[currentGroup].Add(index); return true; }
            /// <summary>
            /// Needs an open group: before any accepted AddPoint, currentGroup is -1 and the list
            /// index throws ArgumentOutOfRangeException. Duplicate indices are stored as given.
            /// </summary>
            internal bool AddToCurrentGroup(int index) { this.elementGroups[currentGroup].Add(index); return true; }
            /// <summary>
            /// Writes to the Rhino command line: one fixed message when there are no groups,
            /// another when there is exactly one, and for two or more a count followed by one entry
            /// per group.
            /// </summary>
            internal bool WriteReport()
            {
                if (this.elementGroups.Count < 1) { RhinoApp.Write(StringTable.qtp(25371)); return true; }
                if (this.elementGroups.Count == 1) { RhinoApp.Write(StringTable.qtp(25584)); return true; }
                RhinoApp.Write(StringTable.qtp(25500) + this.elementGroups.Count.ToString() + StringTable.qtp(25512));
                // Each group entry is its index, then its point indices, then its element indices,
                // separated by the same table string, with every index followed by a comma and a
                // space.
                for (int i = 0; i < this.elementGroups.Count; i++) { string s = "", t = ""; List<int> l = this.elementGroups[i]; for (int j = 0; j < l.Count; j++) t += l[j] + ", "; l = this.pointGroups[i]; for (int j = 0; j < l.Count; j++) s += l[j] + ", "; string sep = StringTable.qtp(25164); RhinoApp.Write(i + sep + s + sep + t + sep); }
                return true;
            }
        };

        /// <summary>
        /// Only changeDatabase adds entries and only closeDatabase removes them; both look models
        /// up by cgw with a linear search.
        /// </summary>
        internal static List<StructureAnalysisModel> Models = new List<StructureAnalysisModel>();
        /// <summary>
        /// Starts as a model that is not in Models, so work done before the first changeDatabase
        /// goes to an unregistered model.
        /// </summary>
        internal static StructureAnalysisModel ActiveModel = new StructureAnalysisModel();
        /// <summary>
        /// Cleared by ShowLicenseWarning and never set back, so the license dialog is shown at most
        /// once per process; callers test it before calling.
        /// </summary>
        private static bool licenseWarningPending = true;
        #region Licensing
        /// <summary>
        /// Created on first need by BakeFromIFC, bakeVirtual and solve, then reused by every later
        /// call that checks for null.
        /// </summary>
        internal static RobotOM.IRobotApplication RobotApplication = null;
        /// <summary>
        /// Corner-angle limit for the quad split test in allocateFE; it is compared directly with
        /// calcAngleBetweenVectors results.
        /// </summary>
        private static double convexAngleLimit = 2.705260340591211;
        /// <summary>Set True to suppress errors and warnings whilst invalid license</summary>
        public static bool LicenseSuppression { get { return OptionsHolder.ahn.aho.bSuppressLicense; } set { OptionsHolder.ahn.aho.bSuppressLicense = value; } }
        /// <summary>
        /// licenseWarningPending is cleared before suppression is checked, so a suppressed warning
        /// still counts as shown and no later call will display one.
        /// </summary>
        private static void ShowLicenseWarning() { licenseWarningPending = false; string s = "This component requires a valid ggRobot license"; if (!OptionsHolder.ahn.aho.bSuppressLicense) MessageBox.Show(s + PluginIds.ajo + StringTable.qtp(25038), "Licensing", MessageBoxButtons.OK);}
        #endregion
        #region Model Selection
        /// <summary>
        /// Change the model associated with this model.  If the target model has not been previously referenced in the Rhino Document using any ggRobot component, a new model is created
        /// </summary>
        /// <param name="id"></param>
        public static void changeDatabase(ulong id)
        {
            // The first model whose cgw equals id becomes ActiveModel; Models itself is not
            // changed on a match.
            for (int i = 0; i < Models.Count; i++)
                if (Models[i].cgw == id)
                {
                    ActiveModel = Models[i];
                    return;
                }
            // An unknown id gets a fresh model with isBakeInProgress set and cgw = id, registered
            // so a later call with the same id finds it instead of creating another.
            ActiveModel = new StructureAnalysisModel(); ActiveModel.isBakeInProgress = true; ActiveModel.cgw = id;
            Models.Add(ActiveModel);
        }
        /// <summary>
        /// Close the model given the id associated with it.  The document is closed.
        /// </summary>
        /// <param name="id"></param>
        public static void closeDatabase(ulong id)
        {
            // The active Rhino document is read before the search and handed to ClearLayerObjects;
            // when no model has cgw == id nothing happens. ActiveModel is not reassigned here.
            Rhino.RhinoDoc rhinoDoc = Rhino.RhinoDoc.ActiveDoc;
            for (int i = 0; i < Models.Count; i++)
                if (Models[i].cgw == id)
                {
                    // Layer objects are cleared from the document before the model leaves the
                    // registry.
                    Models[i].ClearLayerObjects(rhinoDoc, false);
                    Models.RemoveAt(i);
                    return;
                }
        }
        #endregion
        #region Model consistency
        /// <summary>
        /// Returns quietly only on VALID; otherwise shows the one-time warning if still pending and
        /// throws, so callers stop before touching the model. The message from Validate leads the
        /// exception text.
        /// </summary>
        private static void ValidateLicense()
        {
            string msg = "";
            LicenseManager.VALIDATE u = LicenseManager.Instance.Validate(ref msg);
            if (u == LicenseManager.VALIDATE.VALID) return;
            if (licenseWarningPending) ShowLicenseWarning();
            throw new Exception(msg + ", A ggRobot component failed to initialise" + PluginIds.ajo);
        }
        /// <summary>
        /// Same flow as ValidateLicense but through ValidateWithFallback; TransformNode,
        /// TransformBeam and the geometry overload of allocateSection use it.
        /// </summary>
        private static void ValidateLicenseWithFallback() { string msg = ""; LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateWithFallback(ref msg);
            if (u == LicenseManager.VALIDATE.VALID) return;
            if (licenseWarningPending) ShowLicenseWarning();
            throw new Exception(msg + ", A ggRevitRobot component failed to initialise" + PluginIds.ajo);
        }
        #endregion
        /// <summary>
        /// Returns one plane per requested bar id, in input order. A null lookup gives Plane.Unset
        /// in that slot, so the result always has elements.Count entries that line up with the
        /// input.
        /// </summary>
        public static List<Plane> getOrientations(List<int> elements)
        {
            List<Plane> pls = new List<Plane>(elements.Count);
            for(int i=0; i < elements.Count; i++)
            {
                StructElem se = ActiveModel.Data.Bars[elements[i]];
                Plane tmp = Plane.Unset;
                if (se != null) tmp = se.OrientationPlane();
                pls.Add(tmp);
            }
            return pls; 
        }
        /// <summary>
        /// Create ResultExtract2dPanelPrincipalStress.  Component implementation
        /// </summary>
        /// <param name="panel">FE or panel ID</param>
        /// <param name="resultcase">Case or combination ID</param>
        public static ZenviNia.Structure.Results.ResultExtract2dPanelPrincipalStress createResult2dPanelPrincipalStress(int panel, int resultcase, ZenviNia.Structure.Results.Results2DOption opt)
        {
            // Passes the model that is active at the time of the call to the result constructor;
            // the result methods below follow the same pattern.
            return new ZenviNia.Structure.Results.ResultExtract2dPanelPrincipalStress(panel, resultcase, opt, ActiveModel);
        }
        /// <summary>
        /// Create ResultsExtract2dPrincipalStress.  Component implementation -- this represents a list of Extract2dPanelPrincipalStress
        /// </summary>
        /// <param name="elements">Collection of FEs or panels on which results are sought, this can be null</param>
        /// <param name="resultcase">Case or combination ID</param>
        public static ResultsExtract2dPrincipalStress createResult2dPrincipalStress(List<int> elements, int resultcase, ZenviNia.Structure.Results.Results2DOption opt)
        {
            // elements may be null, as the summary states; the list is passed through unchanged
            // with the current ActiveModel.
            return new ResultsExtract2dPrincipalStress(elements, resultcase, opt, ActiveModel);
        }
        /// <summary>
        /// Create ResultsExtractNodeDisplacement.  Component implementation -- this represents a list of Displacements
        /// </summary>
        /// <param name="elements">Collection of nodes on which results are sought, this can be null</param>
        /// <param name="resultcase">Case or combination ID</param>
        public static ResultsExtractNodeDisplacement createResultNodeDisp(List<int> elements, int resultcase)
        {
            // A thin factory: the node ids and case id go straight to the constructor together
            // with the current ActiveModel.
            return new ResultsExtractNodeDisplacement(elements, resultcase, ActiveModel);
        }
        /// <summary>
        /// Create ResultsExtractNodeReactionF.  Component implementation -- this represents a list of reactions to applied loading
        /// </summary>
        /// <param name="ids">Collection of nodes on which results are sought, this can be null</param>
        /// <param name="resultcase">Case or combination ID</param>
        public static ResultsExtractNodeReactionF createResultNodeReactionF(List<int> ids, int resultcase)
        {
            // Same binding as the other result factories: ids, case and the current ActiveModel
            // are passed unchanged.
            return new ResultsExtractNodeReactionF(ids, resultcase, ActiveModel);
        }
        /// <summary>
        /// Create ResultsExtractSingleNodeReaction.  Component implementation -- this represents a single reactions to applied loading
        /// </summary>
        /// <param name="id">Node on which results are sought</param>
        /// <param name="resultcase">Case or combination ID</param>
        public static ResultsExtractSingleNodeReaction createResultNodeReaction(int id, int resultcase)
        {
            // Single-node variant; only one id is passed, with the case and the current
            // ActiveModel.
            return new ResultsExtractSingleNodeReaction(id, resultcase, ActiveModel);
        }
        /// <summary>
        /// Create ResultsExtractBeamForce @derived
        /// </summary>
        public static ZenviNia.Structure.Results.ResultsExtract1dForce createResultForce1d(List<int> elements, int resultcase, bool Fx, bool Fy, bool Fz, bool Mxx, bool Myy, bool mZZ, ZenviNia.Structure.Results.Results1DOption opt)
        {
            // The six flags select force and moment components and are passed in the order Fx, Fy,
            // Fz, Mxx, Myy, mZZ, followed by the option and the current ActiveModel.
            return new ZenviNia.Structure.Results.ResultsExtract1dForce(elements, resultcase, Fx, Fy, Fz, Mxx, Myy, mZZ, opt, ActiveModel);
        }
        public static ZenviNia.Structure.Results.ResultsExtract1dForces createResultForces1d(List<int> elements, int resultcase, ZenviNia.Structure.Results.Results1DOption opt)
        {
            // Unlike createResultForce1d, no component flags are passed; only elements, case,
            // option and model.
            return new ZenviNia.Structure.Results.ResultsExtract1dForces(elements, resultcase, opt, ActiveModel);
        }
        /// <summary>
        /// Creates Struct decomposition.  Component Implementation
        /// </summary>
        public static List<List<string>> ModelDecompose(List<StructNode> nodes, List<IStructBeam> linElems, List<IStructFiniteElement> finElems, List<StructMaterial> mats, List<StructPropSec> sps, List<Struct2DProp> aps, List<StructList> lists, List<StructLoadCase> tasks, List<StructLoadCaseCombination> combinations)
        {            return ActiveModel.CollectModelLines(nodes, linElems, finElems, mats, sps, aps, lists, tasks, combinations);        }
         /// <summary>
         /// Creates Struct List Elements.  Component Implementation
         /// </summary>
         public static List<StructObj> GetListElements(int id)
         {
             // A null list lookup yields a new empty list rather than null; otherwise dqh supplies
             // the objects.
             List<StructObj> objs = new List<StructObj>(); StructList li = ActiveModel.Data.Lists[id];
             if (li == null) return new List<StructObj>();
             return li.dqh();
         }
        /// <summary>Extract model from new file</summary>
        /// <param name="filePath">Path for file to extract model from</param>
        /// <param name="append">False for new Model.. True for append to existing model</param>
        public static void extractModel(string filePath, bool append, List<StructNode> nodes, List<IStructBeam> linElems, List<IStructFiniteElement> finElems, List<StructMaterial> mats, List<StructPropSec> sps, List<Struct2DProp> aps, List<StructList> lists, List<StructLoadCase> tasks, List<StructLoadCaseCombination> combinations)
        {
            // License first, so nothing is loaded when it fails.
            ValidateLicense();
            // With append false the file goes into a new model that is neither placed in Models
            // nor made active, so the lists passed in are the only place the loaded data reaches
            // the caller.
            StructureAnalysisModel SAM = append ? ActiveModel : new StructureAnalysisModel();
            // Objects loaded from filePath are given STATUS.ACTIVE.
            SAM.LoadRobotModel(StructObj.STATUS.ACTIVE, filePath);
            // CollectModelLines receives the same nine lists the caller passed, in the same order
            // as ModelDecompose uses.
            SAM.CollectModelLines(nodes, linElems, finElems, mats, sps, aps, lists, tasks, combinations);
        }
        /// <summary>
        /// Retrieve a Node from an index. Node will be extracted from active model if does not already exist.
        /// </summary>
        public static StructNode RetrieveNode(int index) { return ActiveModel.Data.RobotNodes[index]; }

        /// <summary>
        /// Converts the model within StructureAnalysisModel to a DatabaseIFC attaches it to the structureAnalysisModel and returns it.
        /// </summary>
        /// <param name="modelView">The model type of the file</param>
        /// <returns>The DatabaseIFC containing the model.</returns>

        public static ZenviNia.Ifc.DatabaseIfc ExportToIFC(ZenviNia.Ifc.ModelView modelView)
        {
            // Uses default ConvertToIfcOptions and returns the database without writing a file.
            ValidateLicense();
            return ActiveModel.ConvertToIfc(modelView, new StructureAnalysisModel.ConvertToIfcOptions());
        }
        /// <summary>
        /// Converts the model within StructureAnalysisModel to IFC, then saves it as an IFC file.
        /// </summary>
        /// <param name="modelView">The model type of the file</param>
        /// <param name="path">The file location</param>
        /// <returns></returns>
        public static bool ExportToIFC(ZenviNia.Ifc.ModelView modelView, string path, StructureAnalysisModel.ConvertToIfcOptions options)
        {
            ValidateLicense();
            // Conversion runs before the path is resolved, so a cancelled save still costs a full
            // conversion.
            var db = ActiveModel.ConvertToIfc(modelView, options);
            // A null or empty path triggers SeekSavePath; if that also yields nothing the method
            // returns false and the converted database is dropped.
            if (string.IsNullOrEmpty(path)) path = ZenviNia.Ifc.UtilityIFC.SeekSavePath();
            if (string.IsNullOrEmpty(path)) return false;
            // The result is WriteFile's own success flag.
            return db.WriteFile(path);
        }
        /// <summary>
        /// Converts the model within StructureAnalysisModel to IFC, then saves it as an IFC file.
        /// </summary>
        /// <param name="modelView">The model type of the file</param>
        /// <param name="sourceFile">The source file from which data is extracted</param>
        /// <param name="outputPath">The file location</param>
        /// <returns></returns>
        public static string ExportToIFC(ZenviNia.Ifc.ModelView modelView, string sourceFile, string outputPath, StructureAnalysisModel.ConvertToIfcOptions options)
        {
            ValidateLicense();
            // Works on a fresh model loaded from sourceFile, so ActiveModel and Models are left
            // untouched.
            StructureAnalysisModel sam = new StructureAnalysisModel();
            List<string> warnings = new List<string>();
            bool valid = sam.LoadRobotModel(StructObj.STATUS.ACTIVE, sourceFile);
            var db = sam.ConvertToIfc(modelView, options);
            // Same path rules as the overload above, but the result is the written path, or an
            // empty string when no path is chosen or WriteFile reports failure.
            if(string.IsNullOrEmpty(outputPath)) outputPath = ZenviNia.Ifc.UtilityIFC.SeekSavePath();
            if (string.IsNullOrEmpty(outputPath)) return "";
            if(db.WriteFile(outputPath)) return outputPath;
            return "";
        }
        /// <summary>
        /// Converts Ifc to StructureAnalysis model
        /// </summary>
        /// <param name="db">The Ifc Database to convert</param>
        /// <param name="append">Append to existing model</param>
        /// <returns>True if conversion successful.</returns>
        public static bool ConvertFromIFC(ZenviNia.Ifc.DatabaseIfc db, bool append, ZenviNia.Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref string log)
        {
            ValidateLicense();
            if (LicenseManager.Instance.Validate(ref log) != LicenseManager.VALIDATE.VALID)
                return false;
            // append reuses ActiveModel; otherwise the IFC data goes into a new model that is
            // neither registered nor returned, so only log and the bool reach the caller.
            StructureAnalysisModel sam = append ? ActiveModel : new StructureAnalysisModel();
            // PointTolerance is set to 0.001 before the IFC data is extracted into the model.
            sam.Data.PointTolerance = 0.001;
            // The pattern match both checks the context type and binds prj. A non-project context
            // sets log and returns false before extraction, but PointTolerance on sam has already
            // been changed, which matters when sam is ActiveModel.
            if (!(db.Context is ZenviNia.Ifc.IfcProject prj)) { log = "Source IFC not IfcProject"; return false; }
            prj.extractStructureAnalysis(sam, options);
            // Title and SubTitle are taken from the project's Name and LongName after extraction.
            sam.modelInformation.Title = prj.Name; sam.modelInformation.SubTitle = prj.LongName;
            return true;
        }
        /// <summary>
        /// Converts Ifc to and bakes to StructureAnalysis model
        /// </summary>
        /// <param name="db">The Ifc Database to convert</param>
        /// <param name="independent">True to bake into a new independent model</param>
        /// <returns>True if bake successful.</returns>
        public static bool BakeFromIFC(ZenviNia.Ifc.DatabaseIfc db, bool independent, string filePath, ZenviNia.Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref string log)
        {
            // Two chances: Validate first, then ValidateCurrentAndLog. Only when both report other
            // than VALID does it return false, and no warning dialog is shown on this path.
            if (LicenseManager.Instance.Validate(ref log) != LicenseManager.VALIDATE.VALID)
                if (LicenseManager.Instance.ValidateCurrentAndLog() != LicenseManager.VALIDATE.VALID)
                    return false;
            string gs = "";
            // independent picks an empty model; otherwise a new model constructed from ActiveModel
            // is used, so ActiveModel itself is not the extraction target.
            StructureAnalysisModel sam = independent ? new StructureAnalysisModel() : new StructureAnalysisModel(ActiveModel);
            sam.Data.PointTolerance = 0.001;
            if (!(db.Context is ZenviNia.Ifc.IfcProject prj)) { log = "Source IFC not IfcProject"; return false; }
            // Imperial output is chosen only when the IFC length unit is a conversion-based unit
            // named foot or inch, compared without case. Example: a unit named FOOT sets
            // SetImperialUnits; an SI metre unit or a missing unit assignment leaves imperial
            // false.
            bool imperial = false;
            ZenviNia.Ifc.IfcUnitAssignment units = db.Context.UnitsInContext;
            if (units != null)
            {
                var lengthSI = units[ZenviNia.Ifc.IfcUnitEnum.LENGTHUNIT];
                var lengthIBU = lengthSI as ZenviNia.Ifc.IfcConversionBasedUnit;
                if (lengthIBU != null && (string.Compare(lengthIBU.Name, "foot", true) == 0 || string.Compare(lengthIBU.Name, "inch", true) == 0))
                    imperial = true;
            }
            prj.extractStructureAnalysis(sam, options);
            sam.modelInformation.Title = prj.Name; sam.modelInformation.SubTitle = prj.LongName;
            // Reuses the shared application when one exists, so repeated bakes talk to one
            // instance.
            if (RobotApplication == null) RobotApplication = new RobotOM.RobotApplicationClass();
            // The project type is fixed to BUILDING for every IFC bake.
            StructureAnalysisModel.BakeOptions bo = new StructureAnalysisModel.BakeOptions() { ProjectType = ProjectType.BUILDING };
            if (imperial)
                bo.SetImperialUnits = imperial;
            // Success means BakeCore returned a non-null object for filePath.
            return sam.BakeCore(true, RobotApplication, filePath, bo) != null;
        }
        /// <summary>
        /// Bake the model as virtual model
        /// </summary>
        /// <param name="options">Bake options</param>
        /// <returns>True if bake successful.</returns>
        public static bool bakeVirtual(StructureAnalysisModel.BakeOptions options)
        {
            ggBasic.printMessage("Need to put in option for SmX.  Need to grab libraries from ggRB and ggSBPD");
            // Every exception in the bake is caught and printed, and the method then returns
            // false.
            try
            {
                bool ok = true;
                if (RobotApplication == null)
                    RobotApplication = new RobotOM.RobotApplicationClass();
                // For SmX
                if (options.UseSMX)
                {
                    // The SMX route first builds a standalone model from ActiveModel and then
                    // imports it into the application; ok is ImportSmx's result.
                    Autodesk.SMX.Core.Model m; m = ActiveModel.BakeStandalone(options.BakeAll, options);
                    ok = ActiveModel.ImportSmx(m, RobotApplication);
                }
                else
                {
                    // Otherwise the model is baked straight into the application, and success is a
                    // non-null result.
                    var model = ActiveModel.BakeWithApplication(options.BakeAll, RobotApplication, options);
                    ok = model != null;
                }
                return ok;
            }
            catch (Exception e) { ggBasic.printMessage("Issue: " + e.Message); }
            return false;
        }
        /// <summary>Deletes the Geometry from Rhino</summary>
        /// <param name="doc">The current Rhino Activedoc</param>
        /// <param name="uuid">The unique identifier of the Rhino object to delete</param>
        public static void deleteRhinoStructureElement(Rhino.RhinoDoc doc, Guid uuid)
        {
            // Deletion is delegated to the model data, which receives both the document and the
            // object id.
            ActiveModel.Data.DeleteRhinoObject(doc, uuid);
        }
        #region Nodes
        /// <summary>
        /// Release the Node
        /// </summary>
        /// <param name="id">The Node id</param>
        public static void releaseNode(int id) { releaseNode(ActiveModel, id); }
        /// <summary>
        /// Release the Node
        /// </summary>
        /// <param name="id">The Node id</param>
        public static void releaseNode(StructureAnalysisModel model, int id)
        {
            // Exceptions are printed rather than thrown, so callers such as releaseElement and
            // releaseFE can loop over node ids without stopping at a failure.
            try
            {
                ROBOTNode no = model.Data.RobotNodes[id];
                // A missing node is skipped; an existing one is handed to RemoveRobotNodeIfUnused,
                // which decides whether it stays.
                if (no != null)
                {
                    model.Data.RemoveRobotNodeIfUnused(no);
                }
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseNode Node " + id.ToString() + " : " + e.Message + " : " + e.StackTrace);
            }
        }

        /// <summary>
        /// Duplicate the Node
        /// </summary>
        /// <param name="node">The Node to duplicate</param>
        /// <returns>The duplicated Node</returns>
        public static IStructNode duplicateNode(IStructNode node)
        {
            // Copies the stored node when the id exists in the model, otherwise copies the passed
            // object; this method does not add the copy to the model.
            ROBOTNode rn = ActiveModel.Data.RobotNodes[node.ID];
            if (rn == null)
                return new ROBOTNode(node);
            return new ROBOTNode(rn);
        }
        /// <summary>
        /// Bake the Point
        /// </summary>
        /// <param name="rhinoDoc">Current Rhino document</param>
        /// <param name="node">The Node to bake</param>
        /// <returns>A Guid for the Node.. The Guid is empty if there was an error</returns>
        public static Guid bakeNode(RhinoDoc rhinoDoc, IStructNode node)
        {
            // aoq's result is kept and written back to aol before returning, with aoz called in
            // between; the node is added to the document between those two steps.
            bool eventsNodesEnabled = GGRhinoUtil.Instance.eventWatcher.aoq();
            GGRhinoUtil.Instance.eventWatcher.aoz();
            // When cpv is false, cpw is called with the document and ActiveModel before anything
            // is drawn.
            bool didb = ZenviNia.Structure.StructureModel.mStructureDisplay.cpv;
            if (!didb)
                ZenviNia.Structure.StructureModel.mStructureDisplay.cpw(rhinoDoc, ActiveModel, true, false);
            ROBOTNode ret = ActiveModel.Data.RobotNodes[node.ID];
            // A node not yet in the model is built from the passed object and added, so baking
            // also registers it.
            if (ret == null)
            {
                ret = new ROBOTNode(node);
                ActiveModel.Data.AddRobotNode(ret);
            }
            // The stored point is overwritten with the passed point before it is added to the
            // document.
            ret.Point = node.Point;
            ret.AddToDocument(rhinoDoc);
            GGRhinoUtil.Instance.eventWatcher.aol = eventsNodesEnabled;            
            return ret.Guid;
        }

        /// <summary>
        /// Retrieve a Node from an index. Node will be extracted from active model if does not already exist.
        /// </summary>
        public static IStructNode Node(int index)
        {
            // Same lookup as RetrieveNode, returned through the interface type.
            return ActiveModel.Data.RobotNodes[index];
        }

        /// <summary>
        /// Release the Support
        /// </summary>
        /// <param name="ids">The Support ids</param>
        public static void releaseConstraint(List<int> ids)
        {
            // The first exception stops the loop, so ids after a failing one are not removed; the
            // failure is printed.
            try
            {
                foreach (int a in ids)
                {
                    int tmp = a;
                    ActiveModel.Data.Joints.Remove(tmp, false);
                }
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed release constraint " + e.Message + ", " + e.StackTrace);
            }
        }
        /// <summary>
        /// Release the Support
        /// </summary>
        /// <param name="id">The Support id</param>
        public static void releaseConstraint(int id)
        {
            try
            {
                // Removal is passed false as its second argument, like the list overload.
                ActiveModel.Data.Joints.Remove(id, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed release constraint " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        /// <summary>
        /// Retrieve a Finite Element from an index. Finite Element will be extracted from active model if does not already exist.
        /// </summary>
        public static IStructFiniteElement FE(int index)
        {
            // Looks up by index in Surfaces; no new element is created here.
            return ActiveModel.Data.Surfaces[index];
        }
        /// <summary>
        /// Allocate a Node in the active model  at point with properties specified in atts and location identifier loID
        /// </summary>
        public static StructNode allocateNode(Point3d pt, StructNodeAttributes atts, int loID, double tol, bool scaleToSI)
        {
            // Forwards with Plane.Unset as local axis and merge 0, so no local plane is ever set
            // through this overload.
            return allocateNode(pt, atts, Plane.Unset, loID, 0, tol, scaleToSI);
        }
        /// <summary>
        /// Allocate a Node in the active model  at point with properties specified in atts and location identifier loID
        /// </summary>
        public static StructNode allocateNode(Point3d pt, StructNodeAttributes atts, Plane localAxis, int loID, int merge, double tol, bool scaleToSI)
        {
            StructureAnalysisModel SAM = ActiveModel;
            
            // An invalid pt leaves pt2 at the origin instead of rejecting the call.
            Point3d pt2 = new Point3d();
            if (pt.IsValid)
                pt2 = new Point3d(pt.X, pt.Y, pt.Z) * (scaleToSI ? ZenviNia.GGRhino.GGRhino.mScaleFromCAD : 1);            
            // Node ids start at loID but never below 1; lo is passed by reference to the lookup.
            int lo = Math.Max(1, loID);
            bool wasNew = false;
            // Tolerance rules: a negative tol passes -1 through; a tol within 1e-6 of zero keeps
            // the 0.0005 default; any other tol is scaled like the point. Example: tol 5 with
            // scaleToSI and mScaleFromCAD 0.001 gives 0.005, while tol 0 gives 0.0005.
            double pointTol = 0.0005;
            if (tol < 0)
                pointTol = -1;
            else if (Math.Abs(tol) > 1e-06) pointTol = tol * (scaleToSI ? ZenviNia.GGRhino.GGRhino.mScaleFromCAD : 1);
            ROBOTNode no = SAM.Data.GetOrAddRobotNodeWithTolerance(pt2, ref lo, pointTol, out wasNew);
            // Reserved is incremented on every call, including when GetOrAddRobotNodeWithTolerance returns an existing node,
            // so each caller holds one reservation.
            no.Reserved++;
            // A null atts keeps the attributes the node already had, which matters when an
            // existing node was returned.
            if (atts != null)
                no.ApplyAttributes(atts);
            // Plane.Unset is not valid, so only a real plane replaces LocalPlane.
            if (localAxis.IsValid)
                no.LocalPlane = localAxis;
            return no;
        }
        /// <summary>
        /// Release the Node
        /// </summary>
        /// <param name="id">The Node id</param>
        public static void releasePoint(int id)
        {
            try
            {
                // A StructNode is only disabled, not removed, and only when no bar ids and no
                // extra ids refer to it; errors are printed, not thrown.
                StructNode node = ActiveModel.Data.StructNodes[id];
                if (node != null && node.BarIds.Count == 0 && node.ExtraIds.Count == 0)
                    ActiveModel.Data.SetStructNodeEnabled(node, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releasePoint Point " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        /// <summary>
        /// Release the Node
        /// </summary>
        /// <param name="node">The Node</param>
        private static void ReleaseUnusedPoint(StructNode node)
        {
            // Same test as releasePoint but on a node object; the error message reports Null when
            // node is null.
            try
            {
                if (node != null && node.BarIds.Count == 0 && node.ExtraIds.Count == 0)
                    ActiveModel.Data.SetStructNodeEnabled(node, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releasePoint Point " + (node == null ? "Null" : node.ID.ToString()) + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        /// <summary>
        /// Duplicate the Point
        /// </summary>
        /// <param name="node">The Node to duplicate</param>
        /// <returns>The duplicated Node</returns>
        public static IStructNode duplicatePoint(IStructNode node)
        {
            // Copies the stored StructNode when the id exists, otherwise the passed node; the copy
            // is not added by this method.
            StructNode point = ActiveModel.Data.StructNodes[node.ID];
            if (point == null)
                return new StructNode(node);
            return new StructNode(point);
        }
        /// <summary>
        /// Bake the Point
        /// </summary>
        /// <param name="rhinoDoc">Current Rhino document</param>
        /// <param name="node">The Node to bake</param>
        /// <returns>A Guid for the Node.. The Guid is empty if there was an error</returns>
        public static Guid bakePoint(RhinoDoc rhinoDoc, IStructNode node)
        {
            // Unlike bakeNode, aoz is not called, and the saved state is restored through aop
            // rather than by assigning aol.
            bool eventsNodesEnabled = GGRhinoUtil.Instance.eventWatcher.aoq();
            StructNode ret = ActiveModel.Data.StructNodes[node.ID];
            // A node not yet in the model is created from the passed object and added before
            // drawing.
            if (ret == null)
            {
                ret = new StructNode(node);
                ActiveModel.Data.AddStructNode(ret);
            }
            ret.Point = node.Point;
            if (!ZenviNia.Structure.StructureModel.mStructureDisplay.cpv)
                ZenviNia.Structure.StructureModel.mStructureDisplay.cpw(rhinoDoc, ActiveModel, true, false);
            ret.AddToDocument(rhinoDoc);

            GGRhinoUtil.Instance.eventWatcher.aop(eventsNodesEnabled);

            return ret.Guid;
        }
        /// <summary>
        /// Allocate a Point in the active model at point with properties specified in atts and location identifier loID
        /// </summary>
        public static IStructNode allocatePoint(Point3d pt, StructNodeAttributes atts, int loID, double tol)
        {
            // An invalid pt gives the origin, which is then transformed like any other point.
            Point3d pt2 = new Point3d();
            if (pt.IsValid)
            {
                double x = pt.X, y = pt.Y, z = pt.Z;
                pt2 = new Point3d(x, y, z);
            }
            // A transform, not a plain scale, moves the point into model units; tol is passed to
            // the lookup as given, with no scaling.
            pt2.Transform(GGRhino.GGRhino.mXformFromCAD);
            int lo = Math.Max(1, loID);
            bool wasNew = false;
            // Unlike allocateNode, no Reserved count is raised for the returned node.
            StructNode no = ActiveModel.Data.GetOrAddStructNodeWithTolerance(pt2, ref lo, tol, out wasNew);
            // atts is applied without a null check.
            no.ApplyAttributes(atts);
            return no;
        }
        #endregion
        #region Elements
        public static RobotBar allocateBeam(StructElem.StructCurveElemAtts atts, int prop, int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, int nodeIDOrient, Point3d ptOrient, double angle)
        {
            // Public entry point; all work is in AllocateBeamCore.
            RobotBar sb = AllocateBeamCore(atts, prop, nodeIDOne, nodeIDTwo, nPt1, nPt2, cl, nodeIDOrient, ptOrient, angle);
            return sb;
        }
        internal static RobotBar AllocateBeamCore(StructElem.StructCurveElemAtts atts, int prop, int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, int nodeIDOrient, Point3d ptOrient, double angle)
        {
            // The license is checked before the bar object exists or any node is reserved.
            ValidateLicense();
            // UL scales the raw input points for the offset comparisons and the orientation point;
            // allocateNode applies its own mScaleFromCAD scaling to the nodes.
            double UL = GGRhino.GGRhino.alx();
            // The bar id is the next free bar index at or above max(1, mLowID).
            RobotBar sb = new RobotBar(ActiveModel.Data.Bars.NextIndex(Math.Max(1, atts.mLowID)), -1, -2, -3);
            sb.Guid = atts.mGlobalID;
            // i1 and id are the start and end node ids and oi the orientation node id; each may be
            // replaced by a node allocated below.
            int i1 = nodeIDOne, id = nodeIDTwo, oi = nodeIDOrient;
            Point3d s = Point3d.Unset;
            int lo = Math.Max(1, atts.mLowID);
            double tol = atts.coincidenceTol;
            // A tolerance in [0, 1e-6) becomes 0.0005 expressed in CAD units, which allocateNode
            // scales back. Example: with mScaleToCAD 1000 and mScaleFromCAD 0.001, tol becomes 0.5
            // and the node lookup uses 0.0005. A negative tol stays negative and reaches the
            // lookup as -1.
            if (tol >= 0 && tol < 1e-06)
                tol = 0.0005 * GGRhino.GGRhino.mScaleToCAD;
            Vector3d v1 = Vector3d.Unset, v2 = Vector3d.Unset;
            ROBOTNode node1 = null, node2 = null;
            // A non-positive id means use the point: a node is found or created near nPt1 with one
            // reservation, and if it sits more than 0.001 from UL * nPt1 the gap becomes the start
            // offset v1. An unset point leaves i1 as passed and no node.
            if (nodeIDOne <= 0)
            {
                if (nPt1 != Point3d.Unset)
                {
                    Point3d pt = UL * nPt1;
                    node1 = (ROBOTNode)allocateNode(nPt1, null, lo, tol, true);
                    i1 = node1.ID;
                    Point3d np = node1.ModelPoint;
                    if (np.DistanceTo(pt) > 0.001)
                        v1 = pt - np;
                }
            }
            else
            {
                // A positive id reuses that node and raises its reservation; a missing node is not
                // reserved and i1 stays as passed.
                node1 = ActiveModel.Data.RobotNodes[i1];
                if (node1 != null)
                    node1.Reserved++;
            }
            // The end node follows the same rules as the start, except its offset threshold is tol
            // rather than 0.001.
            if (nodeIDTwo <= 0)
            {
                if (nPt2 != Point3d.Unset)
                {
                    Point3d pt = UL * nPt2;
                    node2 = (ROBOTNode)allocateNode(nPt2, null, lo, tol, true);
                    id = node2.ID;
                    Point3d np = node2.ModelPoint;
                    if (np.DistanceTo(pt) > tol)
                        v2 = pt - np;
                }
            }
            else
            {
                node2 = ActiveModel.Data.RobotNodes[id];
                if (node2 != null)
                    node2.Reserved++;
            }
            // Non-positive orientation ids are stored as 0.
            if (nodeIDOrient <= 0)
                oi = 0;
            // A centreline curve overrides both ends: its start and end points are allocated as
            // nodes, and offsets are measured against those endpoints scaled by mScaleFromCAD.
            if (cl != null)
            {
                s = cl.PointAtStart;
                node1 = (ROBOTNode)allocateNode(s, null, lo, tol, true);
                i1 = node1.ID;
                Point3d np = node1.ModelPoint;
                s *= GGRhino.GGRhino.mScaleFromCAD;
                if (np.DistanceTo(s) > tol)
                    v1 = s - np;
                s = cl.PointAtEnd;
                node2 = (ROBOTNode)allocateNode(s, null, lo, tol, true);
                id = node2.ID;
                np = node2.ModelPoint;
                s *= GGRhino.GGRhino.mScaleFromCAD;
                if (np.DistanceTo(s) > tol)
                    v2 = s - np;
            }
            // Both ends resolving to the same node would make a zero-length bar, so the
            // reservations just taken are undone and the exception reports the id and its model
            // point.
            if (i1 == id) { StructNode sn = ActiveModel.Data.RobotNodes[i1]; string p = ""; if (sn != null) p = sn.ModelPoint.ToString(); node1.Reserved--;  node2.Reserved--;  throw new Exception("Duplicate Node IDs in allocateBeam --> " + i1.ToString() + " @ " + p); }
            // dwb receives the orientation node id, or 0 when none was given.
            sb.PropID = prop; sb.dwb = oi;
            // Offsets no longer than the model's cgu are ignored. When offset already holds offsets,
            // new ones are added to the existing valid values.
            if (v1.IsValid && v1.Length > ActiveModel.cgu)
                if (v2.IsValid && v2.Length > ActiveModel.cgu)
                {
                    if (sb.offset == null)
                        sb.offset = new Vector3d[] { v1, v2 };
                    else
                    {
                        sb.offset[0] = v1 + (sb.offset[0].IsValid ? sb.offset[0] : Vector3d.Zero);
                        sb.offset[1] = v2 + (sb.offset[1].IsValid ? sb.offset[1] : Vector3d.Zero);
                    }
                }
                else
                {
                    // Only the start offset qualifies here, so the end slot gets Vector3d.Zero.
                    if (sb.offset == null)
                        sb.offset = new Vector3d[] { v1, Vector3d.Zero };
                    else
                        sb.offset[0] = v1 + (sb.offset[0].IsValid ? sb.offset[0] : Vector3d.Zero);
                }
            else if (v2.IsValid && v2.Length > ActiveModel.cgu)
            {
                // Only the end offset qualifies, so the start slot gets Vector3d.Zero.
                if (sb.offset == null)
                    sb.offset = new Vector3d[] { Vector3d.Zero, v2 };
                else
                    sb.offset[1] = v2 + (sb.offset[1].IsValid ? sb.offset[1] : Vector3d.Zero);
            }
            // Node ids are set before AddBar; orientation and attributes are applied after the bar
            // is in the model.
            sb.NodeIndices = new int[] { i1, id };
            ActiveModel.Data.AddBar(sb);
            // A valid orientation point is scaled by UL and used together with the angle;
            // otherwise only the rotation angle is stored.
            if (ptOrient.IsValid)                    
                sb.UpdateOrientation(ptOrient * UL, angle);                    
            else                    
                sb.RotationAngle = angle;
            sb.setAtts(atts);
            return sb;
        }
        /// <summary>
        /// Duplicate the beam
        /// </summary>
        /// <param name="elem">The Beam to duplicate</param>
        /// <returns>The duplicated Beam</returns>
        public static IStructBeam duplicateBeam(IStructBeam elem)
        {
            // Copies the stored bar when the id exists, otherwise builds one from the passed
            // element; the copy is not added by this method.
            RobotBar be = ActiveModel.Data.Bars[elem.ID];
            if (be == null)
                return new RobotBar((IStructElement)elem);
            return new RobotBar(be);
        }

        /// <summary>Transforms the node within a MaterialParameters.  A new node is added to ModeldB.  Returns null if an error occurred.
        /// </summary>    
        public static StructNode TransformNode(IStructNode node, int loNode, Transform xform, double tol)
        {
            // Round trip: the model point goes to CAD units, xform is applied there, and the
            // result returns to model units, so xform is read in document units. Example: if
            // mXformToCAD scales by 1000, a node at x = 2 becomes 2000, a 500 translation moves it
            // to 2500, and back it is 2.5.
            ValidateLicenseWithFallback();
            try
            {
                ROBOTNode no = ActiveModel.Data.RobotNodes[node.ID];
                Point3d pt = no.ModelPoint;
                pt.Transform(GGRhino.GGRhino.mXformToCAD); pt.Transform(xform); pt.Transform(GGRhino.GGRhino.mXformFromCAD);
                // Colour, restraint, support, name and constraint axis are carried over;
                // allocateNode is called with scaleToSI false because pt is already in model
                // units, and it adds one reservation.
                StructNodeAttributes atts = new StructNodeAttributes(no.mColor, no.RestraintData, no.SupportData, no.Name, no.ConstraintAxis, loNode);
                return allocateNode(pt, atts, loNode, tol, false);
            }
            catch (Exception) { }
            // Any exception, including an id that is not in RobotNodes, ends in a null result.
            return null;
        }
        /// <summary>Transforms the node within a MaterialParameters.  A new node is added to ModeldB.  Returns null if an error occurred.
        /// </summary>    
        public static IStructBeam TransformBeam(int id, int loId, int loNode, int group, Transform xform, double tol)
        {
            ValidateLicenseWithFallback();
            try
            {
                RobotBar be = ActiveModel.Data.Bars[id];
                if (be == null) return null;
                // The copy keeps the source's data; it gets the next free id from loId and, when
                // group is positive, a new group.
                RobotBar newbe = new RobotBar(be);
                newbe.ID = ActiveModel.Data.Bars.NextIndex(loId);
                if (group > 0) newbe.nGroup = group;
                ROBOTNode node;
                // Each end node is transformed into a node via TransformNode; a missing end node
                // returns null before the bar is added.
                node = ActiveModel.Data.RobotNodes[newbe.NodeIndices[0]];
                if(node == null)
                    return null;
                newbe.NodeIndices[0] = TransformNode(node, loNode, xform, tol).ID;
                node = ActiveModel.Data.RobotNodes[newbe.NodeIndices[1]];
                if (node == null)
                    return null;
                newbe.NodeIndices[1] = TransformNode(node, loNode, xform, tol).ID;
                // The bar is added once both new end ids are set; the orientation node, when there
                // is one, is transformed after that.
                ActiveModel.Data.AddBar(newbe);
                if (newbe.dwb > 0)
                {
                    node = ActiveModel.Data.RobotNodes[newbe.dwb];
                    newbe.dwb = TransformNode(node, loNode, xform, tol).ID;
                }
                else
                {
                    // Without an orientation node, the orientation is carried across by
                    // transforming the old frame's Z axis as a vector.
                    Plane frm = be.OrientationPlane();
                    Vector3d v = frm.ZAxis;
                    v.Transform(xform);
                    newbe.SetOrientationVector(v, 0);
                }
                return newbe;
            }
            catch (Exception) { }
            // Exceptions from any step, including a null result from TransformNode, end in null.
            return null;
        }

        /// <summary>
        /// Bake the beam
        /// </summary>
        /// <param name="rhinoDoc">Current Rhino document</param>
        /// <param name="elem">The Beam to bake</param>
        /// <returns>A Guid for the Element.. The Guid is empty if there was an error</returns>
        public static Guid bakeElement(RhinoDoc rhinoDoc, IStructElement elem)
        {
            // Same event watcher save and restore as bakeNode, wrapped around the whole bake.
            bool eventsNodesEnabled = GGRhinoUtil.Instance.eventWatcher.aoq();
            GGRhinoUtil.Instance.eventWatcher.aoz();
            RobotBar ret = ActiveModel.Data.Bars[elem.ID];
            // A bar not yet in the model is created from the passed element and added.
            if (ret == null)
            {
                ret = new RobotBar(elem);
                ActiveModel.Data.AddBar(ret);
            }
            if (!ZenviNia.Structure.StructureModel.mStructureDisplay.cpv)
                ZenviNia.Structure.StructureModel.mStructureDisplay.cpw(rhinoDoc, ActiveModel, true, false);
            // Each end node is baked only when its IsSynced flag is false.
            ROBOTNode n = ActiveModel.Data.RobotNodes[ret.NodeIndices[0]];
            if (n != null && !n.IsSynced)
                bakeNode(rhinoDoc, n);
            n = ActiveModel.Data.RobotNodes[ret.NodeIndices[1]];
            if (n != null && !n.IsSynced)
                bakeNode(rhinoDoc, n);
            // The bar is drawn on the layer taken from cpp.
            ret.DrawObject(rhinoDoc, ZenviNia.Structure.StructureModel.mStructureDisplay.cpp.LayerIndex);
            // In 3D mode, a section that exists but is not a RobotSect is converted to one and
            // added to Sections before DrawElement runs.
            if (ZenviNia.Structure.StructureModel.Settings.optDraw3D)
            {
                if (ActiveModel.Data.Sections[ret.PropID] != null && !(ActiveModel.Data.Sections[ret.PropID] is RobotSect))
                {
                    RobotSect sec = new RobotSect((StructPropSec)ActiveModel.Data.Sections[ret.PropID]);
                    ActiveModel.Data.Sections.Add(sec);
                }
                ret.DrawElement(rhinoDoc);
            }
            GGRhinoUtil.Instance.eventWatcher.aol = eventsNodesEnabled;
            return ret.Guid;
        }
        /// <summary>
        /// Release the beam
        /// </summary>
        /// <param name="id">The Beam id</param>
        public static void releaseElement(int id)
        {
            try
            {
                RobotBar be = ActiveModel.Data.Bars[id];
                // Node ids are captured before RemoveBar so they can be released once the bar no
                // longer refers to them; a missing bar leaves the list empty and no node is
                // released.
                List<int> nodes = new List<int>();
                if (be != null)
                {
                    nodes.AddRange(be.NodeIndices);
                    ActiveModel.Data.RemoveBar(be, false);
                }
                foreach (int i in nodes)
                    releaseNode(i);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseElement Element " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }

        /// <summary>
        /// Allocate a line between two nodes or points
        /// </summary>
        /// <returns>The line, or null if there was an error</returns>
        public static IStructLine allocateLine(int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, LineAttributes atts)
        {
            // License is checked outside the try, so a license failure throws while other errors
            // return null.
            ValidateLicense();
            try
            {
                double UL = GGRhino.GGRhino.alx();
                // oi stays 0 throughout, so the checks below reject a line whose two ends are the
                // same node or whose end id is still 0.
                int i1 = nodeIDOne, id = nodeIDTwo, oi = 0;
                Point3d pt = Point3d.Unset;
                // New nodes start at the next free node index from mLoNodeID.
                int lo = ActiveModel.Data.RobotNodes.NextIndex(atts.mLoNodeID);
                double tol = ZenviNia.Structure.StructureModel.Settings.pointTol;
                Vector3d v1 = Vector3d.Unset, v2 = Vector3d.Unset;
                StructLine.LINETYPE type = StructLine.LINETYPE.LINE;
                bool b = false;
                // Points are scaled by UL before GetOrAddRobotNodeIndexed, which takes no
                // tolerance argument; each found or created node gets one reservation.
                if (nodeIDOne <= 0 && nPt1 != Point3d.Unset)
                {
                    Point3d pt2 = new Point3d(nPt1.X * UL, nPt1.Y * UL, nPt1.Z * UL);                    
                    ROBOTNode node = ActiveModel.Data.GetOrAddRobotNodeIndexed(pt2, ref lo, out b);
                    i1 = node.ID;                    
                    node.Reserved++;
                }
                if (nodeIDTwo <= 0 && nPt2 != Point3d.Unset)
                {
                    Point3d pt2 = new Point3d(nPt2.X * UL, nPt2.Y * UL, nPt2.Z * UL);                    
                    ROBOTNode node = ActiveModel.Data.GetOrAddRobotNodeIndexed(pt2, ref lo, out b);
                    id = node.ID;                    
                    node.Reserved++;
                }
                // A curve overrides both ends. It is duplicated before being moved into model
                // units, so the caller's curve is left unchanged.
                if (cl != null)
                {
                    Curve c = cl.DuplicateCurve();
                    c.Transform(GGRhino.GGRhino.mXformFromCAD);
                    PolylineCurve pc = c as PolylineCurve;
                    ROBOTNode node = ActiveModel.Data.GetOrAddRobotNodeIndexed(c.PointAtStart, ref lo, out b);
                    i1 = node.ID;                    
                    node.Reserved++;
                    node = ActiveModel.Data.GetOrAddRobotNodeIndexed(c.PointAtEnd, ref lo, out b);
                    id = node.ID;                    
                    node.Reserved++;
                }
                if (i1 == id && oi == 0) return null;
                if (oi == i1 || oi == id) return null;
                StructNode s1 = ActiveModel.Data.RobotNodes[i1];
                // An existing line between the two nodes is returned instead of a new one, with
                // the reservations taken above kept.
                StructLine st = s1.FindLine(id);
                if (st != null)
                    return st;
                // The new line takes the next free line index from max(1, mLoID).
                lo = ActiveModel.Data.Lines.NextIndex(Math.Max(1, atts.mLoID));
                st = new StructLine(lo);
                st.Indices = new int[] { i1, id };
                ActiveModel.Data.AddLine(st);
                return st;
            }
            catch (Exception e)
            {
                // Exceptions are printed and the method returns null.
                ggBasic.printMessage(e.Message);
            }
            return null;
        }
        /// <summary>
        /// Duplicate the Line
        /// </summary>
        /// <param name="line">The Line to duplicate</param>
        /// <returns>The duplicated Line</returns>
        public static IStructLine duplicateLine(IStructLine line)
        {
            StructLine point = ActiveModel.Data.Lines[line.ID];
            if (point == null)
                return new StructLine(line);
            return new StructLine(point);
        }
        /// <summary>
        /// Bake the Line
        /// </summary>
        /// <param name="rhinoDoc">Current Rhino document</param>
        /// <param name="elem">The line to bake</param>
        /// <returns>A Guid for the Element.. The Guid is empty if there was an error</returns>
        public static Guid bakeLine(RhinoDoc rhinoDoc, IStructLine elem)
        {
            bool eventsNodesEnabled = GGRhinoUtil.Instance.eventWatcher.aoq();
            // A line not yet in the model is created from the passed one and added.
            StructLine ret = ActiveModel.Data.Lines[elem.ID];
            if (ret == null)
            {
                ret = new StructLine(elem);
                ActiveModel.Data.AddLine(ret);
            }
            if (!ZenviNia.Structure.StructureModel.mStructureDisplay.cpv)
                ZenviNia.Structure.StructureModel.mStructureDisplay.cpw(rhinoDoc, ActiveModel, true, false);
            // ceh is called on the line before its nodes are baked; both nodes are baked every
            // time, whatever their sync state.
            ret.ceh(rhinoDoc);
            ROBOTNode n = ActiveModel.Data.RobotNodes[ret.Indices[0]];
            if (n != null)
                bakeNode(rhinoDoc, n);            
            n = ActiveModel.Data.RobotNodes[ret.Indices[1]];
            if (n != null)
                bakeNode(rhinoDoc, n);
            GGRhinoUtil.Instance.eventWatcher.aol = eventsNodesEnabled;
            return ret.Guid;
        }
        /// <summary>
        /// Release the Curve
        /// </summary>
        /// <param name="id">The Curve id</param>
        public static void releaseCurve(int id)
        {
            try
            {
                // Any failure in RemoveLine is printed, not thrown.
                ActiveModel.Data.RemoveLine(id);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseCurve Curve " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        #endregion
        #region Storey
        /// <summary>
        /// Allocate a BuildingStory to the model
        /// </summary>
        /// <param name="name">The BuildingStory name</param>
        /// <param name="elevation">The Storey elevation</param>
        /// <returns>The BuildingStorey object</returns>
        public static BuildingStory allocateStorey(string name, double elevation)
        {
            // Uses ValidateAndLog; on failure the one-time warning is shown and an exception
            // thrown before any storey is made.
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // Storey ids are the next free index from 1.
            int z = ActiveModel.Data.Stories.NextIndex(1);
            BuildingStory bsty=new BuildingStory(z, name, elevation);
            ActiveModel.Data.Stories.Add(bsty);
            return bsty;
        }
        /// <summary>
        /// Release the BuildingStory
        /// </summary>
        /// <param name="id">The BuildingStory id</param>
        public static void releaseStorey(int id)
        {
            try
            {
                // Removal here passes true, like the panel, solid, design group and revolve
                // releases.
                ActiveModel.Data.Stories.Remove(id, true);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseStorey Storey " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        #endregion
        #region FEs
        /// <summary>
        /// Bake the finite element
        /// </summary>
        /// <param name="rhinoDoc">Current Rhino document</param>
        /// <param name="elem">The finite element to bake</param>
        /// <returns>A Guid for the Element.. The Guid is empty if there was an error</returns>
        public static Guid bakeFE(RhinoDoc rhinoDoc, IStructFiniteElement elem)
        {
            bool eventsNodesEnabled = GGRhinoUtil.Instance.eventWatcher.aoq();
            // An element not yet in Surfaces is created from the passed one and added.
            SurfaceElement ret = ActiveModel.Data.Surfaces[elem.ID];
            if (ret == null)
            {
                ret = new SurfaceElement(elem);
                ActiveModel.Data.AddSurface(ret);
            }
            if (!ZenviNia.Structure.StructureModel.mStructureDisplay.cpv)
                ZenviNia.Structure.StructureModel.mStructureDisplay.cpw(rhinoDoc, ActiveModel, true, false);
            ret.DrawObject(rhinoDoc, ZenviNia.Structure.StructureModel.mStructureDisplay.cpp.LayerIndex);
            // Every node of the element is baked; GetUpperBound(0) keeps the loop inclusive of the
            // last index.
            for (int i = 0; i <= ret.NodeIndices.GetUpperBound(0); i++)
            {
                ROBOTNode node = ActiveModel.Data.RobotNodes[ret.NodeIndices[i]];
                if (node != null)
                    bakeNode(rhinoDoc, node);
            }
            // The extruded view is drawn only when optExtrude2d is set.
            if (ZenviNia.Structure.StructureModel.Settings.optExtrude2d)
                ret.DrawElement(rhinoDoc);
            GGRhinoUtil.Instance.eventWatcher.aol = eventsNodesEnabled;
            return ret.Guid;
        }
        public static List<IStructFiniteElement> MeshGenFE(string prop, Mesh mesh, double tol, out List<StructNode> nodes, bool triangulate)
        {
            Mesh reshapedFaces = new Mesh();
            // The property is found or created by name through establishByName.
            Struct2DProp prop2d = ActiveModel.Data.Profiles.establishByName(prop);
            // Default attributes carry tol as the coincidence tolerance; no orientations or angles
            // are passed, and the reshaped-face mesh is discarded.
            StructElem.StructFiniteElemAtts atts = new StructElem.StructFiniteElemAtts(1, "", 1, Color.Empty, false, 1, (StructElementRelease[])null, (Vector3d[])null, tol, 0);

            return MeshGenFE(new List<int>() { prop2d.ID }, mesh, atts, out nodes, triangulate, null, null, null, out reshapedFaces);
        }
        public static List<IStructFiniteElement> MeshGenFE(List<int> propIDs, Mesh mesh, StructElem.StructFiniteElemAtts atts, out List<StructNode> nodes, bool triangulate, List<Vector3d> orientations, List<double> rotAngles, IStructNode orientNode, out Mesh reshapedFaces)
        {
            // Inline license check with the same one-time warning and exception as
            // ValidateLicense.
            string msg = "";
            LicenseManager.VALIDATE u = LicenseManager.Instance.Validate(ref msg);
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception(msg + ", An input component failed to initialise" + PluginIds.ajo); }
            // Outputs are set before the property check so the out parameters are always assigned;
            // a null or empty propIDs returns null with an empty node list.
            reshapedFaces = new Mesh();
            nodes = new List<StructNode>();
            if (propIDs == null || propIDs.Count == 0)
                return null;
            // Missing angle or orientation lists become empty lists, so every face then falls back
            // to angle 0 and Vector3d.Unset.
            List<double> rotAngle = new List<double>();
            if (rotAngles != null)
                rotAngle = rotAngles;
            List<Vector3d> orient = new List<Vector3d>();
            if (orientations != null)
                orient = orientations;
            int lowNode = Math.Max(1, atts.mLowNodeID);
            int l = mesh.Vertices.Count;
            int prop = propIDs[0];
            // meshPts maps each mesh vertex index to the id of the model node it became.
            int[] meshPts = new int[l];
            List<IStructFiniteElement> ret = new List<IStructFiniteElement>(mesh.Faces.Count);
            bool wasNew = false;
            // Mesh coordinates are in document units, so both the points and the coincidence
            // tolerance are scaled into model units. Example: mScaleFromCAD 0.001 and mCoincTol 1
            // gives a tolerance of 0.001.
            double scale = ZenviNia.GGRhino.GGRhino.mScaleFromCAD;
            double coinctol = atts.mCoincTol * scale;

            for (int i = 0; i < l; i++)
            {
                Point3f p = mesh.Vertices[i];
                // Vertices within coinctol share one node, so coincident mesh vertices map to the
                // same id; each vertex adds one reservation, so a shared node is reserved once per
                // vertex.
                ROBOTNode tmp = ActiveModel.Data.GetOrAddRobotNodeWithTolerance(new Point3d(p.X * scale, p.Y * scale, p.Z * scale), ref lowNode, coinctol, out wasNew);
                tmp.Reserved++;
                nodes.Add(tmp);
                meshPts[i] = tmp.ID;
            }
            l = mesh.Faces.Count;
            Vector3d vOrient = Vector3d.Unset;
            for (int i = 0; i < l; i++)
            {
                // prop keeps its last assigned value, so a short propIDs list applies its last id
                // to the remaining faces. Example: propIDs [7, 9] on four faces gives 7, 9, 9, 9.
                if (i < propIDs.Count)
                    prop = propIDs[i];
                // atts is the caller's object and is changed per face, so its mAngle holds the
                // last face's value after the call.
                atts.mAngle = i < rotAngle.Count ? rotAngle[i] : 0;
                if (i < orient.Count) vOrient = orient[i];
                else vOrient = Vector3d.Unset;

                MeshFace face = mesh.Faces.GetFace(i);
                // For a triangular face RhinoCommon stores D equal to C, so allocateFE receives
                // the third node twice and takes its triangle branch.
                int n1 = face.A, n2 = face.B, n3 = face.C, n4 = face.D;
                IStructFiniteElement fe = null;

                // allocateFE's result is added even when null (a rejected degenerate face), so the
                // returned list can hold nulls that callers must skip.
                ret.Add(allocateFE(prop, meshPts[n1], meshPts[n2], meshPts[n3], meshPts[n4], Point3d.Unset, Point3d.Unset, Point3d.Unset, Point3d.Unset, orientNode, vOrient, 0, ref fe, atts, triangulate));
                // fe is set only when allocateFE split a quad; the second triangle is added right
                // after the first, so the list can be longer than the face count.
                if (fe != null)
                {
                    ret.Add(fe);
                    Point3f p = mesh.Vertices[n1];
                    Point3f p2 = mesh.Vertices[n2];
                    Point3f p3 = mesh.Vertices[n3];
                    Point3f p4 = mesh.Vertices[n4];
                    // Each split face is recorded in reshapedFaces: its four vertices, in document
                    // units, are pulled 10% toward their average and coloured red. Example: a
                    // vertex 10 units from the average ends 9 units from it.
                    Point3f c = new Point3f((p.X + p2.X + p3.X + p4.X) / 4, (p.Y + p2.Y + p3.Y + p4.Y) / 4, (p.Z + p2.Z + p3.Z + p4.Z) / 4);
                    Transform xf = Transform.Scale((Point3d)c, 0.90);
                    Point3d p5 = new Point3d(p.X, p.Y, p.Z);
                    Point3d p6 = new Point3d(p2.X, p2.Y, p2.Z);
                    Point3d p7 = new Point3d(p3.X, p3.Y, p3.Z);
                    Point3d p8 = new Point3d(p4.X, p4.Y, p4.Z);
                    p5.Transform(xf); p6.Transform(xf); p7.Transform(xf); p8.Transform(xf);
                    Color cl = Color.Red;
                    int l2 = reshapedFaces.Vertices.Count;
                    reshapedFaces.Vertices.Add(p5); reshapedFaces.Vertices.Add(p6); reshapedFaces.Vertices.Add(p7); reshapedFaces.Vertices.Add(p8);
                    reshapedFaces.VertexColors.Add(cl); reshapedFaces.VertexColors.Add(cl); reshapedFaces.VertexColors.Add(cl); reshapedFaces.VertexColors.Add(cl);
                    reshapedFaces.Faces.AddFace(l2,l2+1,l2+2,l2+3);  
                }
            }
            // With no split faces, reshapedFaces comes back null rather than as an empty mesh.
            if(reshapedFaces.Vertices.Count == 0)
                reshapedFaces = null;
            return ret;
        }

        public static List<IStructFiniteElement> MeshFacetedBrep(int propID, Brep facetedBrep, StructElem.StructFiniteElemAtts atts, List<Point3d> points, double edgeLength, out List<StructNode> nodes, bool allowNewVertex)
        {
            // Inline license check; failure shows the one-time warning and throws with Validate's
            // message.
            string msg = "";
            LicenseManager.VALIDATE u = LicenseManager.Instance.Validate(ref msg);
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception(msg + ", An input component failed to initialise" + PluginIds.ajo); }
            // Tolerances default to 0.00001 and one degree, replaced by the active document's
            // absolute and angle tolerances when a document is open.
            double relTol = .00001;
            double edgeAngle = Math.PI / 180.0;
            var rhinoDoc = Rhino.RhinoDoc.ActiveDoc;
            if (null != rhinoDoc)
            {
                relTol = rhinoDoc.ModelAbsoluteTolerance;
                edgeAngle = rhinoDoc.ModelAngleToleranceRadians;
            }
            // bir meshes the brep using points and edgeLength, with edgeLength / 10 and the angle
            // tolerance in the options; a null mesh throws with bir's message.
            Mesh m = MeshBrepConverter.bir(facetedBrep, points, edgeLength, new MeshBrepConverter.MeshOptions(relTol) { bjb = edgeLength/10, bjc = edgeAngle, bjd = allowNewVertex, bja = true }, ref msg);
            if (null == m)
                throw new Exception(msg);
            Mesh rfm = new Mesh();
            // No orientations, angles or triangulation are passed, and the reshaped-face mesh is
            // not returned.
            var results = MeshGenFE(new List<int>() { propID }, m, atts, 
                out nodes, false, new List<Vector3d>(), new List<double>(), null, out rfm);
            return results;
        }

        /// <summary>Allows for the 
        /// [pt1][pt2][][] ={pt}  ={n1}[][][]
        /// [pt1][pt2][pt3][] ={pt} ={n1} ={n2}[][]
        /// [pt1][pt2][pt3][pt4] =={[n1][n2][n3][n4]}.
        /// ordering of points in general is arbitary but secondary nodes will need to come last.
        /// pt1, pt2, pt3, pt4 and orientNode is checked that they do not exist already as nodes.  The final nodes are distinct.  The applied decomposition relies on this so a FE with nodes [n1][n2][n3][n1]
        /// will never exist.
        /// As a result quads can degenerate to triangles and tris to points and so on.
        /// EITHER the nodes OR the additional points may be supplied.
        /// </summary>
        public static IStructFiniteElement allocateFE(int propID, int nodeIDOne, int nodeIDTwo, int nodeIDThree, int nodeIDFour, Point3d pt1, Point3d pt2, Point3d pt3, Point3d pt4, IStructNode orientNode, Vector3d direction, double orientAngle, ref IStructFiniteElement triAdditional, StructElem.StructFiniteElemAtts atts, bool triangulate)
        {
            // The license check is outside the try, so it throws while every later error returns
            // null.
            ValidateLicense();
            try
            {
                int i1 = nodeIDOne, i2 = nodeIDTwo, i3 = nodeIDThree;
                double sf = ZenviNia.GGRhino.GGRhino.mScaleFromCAD;
                int i4 = nodeIDFour; int lowNode = atts.mLowNodeID;
                int lowElem = atts.mLowID; double tol = StructureModel.Settings.pointTol;
                // shared stays true only while every positive node id given is found in the model;
                // it decides below whether a quad may be split.
                bool shared = true;
                bool wasNew = false;
                SurfaceElement p2 = null;
                // For each corner, a non-positive id with a set point finds or creates a node at
                // the point scaled into model units and reserves it; a positive id is looked up
                // and its model point used, so corner positions end in model units for the
                // geometry tests.
                if (i1 <= 0)
                {
                    if (pt1 != Point3d.Unset)
                    {
                        Point3d pt = new Point3d(pt1.X * sf, pt1.Y * sf, pt1.Z * sf);
                        ROBOTNode node = ActiveModel.Data.GetOrAddRobotNodeIndexed(pt, ref lowNode, out wasNew);
                        i1 = node.ID; node.Reserved++;
                        pt1 = node.ModelPoint;
                    }
                }
                else
                {
                    ROBOTNode node = ActiveModel.Data.RobotNodes[i1];
                    if (node != null)
                        pt1 = node.ModelPoint;
                    else shared = false;
                }
                if (i2 <= 0)
                {
                    if (pt2 != Point3d.Unset)
                    {
                        Point3d pt = new Point3d(pt2.X * sf, pt2.Y * sf, pt2.Z * sf);
                        ROBOTNode node = ActiveModel.Data.GetOrAddRobotNodeIndexed(pt, ref lowNode, out wasNew);
                        i2 = node.ID; node.Reserved++;
                        pt2 = node.ModelPoint;
                    }
                }
                else
                {
                    ROBOTNode node = ActiveModel.Data.RobotNodes[i2];
                    if (node != null)
                        pt2 = node.ModelPoint;
                    else shared = false;
                }
                if (i3 <= 0)
                {
                    if (pt3 != Point3d.Unset)
                    {
                        Point3d pt = new Point3d(pt3.X * sf, pt3.Y * sf, pt3.Z * sf);
                        ROBOTNode node = ActiveModel.Data.GetOrAddRobotNodeIndexed(pt, ref lowNode, out wasNew);
                        i3 = node.ID; node.Reserved++;
                        pt3 = node.ModelPoint;
                    }
                }
                else
                {
                    ROBOTNode node = ActiveModel.Data.RobotNodes[i3];
                    if (node != null)
                        pt3 = node.ModelPoint;
                    else shared = false;
                }
                if (i4 <= 0 && i4 != i1 && i4 != i3)
                {
                    if (pt4 != Point3d.Unset)
                    {
                        Point3d pt = new Point3d(pt4.X * sf, pt4.Y * sf, pt4.Z * sf);
                        ROBOTNode node = ActiveModel.Data.GetOrAddRobotNodeIndexed(pt, ref lowNode, out wasNew);
                        i4 = node.ID; node.Reserved++;
                        pt4 = node.ModelPoint;
                    }
                }
                else
                {
                    ROBOTNode node = ActiveModel.Data.RobotNodes[i4];
                    if (node != null)
                        pt4 = node.ModelPoint;
                    else shared = false;
                }

                p2 = null;
                // Triangle branch: no fourth node, or a fourth node equal to the third or the
                // first. Any two equal ids among the first three return null, so a degenerate
                // triangle is never added.
                if (i4 <= 0 || i3 == i4 || i1 == i4)
                {
                    if (i1 == i2 || i1 == i3 || i2 == i3) return null;
                    ActiveModel.Data.AddSurface(p2 = new SurfaceElement(ActiveModel.Data.Surfaces.NextIndex(lowElem), propID, new int[] { i1, i2, i3 }));
                    // Orientation precedence is the same in every branch: an orientation node
                    // wins, then a valid direction vector, then the bare angle.
                    if (orientNode != null)
                    {
                        p2.dwb = orientNode.ID;
                        p2.RotationAngle = orientAngle;
                    }
                    else if (direction.IsValid)
                        p2.SetOrientationVector(direction, orientAngle);
                    else 
                        p2.RotationAngle = orientAngle;
                    p2.nGroup = atts.mGroup; p2.crp = atts.mDummy;
                } else if (!triangulate)
                {
                    // A quad is kept whole when triangulate is false.
                    int i = ActiveModel.Data.Surfaces.NextIndex(lowElem);
                    ActiveModel.Data.AddSurface(p2 = new SurfaceElement(i, propID, new int[] { i1, i2, i3, i4 }));
                    if (orientNode != null)
                    {
                        p2.dwb = orientNode.ID;
                        p2.RotationAngle = orientAngle;
                    }
                    else if (direction.IsValid)
                        p2.SetOrientationVector(direction, orientAngle);
                    else 
                        p2.RotationAngle = orientAngle;
                    p2.nGroup = atts.mGroup; p2.crp = atts.mDummy;
                }
                else
                {
                    int iNew = ActiveModel.Data.Surfaces.NextIndex(lowElem);
                    // If any given node id was missing, corner positions are incomplete, so the
                    // quad is added whole and returned at once with its orientation set.
                    if (!shared)
                    {
                        ActiveModel.Data.AddSurface(p2 = new SurfaceElement(iNew, propID, new int[] { i1, i2, i3, i4 }));
                        if (orientNode != null)
                        {
                            p2.dwb = orientNode.ID;
                            p2.RotationAngle = orientAngle;
                        }
                        else if (direction.IsValid)
                            p2.SetOrientationVector(direction, orientAngle);
                        else 
                            p2.RotationAngle = orientAngle;
                        p2.nGroup = atts.mGroup; p2.crp = atts.mDummy;
                        return p2;
                    }
                    else
                    {
                        // dl1 ends as the longest of the four edges and is used to normalise the
                        // out-of-plane distance below.
                        double dl1 = pt1.DistanceTo(pt2), minDist = dl1, dl2 = pt2.DistanceTo(pt3);
                        if (dl2 > dl1) dl1 = dl2; else if (dl2 < minDist) minDist = dl2;
                        dl2 = pt3.DistanceTo(pt4);
                        if (dl2 > dl1) dl1 = dl2; else if (dl2 < minDist) minDist = dl2;
                        dl2 = pt4.DistanceTo(pt1);
                        if (dl2 > dl1) dl1 = dl2; else if (dl2 < minDist) minDist = dl2;

                        // The plane through the first three corners and pt4's closest point on it
                        // give the out-of-plane distance used for flatness.
                        Plane plane = new Plane(pt1, pt2, pt3);
                        Vector3d plV = plane.ZAxis;
                        Point3d pt = plane.ClosestPoint(pt4);
                        // Corner angles are tested in order 1, 2, 3, 4. convex becomes true as
                        // soon as a corner's angle reaches convexAngleLimit (corner four must
                        // exceed it) and stays false only when every corner is below.
                        double a = ZenviNia.Geometry.BasicOpenNurbs.calcAngleBetweenVectors(pt2 - pt1, pt4 - pt1);
                        bool convex = false;
                        if (a < convexAngleLimit)
                        {
                            a = ZenviNia.Geometry.BasicOpenNurbs.calcAngleBetweenVectors(pt3 - pt2, pt1 - pt2);
                            if (a < convexAngleLimit)
                            {
                                a = ZenviNia.Geometry.BasicOpenNurbs.calcAngleBetweenVectors(pt4 - pt3, pt2 - pt3);
                                if (a < convexAngleLimit)
                                {
                                    if (convexAngleLimit < ZenviNia.Geometry.BasicOpenNurbs.calcAngleBetweenVectors(pt1 - pt4, pt3 - pt4))
                                        convex = true;
                                }
                                else convex = true;
                            }
                            else convex = true;
                        }
                        else convex = true;
                        // flatness is pt4's distance from that plane divided by the longest edge.
                        double flatness = pt4.DistanceTo(pt) / dl1;
                        // A quad is split when convex is true or flatness exceeds 0.01. Example:
                        // longest edge 2 and pt4 0.05 off the plane gives 0.025, so it is split.
                        if (convex || flatness > 0.01)
                        {
                            SurfaceElement pa;
                            // The second triangle's id is looked up from iNew + 1 so it differs
                            // from the first triangle's id.
                            int i = ActiveModel.Data.Surfaces.NextIndex(iNew + 1);
                            // The split follows the shorter diagonal: 2–4 gives triangles (1,2,4)
                            // and (2,3,4); otherwise 1–3 gives (1,2,3) and (3,4,1).
                            if (pt2.DistanceTo(pt4) < pt1.DistanceTo(pt3))
                            {
                                ActiveModel.Data.AddSurface(p2 = new SurfaceElement(iNew, propID, new int[] { i1, i2, i4 }));
                                ActiveModel.Data.AddSurface(pa = new SurfaceElement(i, propID, new int[] { i2, i3, i4 }));
                            }
                            else
                            {
                                ActiveModel.Data.AddSurface(p2 = new SurfaceElement(iNew, propID, new int[] { i1, i2, i3 }));
                                ActiveModel.Data.AddSurface(pa = new SurfaceElement(i, propID, new int[] { i3, i4, i1 }));
                            }

                            if (orientNode != null)
                            {
                                pa.dwb = orientNode.ID;
                                pa.RotationAngle = orientAngle;
                            }
                            else if (direction.IsValid)
                                pa.SetOrientationVector(direction, orientAngle);
                            else 
                                pa.RotationAngle = orientAngle;
                            // The second triangle goes back through triAdditional with its own
                            // orientation, group and crp; p2, the first triangle or the whole
                            // quad, is set up after the branch.
                            triAdditional = pa;
                            pa.nGroup = atts.mGroup; pa.crp = atts.mDummy;
                        }
                        else
                        {
                            // A flat quad with no corner at the limit stays as one four-node
                            // element.
                            ActiveModel.Data.AddSurface(p2 = new SurfaceElement(iNew, propID, new int[] { i1, i2, i3, i4 }));
                        }
                    }
                    // Shared orientation step for the triangulate branch; it covers both a split
                    // first triangle and an unsplit quad.
                    if (orientNode != null)
                    {
                        p2.dwb = orientNode.ID;
                        p2.RotationAngle = orientAngle;
                    }
                    else if (direction.IsValid)
                        p2.SetOrientationVector(direction, orientAngle);
                    else 
                        p2.RotationAngle = orientAngle;
                    p2.nGroup = atts.mGroup; p2.crp = atts.mDummy;
                }
                return p2;
            }
            catch (Exception) { }
            // Any exception in allocation returns null.
            return null;
        }
        /// <summary>
        /// Duplicate the finite element
        /// </summary>
        /// <param name="elem">The finite element to duplicate</param>
        /// <returns>The duplicated finite element</returns>
        public static IStructFiniteElement duplicateFE(IStructFiniteElement elem)
        {
            // Copies the stored element when the id exists, otherwise the passed one; the copy is
            // not added by this method.
            SurfaceElement f = ActiveModel.Data.Surfaces[elem.ID];
            if (f == null)
                return new SurfaceElement(elem);
            return new SurfaceElement(f);
        }
        /// <summary>
        /// Release the finite element
        /// </summary>
        /// <param name="id">The finite element id</param>
        public static void releaseFE(int id)
        {
            try
            {
                SurfaceElement fe = ActiveModel.Data.Surfaces[id];
                if (fe != null)
                {
                    // The node IDs are copied before the element is removed. After the nodes are
                    // released, RemoveSurface is called again with true.
                    List<int> ids = fe.NodeIndices.ToList();
                    ActiveModel.Data.RemoveSurface(fe, false);
                    foreach (int i in ids)
                        releaseNode(i);
                    ActiveModel.Data.RemoveSurface(fe, true);
                }
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseFE FE " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        #endregion
        #region Lists
        /// <summary>
        /// Allocate a StructList to the model
        /// </summary>
        /// <param name="type">The StructList type</param>
        /// <param name="name">The StructList name</param>
        /// <param name="ids">The StructList definition as a List of strings</param>
        /// <returns>The StructList object</returns>
        public static StructList allocateList(StructListType type, int loiD, string name, List<string> ids, System.Drawing.Color col)
        {
            // License first; a null ids list then throws on Count.
            ValidateLicense();
            int nn = ids.Count;
            // An empty id list returns null and adds nothing.
            if (nn == 0) return null;
            int z = ActiveModel.Data.Lists.NextIndex(Math.Max(1, loiD));
            string n = name;
            // An empty name becomes List followed by the new id, for example List 4.
            if (name == "")
                n = "List " + z.ToString();
            // Ids are joined with single spaces into the definition; for example "1" and "2"
            // become "1 2".
            string def = string.Join(" ", ids);
            DelimitedStructList li = new DelimitedStructList(z, n, def, type);
            // dqy runs on the new list before its colour is set and it is added.
            li.dqy();
            li.mColor = col;
            ActiveModel.Data.Lists.Add(li);
            return li;
        }

        public static List<int> expandList(StructList list)
        {
            ValidateLicense();
            // Expansion is resolved against the active model's lists.
            return list.ExpandIds(ActiveModel.Data.Lists);
        }
        public static void bakeList(int id)
        {
            StructList li = ActiveModel.Data.Lists[id];
            // A list present in the model is added again as a plain StructList built from its id,
            // name, type, dpy and the model; a missing id does nothing.
            if (li != null)
            {
                ActiveModel.Data.Lists.Add(new StructList(li.ID, li.Name, li.Type, li.dpy, ActiveModel));
            }
        }
        /// <summary>
        /// Release the List
        /// </summary>
        /// <param name="id">The List id</param>
        public static void releaseList(int id)
        {
            try
            {
                // Removal passes false, and errors are printed rather than thrown.
                ActiveModel.Data.Lists.Remove(id, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseNode List " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        #endregion
        /// <summary>
        /// Open a Robot document and import the model into this component
        /// </summary>
        /// <param name="path">The Structure Analysis  document to open</param>
        /// <param name="attachToInstance">True to use the current instance, False to open a new instance</param>
        public static void remoteOpen(string path, bool attachToInstance)
        {
            // License failure shows the one-time warning and throws before any file is opened.
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            ActiveModel.OpenRobotFileDialog(path);
        }



        public static List<StructLoad> tribAreaLoads(List<IStructBeam> elements, List<TribLoadDefinition> loadings, List<StructLoadCase> cases, int maxFaceEdgeCount, double SIscale, Vector3d optLoadDir, bool projected, List<double> areas, List<Curve> tribAreaPerims, double tol)
        {
            // Inline license check with Validate's message in the exception.
            string msg = "";
            LicenseManager.VALIDATE u = LicenseManager.Instance.Validate(ref msg);
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning(); 
                throw new Exception(msg + ", An input component failed to initialise" + PluginIds.ajo); }
            // A maxFaceEdgeCount of 2 or less means no limit. Example: 4 keeps 4, while 0 gives
            // int.MaxValue.
            int maxFaceEC = int.MaxValue;
            if (maxFaceEdgeCount > 2)
                maxFaceEC = maxFaceEdgeCount;
            // The topology is built from the given beams in ActiveModel with three fixed flags and
            // the face edge limit.
            FrameTopologyBuilder tal = new FrameTopologyBuilder(elements, ActiveModel, false, true, true, maxFaceEC);
            Vector3d optLoad = Vector3d.Unset;
            if (optLoadDir.IsValid)
                optLoad = new Vector3d(optLoadDir.X, optLoadDir.Y, optLoadDir.Z);
            // areas and tribAreaPerims are handed to the calculation for it to fill;
            // tribAreaPerims must not be null because its Count is read below.
            var loads = tal.CalculateTributaryLoads(loadings, cases, optLoadDir, projected, SIscale, tribAreaPerims, areas, tol);
            List<StructLoad> ret = new List<StructLoad>(loads.Count);
            // Loads are numbered consecutively from one past Loads.Last, in calculation order, and
            // each is added to the model as it is numbered.
            int iid = ActiveModel.Data.Loads.Last + 1;
            for (int i = 0; i < loads.Count; i++)
            {
                var oi = loads[i];
                oi.ID = iid++;
                ActiveModel.Data.Loads.Add(oi);
                ret.Add(oi);
            }
            // Perimeter curves are moved into CAD units in place; null entries are skipped.
            for (int i = 0; i < tribAreaPerims.Count; i++)
            {
                Curve c = tribAreaPerims[i];
                if (c != null)
                {
                    c.Transform(GGRhino.GGRhino.mXformToCAD);
                    tribAreaPerims[i] = c;
                }
            }
            return ret;
        }
        /// <summary>
        /// Allocate a StructLoadCase to the model
        /// </summary>
        /// <param name="lc">The StructLoadCase</param>
        /// <returns>The Load Case id</returns>
        public static int allocateLoadCase(StructLoadCase lc)
        {
            ValidateLicense();
            // lcNew and lc are the same object, so the id is set on the caller's case; it is the
            // next free index at or above max(lc.ID, 1).
            StructLoadCase lcNew = lc;
            lcNew.ID = ActiveModel.Data.LoadCases.NextIndex(Math.Max(lc.ID, 1));
            ActiveModel.Data.LoadCases.Add(lc);

            return lc.ID;
        }
        /// <summary>
        /// Release the StructLoadCase
        /// </summary>
        /// <param name="id">The StructLoadCase id</param>
        public static void releaseLoadCase(int id)
        {
            try
            {
                ActiveModel.Data.LoadCases.Remove(id, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseLoadCase loadcase " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        /// <summary>
        /// Allocate a StructLoadCaseCombination
        /// </summary>
        /// <param name="name">The StructLoadCaseCombination name</param>
        /// <param name="type">The StructLoadCaseCombination type</param>
        /// <param name="cases">The Load cases defining the StructLoadCaseCombination</param>
        /// <param name="factors">The factors of the Load cases</param>
        /// <returns>The Load Case Combination object</returns>
        public static StructLoadCaseCombination allocateCaseCombination(int loID, string name, StructLoadCaseCombination.Type type, List<int> cases, List<double> factors)
        {
            // The combination id starts at the next free combination index and moves to the next
            // free load case index when a load case already uses it.
            int iid = ActiveModel.Data.LoadCaseCombinations.NextIndex(Math.Max(1, loID));
            if (ActiveModel.Data.LoadCases[iid] != null)
                iid = ActiveModel.Data.LoadCases.NextIndex(iid);
            // A placeholder load case named Auto with crp set is stored under the same id, and
            // releaseCaseCombination removes both entries by that id.
            ActiveModel.Data.LoadCases[iid] = new StructLoadCase(iid, "Auto", StructLoadCase.TYPE.ACCIDENTAL, false); ActiveModel.Data.LoadCases[iid].crp = true;
            StructLoadCaseCombination lc2 = new StructLoadCaseCombination(iid, name, type, cases, factors);
            ActiveModel.Data.LoadCaseCombinations.Add(lc2);
            return lc2;
        }
        /// <summary>
        /// Release the StructLoadCaseCombination
        /// </summary>
        /// <param name="id">The StructLoadCaseCombination id</param>
        public static void releaseCaseCombination(int id)
        {
            try
            {
                // Both the combination and its same-id load case are removed.
                ActiveModel.Data.LoadCaseCombinations.Remove(id, false);
                ActiveModel.Data.LoadCases.Remove(id, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseLoadCombination loadcase " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        #region clear removeLists
        /// <summary>Resets the active model in this component</summary>
        public static void resetDatabase() { ActiveModel.Data.ResetArrays(false); }
        /// <summary>
        /// Clears the given loads from the active model in this component
        /// </summary>
        /// <param name="existing">The ids of the loads to clear</param>
        public static void clearLoads(List<int> existing)
        {

            try
            {
                // The first failure stops the loop, so later ids stay; the error is printed.
                foreach (int i in existing)
                {
                    int tmp = i;
                    ActiveModel.Data.Loads.Remove(tmp, false);
                }
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseStructureAnalysisModel model: " + e.Message + ", " + e.StackTrace);
            }
        }
        #endregion
        #region Sections
        /// <summary>
        /// Find a Section in the model by name
        /// </summary>
        /// <param name="name">The Section name</param>
        /// <returns>The section object</returns>
        public static RobotSect findSection(string name)
        {
            // Name lookup in Sections; no section is created when the name is absent.
            return ActiveModel.Data.Sections.getByName(name);
        }
        public static StructMaterial findMaterial(string name)
        {
            // Name lookup in Materials; no material is created.
            return ActiveModel.Data.Materials.getByName(name);
        }

        public static RobotSect allocateSection(StructBaseProperties profile, string name, StructMaterial material, StructPropSec.Parameters prms)
        {
            ValidateLicense();
            // A null or empty name takes the profile title.
            if (string.IsNullOrEmpty(name)) name= profile.Title;
            // Names starting with either prefix are parsed and replaced by the parsed title when
            // parsing succeeds; otherwise the name is kept.
            if (name.StartsWith("OOAS - ") || name.StartsWith("OOAU - "))
            {
                StructBaseProperties p3 = StructBaseProperties.Parse(name);
                if (p3 != null) name = p3.Title;
            }
            // The section id is the next free index from prms.dfs.
            int iid = ActiveModel.Data.Sections.NextIndex(prms.dfs);
            RobotSect rs = new RobotSect(iid, name, material);
            StructBaseProperties prof = profile;
            // A non-null profile is attached directly and the section added; otherwise dfl
            // decides, and a false result returns null without adding.
            if (prof != null )
            { rs.mProperties = prof;
                ActiveModel.Data.Sections.Add(rs);
                return rs;
            }
            if (rs.dfl(profile, name, 1.0))
            {
                ActiveModel.Data.Sections.Add(rs);
                return rs;
            }
            return null;
        }

        public static RobotSect allocateSection(string profile, string name, StructMaterial material, StructPropSec.Parameters prms)
        {
            ValidateLicense();
            int iid = ActiveModel.Data.Sections.NextIndex(prms.dfs);
            StructBaseProperties type = null;
            
                // An empty profile builds properties from name; otherwise the profile string is
                // parsed and, when that succeeds, it also serves as the name if none was given.
                if (string.IsNullOrEmpty(profile))
                {
                    type = new StructBaseProperties(name);
                }
                else
                {
                    type = StructBaseProperties.Parse(profile);
                    if (type != null && string.IsNullOrEmpty(name))
                        name = profile;
                }
            // With no name by now the method throws NoName; a failed parse returns null after the
            // prefix handling.
            if (string.IsNullOrEmpty(name))
                throw new Exception("NoName");
            if (name.StartsWith("OOAS - ") || name.StartsWith("OOAU - "))
            {
                StructBaseProperties p3 = StructBaseProperties.Parse(name);
                if (p3 != null) name = p3.Title;
            }
            if (type == null)
                return null;
            // mIsCatalogue is set on the properties, dei is false and dej is the final name.
            type.mIsCatalogue = true;
            var ps = new RobotSect(iid, name, material);
            ps.mProperties = type; ps.dei = false;
            ps.dej = name;
            ActiveModel.Data.Sections.Add(ps);
            return ps;
        }

        public static RobotSect allocateSection(GeometryBase profile, string name, StructMaterial material, StructPropSec.Parameters prms)
        {
            // Uses the fallback license check.
            ValidateLicenseWithFallback();
            int iid = ActiveModel.Data.Sections.NextIndex(prms.dfs);
            RobotSect ps = new RobotSect(iid, name, material);
            // dfm works on a duplicate, so the caller's geometry is not changed.
            GeometryBase g = profile.Duplicate();
            double tol = prms.dfx;
            // A prms.dfx below 1e-9 falls back to 0.0001; the angle tolerance is the document's or
            // one degree.
            if (tol < 1e-09)
                tol = 0.0001;
            double angTol = Math.PI / 180.0; RhinoDoc rhinoDoc = Rhino.RhinoDoc.ActiveDoc;
            if (null != rhinoDoc) angTol = rhinoDoc.ModelAngleToleranceRadians;
            // Only a successful dfm adds the section; otherwise null is returned and nothing is
            // added.
            if (ps.dfm(g, tol, angTol))
            {
                ps.mProperties.mIsCatalogue = true;
                ActiveModel.Data.Sections.Add(ps);
                return ps;
            }
            return null;
        }
        /// <summary>
        /// Release the Section proprty by ID.  Section is temporarily set to no property and so can deallocate the Property (if in use)
        /// </summary>
        /// <param name="id">The Section id</param>
        public static void releaseSectionProperty(int id)
        {
            try
            {
                int iid = id, z = ActiveModel.Data.Sections.Last;
                // The last section id is removed outright; any other id is covered by a
                // placeholder RobotSect of that id with crp set, added through Sections.Add.
                if (iid == z)
                    ActiveModel.Data.Sections.RemoveAt(id - 1);
                else
                {
                    RobotSect ps = new RobotSect(id); ps.crp = true;
                    ActiveModel.Data.Sections.Add(ps);
                }
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseSection property " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        /// <summary>
        /// Release the Section proprty by ID.  Section is temporarily set to no property and so can deallocate the Property (if in use)
        /// </summary>
        /// <param name="ids">The Section ids</param>
        public static void releaseSectionProperty(List<int> ids)
        {
            try
            {

                // Same rule per id; the first exception stops the loop and is printed.
                for (int j = 0; j < ids.Count; j++)
                {
                    int id = ids[j];
                    int iid = id, z = ActiveModel.Data.Sections.Last;
                    if (iid == z)
                        ActiveModel.Data.Sections.RemoveAt(id - 1);
                    else
                    {
                        RobotSect ps = new RobotSect(id); ps.crp = true;
                        ActiveModel.Data.Sections.Add(ps);
                    }
                }
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseSection property " + " : " + e.Message + ", " + e.StackTrace);
            }
        }
        #endregion
        #region SpringProp
        /// <summary>
        /// Allocate a spring property defined by a stiffness matrix
        /// </summary>
        /// <param name="name">The Spring name</param>
        /// <param name="axis">The axis rigidities apply to.  1 is a 1D axial spring.  4 is a 1D rotation spring.  2 or 3 are ignored.  6 is a 3D translational spring.  9 is a 3D rotational spring</param>
        /// <param name="damping">For seismic applications we require stiffness and damping.  For appls specing as ground springs gives a dashpot.</param>
        /// <returns>The SpringProp</returns>
        public static StructObj allocateSpringProp(int loid, string name, System.Drawing.Color col, int axis, StructSpringMatrix matrix, double damping)
        {
            ValidateLicense();
            // The id is the next free spring index from loid; an empty name becomes a prefix plus
            // that id, with a different prefix in each overload.
            int iid = ActiveModel.Data.Springs.NextIndex(loid);
            StructPropSpring sp = new StructPropSpring(iid, string.IsNullOrEmpty(name) ? "SID" + iid.ToString() : name, col, axis, matrix, damping);
            ActiveModel.Data.Springs.Add(sp);
            return sp;
        }
        /// <summary>
        /// Allocate a lockup spring property
        /// </summary>
        /// <param name="name">The Spring name</param>
        /// <param name="axis">The axis rigidities apply to.  1 is a 1D axial spring.  4 is a 1D rotation spring.  2 or 3 are ignored.  6 is a 3D translational spring.  9 is a 3D rotational spring</param>
        /// <param name="damping">For seismic applications we require stiffness and damping.  For appls specing as ground springs gives a dashpot.</param>
        /// <returns>The SpringProp</returns>
        public static StructObj allocateSpringProp(int loid, string name, System.Drawing.Color col, int axis, double posLockUP, double negLockUp, double stiffness, double damping)
        {
            ValidateLicense();
            int iid = ActiveModel.Data.Springs.NextIndex(loid);
            // Lockup springs pass the positive and negative lockup values, then stiffness and
            // damping.
            StructPropSpring sp = new StructPropSpring(iid, string.IsNullOrEmpty(name) ? "LID" + iid.ToString() : name, col, axis, StructPropSpring.TYPE.LOCKUP, posLockUP, negLockUp, stiffness, damping);
            ActiveModel.Data.Springs.Add(sp);
            return sp;
        }
        /// <summary>
        /// Allocate an axial spring property.  
        /// </summary>
        /// <param name="name">The Spring name</param>
        /// <param name="axis">The axis rigidities apply to.  1 is a 1D axial spring.  4 is a 1D rotation spring.  2 or 3 are ignored.  6 is a 3D translational spring.  9 is a 3D rotational spring</param>
        /// <param name="damping">For seismic applications we require stiffness and damping.  For appls specing as ground springs gives a dashpot.</param>
        /// <returns>The SpringProp</returns>
        public static StructObj allocateSpringProp(int loid, string name, System.Drawing.Color col, int axis, StructPropSpring.AXIALTYPE type, double stiffness, double damping)
        {
            ValidateLicense();
            // TENSION maps to AXIAL_GAP_TENSION, COMPRESSION to AXIAL_GAP_COMPRESSION, and any
            // other value to AXIAL.
            int iid = ActiveModel.Data.Springs.NextIndex(loid); StructPropSpring.TYPE t = type == StructPropSpring.AXIALTYPE.TENSION ? StructPropSpring.TYPE.AXIAL_GAP_TENSION : type == StructPropSpring.AXIALTYPE.COMPRESSION ? StructPropSpring.TYPE.AXIAL_GAP_COMPRESSION : StructPropSpring.TYPE.AXIAL;
            StructPropSpring sp = new StructPropSpring(iid, string.IsNullOrEmpty(name) ? "TCSID" + iid.ToString() : name, col, axis, t, stiffness, damping);
            ActiveModel.Data.Springs.Add(sp);
            return sp;
        }
        /// <summary>
        /// Allocate a spring property.  
        /// </summary>
        /// <param name="name">The Spring name</param>
        /// <param name="axis">The axis rigidities apply to.  1 is a 1D axial spring.  4 is a 1D rotation spring.  2 or 3 are ignored.  6 is a 3D translational spring.  9 is a 3D rotational spring</param>
        /// <param name="translational">If true a translational spring is created.  Otherwise a rotational spring is created</param>
        /// <param name="x">The X stiffness</param>
        /// <param name="y">The Y stiffness</param>
        /// <param name="z">The Z stiffness</param>
        /// <param name="damping">For seismic applications we require stiffness and damping.  For appls specing as ground springs gives a dashpot.</param>
        /// <returns>The SpringProp</returns>
        public static StructObj allocateSpringProp(int loid, string name, System.Drawing.Color col, int axis, bool translational, double x, double y, double z, double damping)
        {
            ValidateLicense();
            int iid = ActiveModel.Data.Springs.NextIndex(loid);
            // x, y and z are each passed with a 0 before them; translational picks the
            // constructor's translational or rotational form.
            StructPropSpring sp = new StructPropSpring(iid, string.IsNullOrEmpty(name) ? "SPID" + iid.ToString() : name, col, axis, translational, 0, x, 0, y, 0, z, damping);
            ActiveModel.Data.Springs.Add(sp);
            return sp;
        }

        /// <summary>
        /// Allocate a general spring property.  
        /// </summary>
        /// <param name="name">The Spring name</param>
        /// <param name="axis">The axis rigidities apply to.  1 is a 1D axial spring.  4 is a 1D rotation spring.  2 or 3 are ignored.  6 is a 3D translational spring.  9 is a 3D rotational spring</param>
        /// <param name="damping">For seismic applications we require stiffness and damping.  For appls specing as ground springs gives a dashpot.</param>
        /// <returns>The SpringProp</returns>
        public static StructObj allocateSpringPropGeneral(int loid, string name, System.Drawing.Color col, int axis, double x, double y, double z, double xx, double yy, double zz, double damping)
        {
            ValidateLicense();
            int iid = ActiveModel.Data.Springs.NextIndex(loid);
            // Each of the six stiffness values is followed by a 0 in the constructor call.
            StructPropSpring sp = new StructPropSpring(iid, string.IsNullOrEmpty(name) ? "GSID" + iid.ToString() : name, col, axis, StructPropSpring.TYPE.GENERAL, x, 0, y, 0, z, 0, xx, 0, yy, 0, zz, 0, damping);
            ActiveModel.Data.Springs.Add(sp);
            return sp;
        }

        /// <summary>
        /// Allocate a spring property.
        /// </summary>
        /// <param name="spring">The spring property</param>
        /// <returns>The SpringProp</returns>
        public static StructObj allocateSpringProp(StructPropSpring spring)
        {
            ValidateLicense();
            StructPropSpring sp = spring;
            // The passed spring is changed in place: its ID becomes the next free index at or
            // above max(1, its old ID), and the same object is added and returned.
            int iid = ActiveModel.Data.Springs.NextIndex(Math.Max(1, spring.ID));  
            sp.ID = iid;
            ActiveModel.Data.Springs.Add(spring);
            return spring;
        }
        
        /// <summary>
        /// Release the Spring property
        /// </summary>
        public static void releaseSpringProperty(int id)
        {
            try {
                // Removal passes false; errors are printed.
                ActiveModel.Data.Springs.Remove(id, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseSpring property " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        #endregion
        #region StructMaterial
        /// <summary>
        /// Allocate a StructMaterial in the model
        /// </summary>
        /// <param name="sm">The StructMaterial specifier</param>
        /// <returns></returns>
        public static int allocateMaterial(StructMaterial sm, bool isReference = false)
        {
            ValidateLicense();
            StructMaterial sn = sm;
            int iid2 = sm.ID;
            // An ID of 0 is replaced by the next free index from 1; any other ID is kept as given.
            if (iid2 == 0) sn.ID = ActiveModel.Data.Materials.NextIndex(1);
            // A reference material gets STATUS.EXTERNAL after it is added; the final ID is
            // returned.
            ActiveModel.Data.Materials.Add(sm); if (isReference) sm.Status = StructObj.STATUS.EXTERNAL;
            return sm.ID;
        }
        /// <summary>
        /// Release the Material
        /// </summary>
        /// <param name="id">The Material id</param>
        public static void releaseMaterial(int id)
        {

            try {
                ActiveModel.Data.Materials.Remove(id, false);}
            catch (Exception e){ ggBasic.printMessage("Failed releaseMaterial Point " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);}
        }
        #endregion
        #region Props

        /// <summary>
        /// Allocate a 2D property.
        /// </summary>
        /// <param name="p">The 2D property</param>
        /// <returns>The corresponding Property record id</returns>
        public static int allocate2dProp(Struct2DProp p, int loID)
        {
            ValidateLicense();
            // p.ID is always overwritten with the next free index from loID.
            int iid = ActiveModel.Data.Profiles.NextIndex(loID);
            p.ID = iid;
            ActiveModel.Data.Profiles.Add(p);
            return iid;
        }
        /// <summary>
        /// Allocate a 2D property.
        /// </summary>
        /// <param name="p">The 2D property</param>
        public static void allocate2dProp(Struct2DProp p)
        {
            ValidateLicense();
            int iid = p.ID;
            // A non-zero ID is kept; only 0 is replaced.
            if(iid == 0)
                p.ID = ActiveModel.Data.Profiles.NextIndex(1);
            ActiveModel.Data.Profiles.Add(p);
        }
        /// <summary>
        /// Allocate a 2D property.
        /// </summary>
        /// <param name="name">The 2D property name</param>
        public static Struct2DProp allocate2dPropByRef(string name)
        {
            ValidateLicense();
            int iid = ActiveModel.Data.Profiles.NextIndex(1);
            // Creates a property holding only a name, marked EXTERNAL.
            var prop = new Struct2DProp(iid, name); prop.Status = StructObj.STATUS.EXTERNAL;
            ActiveModel.Data.Profiles.Add(prop);
            return prop;
        }
        /// <summary>
        /// Release the Prop.
        /// </summary>
        /// <param name="id">The Prop id</param>
        public static void release2dProp(int id)
        {
            try
            {
                // Removal passes false; errors are printed.
                ActiveModel.Data.Profiles.Remove(id, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed release2dProp 2dProp " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        #endregion
        #region StructLoads
        public static StructLoad allocateLoadGravity(string elems, StructLoadCase lc, Vector3d grav)
        {
            // No license check; elems is stored on the load as given.
            StructLoad sload = new StructLoadGravity(elems, lc.ID, grav);
            int z = ActiveModel.Data.Loads.NextIndex(1);
            sload.ID = z;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static List<StructLoadNode> allocateLoadNode(IStructNode node, StructLoadCase lc, Vector3d dir, Vector3d moment, string name = "")
        {
            // Returns a one-element list holding the new load, numbered with the next free index
            // from 1.
            ValidateLicense();
            List<StructLoadNode> ld = new List<StructLoadNode>();
            int iid = ActiveModel.Data.Loads.NextIndex(1);

            StructLoadNode sl = new StructLoadNode(node.ID, lc.ID, 0, dir, moment);
            sl.ID = iid;
            ld.Add(sl);
            ActiveModel.Data.Loads.Add(sl);
            return ld;
        }
        public static List<StructLoadNode> allocateLoadNode(StructList nodes, StructLoadCase lc, Vector3d dir, Vector3d moment, string name = "")
        {
            ValidateLicense();
            List<StructLoadNode> ld = new List<StructLoadNode>();
            int iid = ActiveModel.Data.Loads.NextIndex(1);

            // The list's Def string, not expanded ids, is stored on the load.
            StructLoadNode sl = new StructLoadNode(nodes.Def, lc.ID, 0, dir, moment);
            sl.ID = iid;
            ld.Add(sl);
            ActiveModel.Data.Loads.Add(sl);
            iid = ActiveModel.Data.Loads.NextIndex(iid);

            return ld;
        }

        public static StructLoad allocateLoad2dFace(RobotPanel panel, StructLoadCase lc, bool local, bool proj, Vector3d val)
        {
            // No license check; the panel object itself goes to the load.
            StructLoad sload = new StructLoad2DFace(panel, lc.ID, local, proj, val);
            StructLoad sl = sload;
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            sl.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        
        public static StructLoad allocateLoad2dFace(StructList panels, StructLoadCase lc, bool local, bool proj, Vector3d val)
        {
            // Only Element2D lists are accepted; any other type throws before a load is created.
            switch (panels.Type)
            {
                case StructListType.Element2D: break;
                default: throw new Exception("Invalid List in Load definition, should be 2d Element List");
            }
            // A StructList rebuilt from the given list's fields is expanded against the model's
            // lists, so the load stores concrete panel ids.
            StructList pan = new StructList(panels.ID, panels.Name, panels.Type, panels.Def);
            List<int> pids = pan.ExpandIds(ActiveModel.Data.Lists);
            StructLoad sload = new StructLoad2DFace(pids, lc.ID, local, proj, val);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static List<StructLoad> allocateLoadNodeDisplacement(StructList nodes, StructLoadCase lc, Vector3d dir, Vector3d rot)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            List<StructLoad> load = new List<StructLoad>();
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            // The list's Def string is stored on the load rather than expanded ids.
            StructLoadNodeDisp sload = new StructLoadNodeDisp(nodes.Def, lc.ID, dir, rot);
            sload.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            load.Add(sload);
            return load;
        }
        public static List<StructLoad> allocateLoadNodeDisplacement(IStructNode node, StructLoadCase lc, Vector3d dir, Vector3d rot)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            List<StructLoad> load = new List<StructLoad>();
            int iid = node.ID;
            // A single node is stored as its id converted to a string.
            StructLoadNodeDisp sload = new StructLoadNodeDisp(iid.ToString(), lc.ID, dir, rot);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            load.Add(sload);
            return load;
        }
        public static StructLoad allocateLoadBeamDilation(StructList elems, StructLoadCase lc, double load, bool absolute)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // The list name is wrapped between two copies of the same table string.
            StructLoad sload = new StructLoadFlagged(StringTable.qtp(21492) + elems.Name + StringTable.qtp(21492), lc.ID, load, absolute);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamDilation(IStructBeam beam, StructLoadCase lc, double load, bool absolute)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // A single beam is stored as its id converted to a string.
            StructLoad sload = new StructLoadFlagged(beam.ID.ToString(), lc.ID, load, absolute);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamPrestress(StructList elems, StructLoadCase lc, double load)
        {
            ValidateLicense();
            // The list name is wrapped between two copies of one table string, as in the dilation
            // overload.
            StructLoad sload = new StructLoadBeamPrestress(StringTable.qtp(21076) + elems.Name + StringTable.qtp(21076), lc.ID, load);
            StructLoad sl = sload;
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            sl.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamPrestress(IStructBeam beam, StructLoadCase lc, double load)
        {
            ValidateLicense();
            // A single beam is stored as its id converted to a string.
            int iid = beam.ID; StructLoad sload = new StructLoadBeamPrestress(iid.ToString(), lc.ID, load);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamStrain(StructList elems, StructLoadCase lc, double load)
        {
            ValidateLicense();
            // The list name is wrapped between two copies of one table string.
            StructLoad sload = new StructLoadBeamStrain(StringTable.qtp(21085) + elems.Name + StringTable.qtp(21085), lc.ID, load);
            StructLoad sl = sload;
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            sl.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamStrain(IStructBeam beam, StructLoadCase lc, double load)
        {
            ValidateLicense();
            // A single beam is stored as its id converted to a string.
            int iid = beam.ID; StructLoad sload = new StructLoadBeamStrain(iid.ToString(), lc.ID, load);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static string solve(bool bake, StructureAnalysisModel.BakeOptions options, List<ResultsExtract> extractResults, List<List<object>> results)
        {
            // Reuses the shared application when one exists.
            if (RobotApplication == null)
                RobotApplication = new RobotOM.RobotApplicationClass();
            // With bake set, the model is first baked into the shared application with
            // options.BakeAll.
            if (bake)
            {
                var model = ActiveModel.BakeWithApplication(options.BakeAll, RobotApplication, options);
            }
            string msg = "";
            // CalculateAndExtract fills results; each item that is geometry is then scaled into
            // CAD units in place, and other items are left as they are.
            ActiveModel.CalculateAndExtract(RobotApplication, extractResults, results);
            for(int i = 0; i < results.Count; i++)
            {
                foreach(object go in results[i])
                {
                    GeometryBase gb = go as GeometryBase;
                    if (gb != null)
                        gb.Scale(GGRhino.GGRhino.mScaleToCAD);
                }
            }
            // A non-empty DocumentPath saves the project there after extraction.
            if(!string.IsNullOrEmpty(options.DocumentPath))
                RobotApplication.Project.SaveAs(options.DocumentPath);
            return msg;
        }

        public static ResultExtract2dPanelReduced createResultPanelReduced(List<int> elements, int resultcase, ResultPanelReduced.PanelResultReducedCutPosition pos)
        {
            // Binds the cut position and elements to the current ActiveModel.
            return new ResultExtract2dPanelReduced(elements, resultcase, pos, ActiveModel);
        }
        /// <summary>
        /// Create ResultsExtractFootfall.  Component implementation
        /// </summary>
        /// <param name="nodes">Collection of nodes on which results are sought, this can be null</param>
        /// <param name="panels">Collection of panels on which results are sought</param>
        /// <param name="resultcase">Case or combination ID</param>
        public static ResultsExtractNodeFootfall createResultFootfall(List<int> nodes, List<int> panels, int resultcase)
        {
            // Nodes may be null per the summary; panels and case go through unchanged.
            return new ResultsExtractNodeFootfall(nodes, panels, resultcase, ActiveModel);
        }

        public static IStructObj allocateGeoRevolve(Polyline pl, double ang, Line axis, string prop, int divs, ref Surface srf)
        {
           
            // The license check is outside the try, so a license failure throws while other errors
            // return null.
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            
                try
                {
                    // The id comes from SurfaceLoads, where the lathe object is stored.
                    int i0 = ActiveModel.Data.SurfaceLoads.NextIndex(1);
                    // The profile and axis are copied before being moved into model units, so the
                    // caller's values are unchanged.
                    Polyline p = new Polyline(pl);
                    p.Transform(GGRhino.GGRhino.mXformFromCAD);
                    Line line = new Line(axis.From, axis.To);
                    line.Transform(GGRhino.GGRhino.mXformFromCAD);
                    StructLathe geo = new StructLathe(i0, p, ang, line, prop, divs);
                ActiveModel.Data.SurfaceLoads.Add(geo);                
                // srf gets a duplicate of the lathe surface moved back into CAD units; when the
                // lathe has no surface, srf keeps the caller's value.
                if (geo.Surface != null)
                {
                    srf = (Surface)(geo.Surface.Duplicate()); srf.Transform(GGRhino.GGRhino.mXformToCAD);
                }
                return geo;
                }
                catch (Exception e)
                {
                   ggBasic.printMessage(e.Message);
                }
                return null;            
        }
        /// <summary>
        /// Release the GeoRevolve
        /// </summary>
        /// <param name="id">The GeoRevolve id</param>
        public static void releaseGeoRevolve(int id)
        {
            try
            {
                // Removal passes true; errors are printed.
                ActiveModel.Data.SurfaceLoads.Remove(id,true);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed GeoRevolve GeoRevolve " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        public static RobotLinearRelease createLinearRelease(string name)
        {
            // Names are unique keys: an existing name returns null without replacing the entry.
            if (ActiveModel.Data.LinearReleases.ContainsKey(name))
                return null;
            RobotLinearRelease lr = new RobotLinearRelease(name);
            ActiveModel.Data.LinearReleases[name] = lr;
            return lr;            
        }
        public static bool releaseLinearRelease(string name)
        {
            try{
                // Returns the dictionary's Remove result: false for an unknown name or when an
                // exception is caught.
                return ActiveModel.Data.LinearReleases.Remove(name);}
            catch (Exception e){            ggBasic.printMessage("Failed release linear release " + name + ": " + e.Message + ": " + e.StackTrace);            }
            return false;
        }
        public static RobotPanel allocateCladding(Polyline pl, List<Polyline> voids, RobotPanel.CladdingLoadDist ld, Vector3d xAxis, ref Brep panel)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // The panel id is the next free index from 1.
            int iid = ActiveModel.Data.Panels.NextIndex(1);
            Polyline p = new Polyline(pl);
            // The copy is closed by repeating its first point if needed; the outline is not moved
            // into model units here.
            if (!p.IsClosed) p.Add(p[0]);
            RobotPanel ret = new RobotPanel(iid, p, voids, ld, xAxis, ActiveModel);

            ActiveModel.Data.Panels.Add(ret);

            List<Point3d> pts = new List<Point3d>(p.Count);
            for (int i = 0; i < p.Count; i++)
                pts.Add(p[i]);

            Plane pln = Plane.Unset;
            // A best-fit plane through the outline decides planarity; the points are projected
            // onto it so CreatePlanarBreps gets a flat curve, and the first brep, moved to CAD
            // units, is written to panel.
            bool planar = Plane.FitPlaneToPoints(pts, out pln) != PlaneFitResult.Failure;

            if (planar)
            {
                for (int i = 0; i < p.Count; i++)
                    pts[i] = pln.ClosestPoint(pts[i]);
                PolylineCurve outline = new PolylineCurve(new Polyline(pts));
                var cncrv = Brep.CreatePlanarBreps(new CurveList() { outline });
                if (cncrv != null && cncrv.Length >= 1)
                {
                    panel = cncrv[0]; panel.Transform(GGRhino.GGRhino.mXformToCAD);
                }
            }
            // A closed outline of fewer than five points (a triangle) with no voids gets a
            // corner-point brep on ret and returns.
            if (voids.Count == 0 && p.Count < 5)
            {

                // The tolerance is the document's absolute tolerance converted into model units.
                double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * ZenviNia.GGRhino.GGRhino.mScaleFromCAD;
                if (p.Count == 5)
                    ret.Brep = Brep.CreateFromCornerPoints(p[0], p[1], p[2], pl[3], tol);
                else
                    ret.Brep = Brep.CreateFromCornerPoints(p[0], p[1], p[2], tol);
                ret.Brep.Transform(GGRhino.GGRhino.mXformToCAD);
                return ret;
            }

            // Otherwise, for a planar outline the voids are projected onto the same plane and the
            // first planar brep becomes ret.Brep in CAD units; a non-planar outline or no brep
            // returns ret without setting Brep here.
            if (planar)
            {
                for (int i = 0; i < p.Count; i++)
                    pts[i] = pln.ClosestPoint(pts[i]);
                PolylineCurve outline = new PolylineCurve(new Polyline(pts));
                List<Curve> inners = new List<Curve>();
                inners.Add(outline);
                for (int n = 0; n < voids.Count; n++)
                {
                    pts = new List<Point3d>(voids[n].Count);
                    Polyline pl2 = voids[n];
                    for (int i = 0; i < pl2.Count; i++)
                        pts.Add(pln.ClosestPoint(pl2[i]));
                    outline = new PolylineCurve(new Polyline(pts));
                    inners.Add(outline);
                }
                Brep[] br = Brep.CreatePlanarBreps(inners);
                if (br != null)
                {
                    ret.Brep = br[0]; ret.Brep.Transform(GGRhino.GGRhino.mXformToCAD);
                    return ret;
                }
            }


            return ret;
        }
        public static RobotPanel allocatePanel(Polyline pl, string prop, List<Polyline> voids, RobotPanel.Type type, List<RobotPanel.RobotEdgeSupport> edgeRestraints, List<StructElementRelease> edgeReleases, RobotSupport panelSupport, Vector3d xAxis, RobotMeshing mps){
            // License is checked outside the try; later errors are printed and return null.
            ValidateLicense();
            try
            {             
            int iid=ActiveModel.Data.Panels.NextIndex(1);
            double us = ZenviNia.GGRhino.GGRhino.mScaleFromCAD;
            double tol = 0.00001;
            Polyline p = new Polyline();
            // The first point is kept; later points are dropped only when within 0.00001 of that
            // first point, measured in document units before scaling. Every kept point is scaled
            // into model units by us.
            Point3d pt = pl[0];            
            p.Add(pt * us);
            foreach (Point3d pp in pl.Skip(1))    
                if (pp.DistanceTo(pt) >= tol) p.Add(pp * us);
            // The outline is closed; each void is copied, closed and transformed into model units.
            if (!p.IsClosed) p.Add(p[0]);
            List<Polyline> lpt = new List<Polyline>(voids == null? 0 : voids.Count);
            if (voids != null)
                for (int i = 0; i < voids.Count; i++)
            {
                Polyline q = new Polyline(voids[i]); if (!q.IsClosed) q.Add(q[0]);
                q.Transform(GGRhino.GGRhino.mXformFromCAD);
                    lpt.Add(q);
            }

                RobotPanel pan = new RobotPanel(iid, p, lpt,prop, type, edgeRestraints, edgeReleases, panelSupport, ActiveModel, xAxis, mps);
                ActiveModel.Data.Panels.Add(pan);
                // No voids and fewer than five outline points take the corner-point brep path.
                if (lpt.Count == 0 && p.Count < 5)
                {

                    if (p.Count == 5)
                        pan.Brep = Brep.CreateFromCornerPoints(p[0], p[1], p[2], pl[3], tol * ZenviNia.GGRhino.GGRhino.mScaleFromCAD);
                    else
                        pan.Brep = Brep.CreateFromCornerPoints(p[0], p[1], p[2], tol * ZenviNia.GGRhino.GGRhino.mScaleFromCAD);
                    pan.Brep.Transform(GGRhino.GGRhino.mXformToCAD);
                    return pan;
                }
                List<Point3d> pts = new List<Point3d>(p.Count);
                for (int i=0;i<p.Count;i++)
                    pts.Add(p[i]);
                Plane plane = Plane.Unset;
                // For other outlines a fitted plane projects the outline and voids before
                // CreatePlanarBreps, and the first brep, in CAD units, becomes pan.Brep; a
                // non-planar outline leaves Brep unset.
                bool planar = Plane.FitPlaneToPoints(pts, out plane) != PlaneFitResult.Failure;
                if (planar)
                {
                    for (int i = 0; i < p.Count; i++)
                        pts[i] = plane.ClosestPoint(pts[i]);
                    PolylineCurve pc = new PolylineCurve(new Polyline(pts));
                    List<Curve> inners = new List<Curve>();
                    inners.Add(pc);
                    for (int n = 0; n < lpt.Count; n++)
                    {
                        pts = new List<Point3d>(lpt[n].Count);
                        Polyline pl2 = lpt[n];
                        for (int i = 0; i < pl2.Count; i++)
                            pts.Add(plane.ClosestPoint(pl2[i]));
                        pc = new PolylineCurve(new Polyline(pts));
                        inners.Add(pc);
                    }
                    Brep[] br = Brep.CreatePlanarBreps(inners);
                    if(br != null)
                    {
                        pan.Brep = br[0]; pan.Brep.Transform(GGRhino.GGRhino.mXformToCAD);
                    }
                }                                            
                return pan;
            }
            catch (Exception ex) { ggBasic.printMessage(ex.Message); }
            return null;
        }
        public static RobotPanel allocatePanel(Mesh m, string prop, RobotPanel.Type type, double tol, bool triangulate)
        {
            Mesh reshapedFaces = new Mesh();
            List<StructNode> outNodes = new List<StructNode>();
            // The property is found or created by name; its id is the only property passed to
            // MeshGenFE.
            Struct2DProp prop2d = ActiveModel.Data.Profiles.establishByName(prop);
            StructElem.StructFiniteElemAtts atts = new StructElem.StructFiniteElemAtts();
            atts.mCoincTol = tol;
            List<IStructFiniteElement> finElems = MeshGenFE(new List<int>() { prop2d.ID }, m, atts, out outNodes, triangulate, new List<Vector3d>(), new List<double>(), null, out reshapedFaces);
            int iid = ActiveModel.Data.Panels.NextIndex(1);
            // Rejected faces (null) are skipped; the cast assumes every other element is a SurfaceElement.
            List<SurfaceElement> pans = finElems.Where(p => p != null).ToList().ConvertAll(p => (SurfaceElement)p);
            for (int i = 0; i < pans.Count; i++) pans[i].LocalIndex = iid;
            RobotPanel pan = new RobotPanel(iid, pans, prop, type, ActiveModel);
            ActiveModel.Data.Panels.Add(pan);
            return pan;
        }
        /// <summary>
        /// Release the Panel.
        /// </summary>
        /// <param name="id">The Panel id</param>
        public static void releasePanel(int id)
        {
            try
            {
                // Each element of the panel is released first, which also releases its nodes;
                // Remove with true then runs even when the lookup gave null.
                RobotPanel p = ActiveModel.Data.Panels[id];
                {
                    if (p != null) for (int i = 0; i < p.ElementIds.Count; i++) releaseFE(p.ElementIds[i]);
                    ActiveModel.Data.Panels.Remove(id, true);
                }
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releasePanel panel " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        public static IStructObj allocateSolid(Brep br, string prop, ref bool linEdges)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }

            // Any non-planar face throws; a non-linear edge only sets linEdges false, and nothing
            // here sets it true, so the caller's starting value stands otherwise.
            double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            for (int q = 0; q < br.Faces.Count; q++)
                if (!br.Faces[q].IsPlanar(tol))  throw new Exception("Only planar faced solids supported");  
            for (int q = 0; q < br.Edges.Count; q++)
                if (!br.Edges[q].IsLinear(tol)) linEdges = false;
            // Solids are numbered and stored in ListItems.
            int iid = ActiveModel.Data.ListItems.NextIndex(1);
            BrepSolidObject ret=new BrepSolidObject(iid, br, prop);
            ActiveModel.Data.ListItems.Add(ret);
            return ret;
        }
        /// <summary>
        /// Release the IFC Solid.
        /// </summary>
        /// <param name="id">The Solid id</param>
        public static void releaseSolid(int id)
        {
            try
            {
                // Removal passes true; errors are printed.
                ActiveModel.Data.ListItems.Remove(id, true);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releasePanel panel " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        public static StructObj allocateDesignGroup(string name, StructMaterial mat, List<IStructBeam> elems, string family, string profiles)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
          
            // Design groups are numbered and stored in Connections.
            int iid = ActiveModel.Data.Connections.NextIndex(1);
            StructBeamGroup ret = new StructBeamGroup(iid,name,mat,elems,family,profiles);
            ActiveModel.Data.Connections.Add(ret);
            return ret;
        }
        /// <summary>
        /// Release the DesignGroup.
        /// </summary>
        /// <param name="id">The DesignGroup id</param>
        public static void releaseDesignGroup(int id)
        {
            try
            {
                // Removal passes true; errors are printed.
                ActiveModel.Data.Connections.Remove(id, true);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseDesignGroup panel " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }
        public static RobotPanel MeshGenFE(int propID, Mesh mesh, RobotPanel.Type type, int lowNodeID, int lowElemID, double tol, bool triangulate, out Mesh reshapedFaces)
        {
            List<int> proplist = new List<int>(1);
            proplist.Add(propID);
            List<StructNode> outNodes = new List<StructNode>();
            StructElem.StructFiniteElemAtts atts = new StructElem.StructFiniteElemAtts();
            // Only the coincidence tolerance and the node and element id floors are set on fresh
            // attributes.
            atts.mCoincTol = tol; atts.mLowNodeID = lowNodeID; atts.mLowID = lowElemID;
            List<IStructFiniteElement> finElems = MeshGenFE(proplist, mesh, atts, out outNodes, triangulate, null, null, null, out reshapedFaces);
            int iid = ActiveModel.Data.Panels.NextIndex(1);
            List<SurfaceElement> pans = new List<SurfaceElement>(finElems.Count);
            // prop.Name is read when the panel is built, so propID must exist in Profiles.
            Struct2DProp prop = ActiveModel.Data.Profiles[propID];
            // Null results and elements not found in Surfaces are skipped; the rest, including
            // second triangles from splits, join the panel and get LocalIndex = iid.
            for (int i=0;i<finElems.Count;i++)
            {
                if (finElems[i] == null) continue;
                SurfaceElement pan = ActiveModel.Data.Surfaces[finElems[i].ID];
                if (pan == null) continue;
                pans.Add(pan);
                pan.LocalIndex = iid;
            }
            RobotPanel ret = new RobotPanel(iid, pans, prop.Name, type, ActiveModel);
            ActiveModel.Data.Panels.Add(ret);
            return ret;
        }

        public static StructObj allocateConstraint(string name, IStructNode master, List<StructNode> slaves, StructNodeRestraint r)
        {
            
            // Unlike the allocators that throw, a license failure returns null after the warning.
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                
                return null; }

            try
            {
                RigidLinkConstraint pConstraint = new RigidLinkConstraint(name, master, slaves, r);
                // The id is the next free joint index from 1; any exception during construction or
                // adding returns null.
                pConstraint.ID = ActiveModel.Data.Joints.NextIndex(1);
                ActiveModel.Data.Joints.Add(pConstraint);
                return pConstraint;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static StructLoad allocateLoadToMassConversion(StructLoadCase lc, double coeficient, CARTAXIS cart, bool massX, bool massY, bool massZ)
        {
            ValidateLicense();
            // The load case id, coefficient, axis and three mass flags go to the load unchanged.
            StructLoad sload = new LoadToMassConversion(lc.ID, coeficient, cart, massX, massY, massZ);
            StructLoad sl = sload;
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            sl.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoad2dContourThreePoint(StructLoadCase lc, bool local, bool proj, Vector3d forceOne, Vector3d forceTwo, Vector3d forceThree, Polyline contour)
        {
            ValidateLicense();
            // Three force vectors and the contour polyline are passed to the contour load as
            // given.
            StructLoad sload = new StructLoadInContour(lc.ID, local, proj, forceOne, forceTwo, forceThree, contour);
            StructLoad sl = sload;
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            sl.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoad2dContour(StructLoadCase lc, bool local, bool proj, Vector3d val, Polyline contour)
        {
            var u = LicenseManager.Instance.ValidateAndLog(); if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning(); throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // Single-value contour load; the license check is inline on one line.
            StructLoad sload = new StructLoadInContour(lc.ID, local, proj, val, contour);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoad2dFaceLine(StructList panels, StructLoadCase lc, Vector3d l1, Vector3d l2, Point3d p1, Point3d p2)
        {
            var u = LicenseManager.Instance.ValidateAndLog(); if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning(); throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // Only Element2D lists are accepted; any other type throws before a load is created.
            switch (panels.Type)
            {
                case StructListType.Element2D: break;
                default: throw new Exception("Invalid List in Load definition, should be 2d Element List");
            }
            StructList pan = new StructList(panels.ID, panels.Name, panels.Type, panels.Def);
            // The list is rebuilt and expanded against the model's lists so the load stores
            // concrete panel ids.
            List<int> pids = pan.ExpandIds(ActiveModel.Data.Lists);
            StructLoad sload = new StructLoadLinear3D(pids, lc.ID, p1, p2, l1, l2);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoad2dFaceLine(RobotPanel panel, StructLoadCase lc, Vector3d l1, Vector3d l2, Point3d p1, Point3d p2)
        {
            var u = LicenseManager.Instance.ValidateAndLog(); if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning(); throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // Panel variant: the panel object goes to the load instead of expanded ids.
            StructLoad sload = new StructLoadLinear3D(panel, lc.ID, p1, p2, l1, l2);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoad2dFace3Point(StructList panels, StructLoadCase lc, bool local, Vector3d l1, Vector3d l2, Vector3d l3, Point3d p1, Point3d p2, Point3d p3)
        {
            var u = LicenseManager.Instance.ValidateAndLog(); if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning(); throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // Only Element2D lists are accepted, as in the other panel-list loads.
            switch (panels.Type)
            {
                case StructListType.Element2D: break;
                default: throw new Exception("Invalid List in Load definition, should be 2d Element List");
            }
            StructList pan = new StructList(panels.ID, panels.Name, panels.Type, panels.Def);
            // Expanded panel ids, three points and three values are passed to the load.
            List<int> pids = pan.ExpandIds(ActiveModel.Data.Lists);
            StructLoad sload = new StructLoad2DFace3Point(pids, lc.ID, local, p1, p2, p3, l1, l2, l3);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoad2dFace3Point(RobotPanel panel, StructLoadCase lc, bool local, Vector3d l1, Vector3d l2, Vector3d l3, Point3d p1, Point3d p2, Point3d p3)
        {
            var u = LicenseManager.Instance.ValidateAndLog(); if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning(); throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // Panel variant of the three-point face load.
            StructLoad sload = new StructLoad2DFace3Point(panel, lc.ID, local, p1, p2, p3, l1, l2, l3);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamUDL(StructList elems, StructLoadCase lc, bool local, bool projected, Vector3d load)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // The list's Def string is stored rather than expanded ids.
            StructLoadBeamUDL sload = new StructLoadBeamUDL(elems.Def, lc.ID, local, projected, load);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamUDL(IStructBeam elem, StructLoadCase lc, bool local, bool projected, Vector3d load)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // The id is taken before the load is built; the beam is stored by its id as a string.
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            int maxelem = elem.ID;
            StructLoadBeamUDL sload = new StructLoadBeamUDL(maxelem.ToString(), lc.ID, local, projected, load);
            sload.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamUniformMoment(StructList elems, StructLoadCase lc, bool local, bool projected, Vector3d load)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // The list's Def string is stored; the object is created as a uniform moment load.
            StructLoadBeamUDL sload = new StructLoadBeamUniformMoment(elems.Def, lc.ID, local, projected, load);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamUniformMoment(IStructBeam elem, StructLoadCase lc, bool local, bool projected, Vector3d load)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // The beam is stored by its id as a string.
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            int maxelem = elem.ID;
            StructLoadBeamUDL sload = new StructLoadBeamUniformMoment(maxelem.ToString(), lc.ID, local, projected, load);
            sload.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamPointForce(StructList elems, StructLoadCase lc, bool local, double pos, Vector3d load)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // The constructor is given !local.
            StructLoadBeamPoint sload = new StructLoadBeamPoint(elems.Def, lc.ID, !local, pos, load);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamPointForce(IStructBeam elem, StructLoadCase lc, bool local, double pos, Vector3d load)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            int maxelem = elem.ID;

            // The constructor is given !local, as in the list overload.
            StructLoadBeamPoint sload = new StructLoadBeamPoint(maxelem.ToString(), lc.ID, !local, pos, load);
            sload.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamPointMoment(StructList elems, StructLoadCase lc, bool local, double pos, Vector3d load)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            // Here local is passed unchanged.
            StructLoadBeamPoint sload = new StructLoadBeamPointMoment(elems.Def, lc.ID, local, pos, load);
            sload.ID = ActiveModel.Data.Loads.NextIndex(1);
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamPointMoment(IStructBeam elem, StructLoadCase lc, bool local, double pos, Vector3d load)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            int maxelem = elem.ID;
            // The beam is stored by its id as a string, with local passed unchanged.
            StructLoadBeamPoint sload = new StructLoadBeamPointMoment(maxelem.ToString(), lc.ID, local, pos, load);
            sload.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamPatch(StructList elems, StructLoadCase lc, bool local, double pos1, Vector3d load1, double pos2, Vector3d load2, bool projected)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            // Both position and value pairs are passed in order, together with local and
            // projected.
            StructLoadBeamLinear sload = new StructLoadBeamLinear(elems.Def, lc.ID, local, projected, pos1, load1, pos2, load2);
            sload.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static StructLoad allocateLoadBeamPatch(IStructBeam elem, StructLoadCase lc, bool local, double pos1, Vector3d load1, double pos2, Vector3d load2, bool projected)
        {
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateAndLog();
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception("A ggRobot component failed to initialise" + PluginIds.ajo); }
            int iid = ActiveModel.Data.Loads.NextIndex(1);
            int maxelem = elem.ID;
            // The beam is stored by its id as a string.
            StructLoadBeamLinear sload = new StructLoadBeamLinear(maxelem.ToString(), lc.ID, local, projected, pos1, load1, pos2, load2);
            sload.ID = iid;
            ActiveModel.Data.Loads.Add(sload);
            return sload;
        }
        public static RobotSect allocateTaperedSection(string name, StructMaterial material, RobotSect start, RobotSect end, StructPropSec.Parameters prms)
        {
            string msg = "";
            // Fallback license check, inline, with its message in the exception.
            LicenseManager.VALIDATE u = LicenseManager.Instance.ValidateWithFallback(ref msg);
            if (u != LicenseManager.VALIDATE.VALID) { if (licenseWarningPending) ShowLicenseWarning();
                throw new Exception(msg + ", A ggRobot component failed to initialise" + PluginIds.ajo); }
            // The id is the next free section index from prms.dfs.
            int iid = ActiveModel.Data.Sections.NextIndex(prms.dfs);
            RobotSectTapered rs = new RobotSectTapered(iid, name, material, start, end);
            ActiveModel.Data.Sections.Add(rs);
            return rs;
        }

        public static RobotSupport allocateSupport(int loid, string name, RobotSupport.RobotSupportDirParams UX, RobotSupport.RobotSupportDirParams UY, RobotSupport.RobotSupportDirParams UZ, RobotSupport.RobotSupportDirParams RX, RobotSupport.RobotSupportDirParams RY,  RobotSupport.RobotSupportDirParams RZ, Plane supportAxis)
        {
            ValidateLicense();
            // An empty name becomes J followed by the new id.
            int iid = ActiveModel.Data.Supports.NextIndex(loid);
            if(string.IsNullOrEmpty(name))
                name = "J" + iid.ToString();
            RobotSupport js = new RobotSupport(iid, name, supportAxis, UX, UY, UZ, RX,RY,RZ);
            ActiveModel.Data.Supports.Add(js);
            return js;
        }
        public static void releaseSupport(int id)
        {
            try
            {
                // Removal passes false; errors are printed.
                ActiveModel.Data.Supports.Remove(id, false);
            }
            catch (Exception e)
            {
                ggBasic.printMessage("Failed releaseMaterial Point " + id.ToString() + ": " + e.Message + ": " + e.StackTrace);
            }
        }

        public static void addSection(RobotSect rs)
        {
            // No license check; the section's ID is always replaced with the next free index from
            // 1.
            rs.ID = ActiveModel.Data.Sections.NextIndex(1);
            ActiveModel.Data.Sections.Add(rs);
        }
        #endregion
    }
}
