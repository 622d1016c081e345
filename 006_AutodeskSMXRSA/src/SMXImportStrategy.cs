/*
 * Imports an SMX model into the open Robot structure. If the structure is empty, ImportOnEmpty
 * builds everything from the input. Otherwise the current structure is exported to SMX, diffed
 * against the input by a TransferPlanner, and ImportOnExisting applies that plan. Both paths fill
 * the shared id maps first, create nodes and bar geometry through one structure cache, then add
 * settings, panels, supports, loads, rigid links and levels. On success the session data and the
 * resulting model are stored as Robot parameters, and the next call reads that model back through
 * GetEmbededSmxFromParams.
 */
using Autodesk.SMX.Core;
using RobotOM;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Linq;

namespace Autodesk.SMX.RSA
{
   using SMX = Autodesk.SMX.Core.Schema;

   internal class SMXImportStrategy : SMXStrategy
   {
      /// <summary>
      /// Set only by initUserId once its maps are filled; initEmptyUserId leaves it unchanged.
      /// </summary>
      internal bool initializedUserId;

      /// <summary>
      /// SMX node id to the Robot node number requested for it.
      /// </summary>
      internal Dictionary<int, int> userNodesId;
      /// <summary>
      /// Bar and panel maps share one Robot number space: initUserId checks a number against both
      /// maps before assigning it.
      /// </summary>
      internal Autodesk.SMX.Core.IdMap1ToN userBarsId;
      internal Autodesk.SMX.Core.IdMap1ToN userObjsId;

      public SessionData SessionData { get; private set; }
      public Model SmxInput { get; private set; }

      public bool ClearAllRsaLabels
      {
         get;
         set;
      }

      /// <summary>
      /// Replaced on every ImportFromSMX call. It gates supports, loads and levels only on the
      /// existing-model path, because ImportOnEmpty imports all of them regardless.
      /// </summary>
      public UpdateAspectSelection AspectSelection
      {
         get;
         set;
      }


      public SMXImportStrategy( Model smxInput, SessionData sessionData, RobotAccess robotAccess, IObserver observer, bool clearAllRsaLabels ) : base( robotAccess, observer )
      {
         SessionData     = sessionData;
         SmxInput        = smxInput;
         ClearAllRsaLabels = clearAllRsaLabels;
      }

