/*
 * Transfers bars between an Smx model and an RSA structure through RobotOM. Import is two ordered
 * passes: geometry methods create or edit RSA bars, fill the ID maps and the session BarsIdMap,
 * and collect end releases keyed by RSA bar number; settings methods then read that map and
 * dictionary to apply releases, structural type, section, material, name, gamma and member-type
 * labels. In ImportBarsGeometryFromSmx, non-straight bars flagged RobotSuperBar are deferred and
 * later joined by CreateSuperBars from the simple bars lying between their nodes. Steel
 * member-type labels are named from usage, structural type and AnalyzeAs, created with
 * code-specific parameters, and parsed back by prefix when ExportBarsToSmx copies RSA bars into
 * Smx.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using RobotOM;

namespace Autodesk.SMX.RSA.ElementUtils
{
    /// <summary>
    /// Uses the Import, Export and _strategy members of RobotBaseUtil for the RSA structure, the
    /// Smx input and output models, the session maps and the message observer; the class itself
    /// holds no fields besides the constant label name parts.
    /// </summary>
    internal class RobotBars : RobotBaseUtil
    {
        #region constant strings for SteelStructuralType labels (see for details CreateSteelRDimLabelName method)
        /// <summary>
        /// Member-type label name parts. CreateSteelRDimLabelName builds names from them, and
        /// ExportBarAnalyzeAsAndStructuralInstanceUsageToSmx recognises labels with StartsWith on
        /// the same values. Renaming one changes both directions, and labels already stored in an
        /// RSA model under an old name would fall through to the default mapping on export.
        /// </summary>
        private const string _rdimRevitColHanger = "RevitColHanger";
        private const string _rdimRevitColGravity = "RevitColGravity";
        private const string _rdimRevitColLateral = "RevitColLateral";
        private const string _rdimRevitColumn = "RevitColumn";
        private const string _rdimRevitGirder = "RevitGirder";
        private const string _rdimRevitHBracing = "RevitHBracing";
        private const string _rdimRevitJoist = "RevitJoist";
        private const string _rdimRevitPurlin = "RevitPurlin";
        private const string _rdimRevitBeam = "RevitBeam";
        private const string _rdimRevitVBracing = "RevitVBracing";
        private const string _rdimRevitKBracing = "RevitKBracing";
        private const string _rdimRevitBracing = "RevitBracing";
        /// <summary>
        /// Suffix added by LateralStr for AnalyzeAs.StabilityBrace; for example RevitPurlin plus
        /// Lateral gives RevitPurlinLateral, which export detects with EndsWith and maps back to
        /// StabilityBrace.
        /// </summary>
        private const string _rdimLateral = "Lateral";
        #endregion

        

        /// <summary>
        /// Hands the strategy to the base class, which exposes the import and export context used
        /// throughout.
        /// </summary>
        public RobotBars(SMXStrategy strategy)
            : base(strategy)
        {}


        #region Import Actions (update, insert, delete)

        //Tato metoda vytvori v RSA obrazove prvky prutu na zaklade Smx a namapuje ID.
        internal void ImportBarsGeometryFromSmx(
            RobotStructureCache cache,
            Dictionary<int, int> userNodesId,
            IdMap1ToN userBarsId,
            IdMap1ToN userObjsId,
            out Dictionary<int, IList<IList<int>>> releasesToSet,
            out IList<Bar> superBars
            )
        {

            // Both outputs start empty on each call. releasesToSet maps an RSA bar number to a
            // pair of six-value release lists, start first and end second, and is consumed later
            // by ImportBarsSettingsFromSmx; superBars collects the deferred bars for
            // CreateSuperBars.
            releasesToSet = new Dictionary<int, IList<IList<int>>>();
            superBars = new List<Bar>();

            // The progress total counts every Smx bar, including degenerated bars that are skipped
            // and super bars that are deferred below.
            MessageStartElementsProcess(typeof(Bar), Import.SmxInput.Data.Bars.Count);

            foreach (Bar bar in Import.SmxInput.Data.Bars)
            {
                // A degenerated bar gets no RSA element: a warning carrying its foreign id goes to
                // the observer and its stored robot id is set to "-1".
                if (bar.IsDegenerated) {
                    var foreignId = ExternalParameters.GetSmxAttribute(bar, Import.SmxInput.Data.ForeignIdName);
                    AddMessageAboutIgnoredDegeneratedBarOnImport(bar, foreignId);
                    ExternalSmxParams.SetSmxRobotId(bar, "-1");
                    continue;
                }
                
                // Messages here use the Smx id, whereas the update path reports the RSA number.
                MessageProcessElement(typeof(Bar), bar.Id);

                // Number choice: a bar already present in userBarsId reuses its first mapped
                // native number, so it keeps its earlier number; otherwise the structure's
                // FreeNumber is raised past numbers claimed in either user map. Example:
                // FreeNumber is 10, userBarsId holds native 10 and userObjsId holds 11, so the bar
                // gets 12.
                int rsaId = 0;
                if (userBarsId.BySmxId.ContainsKey(bar.Id))
                    rsaId = userBarsId.BySmxId[bar.Id].First().NativeId;

                // Zero stands for "no mapping", so a mapping to native number 0 is handled like an
                // unmapped bar.
                if (rsaId == 0) {
                    rsaId = Import.Structure.Bars.FreeNumber;
                    while (userBarsId.ByNativeId.ContainsKey(rsaId) || userObjsId.ByNativeId.ContainsKey(rsaId))
                        rsaId++;
                }

                // A straight bar becomes one RSA bar between the RSA nodes that match its Smx
                // start and end nodes.
                if (bar.IsStraight)
                {
                    //pocatecni a koncovy uzel prutu

                    var smxStartNodeId = bar.StartNode;
                    // EnsureRsaNode resolves the Smx node id to an RSA node number through
                    // userNodesId and the shared cache.
                    int rsaStartNodeId = Import.Nodes.EnsureRsaNode(cache, smxStartNodeId, userNodesId);

                    var smxEndNodeId = bar.EndNode;
                    int rsaEndNodeId = Import.Nodes.EnsureRsaNode(cache, smxEndNodeId, userNodesId);

                    // The bar goes into the cache rather than straight into the structure.
                    // Sections, materials and other labels are assigned later in the settings
                    // pass.
                    cache.AddBar(rsaId, rsaStartNodeId, rsaEndNodeId, "", "", 0);

                    // userBarsId gains an entry only for a bar it did not know yet, so a reused
                    // number is not mapped twice. The session BarsIdMap always gets the pair,
                    // because ImportBarsSettingsFromSmx iterates exactly that map to find the RSA
                    // bars it configures.
                    if (!userBarsId.BySmxId.ContainsKey(bar.Id))
                        userBarsId.AddMap(bar.Id, rsaId);
                    Import.SessionData.BarsIdMap.AddMap(bar.Id, rsaId);

                    //next prut bude mit jine ID
                    ExternalSmxParams.SetSmxRobotIds(bar, new[] { rsaId });

                    // show releases only if they really exist
                    if (bar.StartReleases != null && bar.EndReleases != null && bar.StartReleases.Count == 6 && bar.EndReleases.Count == 6)
                        releasesToSet.Add(rsaId, new List<IList<int>> {bar.StartReleases, bar.EndReleases});

                    // Moves to the next number that neither user map claims; the same stepping
                    // separates consecutive polyline segments below.
                    do
                    {
                        rsaId++;
                    } while (userBarsId.ByNativeId.ContainsKey(rsaId) || userObjsId.ByNativeId.ContainsKey(rsaId));
                }
                else
                {
                    // A non-straight bar whose RobotSuperBar attribute reads "1" carries the
                    // attribute that ExportBarsToSmx writes for RSA super bars. It is not split
                    // here but handed back to the caller.
                    bool isSuperbar = false;
                    if (ExternalParameters.GetSmxAttribute(bar, "RobotSuperBar") == "1")
                        isSuperbar = true;

                    if (isSuperbar)
                    {
                        // Deferred bars get no number, no ID mapping and no robot id in this pass.
                        // CreateSuperBars later needs the simple bars between their tessellation
                        // nodes to exist already.
                        superBars.Add(bar);
                    }
                    else
                    {
                        //tenhle kod pouzit pouze v pripade kdy bar ma uzly vice nez jen dva (mozna se hodi u nejakeho jineho modelu;-) )

                        List<int> listOfBarsAdded = new List<int>();
                        // Each pair of consecutive tessellation nodes becomes its own RSA bar with
                        // its own number. Example: four tessellation nodes give three bars,
                        // numbered 20, 21 and 22 when 20 is free and none of them is claimed. With
                        // fewer than two nodes the loop does nothing, and the bar is written back
                        // with an empty id list.
                        for (int i = 1; i < bar.Tessellation.Count; i++)   
                        {
                            var smxStartNodeId = bar.Tessellation[i - 1];
                            int rsaStartNodeId = Import.Nodes.EnsureRsaNode(cache, bar.Tessellation[i - 1], userNodesId);

                            var smxEndNodeId = bar.Tessellation[i];
                            int rsaEndNodeId = Import.Nodes.EnsureRsaNode(cache, bar.Tessellation[i], userNodesId);

                            cache.AddBar(rsaId, rsaStartNodeId, rsaEndNodeId, "", "", 0);

                            // Every segment number is recorded under the same Smx id unless that
                            // number is already mapped, so userBarsId ends with one Smx bar
                            // pointing to all of its segments.
                            if (!userBarsId.BySmxId.ContainsKey(bar.Id) || !userBarsId.ByNativeId.ContainsKey(rsaId))
                            {
                                userBarsId.AddMap(bar.Id, rsaId);
                            }
                            // The session map gets every segment, so the settings pass applies
                            // this Smx bar's section, material, name and gamma to each segment in
                            // turn.
                            Import.SessionData.BarsIdMap.AddMap(bar.Id, rsaId);
                            listOfBarsAdded.Add(rsaId);

                            // Releases are split over the polyline. The first segment takes the
                            // start release with a zero end, the last segment takes the end
                            // release with a zero start, and middle segments get no entry. With
                            // exactly two tessellation nodes the single segment matches the first
                            // case, so only the start release is kept.
                            if (bar.StartReleases != null && bar.EndReleases != null && bar.StartReleases.Count == 6 && bar.EndReleases.Count == 6)
                            {
                                //naimportuji jen uvolneni na prvnim a posledni body polylinie

                                if (i == 1)
                                {
                                    //start release only
                                    releasesToSet.Add(rsaId, new List<IList<int>>(){ bar.StartReleases,  new List<int>{0, 0, 0, 0, 0, 0} });
                                }
                                else if (i == bar.Tessellation.Count - 1)
                                {
                                    //end release only                                   
                                    releasesToSet.Add(rsaId, new List<IList<int>>() { new List<int> { 0, 0, 0, 0, 0, 0 }, bar.EndReleases });
                                }
                            }

                            // Steps to the next unclaimed number so the next segment does not
                            // reuse this one.
                            do
                            {
                                rsaId++;
                            } while (userBarsId.ByNativeId.ContainsKey(rsaId) || userObjsId.ByNativeId.ContainsKey(rsaId));

                            
                        }
                        // The robot id list holds the segment numbers in tessellation order.
                        ExternalSmxParams.SetSmxRobotIds(bar, listOfBarsAdded);
                    }
                    
                }
            }

            MessageEndElementsProcess(typeof(Bar));
        }

        //VYBRANO: vrati nejblizsi volne ID pruvku v rsa
        private int GetFreeNumber() {
            // Starts from the structure's FreeNumber and raises it to one above the highest
            // existing bar number, so the result lies above every bar in the structure. Example:
            // FreeNumber is 5 while bars 1, 2 and 7 exist, so the result is 8. Each call walks all
            // bars, and InsertBarGeometryFromSmxAction calls it once for every unmapped bar.
            int ret = Import.Structure.Bars.FreeNumber;

            var barList = Import.Structure.Bars.GetAll();
            // RobotOM collections are walked from 1 to Count, as in every loop over them in this
            // file.
            for (int i = 1; i <= barList.Count; i++)
            {
                if (((RobotBar)barList.Get(i)).Number >= ret) {
                    ret = ((RobotBar)barList.Get(i)).Number + 1;
                }
            }
            return ret;
        }

        /// <summary>
        /// Insert-action counterpart of ImportBarsGeometryFromSmx. Only Insert actions on the Bar
        /// table are processed, and a fresh release dictionary is returned for
        /// InsertBarsSettingsFromSmxActions. Each action runs inside its own try, so a failing bar
        /// is reported through HandleImportException while the rest continue.
        /// </summary>
        internal void InsertBarsGeometryFromSmxActions(
            TransferPlan plan,
            RobotStructureCache cache,
            Dictionary<int, int> userNodesId,
            IdMap1ToN userBarsId,
            IdMap1ToN userObjsId,
            out Dictionary<int, IList<IList<int>>> releasesToSet
            )
        {
            releasesToSet = new Dictionary<int, IList<IList<int>>>();

            List<TransferAction> barActions = plan.Actions.Where(a => a.AffectedTable == ETable.Bar && a.Kind == TransferAction.ActionKind.Insert).ToList();

            MessageStartElementsProcess(typeof(Bar), barActions.Count);

            foreach (TransferAction barAction in barActions)
                try
                {
                    InsertBarGeometryFromSmxAction(plan, cache, userNodesId, userBarsId, userObjsId, releasesToSet, barAction);
                }
                catch (Exception ex)
                {
                    Import.HandleImportException(plan, barAction, ex);
                }

            MessageEndElementsProcess(typeof(Bar));
        }

        /// <summary>
        /// Places one inserted bar. Unlike ImportBarsGeometryFromSmx it does not check the
        /// RobotSuperBar attribute, so every non-straight bar is split into segments here. Unmapped
        /// bars take their first candidate number from GetFreeNumber rather than from FreeNumber.
        /// </summary>
        private void InsertBarGeometryFromSmxAction(
            TransferPlan plan,
            RobotStructureCache cache,
            Dictionary<int, int> userNodesId,
            IdMap1ToN userBarsId,
            IdMap1ToN userObjsId,
            Dictionary<int, IList<IList<int>>> releasesToSet,
            TransferAction barAction)
        {
            // The incoming entity is the bar as it appears in the new Smx model.
            Bar bar = (Bar)plan.getIncomingEntity(barAction);
            if (bar.IsDegenerated)
            {
                // Degenerated bars are reported with the action-based warning and get robot id
                // "-1", as on full import.
                AddMessageAboutIgnoredDegeneratedBarOnUpdate(plan, barAction);
                ExternalSmxParams.SetSmxRobotId(bar, "-1");
                return;
            }
            
            MessageProcessElement(typeof(Bar), bar.Id);

            // Same number choice as in ImportBarsGeometryFromSmx: reuse the first mapped native
            // number, or else search upward from a free number past both user maps.
            int rsaId = 0;
            if (userBarsId.BySmxId.ContainsKey(bar.Id))
                rsaId = userBarsId.BySmxId[bar.Id].First().NativeId;

            if (rsaId == 0)
            {
                //po vykresleni prutu se musi najit indexece prostor ID v RSA, toto je zdrzujici jsme-li v loopu
                rsaId = GetFreeNumber();
                // Numbers already claimed by user bars or user objects are passed over one at a
                // time.
                while (userBarsId.ByNativeId.ContainsKey(rsaId) || userObjsId.ByNativeId.ContainsKey(rsaId))
                    rsaId++;    //najde se nejblizsi dalsi
            }              

            // Straight bar: one RSA bar between the resolved end nodes, mapped and written back as
            // in the full import.
            if (bar.IsStraight)
            {
                //pocatecni a koncovy uzel prutu

                var smxStartNodeId = bar.StartNode;
                int rsaStartNodeId = Import.Nodes.EnsureRsaNode(cache, smxStartNodeId, userNodesId);

                var smxEndNodeId = bar.EndNode;
                int rsaEndNodeId = Import.Nodes.EnsureRsaNode(cache, smxEndNodeId, userNodesId);

                cache.AddBar(rsaId, rsaStartNodeId, rsaEndNodeId, "", "", 0);

                if (!userBarsId.BySmxId.ContainsKey(bar.Id))
                    userBarsId.AddMap(bar.Id, rsaId);
                // BarsIdMap is what InsertBarSettingsFromSmxAction reads to find this bar's RSA
                // number.
                Import.SessionData.BarsIdMap.AddMap(bar.Id, rsaId);

                //next prut bude mit jine ID
                ExternalSmxParams.SetSmxRobotIds(bar, new[] { rsaId });

                //try to set releases only if they exist
                if (bar.StartReleases != null && bar.EndReleases != null && bar.StartReleases.Count == 6 && bar.EndReleases.Count == 6)
                    releasesToSet.Add(rsaId, new List<IList<int>>() { bar.StartReleases, bar.EndReleases });

                do
                {
                    rsaId++;
                } while (userBarsId.ByNativeId.ContainsKey(rsaId) || userObjsId.ByNativeId.ContainsKey(rsaId));
            }
            else
            {
                //polylinie
                //tenhle kod pouzit pouze v pripade kdy bar ma uzly vice nez jen dva (mozna se hodi u nejakeho jineho modelu;-) )

                List<int> listOfBarsAdded = new List<int>();
                // Polyline: one RSA bar for each tessellation edge, with releases only on the
                // first and last edges, following the same rules as the full import.
                for (int i = 1; i < bar.Tessellation.Count; i++)
                {
                    var smxStartNodeId = bar.Tessellation[i - 1];
                    int rsaStartNodeId = Import.Nodes.EnsureRsaNode(cache, bar.Tessellation[i - 1], userNodesId);

                    var smxEndNodeId = bar.Tessellation[i];
                    int rsaEndNodeId = Import.Nodes.EnsureRsaNode(cache, bar.Tessellation[i], userNodesId);

                    cache.AddBar(rsaId, rsaStartNodeId, rsaEndNodeId, "", "", 0);

                    if (!userBarsId.BySmxId.ContainsKey(bar.Id) || !userBarsId.ByNativeId.ContainsKey(rsaId))
                    {
                        userBarsId.AddMap(bar.Id, rsaId);
                    }
                    Import.SessionData.BarsIdMap.AddMap(bar.Id, rsaId);
                    listOfBarsAdded.Add(rsaId);

                    //releases
                    // show releases only if they really exist
                    if (bar.StartReleases != null && bar.EndReleases != null && bar.StartReleases.Count == 6 && bar.EndReleases.Count == 6)
                    {
                        //naimportuji jen uvolneni na prvnim a posledni body polylinie
                        
                        if (i == 1)
                        {
                            //start release only
                            releasesToSet.Add(rsaId, new List<IList<int>>() { bar.StartReleases, new List<int> { 0, 0, 0, 0, 0, 0 } });
                        }
                        else if (i == bar.Tessellation.Count - 1)
                        {
                            //end release only                                   
                            releasesToSet.Add(rsaId, new List<IList<int>>() { new List<int> { 0, 0, 0, 0, 0, 0 }, bar.EndReleases });
                        }
                    }

                    do
                    {
                        rsaId++;
                    } while (userBarsId.ByNativeId.ContainsKey(rsaId) || userObjsId.ByNativeId.ContainsKey(rsaId));
                }

                ExternalSmxParams.SetSmxRobotIds(bar, listOfBarsAdded);
            }
        }

        /// <summary>
        /// Called from both the insert path and the update path; builds a warning from the plan and
        /// action and passes it to the observer.
        /// </summary>
        private void AddMessageAboutIgnoredDegeneratedBarOnUpdate(TransferPlan plan, TransferAction action)
        {
            var message = new TransferActionMessage(plan, action, Message.MessageType.Warning);
            _strategy.Observer.Message(message);
        }

        /// <summary>
        /// The full import has no TransferAction, so the warning is built from an Insert kind, the
        /// Bar table, the Smx id and the foreign id.
        /// </summary>
        private void AddMessageAboutIgnoredDegeneratedBarOnImport(Bar bar, string foreignId) {
            var message = new TransferActionMessage(TransferAction.ActionKind.Insert, ETable.Bar, bar.Id, foreignId, Message.MessageType.Warning);
            _strategy.Observer.Message(message);
        }

        /// <summary>
        /// Update-action counterpart of the geometry pass. It processes only Update actions on the
        /// Bar table, each in its own try, so one failure does not stop the others. It moves end
        /// nodes of existing RSA bars and returns no release data.
        /// </summary>
        internal void UpdateBarsGeometryFromSmxActions(
            TransferPlan plan)
        {

            List<TransferAction> barActions = plan.Actions.Where(a => a.AffectedTable == ETable.Bar && a.Kind == TransferAction.ActionKind.Update).ToList();

            MessageStartElementsProcess(typeof(Bar), barActions.Count);

            foreach (TransferAction barAction in barActions)
                try
                {
                    UpdateBarGeometryFromSmxAction(plan, barAction);
                }
                catch (Exception ex)
                {
                    Import.HandleImportException(plan, barAction, ex);
                }

            MessageEndElementsProcess(typeof(Bar));
        }

        /// <summary>
        /// Works by id counts. One base id and one incoming id update the existing RSA bar in
        /// place. When only the incoming count is one, the base native numbers are copied to the
        /// incoming bar. Any other combination changes nothing.
        /// </summary>
        private void UpdateBarGeometryFromSmxAction(
            TransferPlan plan,
            TransferAction barAction)
        {
            // nodes may have been merged and stored in different bars in Smx
            if (barAction.BaseSmxIds.Count == 1 && barAction.IncomingSmxIds.Count == 1)
            {
                // bar is the new state and smxBar the previous one; either cast throws if the
                // entity is not a Bar.
                Bar bar = (Bar)plan.getIncomingEntity(barAction);
                Bar smxBar = (Bar)plan.getBaseEntity(barAction);
                if (bar.IsDegenerated)
                {
                    AddMessageAboutIgnoredDegeneratedBarOnUpdate(plan, barAction);
                    ExternalSmxParams.SetSmxRobotId(bar, "-1");
                    return;
                }
                // The RSA number is the base entity's stored native id. A non-numeric value throws
                // in int.Parse and is reported by the caller's exception handler.
                int rsaId = int.Parse(plan.getBaseEntityNativeId(barAction));
                
                MessageProcessElement(typeof(Bar), rsaId);

                // Only a bar that was and still is straight has its end nodes moved; a polyline
                // keeps its segments. In both cases the robot id is rewritten below.
                if (bar.IsStraight && smxBar.IsStraight)
                {
                    //set new start and end node to bar object
                    //ONLY straight bars -> objects A-B

                    int? startNodeId = RobotNodes.DecodeNodeNumberFormRobotId(ExternalSmxParams.GetSmxRobotId(
                        plan.IncomingModel.Data.NodesById[bar.StartNode]));
                    // End node numbers come from the robot id stored on the incoming Smx node,
                    // decoded by RobotNodes, so node ids must already be stored on those Smx
                    // nodes. When decoding yields no value, that end is left as it is.
                    int? endNodeId = RobotNodes.DecodeNodeNumberFormRobotId(ExternalSmxParams.GetSmxRobotId(
                        plan.IncomingModel.Data.NodesById[bar.EndNode]));

                    // The bar is taken from the structure itself rather than a cache, so this path
                    // needs the bar to exist in RSA.
                    var rsaBar = (RobotBar)Import.Structure.Bars.Get(rsaId);
                    // A node is written only when it differs from the current one.
                    if (startNodeId.HasValue && rsaBar.StartNode != startNodeId)
                        rsaBar.StartNode = startNodeId.Value;
                    if (endNodeId.HasValue && rsaBar.EndNode != endNodeId)
                        rsaBar.EndNode = endNodeId.Value;
                }

                // The RSA number is written back as the robot id even when neither end moved.
                ExternalSmxParams.SetSmxRobotId(bar, rsaId.ToString());
            }
            else if (barAction.IncomingSmxIds.Count == 1)
            {
                // vzhledem k ukonceni cinne skupiny neni dal aktivni, pouze zkopiruji ID do Revitu!!!
                List<int> listOfBarPartsId = plan.getBaseEntitiesNativeIds(barAction).Select(s => int.Parse(s)).ToList();
                // Several base bars merged into one incoming bar: geometry is left alone, and the
                // incoming bar receives all their native numbers, parsed as integers in the order
                // getBaseEntitiesNativeIds returns them.
                ExternalSmxParams.SetSmxRobotIds((Bar)plan.getIncomingEntity(barAction), listOfBarPartsId);
            }
        }
        #endregion



        #region Import labels and attributes (insert, update, delete)

        //Tato metoda nastavi obrazovym prvkum barovym atributum jako je prurez, material atd. podle smx modelu.
        // Takze se importuji atributy a ne pouze obrazove prvky !
        internal void ImportBarsSettingsFromSmx(
            Dictionary<int, IList<IList<int>>> releasesToSet)
        {

            // The settings pass works from the session BarsIdMap filled by the geometry pass, so
            // it only sees bars placed there; deferred super bars are not in it. The query is lazy
            // and is enumerated once for the count and again by the loop.
            var rsaBarIds = Import.SessionData.BarsIdMap.Select(e => e.NativeId);

            MessageStartElementsProcess(typeof(Bar), rsaBarIds.Count());

            // Bar edits are grouped between BeginMultiOperation and EndMultiOperation around the
            // whole loop.
            Import.Structure.Bars.BeginMultiOperation();

            foreach (int rsaBarId in rsaBarIds)
            {
                MessageProcessElement(typeof(Bar), rsaBarId);

                // The lookup runs from native number to Smx id to Smx bar. All segments of a
                // polyline therefore resolve to the same Smx bar and receive the same section,
                // material, name and gamma.
                Bar barSmx = Import.SmxInput.Data.BarsById[Import.SessionData.BarsIdMap.ByNativeId[rsaBarId].SmxId];

                // Fetches the RSA bar, then applies releases only when the geometry pass stored a
                // start/end pair for this exact number. Middle polyline segments and bars without
                // two six-value lists get none.
                RobotBar barRsa = (RobotBar)Import.Structure.Bars.Get(rsaBarId);
                
                // ---
                // Release
                if (releasesToSet.ContainsKey(rsaBarId) && releasesToSet[rsaBarId].Count == 2)
                    Import.Bars.SetRobotBarReleases(rsaBarId, releasesToSet[rsaBarId][0], releasesToSet[rsaBarId][1]);

                // ---
                // StructuralType
                barRsa.StructuralType = SmxStructuralType2Rsa(barSmx.StructuralType);

                // ---
                // Section
                Section sectionSmx;

                // The section label is set only when the Smx section exists and the Sections
                // aspect is selected. If the section exists but the aspect is off, sectionSmx is
                // still filled, so the member-type step below still runs from its material type.
                // If the id is unknown, TryGetValue leaves it null and that step is skipped.
                if (Import.SmxInput.Data.SectionsById.TryGetValue(barSmx.SectionId, out sectionSmx) && Import.AspectSelection.Sections)
                {
                    // EnsureRsaSectionLabel takes the bar's structural type as well as the
                    // section, and returns the label name to assign.
                    string rsaSectionLabel = Import.Sections.EnsureRsaSectionLabel(sectionSmx, barSmx.StructuralType);
                    barRsa.SetLabel(RobotOM.IRobotLabelType.I_LT_BAR_SECTION, rsaSectionLabel);
                }

                // ---
                // Material
                Material materialSmx;

                // A material label is assigned only when the Smx material exists and
                // EnsureRsaMaterialLabel returns a non-empty name; otherwise the bar keeps its
                // current material.
                if (Import.SmxInput.Data.MaterialsById.TryGetValue(barSmx.MaterialId, out materialSmx))
                {
                    string rsaMaterialLabel = Import.Materials.EnsureRsaMaterialLabel(materialSmx);
                    if (rsaMaterialLabel != "")
                        barRsa.SetLabel(IRobotLabelType.I_LT_MATERIAL, rsaMaterialLabel);
                }

                // ---
                // Name
                barRsa.NameTemplate = barSmx.Name != null ? (barSmx.Name != "" ? barSmx.Name : "%t_%n") : "%t_%n";

                //required due to sloping
                barRsa.Gamma = barSmx.Gamma;

                // Member-type labels are written only when the RSA access reports SupportsRdim and
                // a section was found, and the section's material type picks the label. Concrete
                // also gets the predefined concrete bar member definition. Wood gets only a member
                // type. Steel and any other material type go through EnsureSteelMemberTypeLabel.
                if (Import.RobotAccess.SupportsRdim && sectionSmx != null)
                {
                    switch (sectionSmx.MaterialType)
                    {
                        case MaterialType.Concrete:
                            barRsa.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureConcreteMemberTypeLabel(barSmx.StructuralType));
                            barRsa.SetLabel(IRobotLabelType.I_LT_BAR_MEMBER_DEFINITION, Import.Structure.Labels.GetPredefinedName(IRobotPredefinedLabel.I_PL_BMEMB_BETON));
                            break;
                        case MaterialType.Wood:
                            barRsa.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureWoodMemberTypeLabel(barSmx.StructuralType));
                            break;
                        default:
                            // EnsureSteelMemberTypeLabel can return an empty name, for instance
                            // when no name fits the usage and type or the label could not be
                            // created; that value is still passed to SetLabel.
                            barRsa.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureSteelMemberTypeLabel(
                                barSmx.StructuralInstanceUsage, barSmx.StructuralType, barSmx.AnalyzeAs));
                            break;
                    }
                }


            }

            Import.Structure.Bars.EndMultiOperation();

            MessageEndElementsProcess(typeof(Bar));
        }

        //Tato metoda nastavi obrazovym prvkum barovym atributum jako je prurez, material atd. podle smx actions.
        // Takze se importuji atributy a ne pouze obrazove prvky !
        internal void InsertBarsSettingsFromSmxActions(
            TransferPlan plan,
            Dictionary<int, IList<IList<int>>> releasesToSet)
        {

            // Uses the same Insert-action filter as InsertBarsGeometryFromSmxActions. It should
            // receive the release dictionary that method returned, since releases are looked up by
            // the RSA numbers it assigned.
            List<TransferAction> barActions = plan.Actions.Where(a => a.AffectedTable == ETable.Bar && a.Kind == TransferAction.ActionKind.Insert).ToList();

            MessageStartElementsProcess(typeof(Bar), barActions.Count);

            foreach (TransferAction barAction in barActions)
                try
                {
                    InsertBarSettingsFromSmxAction(plan, releasesToSet, barAction);
                }
                catch (Exception ex)
                {
                    Import.HandleImportException(plan, barAction, ex);
                }

            MessageEndElementsProcess(typeof(Bar));
        }

        /// <summary>
        /// Creates the deferred super bars. For each one it collects the simple RSA bars lying
        /// along its tessellation, then creates a super bar from their numbers under a reused or
        /// free number.
        /// </summary>
        internal void CreateSuperBars(
            IList<Bar> superBars, 
            Dictionary<int, int> userNodesId,
            IdMap1ToN userBarsId,
            IdMap1ToN userObjsId
            )
        {
            // One fresh cache serves all node lookups in this method.
            RobotStructureCache cache = _strategy.Structure.CreateCache();

            foreach (var superBar in superBars) {
                string superBarString = "";
                // For each tessellation edge, the simple bars joining its two nodes are found and
                // their numbers are appended to a space-separated list. Example: tessellation n1,
                // n2, n3, with bar 5 from n1 to n2 and bar 6 from n2 to n3, gives "5 6 ".
                for (int j = 1; j < superBar.Tessellation.Count; j++)
                {
                    int rsaStartNodeId = 0;
                    int rsaEndNodeId = 0;

                    rsaStartNodeId = _strategy.Nodes.EnsureRsaNode(cache, superBar.Tessellation[j - 1], userNodesId);
                    rsaEndNodeId = _strategy.Nodes.EnsureRsaNode(cache, superBar.Tessellation[j], userNodesId);


                    // Two bar selections gather the bars connected to the start node and to the
                    // end node. The node selection is reused for both lookups after Clear.
                    RobotSelection barRsaSelection = _strategy.Structure.Selections.Create(IRobotObjectType.I_OT_BAR);
                    RobotSelection barRsaSelection2 = _strategy.Structure.Selections.Create(IRobotObjectType.I_OT_BAR);
                    RobotSelection nodeRsaSelection = _strategy.Structure.Selections.Create(IRobotObjectType.I_OT_NODE);

                    nodeRsaSelection.AddOne(rsaStartNodeId);
                    // GetConnectedBars takes the node selection as text and returns the numbers of
                    // the bars connected to it.
                    IRobotNumbersArray barsStartNodeC = _strategy.Structure.Nodes.GetConnectedBars(nodeRsaSelection.ToText());
                    for (int k = 1; k <= barsStartNodeC.Count; k++)
                        barRsaSelection.AddOne(barsStartNodeC.Get(k));

                    nodeRsaSelection.Clear();
                    nodeRsaSelection.AddOne(rsaEndNodeId);
                    barsStartNodeC = _strategy.Structure.Nodes.GetConnectedBars(nodeRsaSelection.ToText());
                    for (int k = 1; k <= barsStartNodeC.Count; k++)
                        barRsaSelection2.AddOne(barsStartNodeC.Get(k));

                    // And keeps only bars present in both selections, that is, bars touching both
                    // nodes. If several bars join the same pair of nodes, all of them are listed.
                    barRsaSelection.And(barRsaSelection2);

                    for (int k = 1; k <= barRsaSelection.Count; k++)
                    {
                        superBarString += _strategy.Structure.Bars.Get(barRsaSelection.Get(k)).Number + " ";
                    }
                }

                // When no edge has a connecting bar the super bar is skipped; it gets no number,
                // mapping or robot id.
                if (superBarString.Length == 0)
                {
                    continue;
                }

                // Numbering follows the same reuse-or-search rule as simple bars. The super bar's
                // number is not added to userBarsId or the session map here, so the settings pass
                // does not configure it.
                int rsaId = 0;
                if (userBarsId.BySmxId.ContainsKey(superBar.Id))
                    rsaId = userBarsId.BySmxId[superBar.Id].First().NativeId;

                if (rsaId == 0)
                {
                    rsaId = Import.Structure.Bars.FreeNumber;
                    while (userBarsId.ByNativeId.ContainsKey(rsaId) || userObjsId.ByNativeId.ContainsKey(rsaId))
                        rsaId++;
                }

                // CreateSuperBar takes the chosen number and the list of simple bar numbers built
                // above.
                Import.Structure.Bars.CreateSuperBar(rsaId, superBarString);
            }
            
        }

        // here must be StructuralType always assigned to bar
        private void InsertBarSettingsFromSmxAction(
            TransferPlan plan,
            Dictionary<int, IList<IList<int>>> releasesToSet,
            TransferAction barAction)
        {
            // Applies the same steps as the loop body of ImportBarsSettingsFromSmx to one inserted
            // bar, but without multi-operation batching. Degenerated bars were never placed, so
            // they are skipped.
            Bar barSmx = (Bar)plan.getIncomingEntity(barAction);
            if (barSmx.IsDegenerated)
            {
                return;
            }
            
            // Single requires exactly one session-map entry for this Smx id. A polyline inserted
            // as several segments has more than one, so Single throws and the caller reports the
            // action through HandleImportException instead of configuring the segments.
            int rsaId =
                Import.SessionData.BarsIdMap.BySmxId[barSmx.Id].Single().
                NativeId;

            MessageProcessElement(typeof(Bar), rsaId);

            // Releases follow the full-import rule: they are applied only when the geometry pass
            // stored a start/end pair for this number.
            RobotBar barRsa = (RobotBar)Import.Structure.Bars.Get(rsaId);

            // ---
            // Release
            if (releasesToSet.ContainsKey(rsaId) && releasesToSet[rsaId].Count == 2)
                Import.Bars.SetRobotBarReleases(rsaId, releasesToSet[rsaId][0], releasesToSet[rsaId][1]);

            // ---
            // StructuralType
            barRsa.StructuralType = SmxStructuralType2Rsa(barSmx.StructuralType);

            // ---
            // Section
            Section sectionSmx;

            // The section needs both an existing Smx section and the Sections aspect. sectionSmx
            // stays filled for the member-type step even when the aspect is off.
            if (Import.SmxInput.Data.SectionsById.TryGetValue(barSmx.SectionId, out sectionSmx) && Import.AspectSelection.Sections)
            {
                string rsaSectionLabel = Import.Sections.EnsureRsaSectionLabel(sectionSmx, barSmx.StructuralType);
                barRsa.SetLabel(RobotOM.IRobotLabelType.I_LT_BAR_SECTION, rsaSectionLabel);
            }

            // ---
            // Material
            Material materialSmx;

            if (Import.SmxInput.Data.MaterialsById.TryGetValue(barSmx.MaterialId, out materialSmx))
            {
                string rsaMaterialLabel = Import.Materials.EnsureRsaMaterialLabel(materialSmx);
                if (rsaMaterialLabel != "")
                    barRsa.SetLabel(IRobotLabelType.I_LT_MATERIAL, rsaMaterialLabel);
            }

            // ---
            // Name
            barRsa.NameTemplate = barSmx.Name != null ? (barSmx.Name != "" ? barSmx.Name : "%t_%n") : "%t_%n";

            //required due to sloping
            barRsa.Gamma = barSmx.Gamma;

            // The member-type label is chosen by the section's material type, exactly as in
            // ImportBarsSettingsFromSmx.
            if (Import.RobotAccess.SupportsRdim && sectionSmx != null)
            {
                switch (sectionSmx.MaterialType)
                {
                    case MaterialType.Concrete:
                        barRsa.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureConcreteMemberTypeLabel(barSmx.StructuralType));
                        barRsa.SetLabel(IRobotLabelType.I_LT_BAR_MEMBER_DEFINITION, Import.Structure.Labels.GetPredefinedName(IRobotPredefinedLabel.I_PL_BMEMB_BETON));
                        break;
                    case MaterialType.Wood:
                        barRsa.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureWoodMemberTypeLabel(barSmx.StructuralType));
                        break;
                    default:
                        barRsa.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureSteelMemberTypeLabel(
                            barSmx.StructuralInstanceUsage, barSmx.StructuralType, barSmx.AnalyzeAs));
                        break;
                }
            }
        }

        /// <summary>
        /// Update-action counterpart of the settings pass. Each action is isolated in its own try
        /// and, on failure, reported through HandleImportException.
        /// </summary>
        internal void UpdateBarsSettingsFromSmxActions(
            TransferPlan plan)
        {

            List<TransferAction> barActions = plan.Actions.Where(a => a.AffectedTable == ETable.Bar && a.Kind == TransferAction.ActionKind.Update).ToList();

            MessageStartElementsProcess(typeof(Bar), barActions.Count);

            foreach (TransferAction barAction in barActions)
                try
                {
                    UpdateBarSerringsFromSmxAction(plan, barAction);
                }
                catch (Exception ex)
                {
                    Import.HandleImportException(plan, barAction, ex);
                }

            MessageEndElementsProcess(typeof(Bar));
        }

        /// <summary>
        /// Applies to the existing RSA bar only what changed between the base (previous) bar and
        /// the incoming (new) bar. Actions where bars were merged or split, with more than one base
        /// or incoming id, are left alone, and so are degenerated new bars.
        /// </summary>
        private void UpdateBarSerringsFromSmxAction(
            TransferPlan plan,
            TransferAction barAction)
        {
            // nodes may have been merged and stored in different bars in Smx
            if (barAction.BaseSmxIds.Count > 1 || barAction.IncomingSmxIds.Count > 1)
                return;

            Bar barNew = (Bar)plan.getIncomingEntity(barAction);
            Bar barOld = (Bar)plan.getBaseEntity(barAction);

            if (barNew.IsDegenerated)
            {
                return;
            }
            
            // The RSA number comes from the base entity, the bar that was previously transferred.
            int rsaId =
                int.Parse(plan.getBaseEntityNativeId(barAction));
            
            MessageProcessElement(typeof(Bar), rsaId);

            var rsaBar = (RobotBar)Import.Structure.Bars.Get(rsaId);

            // Releases are rewritten when either end differs according to AreReleasesDifferent,
            // and only if the new bar has both lists; when it has none, the existing RSA release
            // label stays. SetRobotBarReleases also ignores lists that are not six long.
            if (
                AreReleasesDifferent(barNew.StartReleases, barOld.StartReleases) ||
                AreReleasesDifferent(barNew.EndReleases, barOld.EndReleases)
                )
            {

                // show releases only if they really exist
                if (barNew.StartReleases != null && barNew.EndReleases != null)
                    Import.Bars.SetRobotBarReleases(rsaId, barNew.StartReleases, barNew.EndReleases);
            }

            // ---
            // StructuralType

            if (barNew.StructuralType != barOld.StructuralType)
                rsaBar.StructuralType = SmxStructuralType2Rsa(barNew.StructuralType);

            // ---
            // Section

            Section sectionSmxNew, sectionSmxOld;
            // The old section is looked up in the base model and may be null; the new one comes
            // from the current Smx input.
            plan.BaseModel.Data.SectionsById.TryGetValue(barOld.SectionId, out sectionSmxOld);

            if (Import.SmxInput.Data.SectionsById.TryGetValue(barNew.SectionId, out sectionSmxNew) && Import.AspectSelection.Sections)
            {
                // The section label is reassigned when there was no old section or when the
                // section name changed. A section that keeps its name but changes other properties
                // leaves the label as it is, and so does a structural type change on its own.
                // Example: old S1 and new S1 give no change; old S1 and new S2 give a new label.
                if (sectionSmxOld == null ||
                    (sectionSmxNew != null && sectionSmxOld.Name != sectionSmxNew.Name))
                {
                    string rsaSectionLabel = Import.Sections.EnsureRsaSectionLabel(sectionSmxNew, barNew.StructuralType);
                    rsaBar.SetLabel(RobotOM.IRobotLabelType.I_LT_BAR_SECTION, rsaSectionLabel);
                }
            }

            // ---
            // Material

            Material materialSmxNew;

            if (Import.SmxInput.Data.MaterialsById.TryGetValue(barNew.MaterialId, out materialSmxNew))
            {
                Material materialSmxOld;
                plan.BaseModel.Data.MaterialsById.TryGetValue(barOld.MaterialId, out materialSmxOld);

                // Materials follow the same rule: the label is reassigned only when there was no
                // old material or the name changed, and only when a non-empty label name comes
                // back.
                if (materialSmxOld == null || (materialSmxNew != null && materialSmxOld.Name != materialSmxNew.Name))
                {
                    string rsaMaterialLabel = Import.Materials.EnsureRsaMaterialLabel(materialSmxNew);
                    if (rsaMaterialLabel != "")
                        rsaBar.SetLabel(IRobotLabelType.I_LT_MATERIAL, rsaMaterialLabel);
                }
            }

            // ---
            // Name
            if (rsaBar.Name == "")
                rsaBar.NameTemplate = barNew.Name != null ? (barNew.Name != "" ? barNew.Name : "%t_%n") : "%t_%n";

            //povinné z důvodu naklánění profilu
            if (rsaBar.Gamma != barNew.Gamma)
                rsaBar.Gamma = barNew.Gamma;

            // The member-type label is rebuilt when there was no old section, or when the material
            // type, AnalyzeAs, structural type or instance usage changed. A changed section name
            // alone does not trigger it.
            if (Import.RobotAccess.SupportsRdim && sectionSmxNew != null)
            {
                if (sectionSmxOld == null ||
                    sectionSmxNew.MaterialType != sectionSmxOld.MaterialType ||
                    barNew.AnalyzeAs != barOld.AnalyzeAs ||
                    barNew.StructuralType != barOld.StructuralType ||
                    barNew.StructuralInstanceUsage != barOld.StructuralInstanceUsage)
                {
                    switch (sectionSmxNew.MaterialType)
                    {
                        case MaterialType.Concrete:
                            rsaBar.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureConcreteMemberTypeLabel(barNew.StructuralType));
                            rsaBar.SetLabel(IRobotLabelType.I_LT_BAR_MEMBER_DEFINITION, Import.Structure.Labels.GetPredefinedName(IRobotPredefinedLabel.I_PL_BMEMB_BETON));
                            break;
                        case MaterialType.Wood:
                            rsaBar.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureWoodMemberTypeLabel(barNew.StructuralType));
                            break;
                        default:
                            rsaBar.SetLabel(IRobotLabelType.I_LT_MEMBER_TYPE, EnsureSteelMemberTypeLabel(
                                barNew.StructuralInstanceUsage, barNew.StructuralType, barNew.AnalyzeAs));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Compares two release lists and treats null and empty as the same "no releases" state.
        /// Both absent gives false. One absent and the other present gives true. Both present
        /// compares element by element in order, so [1,0,0,0,0,0] against [0,1,0,0,0,0] gives true.
        /// </summary>
        private bool AreReleasesDifferent(ObservableCollection<int> releases1, ObservableCollection<int> releases2)
        {
            // At least one side has release values.
            if ((releases1 != null && releases1.Count != 0) || (releases2 != null && releases2.Count != 0))
            {
                // One side missing while the other has values counts as a difference. Example:
                // null against [0,0,0,0,0,0] returns true.
                if (releases1 == null || releases1.Count == 0 || releases2 == null || releases2.Count == 0)
                    return true;
                return !releases1.SequenceEqual(releases2); // release kolekce stejná
            }
            return false; // release jsou null a nebo prazdne kolekce
        }

#endregion


        #region Delete by table

        /// <summary>
        /// Deletes the RSA bars of all Delete actions on the Bar table. Their numbers are collected
        /// in one selection and removed with a single DeleteMany after the loop.
        /// </summary>
        internal void DeleteBarsFromSmxActions(
            TransferPlan plan)
        {

            List<TransferAction> barActions = plan.Actions.Where(a => a.AffectedTable == ETable.Bar && a.Kind == TransferAction.ActionKind.Delete).ToList();

            MessageStartElementsProcess(typeof(Bar), barActions.Count);

            // Because deletion happens once after the loop, an exception in one action does not
            // stop the bars queued by the other actions from being deleted.
            RobotSelection barSelection = Import.Structure.Selections.Create(IRobotObjectType.I_OT_BAR);

            foreach (TransferAction barAction in barActions)
                try
                {
                    {
                        // Super bars are skipped: when the base entity's RobotSuperBar attribute
                        // reads "1", nothing is queued for it.
                        if (ExternalParameters.GetSmxAttribute(plan.getBaseEntity(barAction) as Bar, "RobotSuperBar") == "1") {
                            continue;
                        }
                        DeleteBarFromSmxAction(plan, barSelection, barAction);
                    }
                }
                catch (Exception ex)
                {
                    Import.HandleImportException(plan, barAction, ex);
                }

            Import.Structure.Bars.DeleteMany(barSelection);

            MessageEndElementsProcess(typeof(Bar));
        }

        /// <summary>
        /// Queues the base entity's native number for deletion. int.Parse throws on a non-numeric
        /// id, and the caller reports it.
        /// </summary>
        private static void DeleteBarFromSmxAction(TransferPlan plan, RobotSelection barSelection, TransferAction barAction)
        {
            var rsaId = int.Parse(plan.getBaseEntityNativeId(barAction));

            barSelection.AddOne(rsaId);
        }



        #endregion

        /// <summary>
        /// Maps Beam to the RSA beam type and Column to the column type; every other Smx type
        /// becomes the simple bar type. Because the mapping loses detail,
        /// ExportBarStructuralTypeToSmx overwrites an Smx type only when it disagrees with this
        /// result.
        /// </summary>
        private IRobotObjectStructuralType SmxStructuralType2Rsa(BarStructuralType smxBarStructuralType)
        {
            IRobotObjectStructuralType robotObjStructuralType;

            switch (smxBarStructuralType)
            {
                case BarStructuralType.Beam:
                    robotObjStructuralType = IRobotObjectStructuralType.I_OST_BAR_BEAM;
                    break;
                case BarStructuralType.Column:
                    robotObjStructuralType = IRobotObjectStructuralType.I_OST_BAR_COLUMN;
                    break;
                default:
                    robotObjStructuralType = IRobotObjectStructuralType.I_OST_BAR_SIMPLE;
                    break;
            }

            return robotObjStructuralType;
        }
        /// <summary>
        /// Returns a predefined label name only; nothing is created or stored.
        /// </summary>
        private string EnsureConcreteMemberTypeLabel(BarStructuralType barStructuralType)
        {
            var labelServer = Import.Structure.Labels;
            string labelName = "";
            // A concrete column gets the predefined column member type, and every other concrete
            // bar gets the beam member type.
            if (barStructuralType == BarStructuralType.Column)
                labelName = labelServer.GetPredefinedName(IRobotPredefinedLabel.I_PL_CMEMB_TYP_COLUMN);
            else
                labelName = labelServer.GetPredefinedName(IRobotPredefinedLabel.I_PL_CMEMB_TYP_BEAM);
            return labelName;
        }

        /// <summary>
        /// Like the concrete variant, returns only a predefined label name.
        /// </summary>
        private string EnsureWoodMemberTypeLabel(BarStructuralType barStructuralType)
        {
            var labelServer = Import.Structure.Labels;
            string labelName = "";
            // The wood mapping is Column to the pillar type, Beam or Brace to the rafter type, and
            // anything else to the beam type.
            if (barStructuralType == BarStructuralType.Column)
                labelName = labelServer.GetPredefinedName(IRobotPredefinedLabel.I_PL_TMEMB_TYP_PILLAR);
            else if (barStructuralType == BarStructuralType.Beam || barStructuralType == BarStructuralType.Brace)
                labelName = labelServer.GetPredefinedName(IRobotPredefinedLabel.I_PL_TMEMB_TYP_RAFTER);
            else
                labelName = labelServer.GetPredefinedName(IRobotPredefinedLabel.I_PL_TMEMB_TYP_BEAM);
            return labelName;
        }

        /// <summary>
        /// Returns the name of a steel member-type label for the given usage, type and AnalyzeAs,
        /// creating and storing that label when it does not exist yet. Example: Purlin usage with
        /// StabilityBrace gives RevitPurlinLateral. An empty name means no label was created.
        /// </summary>
        private string EnsureSteelMemberTypeLabel(StructuralInstanceUsage barStructuralInstanceUsage, BarStructuralType barStructuralType, AnalyzeAs barAnalyzeAs)
        {
            var labelServer = Import.Structure.Labels;

            var rdimLabelName = CreateSteelRDimLabelName(barStructuralInstanceUsage, barStructuralType, barAnalyzeAs);

            // A label is created only when the name is non-empty and no member-type label of that
            // name is available yet. An existing label is reused as it is, without resetting its
            // parameters.
            if (rdimLabelName != "" && !labelServer.IsAvailable(RobotOM.IRobotLabelType.I_LT_MEMBER_TYPE, rdimLabelName))
            {
                IRobotLabel rdimLabelNew = labelServer.Create(RobotOM.IRobotLabelType.I_LT_MEMBER_TYPE, rdimLabelName);
                // A null label ends the method with an empty name and nothing stored.
                if (rdimLabelNew == null)
                    return "";

                var rdimNewData = (IRDimMembDefData) rdimLabelNew.Data;
                // Reading the label data or its code parameters can throw; any exception, like
                // missing data, ends the method with an empty name, and the label is not stored.
                try
                {
                    if (rdimNewData == null || rdimNewData.CodeParams == null)
                        return "";
                }
                catch(Exception)
                {
                    return "";
                }

                // The runtime interface of the code parameter object picks the SetRDimLabelData
                // overload. If it matches none of the six, the label is stored with the parameters
                // it was created with.
                if (rdimNewData.CodeParams is IRDimMembParamsLRFD)
                    SetRDimLabelData(barStructuralInstanceUsage, barStructuralType, barAnalyzeAs, (IRDimMembParamsLRFD) rdimNewData.CodeParams);
                else if (rdimNewData.CodeParams is IRDimMembParamsEC3)
                    SetRDimLabelData(barStructuralInstanceUsage, barStructuralType, barAnalyzeAs, (IRDimMembParamsEC3) rdimNewData.CodeParams);
                else if (rdimNewData.CodeParams is IRDimMembParamsCM66)
                    SetRDimLabelData(barStructuralInstanceUsage, barStructuralType, barAnalyzeAs, (IRDimMembParamsCM66) rdimNewData.CodeParams);
                else if (rdimNewData.CodeParams is IRDimMembParamsNS34)
                    SetRDimLabelData(barStructuralInstanceUsage, barStructuralType, barAnalyzeAs, (IRDimMembParamsNS34) rdimNewData.CodeParams);
                else if (rdimNewData.CodeParams is IRDimMembParamsBS59)
                    SetRDimLabelData(barStructuralInstanceUsage, barStructuralType, barAnalyzeAs, (IRDimMembParamsBS59) rdimNewData.CodeParams);
                else if (rdimNewData.CodeParams is IRDimMembParamsBS59_2000)
                    SetRDimLabelData(barStructuralInstanceUsage, barStructuralType, barAnalyzeAs, (IRDimMembParamsBS59_2000) rdimNewData.CodeParams);

                // Store saves the label, so later bars with the same name find it available and
                // skip creation.
                labelServer.Store(rdimLabelNew);
                
            }

            // The name is returned both for a newly stored label and for one that already existed.
            return rdimLabelName;
        }

        /// <summary>
        /// Builds the member-type label name. Instance usage decides first; for usages not handled
        /// explicitly, the structural type decides. An optional Lateral suffix encodes
        /// StabilityBrace.
        /// </summary>
        private string CreateSteelRDimLabelName(StructuralInstanceUsage barStructuralInstanceUsage, BarStructuralType barStructuralType, AnalyzeAs barAnalyzeAs)
        {
            // Column usage ignores the suffix and encodes AnalyzeAs in the prefix: Brace gives
            // RevitColHanger, StabilityBrace gives RevitColLateral, Column gives RevitColumn, and
            // anything else gives RevitColGravity.
            if (barStructuralInstanceUsage == StructuralInstanceUsage.Column)
            {
                if (barAnalyzeAs == AnalyzeAs.Brace)
                    return _rdimRevitColHanger;
                else if (barAnalyzeAs == AnalyzeAs.StabilityBrace)
                    return _rdimRevitColLateral;
                else if (barAnalyzeAs == AnalyzeAs.Column)
                    return _rdimRevitColumn;
                else
                    return _rdimRevitColGravity;
            }
            else if (barStructuralInstanceUsage == StructuralInstanceUsage.Joist)
            {
                // Joist usage maps to the RevitGirder prefix and Truss usage to RevitJoist. The
                // export parser maps these prefixes back to Joist and Truss, so the two must stay
                // in step.
                return _rdimRevitGirder + LateralStr(barAnalyzeAs);
            }
            else if (barStructuralInstanceUsage == StructuralInstanceUsage.Brace)
            {
                return _rdimRevitHBracing + LateralStr(barAnalyzeAs);
            }
            else if (barStructuralInstanceUsage == StructuralInstanceUsage.Truss)
            {
                return _rdimRevitJoist + LateralStr(barAnalyzeAs);
            }
            else if (barStructuralInstanceUsage == StructuralInstanceUsage.Purlin)
            {
                return _rdimRevitPurlin + LateralStr(barAnalyzeAs);
            }
            else if (barStructuralInstanceUsage == StructuralInstanceUsage.X)
            {
                // The X and K usages give fixed names without the Lateral suffix.
                return _rdimRevitVBracing;
            }
            else if (barStructuralInstanceUsage == StructuralInstanceUsage.K)
            {
                return _rdimRevitKBracing;
            }
            else
            {
                // Any other usage falls back on the structural type: Beam gives RevitBeam with the
                // optional suffix, Brace gives RevitBracing, and other types give an empty name,
                // for which EnsureSteelMemberTypeLabel creates no label. Example: Girder usage,
                // Beam type and StabilityBrace give RevitBeamLateral.
                if (barStructuralType == BarStructuralType.Beam)
                {
                    return _rdimRevitBeam + LateralStr(barAnalyzeAs);
                }
                else if (barStructuralType == BarStructuralType.Brace)
                {
                    return _rdimRevitBracing;
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the Lateral suffix for StabilityBrace only, and an empty suffix otherwise.
        /// </summary>
        private string LateralStr(AnalyzeAs analyzeAs)
        {
            if (analyzeAs == AnalyzeAs.StabilityBrace)
            {
                return _rdimLateral;
            }
            return "";
        }

        #region Rdim labels creation for specific codes objects (IRDimMembParams*)

        /// <summary>
        /// LRFD parameters: unit buckling length coefficients, a net area factor of 1, a unit Cb
        /// coefficient and the same lateral buckling diagrams on both flanges, followed by branches
        /// on structural type. Bar types other than Beam, Brace and Column keep only these common
        /// settings.
        /// </summary>
        private void SetRDimLabelData(StructuralInstanceUsage barStructuralInstanceUsage, BarStructuralType barStructuralType, AnalyzeAs barAnalyzeAs, IRDimMembParamsLRFD paramLRFD)
        {
            paramLRFD.BuckLenghtCoeffY = 1;
            paramLRFD.BuckLenghtCoeffZ = 1;
            paramLRFD.FactAnetto = 1;

            // Lateral buckling is switched on for beams analysed as StabilityBrace; columns
            // analysed as StabilityBrace switch it on again in the column branch. Every other bar
            // gets 0.
            if (barAnalyzeAs == Autodesk.SMX.Core.Schema.AnalyzeAs.StabilityBrace && barStructuralType == Autodesk.SMX.Core.Schema.BarStructuralType.Beam)
            {
                paramLRFD.LatBuck = 1;
            }
            else
            {
                paramLRFD.LatBuck = 0;
            }

            paramLRFD.LatBuckCbCoeff = 1;
            paramLRFD.LatBuckCoef_LowFlan = IRDimLatBuckCoefDiagramLRFD.BucklingCoefDuringMoment_1;
            paramLRFD.LatBuckCoef_UppFlan = IRDimLatBuckCoefDiagramLRFD.BucklingCoefDuringMoment_1;


            // Beam diagrams: every usage except Brace uses the upper-flange elastic critical load
            // factor in both directions, and Brace usage uses None. All branches set the same Cb
            // coefficient diagram.
            if (barStructuralType == BarStructuralType.Beam)
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.Purlin)
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Joist)
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Truss)
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Brace)
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.None;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.None;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
            }

            // Brace bars get None diagrams in both directions for every usage.
            if (barStructuralType == BarStructuralType.Brace) // ztuzidlo = prut
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.X)
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.None;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.None;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.K)
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.None;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.None;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.None;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.None;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
            }

            // Columns analysed as Brace use the upper-flange diagrams; all other AnalyzeAs values
            // use None.
            if (barStructuralType == BarStructuralType.Column) // upina = prut = ztuzidlo
            {
                if (barAnalyzeAs == AnalyzeAs.Brace)
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.ElasticCritLoadFactor_UpperFlange;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else if (barAnalyzeAs == AnalyzeAs.StabilityBrace)
                {
                    // Overrides the 0 set at the top for columns analysed as StabilityBrace.
                    paramLRFD.LatBuck = 1;
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.None;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.None;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else if (barAnalyzeAs == AnalyzeAs.Column)
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.None;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.None;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
                else
                {
                    paramLRFD.BucklingDiagramY = IRDimBuckDiagramLRFD.None;
                    paramLRFD.BucklingDiagramZ = IRDimBuckDiagramLRFD.None;
                    paramLRFD.LatBuckCbCoeffDiagram = IRDimLatBuckCbCoeffDiagramLRFD.BucklingCoefDuringMoment_1;
                }
            }
        }

        /// <summary>
        /// Common EC3 settings: unit buckling length coefficients in both directions, both material
        /// gamma coefficients set to 1.1, and an unmodified net/gross area ratio. The branches
        /// below depend on structural type and on usage or AnalyzeAs.
        /// </summary>
        private void SetRDimLabelData(StructuralInstanceUsage barStructuralInstanceUsage, BarStructuralType barStructuralType, AnalyzeAs barAnalyzeAs, IRDimMembParamsEC3 paramEC3)
        {
            paramEC3.BuckLengthCoeffY = 1;
            paramEC3.BuckLengthCoeffZ = 1;

            paramEC3.MaterCoeffGamma0 = 1.1;
            paramEC3.MaterCoeffGamma1 = 1.1;
            paramEC3.TensAreaNetGros = 1;    //every bar has non-modified net/gross area ratio

            // Joist, Truss, Purlin and other usages use the upper-flange diagrams, C1_1 flange
            // coefficients, the point or uniform load level and no axial force. Brace usage uses
            // None diagrams and the strong-axis load level, and sets no flange coefficients. In
            // every beam branch LatBuckType is Auto for StabilityBrace and Monosymetric_i
            // otherwise.
            if (barStructuralType == BarStructuralType.Beam)
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.Joist)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;

                    paramEC3.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeEC3.Auto : IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_AUTO : LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LatCoeffLowerFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LatCoeffUpperFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Point_Load_or_Uniform_Distribution;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Truss)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;

                    paramEC3.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeEC3.Auto : IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_AUTO : LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LatCoeffLowerFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LatCoeffUpperFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Point_Load_or_Uniform_Distribution;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Purlin)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;

                    paramEC3.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeEC3.Auto : IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_AUTO : LT_BUCKLING_TYPE_I_SYMMMETRIC
                    
                    paramEC3.LatCoeffLowerFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LatCoeffUpperFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Point_Load_or_Uniform_Distribution;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Brace)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.None;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.None;

                    paramEC3.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeEC3.Auto : IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_AUTO : LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                }
                else
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;

                    paramEC3.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeEC3.Auto : IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_AUTO : LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LatCoeffLowerFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LatCoeffUpperFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Point_Load_or_Uniform_Distribution;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                }
            }

            // Brace bars get the same settings for every usage: None diagrams, the Monosymetric_i
            // lateral buckling type, the strong-axis load level and no axial force.
            if (barStructuralType == BarStructuralType.Brace) // ztuzidlo = prut
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.X)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.None;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.None;

                    paramEC3.LatBuckType = IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.K)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.None;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.None;

                    paramEC3.LatBuckType = IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                }
                else
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.None;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.None;

                    paramEC3.LatBuckType = IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Without_Axial_Force_Nx;
                }
            }

            // Columns always use the strong-axis load level and the load-graph load type.
            // AnalyzeAs Brace uses the upper-flange diagrams. LatBuckType is Auto for
            // StabilityBrace and Column analysis, and Monosymetric_i for Brace and everything
            // else.
            if (barStructuralType == BarStructuralType.Column) // upina = prut = ztuzidlo
            {
                if (barAnalyzeAs == AnalyzeAs.Brace)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.ElasticCritLoadFactor_UpperFlange;

                    paramEC3.LatBuckType = IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LatCoeffLowerFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LatCoeffUpperFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else if (barAnalyzeAs == AnalyzeAs.StabilityBrace)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.None;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.None;

                    paramEC3.LatBuckType = IRDimLaterBuckTypeEC3.Auto; // LT_BUCKLING_TYPE_AUTO

                    paramEC3.LatCoeffLowerFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LatCoeffUpperFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else if (barAnalyzeAs == AnalyzeAs.Column)
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.None;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.None;

                    paramEC3.LatBuckType = IRDimLaterBuckTypeEC3.Auto; // LT_BUCKLING_TYPE_AUTO

                    paramEC3.LatCoeffLowerFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LatCoeffUpperFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else
                {
                    paramEC3.BucklingDiagramY = IRDimBuckDiagramEC3.None;
                    paramEC3.BucklingDiagramZ = IRDimBuckDiagramEC3.None;

                    paramEC3.LatBuckType = IRDimLaterBuckTypeEC3.Monosymetric_i; // LT_BUCKLING_TYPE_I_SYMMMETRIC

                    paramEC3.LatCoeffLowerFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LatCoeffUpperFlange = IRDimLatBuckCoeffDiagramEC3.C1_1;
                    paramEC3.LoadLevel = IRDimLoadLevelEC3.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramEC3.LoadTypeY = IRDimLoadTypeEC3.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramEC3.LoadTypeZ = IRDimLoadTypeEC3.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
            }
        }

        /// <summary>
        /// NS34 follows the LRFD pattern for the LatBuck flag and the flange lateral buckling
        /// diagrams, and the EC3 pattern for load level and load type. It uses unit buckling length
        /// coefficients and sets no lateral buckling type.
        /// </summary>
        private void SetRDimLabelData(StructuralInstanceUsage barStructuralInstanceUsage, BarStructuralType barStructuralType, AnalyzeAs barAnalyzeAs, IRDimMembParamsNS34 paramNS34)
        {
            paramNS34.BuckLenghtCoeffY = 1;
            paramNS34.BuckLenghtCoeffZ = 1;

            if (barAnalyzeAs == Autodesk.SMX.Core.Schema.AnalyzeAs.StabilityBrace && barStructuralType == Autodesk.SMX.Core.Schema.BarStructuralType.Beam)
            {
                paramNS34.LatBuck = 1;
            }
            else
            {
                paramNS34.LatBuck = 0;
            }

            paramNS34.LatBuckCoef_LowFlan = IRDimLatBuckCoefDiagramNS34.BucklingCoefDuringMoment_1;
            paramNS34.LatBuckCoef_UppFlan = IRDimLatBuckCoefDiagramNS34.BucklingCoefDuringMoment_1;

            paramNS34.TensAreaNetGros = 1;    //every bar has non-modified net/gross area ratio

            // Beam usage decides diagrams and load level: Brace usage gets None diagrams and the
            // strong-axis level, and every other usage gets the upper-flange diagrams and the
            // point or uniform level.
            if (barStructuralType == BarStructuralType.Beam)
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.Purlin)
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Point_Load_or_Uniform_Distribution;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Joist)
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Point_Load_or_Uniform_Distribution;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Truss)
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Point_Load_or_Uniform_Distribution;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Brace)
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.None;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.None;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                }
                else
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Point_Load_or_Uniform_Distribution;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                }
            }

            // Brace bars use None diagrams, the strong-axis level and no axial force for every
            // usage.
            if (barStructuralType == BarStructuralType.Brace) // ztuzidlo = prut
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.X)
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.None;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.None;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.K)
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.None;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.None;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                }
                else
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.None;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.None;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Without_Axial_Force_Nx;
                }
            }

            // Columns use upper-flange diagrams only for AnalyzeAs Brace; StabilityBrace also
            // turns LatBuck back on after the 0 set at the top.
            if (barStructuralType == BarStructuralType.Column) // upina = prut = ztuzidlo
            {
                if (barAnalyzeAs == AnalyzeAs.Brace)
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.ElasticCritLoadFactor_UpperFlange;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else if (barAnalyzeAs == AnalyzeAs.StabilityBrace)
                {
                    paramNS34.LatBuck = 1;
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.None;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.None;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else if (barAnalyzeAs == AnalyzeAs.Column)
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.None;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.None;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else
                {
                    paramNS34.BucklingDiagramY = IRDimBuckDiagramNS34.None;
                    paramNS34.BucklingDiagramZ = IRDimBuckDiagramNS34.None;

                    paramNS34.LoadLevel = IRDimLoadLevelNS34.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramNS34.LoadTypeY = IRDimLoadTypeNS34.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramNS34.LoadTypeZ = IRDimLoadTypeNS34.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
            }
        }

        /// <summary>
        /// CM66 has no LatBuck flag; lateral buckling is expressed through LatBuckType. It is
        /// Automatic for StabilityBrace beams and columns and Monosymetric_i for other beams, all
        /// braces and Brace-analysed columns. Columns analysed as Column, or as anything else, do
        /// not set it.
        /// </summary>
        private void SetRDimLabelData(StructuralInstanceUsage barStructuralInstanceUsage, BarStructuralType barStructuralType, AnalyzeAs barAnalyzeAs, IRDimMembParamsCM66 paramCM66)
        {
            paramCM66.BuckLenghtCoeffY = 1;
            paramCM66.BuckLenghtCoeffZ = 1;

            paramCM66.LatBuckCoef_LowFlan = IRDimLatBuckCoefDiagramCM66.BucklingCoefDuringMoment_1;
            paramCM66.LatBuckCoef_UppFlan = IRDimLatBuckCoefDiagramCM66.BucklingCoefDuringMoment_1;

            paramCM66.TensAreaNetGros = 1;    //every bar has non-modified net/gross area ratio

            if (barStructuralType == BarStructuralType.Beam)
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.Purlin)
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;

                    paramCM66.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeCM66.Automatic : IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Point_Load_or_Uniform_Distribution;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Joist)
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;

                    paramCM66.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeCM66.Automatic : IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Point_Load_or_Uniform_Distribution;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Truss)
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;

                    paramCM66.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeCM66.Automatic : IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Point_Load_or_Uniform_Distribution;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Brace)
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.None;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.None;

                    paramCM66.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeCM66.Automatic : IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                }
                else
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;

                    paramCM66.LatBuckType = barAnalyzeAs == AnalyzeAs.StabilityBrace ? IRDimLaterBuckTypeCM66.Automatic : IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Point_Load_or_Uniform_Distribution;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                }
            }

            if (barStructuralType == BarStructuralType.Brace) // ztuzidlo = prut
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.X)
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.None;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.None;

                    paramCM66.LatBuckType = IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.K)
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.None;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.None;

                    paramCM66.LatBuckType = IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                }
                else
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.None;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.None;

                    paramCM66.LatBuckType = IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Without_Axial_Force_Nx;
                }
            }

            if (barStructuralType == BarStructuralType.Column) // upina = prut = ztuzidlo
            {
                if (barAnalyzeAs == AnalyzeAs.Brace)
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.ElasticCritLoadFactor_UpperFlange;

                    paramCM66.LatBuckType = IRDimLaterBuckTypeCM66.Monosymetric_i;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else if (barAnalyzeAs == AnalyzeAs.StabilityBrace)
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.None;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.None;

                    paramCM66.LatBuckType = IRDimLaterBuckTypeCM66.Automatic;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else if (barAnalyzeAs == AnalyzeAs.Column)
                {
                    // No LatBuckType is assigned here, so the value the new label came with stays.
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.None;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.None;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
                else
                {
                    paramCM66.BucklingDiagramY = IRDimBuckDiagramCM66.None;
                    paramCM66.BucklingDiagramZ = IRDimBuckDiagramCM66.None;

                    paramCM66.LoadLevel = IRDimLoadLevelCM66.Uniform_or_Linear_Distribution_Strong_Axis;
                    paramCM66.LoadTypeY = IRDimLoadTypeCM66.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                    paramCM66.LoadTypeZ = IRDimLoadTypeCM66.Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads;
                }
            }
        }

        /// <summary>
        /// BS59 uses Center lateral buckling length coefficients on both flanges and sets no load
        /// level or load type. Among beams, braces and columns, Purlin, Joist and Truss beams and
        /// StabilityBrace columns get the type without torsional restraint, and all others get the
        /// type with it. AnalyzeAs does not affect beams here.
        /// </summary>
        private void SetRDimLabelData(StructuralInstanceUsage barStructuralInstanceUsage, BarStructuralType barStructuralType, AnalyzeAs barAnalyzeAs, IRDimMembParamsBS59 paramBS59)
        {
            paramBS59.BuckLengthCoeffY = 1;
            paramBS59.BuckLengthCoeffZ = 1;

            paramBS59.LatBuckLengthCoef_LowFlan = IRDimLatBuckLengthCoefDiagramBS59.Center;
            paramBS59.LatBuckLengthCoef_UppFlan = IRDimLatBuckLengthCoefDiagramBS59.Center;

            if (barStructuralType == BarStructuralType.Beam)
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.Purlin)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_without_Torsional_Restraint;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Joist)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_without_Torsional_Restraint;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Truss)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_without_Torsional_Restraint;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Brace)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.None;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.None;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_with_Torsional_Restraint;
                }
                else
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_with_Torsional_Restraint;
                }
            }

            if (barStructuralType == BarStructuralType.Brace) // ztuzidlo = prut
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.X)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.None;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.None;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_with_Torsional_Restraint;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.K)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.None;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.None;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_with_Torsional_Restraint;
                }
                else
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.None;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.None;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_with_Torsional_Restraint;
                }
            }

            if (barStructuralType == BarStructuralType.Column) // upina = prut = ztuzidlo
            {
                if (barAnalyzeAs == AnalyzeAs.Brace)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.Critical_load_ratio_for_flexural_buckling_UpperFlange;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_with_Torsional_Restraint;
                }
                else if (barAnalyzeAs == AnalyzeAs.StabilityBrace)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.None;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.None;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_without_Torsional_Restraint;
                }
                else if (barAnalyzeAs == AnalyzeAs.Column)
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.None;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.None;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_with_Torsional_Restraint;
                }
                else
                {
                    paramBS59.BucklingDiagramY = IRDimBuckDiagramBS59.None;
                    paramBS59.BucklingDiagramZ = IRDimBuckDiagramBS59.None;

                    paramBS59.LatBuckType = IRDimLaterBuckTypeBS59.Beam_with_Torsional_Restraint;
                }
            }
        }

        /// <summary>
        /// Same decisions as the BS59 overload, with its own enum values: without lateral restraint
        /// for Purlin, Joist and Truss beams and StabilityBrace columns, and with it otherwise.
        /// Upper-flange elastic critical load diagrams go to those beams, to beams of other usages
        /// and to Brace-analysed columns; the rest get None.
        /// </summary>
        private void SetRDimLabelData(StructuralInstanceUsage barStructuralInstanceUsage, BarStructuralType barStructuralType, AnalyzeAs barAnalyzeAs, IRDimMembParamsBS59_2000 paramBS59_2000)
        {
            paramBS59_2000.BuckLengthCoeffY = 1;
            paramBS59_2000.BuckLengthCoeffZ = 1;

            paramBS59_2000.LatBuckLengthCoef_LowFlan = IRDimLatBuckLengthCoefDiagramBS59_2000.Center;
            paramBS59_2000.LatBuckLengthCoef_UppFlan = IRDimLatBuckLengthCoefDiagramBS59_2000.Center;

            if (barStructuralType == BarStructuralType.Beam)
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.Purlin)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_without_lateral_restraint;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Joist)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_without_lateral_restraint;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Truss)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_without_lateral_restraint;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.Brace)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.None;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.None;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_with_lateral_restraint;
                }
                else
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_with_lateral_restraint;
                }
            }

            if (barStructuralType == BarStructuralType.Brace) // ztuzidlo = prut
            {
                if (barStructuralInstanceUsage == StructuralInstanceUsage.X)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.None;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.None;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_with_lateral_restraint;
                }
                else if (barStructuralInstanceUsage == StructuralInstanceUsage.K)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.None;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.None;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_with_lateral_restraint;
                }
                else
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.None;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.None;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_with_lateral_restraint;
                }
            }

            if (barStructuralType == BarStructuralType.Column) // upina = prut = ztuzidlo
            {
                if (barAnalyzeAs == AnalyzeAs.Brace)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.Elastic_critical_load_upper_flange;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_with_lateral_restraint;
                }
                else if (barAnalyzeAs == AnalyzeAs.StabilityBrace)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.None;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.None;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_without_lateral_restraint;
                }
                else if (barAnalyzeAs == AnalyzeAs.Column)
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.None;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.None;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_with_lateral_restraint;
                }
                else
                {
                    paramBS59_2000.BucklingDiagramY = IRDimBuckDiagramBS59_2000.None;
                    paramBS59_2000.BucklingDiagramZ = IRDimBuckDiagramBS59_2000.None;

                    paramBS59_2000.LatBuckType = IRDimLaterBuckTypeBS59_2000.Beam_with_lateral_restraint;
                }
            }
        }

        #endregion

        /// <summary>
        /// Replaces the release label of one RSA bar. Both lists must hold exactly six values,
        /// otherwise nothing changes. A null list would throw on Count, and every caller in this
        /// file passes lists already known to be non-null.
        /// </summary>
        public void SetRobotBarReleases(int rsaId, IList<int> startReleases, IList<int> endReleases)
        {
            if (startReleases.Count != 6 || endReleases.Count != 6)
                return;

            RobotBar rsaBar = (RobotBar) Import.Structure.Bars.Get(rsaId);

            //konstanta z jazyka autodesk.robot - [[.LABEL_BAR_RELEASE]] = 4

            RobotOM.IRobotLabelType labelReleaseType = RobotOM.IRobotLabelType.I_LT_BAR_RELEASE;

            // HasLabel returns a non-zero value when the bar carries a label of that type; the old
            // release label is removed before the new one is set.
            if (rsaBar.HasLabel(labelReleaseType) != 0)
                rsaBar.RemoveLabel(labelReleaseType);

            // EnsureReleasesLabel supplies the name of a release label that matches the two
            // six-value lists.
            rsaBar.SetLabel(labelReleaseType, Import.Labels.EnsureReleasesLabel(startReleases, endReleases));
        }





        /// <summary>
        /// Exports the RSA bars chosen by the export settings into the Smx output model. Each bar
        /// is followed by its structural type, releases, section, AnalyzeAs and usage, and
        /// material.
        /// </summary>
        internal void ExportBarsToSmx()
        {
            var sessionData = Export.SessionData;
            var smxModel = Export.SmxOutput;
            var rsaBars = Export.Structure.Bars.GetAll();

            // The progress total counts every RSA bar, even when a selection narrows the export.
            MessageStartElementsProcess(typeof(Bar), rsaBars.Count);

            // Bars are kept when exporting everything or when their number is in the object
            // selection. They are then grouped under key -1, which puts every kept bar into one
            // group.
            foreach (var barGroup in RobotBaseUtil.RobotCollection2Enumerable<RobotBar>(rsaBars).Where(barRsa => Export.Settings.SelectionMode == ExportSettings.ExportSelectionMode.ExportAll || Export.Settings.ObjectsSelection.Contains(barRsa.Number)).GroupBy(barRsa => -1))
            {
                int id = barGroup.Key;
                IEnumerable<RobotBar> barVisit;
                bool skip = true;
                // With key -1 the whole group is visited and skip stays true; otherwise only the
                // group's first bar is visited, through the embedded Smx model.
                if (id == -1 || barGroup.Count() == 1)
                {
                    barVisit = barGroup;
                }
                else
                {
                    barVisit = new[] {barGroup.First()};
                    skip = false;
                }


                foreach (var barRsa in barVisit)
                {

                    Bar barSmx;
                    if (skip)
                    {
                        // A zero node number on either end skips the bar, and nothing is written
                        // for it.
                        if (barRsa.StartNode == 0 || barRsa.EndNode == 0)
                        {
                            continue;
                        }
                        // EnsureSmxNode returns the Smx node for an RSA node, adding it to the
                        // output model data when needed.
                        Node smxStartNode = _strategy.Nodes.EnsureSmxNode(smxModel.Data, 
                            (RobotNode)_strategy.Structure.Nodes.Get(barRsa.StartNode));
                        Node smxEndNode = _strategy.Nodes.EnsureSmxNode(smxModel.Data,
                            (RobotNode)_strategy.Structure.Nodes.Get(barRsa.EndNode)); 

                        // AddBar creates the Smx bar from the two node ids and returns it for the
                        // attribute steps below.
                        barSmx = smxModel.Data.AddBar(smxStartNode.Id, smxEndNode.Id);

                        
                        
                        // The RSA number is stored as the Smx bar's robot id, and gamma is copied
                        // unchanged.
                        ExternalSmxParams.SetSmxRobotIds(barSmx, new[] {barRsa.Number});
                        barSmx.Gamma = barRsa.Gamma;
                        // A super bar's tessellation is rebuilt from its simple bars: the start
                        // node first, then each simple bar's end node in selection order. Example:
                        // simple bars from n1 to n2 and from n2 to n3 give n1, n2, n3. The result
                        // is a continuous chain only when the simple bars come head to tail in
                        // that order.
                        if (barRsa.IsSuperBar) {
                            RobotSelection tmpSelection = barRsa.GetSimpleBars();
                                
                            for (int i = 1; i <= tmpSelection.Count; i++) {
                                RobotBar simpleBar = _strategy.Structure.Bars.Get(tmpSelection.Get(i)) as RobotBar;
                                if (simpleBar != null)
                                {
                                    // The start node opens the tessellation at the first simple
                                    // bar; if that bar cannot be read as a RobotBar, the start
                                    // node is left out.
                                    if (i == 1) {
                                        barSmx.Tessellation.Add(smxStartNode.Id);
                                    }
                                    var node = _strategy.Nodes.EnsureSmxNode(smxModel.Data,
                                        (RobotNode) _strategy.Structure.Nodes.Get(simpleBar.EndNode));
                                    barSmx.Tessellation.Add(node.Id);
                                }
                            }
                            // Sets the RobotSuperBar attribute that ImportBarsGeometryFromSmx and
                            // DeleteBarsFromSmxActions read to defer or skip the bar.
                            ExternalParameters.SetSmxAttribute(barSmx, "RobotSuperBar", 1);
                        }
                    }
                    else
                    {
                        // Copies the bar whose Smx id equals the group key from the embedded Smx
                        // model, ensuring its end and tessellation nodes exist in the output model
                        // and carrying over its robot id and gamma.
                        Bar barSmxOld = Export.EmbededSmx.Data.BarsById[id];

                        barSmx = smxModel.Data.AddBar(
                            smxModel.Data.EnsureNode(Export.EmbededSmx.Data.NodesById[barSmxOld.StartNode]).Id,
                            smxModel.Data.EnsureNode(Export.EmbededSmx.Data.NodesById[barSmxOld.EndNode]).Id);

                        ExternalSmxParams.SetSmxRobotId(barSmx, ExternalSmxParams.GetSmxRobotId(barSmxOld));
                        foreach(var n in barSmxOld.Tessellation) {
                            barSmx.Tessellation.Add(smxModel.Data.EnsureNode(Export.EmbededSmx.Data.NodesById[n]).Id);
                        }
                        barSmx.Gamma = barSmxOld.Gamma;
                    }

                    // Structural type is exported first: the AnalyzeAs step compares the label
                    // name with one built from bar.StructuralType, and the section step records
                    // new sections under that type.
                    ExportBarStructuralTypeToSmx(barRsa, barSmx);
                    ExportBarReleasesToSmx(barRsa, barSmx);
                    ExportBarSectionToSmx(sessionData, smxModel, barRsa, barSmx);
                    ExportBarAnalyzeAsAndStructuralInstanceUsageToSmx(barRsa, barSmx);
                    ExportBarMaterialToSmx(barRsa, barSmx);
                }
            }

            MessageEndElementsProcess(typeof(Bar));

        }

        /// <summary>
        /// Copies the two release lists from the bar's release label into new collections. Without
        /// a readable label both are set to null, which AreReleasesDifferent treats like empty
        /// lists on the next update.
        /// </summary>
        private void ExportBarReleasesToSmx(RobotBar rsaBar, Bar bar)
        {
            List<int> releasesStart, releasesEnd;

            if (Export.Labels.GetReleasesFromLabel(rsaBar, out releasesStart, out releasesEnd))
            {
                bar.StartReleases = new ObservableCollection<int>(releasesStart);
                bar.EndReleases = new ObservableCollection<int>(releasesEnd);
            }
            else
            {
                bar.StartReleases = null;
                bar.EndReleases = null;
            }
        }

        /// <summary>
        /// Only a bar with a material label gets a MaterialId; EnsureSmxMaterial returns the Smx id
        /// for that label.
        /// </summary>
        private void ExportBarMaterialToSmx(RobotBar rsaBar, Bar bar)
        {
            //get material from bar
            if (rsaBar.HasLabel(IRobotLabelType.I_LT_MATERIAL) != 0)
            {
                IRobotLabel materialLabel = rsaBar.GetLabel(IRobotLabelType.I_LT_MATERIAL);

                int smxMaterialId = Export.Materials.EnsureSmxMaterial(materialLabel);

                bar.MaterialId = smxMaterialId;

            }
        }

        /// <summary>
        /// Rebuilds AnalyzeAs and instance usage from the member-type label name. Nothing changes
        /// when the label already equals the name CreateSteelRDimLabelName gives for the bar's
        /// current values.
        /// </summary>
        private void ExportBarAnalyzeAsAndStructuralInstanceUsageToSmx(RobotBar rsaBar, Bar bar)
        {
            if (rsaBar.HasLabel(IRobotLabelType.I_LT_MEMBER_TYPE) != 0)
            {
                string rdimLabelName = rsaBar.GetLabel(IRobotLabelType.I_LT_MEMBER_TYPE).Name;

                if (rdimLabelName != CreateSteelRDimLabelName(bar.StructuralInstanceUsage, bar.StructuralType, bar.AnalyzeAs))
                {
                    // Prefixes are tested in order and the first match wins. For kinds with an
                    // optional Lateral suffix, EndsWith decides between StabilityBrace and Beam.
                    // Example: RevitPurlinLateral gives StabilityBrace with Purlin usage, and
                    // RevitJoist gives Beam with Truss usage.
                    if (rdimLabelName.StartsWith(_rdimRevitColHanger))
                    {
                        bar.AnalyzeAs = AnalyzeAs.Brace; 
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Column;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitColLateral))
                    {
                        bar.AnalyzeAs = AnalyzeAs.StabilityBrace;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Column;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitColumn))
                    {
                        bar.AnalyzeAs = AnalyzeAs.Column;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Column;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitColGravity))
                    {
                        // RevitColGravity maps to AnalyzeAs Beam, a value that
                        // CreateSteelRDimLabelName turns back into RevitColGravity for column
                        // usage.
                        bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Column; ;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitGirder))
                    {
                        if (rdimLabelName.EndsWith(_rdimLateral))
                            bar.AnalyzeAs = AnalyzeAs.StabilityBrace;
                        else
                            bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Joist;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitJoist))
                    {
                        if (rdimLabelName.EndsWith(_rdimLateral))
                            bar.AnalyzeAs = AnalyzeAs.StabilityBrace;
                        else
                            bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Truss;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitPurlin))
                    {
                        if (rdimLabelName.EndsWith(_rdimLateral))
                            bar.AnalyzeAs = AnalyzeAs.StabilityBrace;
                        else
                            bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Purlin;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitHBracing))
                    {
                        if (rdimLabelName.EndsWith(_rdimLateral))
                            bar.AnalyzeAs = AnalyzeAs.StabilityBrace;
                        else
                            bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Brace;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitBeam))
                    {
                        if (rdimLabelName.EndsWith(_rdimLateral))
                            bar.AnalyzeAs = AnalyzeAs.StabilityBrace;
                        else
                            bar.AnalyzeAs = AnalyzeAs.Beam;
                        // RevitBeam maps to Girder usage; CreateSteelRDimLabelName handles Girder
                        // through its structural-type fallback, so a Beam-typed bar maps back to
                        // RevitBeam.
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Girder; 
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitVBracing))
                    {
                        bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.X;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitKBracing))
                    {
                        bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.K;
                    }
                    else if (rdimLabelName.StartsWith(_rdimRevitBracing))
                    {
                        // RevitBracing maps to Beam analysis and Girder usage.
                        bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Girder;
                    }
                    else
                    {
                        // Any name matching no prefix also falls back to Beam analysis and Girder
                        // usage.
                        bar.AnalyzeAs = AnalyzeAs.Beam;
                        bar.StructuralInstanceUsage = StructuralInstanceUsage.Girder;
                    }
                }
            }
        }

        private void ExportBarSectionToSmx(SessionData sessionData, Model model, RobotBar rsaBar, Bar bar)
        {
            //get section from bar
            if (rsaBar.HasLabel(IRobotLabelType.I_LT_BAR_SECTION) != 0)
            {
                IRobotLabel sectionLabel = rsaBar.GetLabel(IRobotLabelType.I_LT_BAR_SECTION);

                int sectionSmxId;
                BarStructuralType sectionStructType;

                // Section labels already seen in this export session reuse their Smx section id.
                // The first bar with a new label name creates the Smx section, adds it to the
                // output model and records it under the bar's structural type.
                if (!sessionData.SectionsMap.TryGetByRsa(sectionLabel.Name, out sectionSmxId, out sectionStructType))
                {
                    Section section = Export.Sections.CreateSmxSection(sectionLabel, false, rsaBar);

                    model.Data.Sections.Add(section);
                    sessionData.SectionsMap.AddMap(section.Id, bar.StructuralType,
                        sectionLabel.Name);

                    sectionSmxId = section.Id;
                }

                // The bar points to the reused or new Smx section; a bar without a section label
                // keeps its current SectionId.
                bar.SectionId = sectionSmxId;
            }
        }

        private void ExportBarStructuralTypeToSmx(RobotBar rsaBar, Bar bar)
        {
            // The Smx structural type is overwritten only when the RSA type disagrees with what
            // SmxStructuralType2Rsa gives for the current value, and the RSA simple type maps back
            // to Truss. Example: an Smx Brace on an RSA simple bar stays Brace, while an Smx Beam
            // on an RSA simple bar becomes Truss.
            if (rsaBar.StructuralType != SmxStructuralType2Rsa(bar.StructuralType))
            {
                BarStructuralType smxBarStructuralType;

                switch (rsaBar.StructuralType)
                {
                    case IRobotObjectStructuralType.I_OST_BAR_BEAM:
                        smxBarStructuralType = BarStructuralType.Beam;
                        break;
                    case IRobotObjectStructuralType.I_OST_BAR_COLUMN:
                        smxBarStructuralType = BarStructuralType.Column;
                        break;
                    default:
                        smxBarStructuralType = BarStructuralType.Truss;
                        break;
                }

                bar.StructuralType = smxBarStructuralType;
            }
        }
    }
}