      /// <summary>
      /// Returns OK, FAILED or CANCELLED. The node and object restriction lists filter the plan
      /// only when both are non-null, and only when the structure already has content. An
      /// ExceptionProcessAbort anywhere inside becomes CANCELLED; other exceptions reach the
      /// caller.
      /// </summary>
      internal ETransferResult ImportFromSMX(bool ignoreUserIds, List<int> nodesNumbersDestinationRestriction, List<int> objNumbersDestinationRestriction, UpdateAspectSelection aspectSelection )
      {
         // A null selection falls back to a default UpdateAspectSelection, so later code can read
         // AspectSelection without null checks.
         if (aspectSelection != null)
            AspectSelection = aspectSelection;
         else
            AspectSelection = new UpdateAspectSelection();

         ETransferResult result = ETransferResult.FAILED;

         try
         {
            // The previously stored model, or an empty Model when none is stored or it fails to
            // parse; it is used only for the emptiness check further down.
            Model whole = GetEmbededSmxFromParams();
            if (whole == null)
            {
               whole = new Model();
            }
            Model effective = null;

            // A structure with no nodes, bars or objects takes the build-from-scratch path. So
            // does one whose element query throws.
            if (CheckModelEmpty(_robotAccess.Structure))
            {
               bool robotSessionEmpty;
               try
               {
                  IRobotProjectType robotSessionType = _robotAccess.Structure.Type;
                  // Project types other than building, shell and 3D frame count as empty, as does
                  // a failed read of the type. Such projects get a new project before anything is
                  // imported.
                  robotSessionEmpty = !(robotSessionType == IRobotProjectType.I_PT_BUILDING || robotSessionType == IRobotProjectType.I_PT_SHELL || robotSessionType == IRobotProjectType.I_PT_FRAME_3D);
               }
               catch (Exception)
               {
                  robotSessionEmpty = true;
               }

               if (robotSessionEmpty)
                  _robotAccess.NewProject(false);
               ImportOnEmpty(ignoreUserIds);
               // On this path the stored model is the input exactly as given.
               effective = SmxInput;
               result = ETransferResult.OK;
            }
            else
            {
               SMXExportStrategy exportStrategy = new SMXExportStrategy(this.RobotAccess, Observer);
               // The current Robot content, exported to SMX, is the baseline the plan is computed
               // against.
               Model original = exportStrategy.ExportToSmx();

               //check if vector changed - then we need to do some calculations to some element types
               CalculateOffsetVector(original, SmxInput);

               // Elements of the baseline and the input are matched by their "RobotId" key.
               TransferPlan plan = new TransferPlanner(original, SmxInput, null, "RobotId", Observer).CreatePlan();

               // confirmComplete is true only when the user declines the first question and the
               // plan touches almost the whole model. In that case the user must also confirm
               // importing by difference, and declining ends in CANCELLED. When confirmComplete is
               // false, the plan is applied without asking again.
               var confirmComplete = !Observer.Confirm(ObserverConfirmationDesc.IMPORT_USING_INSERT_E_SESSION_ISEMPTY) && plan.IsAlmostWholeModelChanging();
               if (!confirmComplete || Observer.Confirm(ObserverConfirmationDesc.IMPORT_USING_DIFFERENCE))
               {
                  if( confirmComplete )
                  {
                     plan.ChangeUpdatesToInserts();
                  }
                  // support import node/object filtering
                  if (nodesNumbersDestinationRestriction != null && objNumbersDestinationRestriction != null)
                  {
                     // Node numbers are turned into node ids by GenerateNodeRobotId, while object
                     // numbers are used as plain strings. The plan is then limited to changes on
                     // those baseline ids.
                     List<string> nativeIdsFilter = new List<string>();
                     foreach (var nodeNo in nodesNumbersDestinationRestriction)
                     {
                        nativeIdsFilter.Add(Autodesk.SMX.RSA.ElementUtils.RobotNodes.GenerateNodeRobotId(nodeNo));
                     }
                     foreach (var objectNo in objNumbersDestinationRestriction)
                     {
                        nativeIdsFilter.Add(objectNo.ToString());
                     }
                     plan.RestrictChangesToBaseNativeIds(nativeIdsFilter);
                  }
                  // False when any bar number from the cache apply is not positive. Both branches
                  // below merge baseline elements into the input, which then becomes the stored
                  // model.
                  if (ImportOnExisting(plan))
                  {
                     if (SmxInput.Data.Selection && !CheckModelEmpty(whole))
                     {
                        SmxInput.MergeForeignAttribsAndElemsFrom(original, plan, null, false);
                        effective = SmxInput;
                     }
                     else
                     {
                        SmxInput.MergeForeignAttribsAndElemsFrom(original, plan, null, false);
                        effective = SmxInput;
                     }
                     result = ETransferResult.OK;
                  }
                  else
                  {
                     result = ETransferResult.FAILED;
                  }
               }
               else
               {
                  result = ETransferResult.CANCELLED;
               }
            }

            // Parameters are written only on success, so a failed or cancelled import keeps the
            // previously stored session data and model.
            if (result == ETransferResult.OK)
            {
               _robotAccess.SetRobotParameter(SchemaParamNameSessionData, this.SessionData.ExportToXml());
               _robotAccess.SetRobotParameter(SchemaParamNameImportedSmx, effective.ExportToXmlString());
            }
         }
         catch (ExceptionProcessAbort)
         {
            // Only the abort exception is mapped here; result was preset to FAILED, but an
            // exception of any other type reaches the caller instead.
            result = ETransferResult.CANCELLED;
         }

         return result;
      }

      /// <summary>
      /// Keeps its previous value, the default (0,0,0) if never set, when either model lacks the
      /// attribute or a token does not parse.
      /// </summary>
      public Point3D OffsetVector { get; private set; }
      /// <summary>
      /// Takes the "RevitVector" attribute of the baseline and the input, each three
      /// space-separated numbers, and stores baseline minus input scaled by 0.3048 (feet to
      /// metres). For example, a baseline of "10 0 0" and an input of "0 0 0" give (3.048, 0, 0).
      /// </summary>
      private void CalculateOffsetVector(Model baseSMX, Model outSMX)
      {
         var baseSMXVectors = baseSMX.Data.AnyAttr.FirstOrDefault(a => a.Name.Equals("RevitVector"));
         var outSMXVectors = outSMX.Data.AnyAttr.FirstOrDefault(a => a.Name.Equals("RevitVector"));
         if (baseSMXVectors != null && outSMXVectors != null)
         {
            // Compares text, not numbers: "1 0 0" and "1.0 0 0" differ here and go on to parsing.
            if (baseSMXVectors.Value == outSMXVectors.Value)
            {
               OffsetVector = new Point3D(0,0,0);
               return;
            }


            // Split on single spaces. A token that fails to parse returns early without touching
            // OffsetVector; a missing third token leaves that entry at 0.
            var vec1 = baseSMXVectors.Value.Split(' ');
            var vec2 = outSMXVectors.Value.Split(' ');
            double[] vd1 = new double[3];
            double[] vd2 = new double[3];
            int i = 0;
            foreach (var s in vec1)
            {
               if (!Double.TryParse(s, out vd1[i++]))
                  return;
            }
            i = 0;
            foreach (var s in vec2)
            {
               if (!Double.TryParse(s, out vd2[i++]))
                  return;
            }
            // vd1 -= vd2
            i = 0;
            while( i < 3 )
            {
               vd1[i] -= vd2[i];
               i++;
            }
            OffsetVector = new Point3D(vd1[0] * 0.3048, vd1[1] * 0.3048, vd1[2] * 0.3048);
         }
      }

      /// <summary>
      /// Order matters. Nodes and new bar geometry go through one cache, and applying it gives bars
      /// their numbers. Bar updates and bar settings run only after that. Panel inserts and updates
      /// run next, then supports, loads and levels if selected, and rigid links always. Bar and
      /// panel deletions come last. Returns false when a bar came back without a valid number, but
      /// every later step still runs.
      /// </summary>
      private bool ImportOnExisting(TransferPlan plan)
      {
         bool fnRetTextValue = true;
         RobotStructureCache cache = _robotAccess.Structure.CreateCache();

         // The maps start empty here, so on this path no RevitName or RevitId numbers are
         // requested.
         initEmptyUserId();
         Nodes.EnsureRobotNodesFromSmxActions(plan, cache, userNodesId);
         Dictionary<int, IList<IList<int>>> barsContinuous;
         Bars.InsertBarsGeometryFromSmxActions(plan, cache, userNodesId, userBarsId, userObjsId, out barsContinuous);
         RobotStructureApplyInfo applyInfo = _robotAccess.Structure.ApplyCache(cache);
         // The apply-info bar list is indexed from 1; one non-positive entry is enough to report
         // failure.
         for (int i = 1; i <= applyInfo.Bars.Count; i++)
         {
            if (applyInfo.Bars.Get(i) <= 0)
            {
               fnRetTextValue = false;
               break;
            }
         }
         Bars.UpdateBarsGeometryFromSmxActions(plan);
         Bars.InsertBarsSettingsFromSmxActions(plan, barsContinuous);
         Bars.UpdateBarsSettingsFromSmxActions(plan);
         try
         {
            // The finally block makes sure EndMultiOperation runs even when a panel insert or
            // update throws.
            _robotAccess.Structure.Objects.BeginMultiOperation();
            Panels.InsertPanelsFromSmxActions(plan, userBarsId, userObjsId);
            Panels.UpdatePanelsFromSmxActions(plan, userBarsId, userObjsId);
         }
         finally
         {
            _robotAccess.Structure.Objects.EndMultiOperation();
         }

         if (AspectSelection.Supports)
         {
            Supports.InsertSupportsFromSmxActions(plan);
            Supports.UpdateSupportsFromSmxActions(plan);
            Supports.DeleteSupportsFromSmxActions(plan);
         }
         if (AspectSelection.Loads)
         {
            Loads.ImportLoadCasesFromSmxActions(plan); //delete lc,create lc,update lc
            Loads.ImportLoadCasesCombFromSmxActions(plan);
            Loads.ImportLoadsFromSmxActions(plan); //delete,create,update
         }
         RigidLinks.ImportRigidLinksFromSmxActions(plan);
         if (AspectSelection.Levels)
         {
            Levels.ImportLevelsFromSmxGlobal(plan);
         }

         Bars.DeleteBarsFromSmxActions(plan);
         Panels.DeletePanelsFromSmxActions(plan);

         return fnRetTextValue;
      }

      /// <summary>
      /// Builds the whole input into the structure in the same stages as ImportOnExisting: nodes
      /// and bar geometry go through one cache. Bar settings and super bars follow once the cache
      /// is applied. Panels are added inside a multi-operation. Supports, loads, rigid links and
      /// levels come last, whatever AspectSelection says.
      /// </summary>
      private void ImportOnEmpty(bool ignoreUserIds)
      {
         Sections.AddExistingRsaSectionsToMap();

         RobotStructureCache cache = _robotAccess.Structure.CreateCache();
         // With ignoreUserIds the maps stay empty. Otherwise they are filled from RevitName and
         // RevitId attributes of the input.
         if (ignoreUserIds)
         {
            initEmptyUserId();
         }
         else
         {
            initUserId();
         }
         Nodes.ImportRobotNodesFromSmx(cache, userNodesId);
         Dictionary<int, IList<IList<int>>> barsContinuous;
         IList<SMX.Bar> decomposedSuperBars;
         Bars.ImportBarsGeometryFromSmx(cache, userNodesId, userBarsId, userObjsId, out barsContinuous, out decomposedSuperBars);
         // Applying the cache before the settings and super-bar steps means those steps see the
         // bars just created.
         _robotAccess.Structure.ApplyCache(cache);
         Bars.ImportBarsSettingsFromSmx(barsContinuous);
         Bars.CreateSuperBars(decomposedSuperBars, userNodesId, userBarsId, userObjsId);
         try
         {
            _robotAccess.Structure.Objects.BeginMultiOperation();
            Panels.ImportPanelsFromSmx(userBarsId, userObjsId);
         }
         finally
         {
            _robotAccess.Structure.Objects.EndMultiOperation();
         }

         Supports.ImportSupportsFromSmx();
         Loads.ImportLoadsFromSmx();
         RigidLinks.ImportRigidLinksFromSmx();
         Levels.ImportLevelsFromSmx();
      }

      /// <summary>
      /// Treats an exception while counting nodes, bars or objects as empty, which sends
      /// ImportFromSMX down the build-from-scratch path.
      /// </summary>
      private bool CheckModelEmpty(IRobotStructure robotStructure)
      {
         try
         {
            return robotStructure.Nodes.GetAll().Count == 0 && robotStructure.Bars.GetAll().Count == 0 && robotStructure.Objects.GetAll().Count == 0;
         }
         catch( Exception )
         {
            return true;
         }
      }

      /// <summary>
      /// Only nodes, bars and panels count; a model holding just loads or levels is still empty
      /// here.
      /// </summary>
      private bool CheckModelEmpty(Model model)
      {
         return model.Data.Nodes.Count == 0 && model.Data.Bars.Count == 0 && model.Data.Panels.Count == 0;
      }

      /// <summary>
      /// Leaves initializedUserId as it is. After a completed initUserId, a later initUserId call
      /// therefore keeps these empty maps rather than filling them again.
      /// </summary>
      internal void initEmptyUserId()
      {
         userNodesId = new Dictionary<int, int>();
         userBarsId = new Autodesk.SMX.Core.IdMap1ToN();
         userObjsId = new Autodesk.SMX.Core.IdMap1ToN();
      }


      /// <summary>
      /// Fills the maps once per strategy. Nodes are tried by RevitName, then by RevitId for nodes
      /// still unmapped. Bars and then panels follow the same pattern. Values that don't convert to
      /// int are skipped silently, and a Robot number already taken goes to the first element in
      /// this order. For example, if node A has RevitName "5" and node B has RevitId "5", only A
      /// gets 5.
      /// </summary>
      internal bool initUserId()
      {
         if (!initializedUserId)
         {
            userNodesId = new Dictionary<int, int>();
            userBarsId = new Autodesk.SMX.Core.IdMap1ToN();
            userObjsId = new Autodesk.SMX.Core.IdMap1ToN();

            foreach (SMX.Node smxElem in SmxInput.Data.Nodes)
            {
               string attribVal = ExternalParameters.GetSmxAttribute(smxElem, "RevitName");
               if (attribVal != null)
               {
                  try
                  {
                     int robotId = Convert.ToInt32(attribVal);
                     if (!userNodesId.ContainsValue(robotId))
                     {
                        // If two input nodes share an SMX id, the second Add throws and the catch
                        // below skips that node.
                        userNodesId.Add(smxElem.Id, robotId);
                     }
                  }
                  catch (Exception)
                  { }
               }
            }
            foreach (SMX.Node smxElem in SmxInput.Data.Nodes)
            {
               // A node mapped by RevitName is not checked again, so RevitName wins over RevitId.
               if (!userNodesId.ContainsKey(smxElem.Id))
               {
                  string attribVal = ExternalParameters.GetSmxAttribute(smxElem, "RevitId");
                  if (attribVal != null)
                  {
                     try
                     {
                        int robotId = Convert.ToInt32(attribVal);
                        if (!userNodesId.ContainsValue(robotId))
                        {
                           userNodesId.Add(smxElem.Id, robotId);
                        }
                     }
                     catch (Exception)
                     {
                     }
                  }
               }
            }
            foreach (SMX.Bar smxElem in SmxInput.Data.Bars)
            {
               string attribVal = ExternalParameters.GetSmxAttribute(smxElem, "RevitName");
               if (attribVal != null)
               {
                  try
                  {
                     int robotId = Convert.ToInt32(attribVal);
                     // Checking both maps means a Robot number goes to either a bar or a panel,
                     // never both.
                     if (!userBarsId.ByNativeId.ContainsKey(robotId) && !userObjsId.ByNativeId.ContainsKey(robotId))
                     {
                        userBarsId.AddMap(smxElem.Id, robotId);
                     }
                  }
                  catch (Exception)
                  {
                  }
               }
            }
            foreach (SMX.Panel smxElem in SmxInput.Data.Panels)
            {
               string attribVal = ExternalParameters.GetSmxAttribute(smxElem, "RevitName");
               if (attribVal != null)
               {
                  try
                  {
                     int robotId = Convert.ToInt32(attribVal);
                     // A panel loses a number that a bar already claimed by RevitName, because
                     // bars are handled before panels in each pass.
                     if (!userBarsId.ByNativeId.ContainsKey(robotId) && !userObjsId.ByNativeId.ContainsKey(robotId))
                     {
                        userObjsId.AddMap(smxElem.Id, robotId);
                     }
                  }
                  catch (Exception)
                  {
                  }
               }
            }
            foreach (SMX.Bar smxElem in SmxInput.Data.Bars)
            {
               // RevitId is only a fallback for bars that got no number from RevitName.
               if (!userBarsId.BySmxId.ContainsKey(smxElem.Id))
               {
                  string attribVal = ExternalParameters.GetSmxAttribute(smxElem, "RevitId");
                  if (attribVal != null)
                  {
                     try
                     {
                        int robotId = Convert.ToInt32(attribVal);
                        if (!userBarsId.ByNativeId.ContainsKey(robotId) && !userObjsId.ByNativeId.ContainsKey(robotId))
                        {
                           userBarsId.AddMap(smxElem.Id, robotId);
                        }
                     }
                     catch (Exception)
                     {
                     }
                  }
               }
            }
            foreach (SMX.Panel smxPanel in SmxInput.Data.Panels)
            {
               if (!userObjsId.BySmxId.ContainsKey(smxPanel.Id))
               {
                  string attribVal = ExternalParameters.GetSmxAttribute(smxPanel, "RevitId");
                  if (attribVal != null)
                  {
                     try
                     {
                        int robotId = Convert.ToInt32(attribVal);
                        if (!userBarsId.ByNativeId.ContainsKey(robotId) && !userObjsId.ByNativeId.ContainsKey(robotId))
                        {
                           userObjsId.AddMap(smxPanel.Id, robotId);
                        }
                     }
                     catch (Exception)
                     {
                     }
                  }
               }
            }
            // Set even when no attribute matched, so later calls return without scanning the input
            // again.
            initializedUserId = true;
         }

         return initializedUserId;
      }

      /// <summary>
      /// Caps how many distinct import messages reach the observer.
      /// </summary>
      private const int MaxImportExceptionsCount = 50;
      private bool transferExceptionsOverflow = false;
      private HashSet<Message> transferExceptionsMessages = new HashSet<Message>();

      /// <summary>
      /// Reports each distinct message once, as judged by the set's equality. After 50 messages,
      /// the next call of any kind sends a single overflow notice, and every call after that
      /// returns at once.
      /// </summary>
      internal void HandleImportException( TransferPlan plan, TransferAction action, Exception ex )
      {
         if (transferExceptionsOverflow)
            return;

         if( transferExceptionsMessages.Count < MaxImportExceptionsCount )
         {
            Message msg = new TransferActionMessage(plan, action, ex);
            if( !transferExceptionsMessages.Contains(msg) )
            {
               Observer.Message(msg);
               transferExceptionsMessages.Add(msg);
            }
         }
         else
         {
            transferExceptionsOverflow = true;
            Observer.Message(new TransferMessageOverflow());
         }
      }
   }
}
