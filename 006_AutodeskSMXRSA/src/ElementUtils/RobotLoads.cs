/*
 * Moves loads, load cases and load combinations between an SMX model and a Robot structure, in
 * both directions. A full import creates every case, then every combination in two passes, and
 * then sends each SMX load to a point, line or area creator that writes Robot load records.
 * Incremental imports apply insert, update and delete transfer actions to cases, combinations and
 * loads instead. Export reads Robot cases into SMX cases and combinations first, then converts
 * each supported load record of each simple case into SMX loads. SessionData maps (LoadCasesIdMap,
 * LoadsIdMap, ObjectsIdMap) link SMX ids to Robot numbers and are shared by every step, so a case
 * must be in the map before loads are placed in it. Each created entity also gets a string Robot
 * id ("lca:", "lco:" or "lo:s…") through ExternalSmxParams, which later actions decode or rebuild
 * to find the native case or record.
 */
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using Autodesk.SMX.RSA.GeometryRsa;
using RobotOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Autodesk.SMX.RSA.ElementUtils
{
    internal class RobotLoads : RobotBaseUtil
    {
        /// <summary>
        /// Thickness given to the geo layer that bounds an in-contour load; UpdateRsaAreaLoadInCont
        /// sets it together with IsThickDefined on the layer built through the contour's first
        /// three non-collinear points.
        /// </summary>
        private const double AreaLoad3DThickness = 0.03;
        /// <summary>
        /// Tag added to the names of combinations that export builds from Robot code combinations,
        /// both the per-line ones and the enveloping one. ImportLoadCasesCombFromSmxActions skips
        /// inserts whose name ends with this tag, so those combinations are read out of Robot but
        /// never written back as plain combinations.
        /// </summary>
        private const string RSA_CODE_COMBINATION_SUFFIX = "[RobotCodeCombination]";

        // Value indices of Robot load records.
        private const short ValuePX = 0;
        /// <summary>
        /// Each index is the argument passed to SetValue or GetValue of a load record. The same
        /// number can mean different things on different record types, which is why the groups
        /// below reuse numbers; the record type chosen at creation decides how an index is read.
        /// </summary>
        private const short ValuePY = 1;
        private const short ValuePZ = 2;
        private const short ValueMX = 3;
        private const short ValueMY = 4;
        private const short ValueMZ = 5;
        /// <summary>
        /// ValueLocal is written as 1 when the SMX load has Offload orientation and 0 otherwise; on
        /// export a nonzero value turns back into Offload, and for concentrated bar forces it
        /// triggers the local-to-global transform.
        /// </summary>
        private const short ValueLocal = 11;
        private const short ValueProjected = 12;
        /// <summary>
        /// ValueRelative selects how bar positions are read: import writes 0 with absolute
        /// distances or 1 with fractions of the bar length, and export divides absolute positions
        /// by the bar length to get a fraction before placing nodes.
        /// </summary>
        private const short ValueRelative = 13;

        // Bar load records.
        private const short BarForcePosition = 6;
        /// <summary>
        /// On trapezoidal bar records the start intensities sit at indices 3 to 5, shared with the
        /// moment indices of other records, while ValuePX to ValuePZ carry the end intensities;
        /// CreateModifyRsaLineLoad writes fBarEnd to the latter and fBarStart to the former.
        /// </summary>
        private const short BarStartPX = 3;
        private const short BarStartPY = 4;
        private const short BarStartPZ = 5;
        /// <summary>
        /// BarEndPosition shares index 6 with BarForcePosition; on a concentrated bar force that
        /// index is the single load position, on a trapezoidal record it is the end position, with
        /// BarStartPosition at 7.
        /// </summary>
        private const short BarEndPosition = 6;
        private const short BarStartPosition = 7;
        /// <summary>
        /// BarAlpha, BarBeta and BarGamma hold angles in radians; export converts them with ToDeg
        /// and rotates the trapezoidal intensities by them, and reusing a record for a line load
        /// update resets all three to zero.
        /// </summary>
        private const short BarAlpha = 8;
        private const short BarBeta = 9;
        private const short BarGamma = 10;
        /// <summary>
        /// Distributed bar moment records keep their end and start positions at 3 and 4, the same
        /// slots trapezoidal records use for start intensities.
        /// </summary>
        private const short BarMomentEndPosition = 3;
        private const short BarMomentStartPosition = 4;

        // Point load in space.
        private const short AuxiliaryX = 11;
        /// <summary>
        /// Coordinates of a point load in space; these indices overlap ValueLocal, ValueProjected
        /// and ValueRelative of other record types, so they are read and written only on auxiliary
        /// point records.
        /// </summary>
        private const short AuxiliaryY = 12;
        private const short AuxiliaryZ = 13;

        // Linear 3D load records.
        private const short Linear3DPX2 = 6;
        /// <summary>
        /// Second-end values of a linear 3D record; the first end uses ValuePX to ValueMZ, so such
        /// a record carries twelve values, force and moment at each of its two points.
        /// </summary>
        private const short Linear3DPY2 = 7;
        private const short Linear3DPZ2 = 8;
        private const short Linear3DMX2 = 9;
        private const short Linear3DMY2 = 10;
        private const short Linear3DMZ2 = 11;
        private const short Linear3DLocal = 13;

        // Load records in contour.
        private const short ContourObjectsOption = -1;
        /// <summary>
        /// The affected-objects option at index -1 is written as 0 when the SMX area load carries
        /// HostId -2 and as 1 otherwise, and export turns 0 back into HostId -2, so the choice
        /// survives a round trip. ContourPointCount holds the number of contour points; it is set
        /// before the points, and export ignores contours with fewer than three.
        /// </summary>
        private const short ContourPointCount = 13;
        private const short ContourLocal = 15;
        /// <summary>
        /// Stride between the value triples of the defining points of a non-uniform contour load.
        /// The triple of the k-th point, k counted from 0, starts at ValuePX + 3k; for example the
        /// Y value of the third point is at 1 + 3·2 = 7.
        /// </summary>
        private const short ContourValuesPerPoint = 3;

        /// <summary>
        /// Converts radians to degrees because AxisAngleRotation3D takes its angle in degrees; for
        /// example π/2 gives 90.
        /// </summary>
        public static double ToDeg(double radians)
        {
            return radians * 180 / System.Math.PI;
        }

        public RobotLoads(SMXStrategy strategy) : base(strategy)
        {

        }

        /// <summary>
        /// Full import of all SMX cases, combinations and loads into newly numbered Robot cases.
        /// Cases and combinations are created first so that LoadCasesIdMap holds a Robot number for
        /// every SMX case before any load looks one up. Loads are grouped by LoadCaseId so each
        /// Robot case is fetched once; inside a group point, line and area loads go to their
        /// creators, and a load of any other type only gets a progress message.
        /// </summary>
        internal void ImportLoadsFromSmx()
        {
            SessionData sessionData = Import.SessionData;
            SMXModel smx = Import.SmxInput.Data;
            IRobotStructure rStruct = Import.Structure;

            CreateRsaLoadCases(sessionData, smx);

            MessageStartElementsProcess(typeof(Load), smx.Loads.Count);
            foreach (IGrouping<int, Load> loadsOfCase in smx.Loads.GroupBy(l => l.LoadCaseId))
            {
                LoadCase loadCase = smx.LoadCasesById[loadsOfCase.Key];
                // Resolves the SMX case id to a Robot case number through LoadCasesIdMap; the
                // explicit cast means a load whose case maps to a combination throws
                // InvalidCastException here instead of being written into it.
                RobotSimpleCase robotSimpleCase = (RobotSimpleCase)rStruct.Cases.Get(sessionData.LoadCasesIdMap.BySmxId[loadCase.Id].NativeId);

                foreach (Load load in loadsOfCase)
                {
                    MessageProcessElement(typeof(Load), load.Id);
                    if (load is PointLoad) CreateRsaPointLoad(sessionData, smx, robotSimpleCase, (PointLoad)load);
                    else if (load is LineLoad) CreateRsaLineLoad(sessionData, smx, robotSimpleCase, (LineLoad)load);
                    else if (load is AreaLoad) CreateRsaAreaLoad(sessionData, smx, robotSimpleCase, (AreaLoad)load);
                }
            }
            MessageEndElementsProcess(typeof(Load));
        }

        /// <summary>
        /// Returns the local coordinate system of a Robot bar.
        /// </summary>
        /// <param name="robotBar"></param>
        /// <returns></returns>
        Autodesk.SMX.RSA.GeometryRsa.TransformDbl CreateBarLcs(IRobotBar robotBar)
        {
            // GetLCS fills three points made by the component factory, named center, X direction
            // and XY direction; TransformDbl is built from them so that Vector2Global can turn the
            // local force and moment vectors of a concentrated bar load into global ones during
            // export.
            RobotGeoPoint3D pLCSCenter = Export.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_POINT_3D) as RobotGeoPoint3D;
            RobotGeoPoint3D pLCSDirX = Export.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_POINT_3D) as RobotGeoPoint3D;
            RobotGeoPoint3D pLCSDirXY = Export.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_POINT_3D) as RobotGeoPoint3D;
            robotBar.GetLCS(pLCSCenter, pLCSDirX, pLCSDirXY);

            return new TransformDbl(
              new double[] { pLCSCenter.X, pLCSCenter.Y, pLCSCenter.Z },
              new double[] { pLCSDirX.X, pLCSDirX.Y, pLCSDirX.Z },
              new double[] { pLCSDirXY.X, pLCSDirXY.Y, pLCSDirXY.Z }
              );
        }

        /// <summary>
        /// Import complete set of cases and combinations.
        /// </summary>
        /// <param name="sessionData"></param>
        /// <param name="smx"></param>
        private void CreateRsaLoadCases(SessionData sessionData, SMXModel smx)
        {
            // Cases and combinations are created inside one Begin/EndMultiOperation bracket.
            // Combinations are built in two passes: each is first created empty so it gets a Robot
            // number in LoadCasesIdMap, and only then are factors added, because a factor is
            // resolved by looking its target up in that map and would fail if the target were
            // created later in the list.
            Import.Structure.Cases.BeginMultiOperation();

            MessageStartElementsProcess(typeof(LoadCase), smx.LoadCases.Count);
            foreach (LoadCase smxLoadCase in smx.LoadCases)
            {
                MessageProcessElement(typeof(LoadCase), smxLoadCase.Name);
                CreateRsaLoadCase(sessionData, smxLoadCase);
            }
            MessageEndElementsProcess(typeof(LoadCase));

            MessageStartElementsProcess(typeof(LoadCombination), smx.LoadCombinations.Count);
            foreach (LoadCombination smxLoadCombination in smx.LoadCombinations)
            {
                MessageProcessElement(typeof(LoadCombination), smxLoadCombination.Name);
                CreateEmptyRsaLoadCombination(sessionData, smxLoadCombination);  // Because load combinations can refer to other combinations. 
            }
            MessageEndElementsProcess(typeof(LoadCombination));

            // The second pass fills the factors; EndMultiOperation comes after it, so every case
            // and combination change made by this method falls inside the bracket.
            MessageStartElementsProcess(typeof(LoadCombination), smx.LoadCombinations.Count);
            foreach (LoadCombination smxLoadCombination in smx.LoadCombinations)
            {
                MessageProcessElement(typeof(LoadCombination), smxLoadCombination.Name);
                FillRsaLoadCombination(sessionData, smxLoadCombination);
            }
            Import.Structure.Cases.EndMultiOperation();
            MessageEndElementsProcess(typeof(LoadCombination));
        }

        /// <summary>
        /// Fills factors of a combination that is alerady created in the Rsa model. 
        /// </summary>
        /// <param name="sessionData"></param>
        /// <param name="smxLoadCombination"></param>
        private void FillRsaLoadCombination(SessionData sessionData, LoadCombination smxLoadCombination)
        {
            // Looks up the Robot number that CreateEmptyRsaLoadCombination recorded for this
            // combination and hands the case to the overload that writes the factors.
            RobotCaseCombination rsaCaseCombination = (RobotCaseCombination)Import.Structure.Cases.Get(sessionData.LoadCasesIdMap.BySmxId[smxLoadCombination.Id].NativeId);
            FillRsaLoadCombination(sessionData, smxLoadCombination, rsaCaseCombination);
        }

        private static void FillRsaLoadCombination(SessionData sessionData, LoadCombination smxLoadCombination, RobotCaseCombination rsaCaseCombination)
        {
            // Adds one case factor per SMX component, translating the component's LoadCaseId
            // through LoadCasesIdMap; because cases and combinations share that map, a component
            // may point at either. This overload only adds, so UpdateRsaLoadComb empties the
            // factor list before calling it.
            foreach (LoadCombinationComponent component in smxLoadCombination.Components)
            {
                rsaCaseCombination.CaseFactors.New(sessionData.LoadCasesIdMap.BySmxId[component.LoadCaseId].NativeId, component.Coefficient);
            }
        }

        /// <summary>
        /// Build a combination without any factors. They can be filled with many factos by invoking FillRsaLoadCombination. 
        /// </summary>
        /// <param name="sessionData"></param>
        /// <param name="smxLoadCombination"></param>
        private void CreateEmptyRsaLoadCombination(SessionData sessionData, LoadCombination smxLoadCombination)
        {
            // FreeNumber is read just before creation and the same number goes to LoadCasesIdMap
            // and to the "lco:" id. Every combination gets exploitation nature and the combination
            // analysis type; only the ULS/SLS type follows the SMX state.
            int rsaCaseNumber = Import.Structure.Cases.FreeNumber;
            RobotCaseCombination rsaCaseCombination = Import.Structure.Cases.CreateCombination(rsaCaseNumber, smxLoadCombination.Name, GetLoadCombType(smxLoadCombination.State),
              IRobotCaseNature.I_CN_EXPLOATATION, IRobotCaseAnalizeType.I_CAT_COMB);
            sessionData.LoadCasesIdMap.AddMap(smxLoadCombination.Id, rsaCaseNumber);
            ExternalSmxParams.SetSmxRobotId(smxLoadCombination, CreateLoadCombinationRobotId(rsaCaseCombination.Number));
        }

        private static IRobotCombinationType GetLoadCombType(CombinationState smxLoadCombinationState)
        {
            // Only Ultimate maps to ULS and every other state becomes SLS;
            // LoadCombinationStateRsa2Smx maps back, so a round trip yields Ultimate or
            // ServiceAbility.
            return smxLoadCombinationState == CombinationState.Ultimate ? IRobotCombinationType.I_CBT_ULS : IRobotCombinationType.I_CBT_SLS;
        }

        /// <summary>
        /// Rewrites an existing combination in place and keeps its case number, so references to it
        /// by number stay valid. Name and type are replaced, the factor list is emptied, and the
        /// factors are rebuilt from the SMX components.
        /// </summary>
        private void UpdateRsaLoadComb(SessionData sessionData, int rsaCaseNumber, LoadCombination smxLoadCombination)
        {
            RobotCaseCombination rsaCaseCombination = (RobotCaseCombination)Import.Structure.Cases.Get(rsaCaseNumber);
            rsaCaseCombination.Name = smxLoadCombination.Name;
            rsaCaseCombination.CombinationType = GetLoadCombType(smxLoadCombination.State);
            // Delete all factors.
            for (int j = rsaCaseCombination.CaseFactors.Count; j >= 1; j--)
            {
                // Factors are deleted from the last index down to 1 because the collection is
                // 1-based and removing an entry shifts the ones after it; with Count 3 the calls
                // are Delete(3), Delete(2), Delete(1).
                rsaCaseCombination.CaseFactors.Delete(j);
            }
            FillRsaLoadCombination(sessionData, smxLoadCombination, rsaCaseCombination);
            // The map entry and the "lco:" id are written again so the SMX combination and its
            // case number stay linked after the update.
            sessionData.LoadCasesIdMap.AddMap(smxLoadCombination.Id, rsaCaseNumber);
            ExternalSmxParams.SetSmxRobotId(smxLoadCombination, CreateLoadCombinationRobotId(rsaCaseNumber));
        }

        /// <summary>
        /// This function should be called BEFORE US is filled with load cases. 
        /// </summary>
        /// <param name="smxLoadCase"></param>
        private void CreateRsaLoadCase(SessionData sessionData, LoadCase smxLoadCase)
        {
            // Creates a static linear simple case under the next free number with the nature
            // mapped from SMX, then records the number in LoadCasesIdMap and as the "lca:" id that
            // incremental updates and deletes decode later.
            int rsaCaseNumber = Import.Structure.Cases.FreeNumber;

            RobotSimpleCase rsaSimpleCase = Import.Structure.Cases.CreateSimple(rsaCaseNumber, smxLoadCase.Name, LoadCaseNatureSmx2Rsa(smxLoadCase.Nature),
              IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
            sessionData.LoadCasesIdMap.AddMap(smxLoadCase.Id, rsaCaseNumber);
            ExternalSmxParams.SetSmxRobotId(smxLoadCase, CreateLoadCaseRobotId(rsaSimpleCase.Number));
        }

        private void UpdateRsaLoadCase(SessionData sessionData, int rsaCaseNumber, LoadCase smxLoadCase)
        {
            // Keeps the case number and replaces only name and nature; the analysis type set at
            // creation is left as it is.
            IRobotCase rsaCase = Import.Structure.Cases.Get(rsaCaseNumber);            
            rsaCase.Name = smxLoadCase.Name;
            rsaCase.Nature = LoadCaseNatureSmx2Rsa(smxLoadCase.Nature);
            sessionData.LoadCasesIdMap.AddMap(smxLoadCase.Id, rsaCaseNumber);
            ExternalSmxParams.SetSmxRobotId(smxLoadCase, CreateLoadCaseRobotId(rsaCaseNumber));
        }

        /// <summary>
        /// SMX to Robot nature mapping. LiveLoad and Permanent both go to exploitation, while
        /// DeadLoad and any unlisted nature go to permanent; combined with LoadCaseNatureRsa2Smx,
        /// an SMX Permanent case comes back from Robot as LiveLoad.
        /// </summary>
        private static IRobotCaseNature LoadCaseNatureSmx2Rsa(LoadCaseNature loadCaseNature)
        {
            switch (loadCaseNature)
            {
                case LoadCaseNature.Accidental:
                    return IRobotCaseNature.I_CN_ACCIDENTAL;                    
                case LoadCaseNature.DeadLoad:
                    return IRobotCaseNature.I_CN_PERMANENT;                    
                case LoadCaseNature.LiveLoad:
                    return IRobotCaseNature.I_CN_EXPLOATATION;                   
                case LoadCaseNature.Permanent:
                    return IRobotCaseNature.I_CN_EXPLOATATION;
                case LoadCaseNature.Quake:
                    return IRobotCaseNature.I_CN_SEISMIC;
                case LoadCaseNature.SnowLoad:
                    return IRobotCaseNature.I_CN_SNOW;
                case LoadCaseNature.Temperature:
                    return IRobotCaseNature.I_CN_TEMPERATURE;
                case LoadCaseNature.WindLoad:
                    return IRobotCaseNature.I_CN_WIND;
                default:
                    return IRobotCaseNature.I_CN_PERMANENT;
            }
        }

        /// <summary>
        /// Robot to SMX nature mapping: permanent gives DeadLoad, exploitation gives LiveLoad, and
        /// any nature not listed falls back to DeadLoad.
        /// </summary>
        private static LoadCaseNature LoadCaseNatureRsa2Smx(IRobotCaseNature loadCaseNature)
        {
            switch (loadCaseNature)
            {
                case IRobotCaseNature.I_CN_ACCIDENTAL:
                    return LoadCaseNature.Accidental;
                case IRobotCaseNature.I_CN_PERMANENT:
                    return LoadCaseNature.DeadLoad;
                case IRobotCaseNature.I_CN_EXPLOATATION:
                    return LoadCaseNature.LiveLoad;
                case IRobotCaseNature.I_CN_SEISMIC:
                    return LoadCaseNature.Quake;
                case IRobotCaseNature.I_CN_SNOW:
                    return LoadCaseNature.SnowLoad;   
                case IRobotCaseNature.I_CN_TEMPERATURE:
                    return LoadCaseNature.Temperature;
                case IRobotCaseNature.I_CN_WIND:
                    return LoadCaseNature.WindLoad;
                default:
                    return LoadCaseNature.DeadLoad;
            }
        }

        /// <summary>
        /// Only ULS maps to Ultimate; any other combination type is read as ServiceAbility.
        /// </summary>
        private static CombinationState LoadCombinationStateRsa2Smx(IRobotCombinationType ct)
        {
            switch (ct)
            {
                case IRobotCombinationType.I_CBT_ULS:
                    return CombinationState.Ultimate;
                default:
                    return CombinationState.ServiceAbility;
            }
        }

        // Area Load
        private void CreateRsaAreaLoad(SessionData sessionData, SMXModel smx, RobotSimpleCase rsaLoadCase, AreaLoad smxAreaLoad)
        {
            // Chooses between two kinds of record. When HostId names an SMX panel that
            // ObjectsIdMap links to Robot objects, one uniform record is created per linked object
            // that Robot reports as a panel; otherwise a single in-contour record is built from
            // the load's own contour. A HostId of -2, an unknown panel and an unmapped panel all
            // take the contour path.
            Panel smxLoadPanel = null;
            if (smx.PanelsById.TryGetValue(smxAreaLoad.HostId, out smxLoadPanel) && sessionData.ObjectsIdMap.BySmxId.ContainsKey(smxLoadPanel.Id))
            {
                // The mapping list can hold objects that are not panels, so it is filtered with
                // IsObjectAPanel; if nothing is left, no record is created and the load gets no
                // Robot id.
                List<int> robotIds = sessionData.ObjectsIdMap.BySmxId[smxLoadPanel.Id].Select(m => m.NativeId).Where(objNum => Import.Panels.IsObjectAPanel(objNum)).ToList();
                foreach (int rsaHostPanelNumber in robotIds)
                {
                    int rsaLoadNum = rsaLoadCase.Records.New(IRobotLoadRecordType.I_LRT_UNIFORM);
                    RobotLoadRecord rsaLoadRecord = (RobotLoadRecord)rsaLoadCase.Records.Get(rsaLoadNum);
                    UpdateRsaAreaLoadHosted(sessionData, rsaLoadCase, smxAreaLoad, rsaHostPanelNumber, rsaLoadRecord, rsaLoadNum);
                    // The Robot id embeds the host panel number, which ImportLoadsFromSmxActions
                    // rebuilds from the record's single selected object to match this record again
                    // later.
                    ExternalSmxParams.SetSmxRobotId(smxAreaLoad, GenerateRobotIdForLoad(rsaHostPanelNumber, rsaLoadRecord));
                }
            }
            else
            {
                int rsaLoadNum = rsaLoadCase.Records.New(IRobotLoadRecordType.I_LRT_IN_CONTOUR);
                RobotLoadRecordInContour rsaLoadRecordInContour = (RobotLoadRecordInContour)rsaLoadCase.Records.Get(rsaLoadNum);
                UpdateRsaAreaLoadInCont(sessionData, smx, rsaLoadCase, smxAreaLoad, rsaLoadRecordInContour, rsaLoadNum);
                // Contour records carry host 0 in their id, the same host
                // ImportLoadsFromSmxActions uses for records with an empty object selection.
                ExternalSmxParams.SetSmxRobotId(smxAreaLoad, GenerateRobotIdForLoad(0, rsaLoadRecordInContour));
            }
        }

        /// <summary>
        /// Updates an existing record in place without changing its type. Unlike the create path it
        /// branches only on whether the host panel exists in the SMX model, so a panel that exists
        /// but has no Robot mapping leads to no write at all. The record passed in must be of the
        /// kind the create path made, since the as-casts give null for any other type.
        /// </summary>
        private void UpdateRsaAreaLoad(SessionData sessionData, SMXModel smx, IRobotLoadRecord rsaLoadRecord, RobotSimpleCase rsaLoadCase, AreaLoad smxAreaLoad)
        {
            Panel smxLoadPanel = null;
            if (smx.PanelsById.TryGetValue(smxAreaLoad.HostId, out smxLoadPanel))
            {
                if (sessionData.ObjectsIdMap.BySmxId.ContainsKey(smxLoadPanel.Id))
                {
                    List<int> robotIds = sessionData.ObjectsIdMap.BySmxId[smxLoadPanel.Id].Select(m => m.NativeId).Where(objNum => Import.Panels.IsObjectAPanel(objNum)).ToList();
                    foreach (int rsaHostPanel in robotIds)
                    {
                        // Forced cast.
                        RobotLoadRecord rsaLoadRecordHosted = rsaLoadRecord as RobotLoadRecord;
                        UpdateRsaAreaLoadHosted(sessionData, rsaLoadCase, smxAreaLoad, rsaHostPanel, rsaLoadRecordHosted, 0);
                    }
                }
            }
            else
            {
                // Forced cast.
                RobotLoadRecordInContour rsaLoadRecordInCont = rsaLoadRecord as RobotLoadRecordInContour;
                UpdateRsaAreaLoadInCont(sessionData, smx, rsaLoadCase, smxAreaLoad, rsaLoadRecordInCont, 0);
            }
        }

        /// <summary>
        /// Fills an in-contour record with contour points, affected-objects option, local flag,
        /// load values, and a direction vector plus a thick geo layer through three non-collinear
        /// contour points. If no such three points exist the record is deleted from the case and no
        /// LoadsIdMap entry is made, so a contour whose points all lie on one line produces no
        /// load.
        /// </summary>
        private void UpdateRsaAreaLoadInCont(SessionData sessionData, SMXModel smx, RobotSimpleCase rsaLoadCase, AreaLoad smxAreaLoad,
          RobotLoadRecordInContour loadRecordInContour, int rsaLoadNum)
        {
            // pts is a deferred LINQ sequence, so Count(), the point loop and the direction search
            // each enumerate it again and repeat the tessellation and coordinate lookups; all
            // three see the same points in the same order.
            IEnumerable<Point3D> pts = smxAreaLoad.Contour.GetNodesWithTessellation().Select(n => Geometry.GetCooridinates(n, smx));

            // The count is set before SetContourPoint, whose index runs from 1 to that count;
            // every point gets the same Import.OffsetVector shift as the other coordinates this
            // class writes.
            loadRecordInContour.SetValue(ContourPointCount, pts.Count());
            int i = 1;
            foreach (var p in pts)
            {
                double[] c = new double[] { p.X, p.Y, p.Z };
                RobotBaseUtil.OffsetWithVector(p, Import.OffsetVector, ref c);
                loadRecordInContour.SetContourPoint(i++, c[0], c[1], c[2]);
            }

            // HostId -2 is the flag export writes when a contour record had affected-objects
            // option 0, so this restores that option; any other HostId gives option 1.
            if (smxAreaLoad.HostId == -2)
            {
                loadRecordInContour.SetValue(ContourObjectsOption, 0);
            }
            else
            {
                loadRecordInContour.SetValue(ContourObjectsOption, 1);
            }

            bool hasOffload = smxAreaLoad.Orientation == LoadOrientation.Offload;
            loadRecordInContour.SetValue(ContourLocal, hasOffload ? 1 : 0);

            // A uniform load needs a single value triple. A non-uniform load gets up to three
            // defining points, each with its own triple at a stride of ContourValuesPerPoint and
            // its own SetPoint index.
            if (smxAreaLoad.IsUniform == true)
            {
                loadRecordInContour.SetValue(ValuePX, smxAreaLoad.Fx1);
                loadRecordInContour.SetValue(ValuePY, smxAreaLoad.Fy1);
                loadRecordInContour.SetValue(ValuePZ, smxAreaLoad.Fz1);
            }
            else
            {
                // k counts only defining nodes that exist in the SMX model, so a missing node
                // leaves no gap: if Node1Id is unknown and Node2Id and Node3Id exist, Node2's
                // values go to indices 0 to 2 with point 1 and Node3's to indices 3 to 5 with
                // point 2.
                int k = 0;

                if (smx.NodesById.ContainsKey(smxAreaLoad.Node1Id))
                {
                    Point3D p = Geometry.GetCooridinates(smxAreaLoad.Node1Id, smx);
                    loadRecordInContour.SetValue((short)(ValuePX + ContourValuesPerPoint * k), smxAreaLoad.Fx1);
                    loadRecordInContour.SetValue((short)(ValuePY + ContourValuesPerPoint * k), smxAreaLoad.Fy1);
                    loadRecordInContour.SetValue((short)(ValuePZ + ContourValuesPerPoint * k), smxAreaLoad.Fz1);
                    double[] c = new double[] { p.X, p.Y, p.Z };
                    RobotBaseUtil.OffsetWithVector(p, Import.OffsetVector, ref c);
                    loadRecordInContour.SetPoint(k + 1, c[0], c[1], c[2]);
                    k++;
                }

                if (smx.NodesById.ContainsKey(smxAreaLoad.Node2Id))
                {
                    Point3D p = Geometry.GetCooridinates(smxAreaLoad.Node2Id, smx);
                    loadRecordInContour.SetValue((short)(ValuePX + ContourValuesPerPoint * k), smxAreaLoad.Fx2);
                    loadRecordInContour.SetValue((short)(ValuePY + ContourValuesPerPoint * k), smxAreaLoad.Fy2);
                    loadRecordInContour.SetValue((short)(ValuePZ + ContourValuesPerPoint * k), smxAreaLoad.Fz2);
                    double[] c = new double[] { p.X, p.Y, p.Z };
                    RobotBaseUtil.OffsetWithVector(p, Import.OffsetVector, ref c);
                    loadRecordInContour.SetPoint(k + 1, c[0], c[1], c[2]);
                    k++;
                }

                if (smx.NodesById.ContainsKey(smxAreaLoad.Node3Id))
                {
                    Point3D p = Geometry.GetCooridinates(smxAreaLoad.Node3Id, smx);
                    loadRecordInContour.SetValue((short)(ValuePX + ContourValuesPerPoint * k), smxAreaLoad.Fx3);
                    loadRecordInContour.SetValue((short)(ValuePY + ContourValuesPerPoint * k), smxAreaLoad.Fy3);
                    loadRecordInContour.SetValue((short)(ValuePZ + ContourValuesPerPoint * k), smxAreaLoad.Fz3);
                    double[] c = new double[] { p.X, p.Y, p.Z };
                    RobotBaseUtil.OffsetWithVector(p, Import.OffsetVector, ref c);
                    loadRecordInContour.SetPoint(k + 1, c[0], c[1], c[2]);
                    k++;
                }
            }

            // Wind rotation section.
            // Wind can have the tilt, so we need to define direction with the vector. 
            // In order to find the Direction, It is necessary to take the normal of the vector from 3 points, which due to software performance 
            // cannot be found on the point of applying the load, therefore the first 3 points of the area load have been taken.

            List<Point3D> vertices = new List<Point3D>();
            // Takes the first two contour points, then the first later point not collinear with
            // them; once it is found, the normalized cross product becomes the load vector. The
            // default (0,0,1) is replaced whenever a third point is accepted, and the vector is
            // written only in that case.
            Vector3D windDirection = new Vector3D(0, 0, 1);

            foreach (var vertex in pts)
            {
                if (vertices.Count < 2)
                {
                    vertices.Add(vertex);
                    continue;
                }

                // Both edge vectors start at the second point and are normalized, so the cross
                // product length is the sine of the angle between them and Geometry.Eps acts as a
                // collinearity tolerance. For points (0,0,0), (1,0,0), (1,1,0): vector1 =
                // (-1,0,0), vector2 = (0,1,0), cross product (0,0,-1), which becomes the
                // direction.
                Vector3D vector1 = vertices[0] - vertices[1];
                Vector3D vector2 = vertex - vertices[1];
                vector1.Normalize();
                vector2.Normalize();

                if (Vector3D.CrossProduct(vector1, vector2).Length > Geometry.Eps)
                {
                    vertices.Add(vertex);

                    windDirection = Vector3D.CrossProduct(vector1, vector2);
                    windDirection.Normalize();

                    break;
                }
            }

            if (vertices.Count == 3)
            {
                loadRecordInContour.SetVector(windDirection.X, windDirection.Y, windDirection.Z);

                // The geo layer is the plane through the three accepted points: P1, P2 and P3 are
                // those points after the offset, and PDir is P1 moved one unit along the normal.
                // IsThickDefined and AreaLoad3DThickness give the layer its thickness before
                // SetGeoLimits attaches it to the record.
                RobotGeoLayer geoLayer = (RobotGeoLayer)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_LAYER);

                double[] c = new double[] { vertices[0].X, vertices[0].Y, vertices[0].Z };
                RobotBaseUtil.OffsetWithVector(vertices[0], Import.OffsetVector, ref c);
                geoLayer.P1.Set(c[0], c[1], c[2]);
                geoLayer.PDir.Set(c[0] + windDirection.X, c[1] + windDirection.Y, c[2] + windDirection.Z);

                c = new double[] { vertices[1].X, vertices[1].Y, vertices[1].Z };
                RobotBaseUtil.OffsetWithVector(vertices[1], Import.OffsetVector, ref c);
                geoLayer.P2.Set(c[0], c[1], c[2]);
                c = new double[] { vertices[2].X, vertices[2].Y, vertices[2].Z };
                RobotBaseUtil.OffsetWithVector(vertices[2], Import.OffsetVector, ref c);
                geoLayer.P3.Set(c[0], c[1], c[2]);

                geoLayer.IsThickDefined = true;
                geoLayer.Thickness = AreaLoad3DThickness;
                loadRecordInContour.SetGeoLimits(geoLayer);

                // The record is mapped to the SMX load only once its geometry limits are set.
                sessionData.LoadsIdMap.AddMap(smxAreaLoad.Id, loadRecordInContour.UniqueId);
            }
            else
            {
                // Removing the record keeps a contour without a usable plane out of the case; the
                // number used is the one the caller passed in, which CreateRsaAreaLoad takes from
                // Records.New.
                rsaLoadCase.Records.Delete(rsaLoadNum);
            }
        }

        /// <summary>
        /// Puts the load on exactly one panel: the selection is cleared and the single panel number
        /// added. Only the first value triple (Fx1, Fy1, Fz1) is written, so a hosted area load is
        /// stored as uniform.
        /// </summary>
        private static void UpdateRsaAreaLoadHosted(SessionData sessionData, RobotSimpleCase rsaLoadCase, AreaLoad smxAreaLoad, int rsaHostPanelId,
          RobotLoadRecord rsaLoadRecord, int rsaLoadNum)
        {
            rsaLoadRecord.Objects.Clear();
            rsaLoadRecord.Objects.AddOne(rsaHostPanelId);

            rsaLoadRecord.SetValue(ValuePX, smxAreaLoad.Fx1);
            rsaLoadRecord.SetValue(ValuePY, smxAreaLoad.Fy1);
            rsaLoadRecord.SetValue(ValuePZ, smxAreaLoad.Fz1);

            // The local flag sits at a different index on contour records than on uniform records,
            // hence the switch on the record type; the flag is written only for Offload
            // orientation.
            if (smxAreaLoad.Orientation == LoadOrientation.Offload)
            {
                switch (rsaLoadRecord.Type)
                {
                    case IRobotLoadRecordType.I_LRT_IN_CONTOUR:
                        rsaLoadRecord.SetValue(ContourLocal, 1);
                        break;
                    default:
                        rsaLoadRecord.SetValue(ValueLocal, 1);
                        break;
                }
            }

            // LoadsIdMap links the SMX load id to the record's UniqueId; for a load hosted on
            // several panels AddMap is called once per record.
            sessionData.LoadsIdMap.AddMap(smxAreaLoad.Id, rsaLoadRecord.UniqueId);
        }

        // Line Load

        /// <summary>
        /// Create Robot Line load or modify existing line laod.  If rsaExistingLoadRecord provided then modifity else generate new Robot Line load.
        /// </summary>
        /// <param name="sessionData"></param>
        /// <param name="smx"></param>
        /// <param name="rsaLoadCase"></param>
        /// <param name="smxLineLoad"></param>
        /// <param name="rsaExistingLoadRecord"></param>
        private void CreateModifyRsaLineLoad(SessionData sessionData, SMXModel smx, RobotSimpleCase rsaLoadCase, LineLoad smxLineLoad, RobotLoadRecord rsaExistingLoadRecord)
        {
            // Geometric length of line.
            double geometricLength = 0;
            // Splits a polyline load into straight segments and passes each to the segment
            // overload with its parameter range along the whole line, so the interpolation between
            // the 1 and 2 values spans the full polyline rather than each segment. Only HostId
            // above zero counts as hosted; 0 and -2 do not.
            bool isHosted = smxLineLoad.HostId > 0;

            // Sums the segment lengths; every node id must be present in NodesById. A line with
            // fewer than two nodes has length 0 and, unless hosted, creates nothing.
            for (int i = 1; i < smxLineLoad.Nodes.Count; i++)
            {
                Node n0 = smx.NodesById[smxLineLoad.Nodes[i - 1]];
                Node n1 = smx.NodesById[smxLineLoad.Nodes[i]];

                geometricLength += (Geometry.GetCooridinates(n0) - Geometry.GetCooridinates(n1)).Length;
            }

            // A non-hosted line of zero length is skipped, which also keeps the divisions by
            // geometricLength below away from zero.
            if (geometricLength > 0 || isHosted)
            {
                // Linear coordinate of segment start.
                double loadSegmentStart = 0;
                for (int i = 1; i < smxLineLoad.Nodes.Count; i++)
                {
                    Node n0 = smx.NodesById[smxLineLoad.Nodes[i - 1]];
                    Node n1 = smx.NodesById[smxLineLoad.Nodes[i]];

                    double tSegmentStart = 0;
                    double LoadSegmentEnd = 1;
                    // Non-hosted segments get t values proportional to arc length. For nodes A, B,
                    // C with |AB| = 3 and |BC| = 1 the total is 4, so AB gets 0 to 0.75 and BC
                    // gets 0.75 to 1. Hosted segments each keep 0 to 1.
                    if (isHosted == false)
                    {
                        tSegmentStart = loadSegmentStart / geometricLength;
                        loadSegmentStart += (Geometry.GetCooridinates(n0) - Geometry.GetCooridinates(n1)).Length;
                        LoadSegmentEnd = loadSegmentStart / geometricLength;
                    }

                    CreateModifyRsaLineLoad(sessionData, smx, rsaLoadCase, smxLineLoad, n0, n1, tSegmentStart, LoadSegmentEnd, rsaExistingLoadRecord);
                }
            }
        }

        private void CreateRsaLineLoad(SessionData sessionData, SMXModel smx, RobotSimpleCase rsaLoadCase, LineLoad smxLineLoad)
        {
            CreateModifyRsaLineLoad(sessionData, smx, rsaLoadCase, smxLineLoad, null);
        }

        private void UpdateRsaLineLoad(SessionData sessionData, SMXModel smx, RobotLoadRecord rsaLoadRecord, RobotSimpleCase rsaLoadCase, LineLoad smxLineLoad)
        {
            CreateModifyRsaLineLoad(sessionData, smx, rsaLoadCase, smxLineLoad, rsaLoadRecord);
        }

        /// <summary>
        /// Turns one straight segment into Robot records. Forces and moments are interpolated over
        /// the segment's t range; the portion that overlaps a bar becomes a trapezoidal force
        /// record and/or a distributed moment record on that bar, the overlap is cut out of a range
        /// covering the segment, and each leftover piece becomes a linear 3D record in space. When
        /// rsaExistingLoadRecord is given, every branch writes into that record instead of creating
        /// a new one.
        /// </summary>
        private void CreateModifyRsaLineLoad(SessionData sessionData, SMXModel smx, RobotSimpleCase rsaLoadCase, LineLoad smxLineLoad, Node nLoadSegmentStart, Node nLoadSegmentEnd,
          double tLoadSegmentStart, double tLoadSegmentEnd, RobotLoadRecord rsaExistingLoadRecord)
        {
            // True if load segment is hosted on bar.
            bool isHosted = smxLineLoad.HostId > 0;
            // isExisting decides whether SetSmxRobotId is called; on an update the SMX load keeps
            // the id it already has.
            bool isExisting = rsaExistingLoadRecord != null;

            Point3D ptStart = Geometry.GetCooridinates(nLoadSegmentStart);
            Point3D ptEnd = Geometry.GetCooridinates(nLoadSegmentEnd);

            double loadSegmentLength = (ptStart - ptEnd).Length;
            Vector3D fStart = new Vector3D(smxLineLoad.Fx1, smxLineLoad.Fy1, smxLineLoad.Fz1);
            // For a uniform load the end values equal the start values, so every interpolation
            // below returns the start values.
            Vector3D fEnd = smxLineLoad.IsUniform ? fStart : new Vector3D(smxLineLoad.Fx2, smxLineLoad.Fy2, smxLineLoad.Fz2);
            Vector3D mStart = new Vector3D(smxLineLoad.Mx1, smxLineLoad.My1, smxLineLoad.Mz1);
            Vector3D mEnd = smxLineLoad.IsUniform ? mStart : new Vector3D(smxLineLoad.Mx2, smxLineLoad.My2, smxLineLoad.Mz2);

            // Covers the segment from 0 to its length; each bar overlap is removed from it by
            // RemoveRange between the smaller and larger of off1 and off2, so the bar's direction
            // does not matter, and what remains in SimpleRanges is loaded in space.
            Range loadSegmentRange = new Range(0, loadSegmentLength);

            //
            // iterate bars for load segment
            //
            List<Bar> bars = null;
            if (isHosted)
            {
                // A hosted load uses only its host bar, and only if that bar exists in BarsById;
                // otherwise bars stays null and the whole segment is written as a linear 3D load.
                if (smx.BarsById.ContainsKey(smxLineLoad.HostId))
                {
                    bars = new List<Bar>();
                    Bar b = smx.BarsById[smxLineLoad.HostId];
                    bars.Add(b);
                }
            }
            else
            {
                // A free load goes onto the chain of straight bars found lying along the segment.
                bars = FindBarsLyingOnSegment(smx, nLoadSegmentStart, nLoadSegmentEnd);
            }

            if (bars != null)
            {
                foreach (var bar in bars)
                {
                    //
                    // bar portion for load segment
                    //
                    double barLength = (Geometry.GetCooridinates(bar.StartNode, smx) - Geometry.GetCooridinates(bar.EndNode, smx)).Length;
                    // off1 and off2 are the positions of the bar's start and end nodes measured
                    // along the segment from ptStart, signed by the segment direction. For a
                    // hosted load the whole bar is taken, 0 to barLength, and the segment length
                    // is replaced by the bar length.
                    double off1 = 0;
                    double off2 = barLength;

                    if (isHosted)
                    {
                        loadSegmentLength = barLength;
                    }
                    else
                    {
                        off1 = Geometry.DirectedDistance(ptStart, Geometry.GetCooridinates(bar.StartNode, smx), ptEnd - ptStart);
                        off2 = Geometry.DirectedDistance(ptStart, Geometry.GetCooridinates(bar.EndNode, smx), ptEnd - ptStart);
                    }

                    // Portion of load segment beyond bar.
                    double off1Beyond = 0;
                    // off1Beyond and off2Beyond end up as the load's start and end positions
                    // measured from the bar's start node; without clipping they are 0 and the bar
                    // length.
                    double off2Beyond = Math.Abs(off2 - off1);

                    // Load segment 1-2, geometric length =1; bar portion: begin 0.2, end 0.4,
                    // Load at 1, beyound -0.2, geometric length =0.2*1 =0.2
                    // Load at 2, beyound= 1-0.4=0.6; beyond/0.6*1=0.
                    if (off1 < off2) // Load segment and bar have same direction.
                    {
                        // check overlap
                        if (off2 > loadSegmentLength)
                        {
                            // Clipping when the bar runs the same way as the segment. Segment
                            // length 10, bar from off1 = -2 to off2 = 12 (length 14): off2Beyond =
                            // 10 - (-2) = 12 and off2 = 10, then off1Beyond = 2 and off1 = 0, so
                            // the load covers 2 to 12 on the bar and 0 to 10 on the segment.
                            off2Beyond = loadSegmentLength - off1;
                            off2 = loadSegmentLength;
                        }
                        if (off1 < 0)
                        {
                            off1Beyond = -off1;
                            off1 = 0;
                        }
                    }
                    else
                    {
                        // Clipping when the bar runs against the segment, so its start node lies
                        // farther along. Segment length 10, off1 = 12, off2 = -2: off2Beyond = 12
                        // and off2 = 0, then off1Beyond = 12 - 10 = 2 and off1 = 10; measured from
                        // the bar start the load again covers 2 to 12.
                        if (off2 < 0)
                        {
                            off2Beyond = off1;
                            off2 = 0;
                        }
                        if (off1 > loadSegmentLength)
                        {
                            off1Beyond = off1 - loadSegmentLength;
                            off1 = loadSegmentLength;
                        }
                    }

                    //
                    // create load on bar
                    //
                    double tbarLoadSegStart = tLoadSegmentStart + ((tLoadSegmentEnd - tLoadSegmentStart) * (off1 / loadSegmentLength));
                    // Maps the clipped positions back to the line's parameter: t = tStart + (tEnd
                    // - tStart)·off/length. A segment covering t 0 to 0.75 with length 3 and a bar
                    // portion from 0 to 1.5 gives the bar t 0 to 0.375. For a bar running against
                    // the segment off1 exceeds off2, so tbarLoadSegStart still belongs to the
                    // bar's start node.
                    double tbarLoadSegEnd = tLoadSegmentStart + ((tLoadSegmentEnd - tLoadSegmentStart) * (off2 / loadSegmentLength));

                    double offStartRelativeBar = 0;
                    double offEndRelativeBar = 0;
                    bool isOffLoad = false;
                    // Hosted loads on a bar of nonzero length switch to relative positions by
                    // dividing by the bar length, giving 0 and 1 for a full bar; free loads keep
                    // absolute distances. isOffLoad only records that choice for the writes below.
                    if (isHosted && barLength > Geometry.Eps)
                    {
                        offStartRelativeBar = off1Beyond / barLength;
                        offEndRelativeBar = off2Beyond / barLength;
                        isOffLoad = true;
                    }

                    // Linear interpolation between the line's start and end values; at t = 0.375
                    // with fStart (0,0,-2) and fEnd (0,0,-6) the result is (0,0,-3.5).
                    Vector3D fBarStart = fStart + (tbarLoadSegStart * (fEnd - fStart));
                    Vector3D fBarEnd = fStart + (tbarLoadSegEnd * (fEnd - fStart));
                    Vector3D mBarStart = mStart + (tbarLoadSegStart * (mEnd - mStart));
                    Vector3D mBarEnd = mStart + (tbarLoadSegEnd * (mEnd - mStart));

                    // there are actual loads on bar
                    if (fBarStart.Length != 0 || fBarEnd.Length != 0)
                    {
                        // A force record is made only when the interpolated force is nonzero at
                        // either end, so a line load with moments only yields no trapezoidal
                        // record.
                        RobotLoadRecord rsaLoadRecordForRobot = null;
                        if (rsaExistingLoadRecord != null)
                        {
                            // A reused record loses its objects, its local flag and its three
                            // angles before being rewritten, so rotations export would apply from
                            // those angles no longer act on it.
                            rsaLoadRecordForRobot = rsaExistingLoadRecord;
                            rsaLoadRecordForRobot.Objects.Clear();
                            rsaLoadRecordForRobot.SetValue(ValueLocal, 0);
                            rsaLoadRecordForRobot.SetValue(BarAlpha, 0);
                            rsaLoadRecordForRobot.SetValue(BarBeta, 0);
                            rsaLoadRecordForRobot.SetValue(BarGamma, 0);
                        }
                        else
                        {
                            // New trapezoidal record; the as-cast gives null for any other type,
                            // and the null check below then skips the writes.
                            int rsaLoadNum = rsaLoadCase.Records.New(IRobotLoadRecordType.I_LRT_BAR_TRAPEZOIDALE);
                            rsaLoadRecordForRobot = rsaLoadCase.Records.Get(rsaLoadNum) as RobotLoadRecord;
                        }

                        if (rsaLoadRecordForRobot != null)
                        {
                            // Every Robot id that GetSmxRobotIds returns for the bar is added to
                            // the selection, so the load is carried by each of them.
                            foreach (int sel in ExternalSmxParams.GetSmxRobotIds(bar))
                            {
                                rsaLoadRecordForRobot.Objects.AddOne(sel);
                            }

                            // Trapezoidal records take the end intensity at the ValueP indices and
                            // the start intensity at the BarStart indices.
                            rsaLoadRecordForRobot.SetValue(ValuePX, fBarEnd.X);
                            rsaLoadRecordForRobot.SetValue(ValuePY, fBarEnd.Y);
                            rsaLoadRecordForRobot.SetValue(ValuePZ, fBarEnd.Z);
                            rsaLoadRecordForRobot.SetValue(BarStartPX, fBarStart.X);
                            rsaLoadRecordForRobot.SetValue(BarStartPY, fBarStart.Y);
                            rsaLoadRecordForRobot.SetValue(BarStartPZ, fBarStart.Z);

                            if (isOffLoad)
                            {
                                // Relative positions are fractions of the bar; absolute ones are
                                // distances from the bar's start node, as derived from off1Beyond
                                // and off2Beyond above.
                                rsaLoadRecordForRobot.SetValue(ValueRelative, 1);
                                rsaLoadRecordForRobot.SetValue(BarEndPosition, offEndRelativeBar);
                                rsaLoadRecordForRobot.SetValue(BarStartPosition, offStartRelativeBar);
                            }
                            else
                            {
                                rsaLoadRecordForRobot.SetValue(ValueRelative, 0);
                                rsaLoadRecordForRobot.SetValue(BarEndPosition, off2Beyond);
                                rsaLoadRecordForRobot.SetValue(BarStartPosition, off1Beyond);
                            }

                            bool hasOffload = smxLineLoad.Orientation == LoadOrientation.Offload;
                            rsaLoadRecordForRobot.SetValue(ValueLocal, hasOffload ? 1 : 0);

                            // AddMap is called once per record, so one SMX line load can be linked
                            // to several Robot records, one per bar and one per free piece.
                            sessionData.LoadsIdMap.AddMap(smxLineLoad.Id, rsaLoadRecordForRobot.UniqueId);

                            if (isExisting == false)
                            {
                                // The Robot id of a new bar record embeds the bar's Robot id,
                                // which is what ImportLoadsFromSmxActions rebuilds from a record's
                                // single selected object.
                                ExternalSmxParams.SetSmxRobotId(smxLineLoad,
                                  GenerateRobotIdForLoad(ExternalSmxParams.GetSmxRobotId(bar), rsaLoadRecordForRobot));
                            }
                        }
                    }

                    // there are actual moments on bar
                    if (mBarStart.Length != 0 || mBarEnd.Length != 0)
                    {
                        // A distributed moment record covers the same bar portion as the force
                        // record above and follows the same reuse-or-create rule.
                        RobotLoadRecord rsaLoadRecordForPanel = null;
                        if (rsaExistingLoadRecord != null)
                        {
                            rsaLoadRecordForPanel = rsaExistingLoadRecord;
                            rsaLoadRecordForPanel.Objects.Clear();
                        }
                        else
                        {
                            int rsaLoadNum = rsaLoadCase.Records.New(IRobotLoadRecordType.I_LRT_BAR_MOMENT_DISTRIBUTED);
                            rsaLoadRecordForPanel = rsaLoadCase.Records.Get(rsaLoadNum) as RobotLoadRecord;
                        }

                        if (rsaLoadRecordForPanel != null)
                        {
                            // Unlike the force record, only one Robot id is used here and it is
                            // parsed as an integer, so the bar's Robot id must be a plain number.
                            int rsaId = int.Parse(ExternalSmxParams.GetSmxRobotId(bar));

                            rsaLoadRecordForPanel.Objects.AddOne(rsaId);

                            // The record holds one constant moment, the average of the start and
                            // end values; mBarStart (2,0,0) and mBarEnd (4,0,0) give (3,0,0).
                            rsaLoadRecordForPanel.SetValue(ValuePX, (mBarStart.X + mBarEnd.X) / 2);
                            rsaLoadRecordForPanel.SetValue(ValuePY, (mBarStart.Y + mBarEnd.Y) / 2);
                            rsaLoadRecordForPanel.SetValue(ValuePZ, (mBarStart.Z + mBarEnd.Z) / 2);
                            // Moment positions are written as absolute distances from the bar
                            // start, and ValueRelative is not touched on this record.
                            rsaLoadRecordForPanel.SetValue(BarMomentEndPosition, off2Beyond);
                            rsaLoadRecordForPanel.SetValue(BarMomentStartPosition, off1Beyond);

                            bool hasOffload = smxLineLoad.Orientation == LoadOrientation.Offload;
                            rsaLoadRecordForPanel.SetValue(ValueLocal, hasOffload ? 1 : 0);

                            sessionData.LoadsIdMap.AddMap(smxLineLoad.Id, rsaLoadRecordForPanel.UniqueId);

                            if (isExisting == false)
                            {
                                ExternalSmxParams.SetSmxRobotId(smxLineLoad,
                                  GenerateRobotIdForLoad(rsaId, rsaLoadRecordForPanel));
                            }
                        }
                    }

                    // remove bar portion from segment
                    loadSegmentRange.RemoveRange(Math.Min(off1, off2), Math.Max(off1, off2));
                }
            }

            // create load outside of bars
            foreach (Range.AtomRange atom in loadSegmentRange.SimpleRanges)
            {
                // Each leftover piece [Start, End] becomes one linear 3D record. A segment of
                // length 10 with a bar covering 2 to 6 leaves pieces 0 to 2 and 6 to 10; each
                // piece gets its end points by interpolating between ptStart and ptEnd and its
                // values at the matching t.
                double tOutRangeStart = tLoadSegmentStart + ((tLoadSegmentEnd - tLoadSegmentStart) * (atom.Start / loadSegmentLength));
                double tOutRangeEnd = tLoadSegmentStart + ((tLoadSegmentEnd - tLoadSegmentStart) * (atom.End / loadSegmentLength));

                Point3D outStart = ptStart + ((ptEnd - ptStart) * (atom.Start / loadSegmentLength));
                Point3D outEnd = ptStart + ((ptEnd - ptStart) * (atom.End / loadSegmentLength));

                Vector3D fOutStart = fStart + (tOutRangeStart * (fEnd - fStart));
                Vector3D fOutEnd = fStart + (tOutRangeEnd * (fEnd - fStart));
                Vector3D mOutStart = mStart + (tOutRangeStart * (mEnd - mStart));
                Vector3D mOutEnd = mStart + (tOutRangeEnd * (mEnd - mStart));

                RobotLoadRecordLinear3D rsaLoadRecord = null;
                if (rsaExistingLoadRecord != null)
                {
                    rsaLoadRecord = rsaExistingLoadRecord as RobotLoadRecordLinear3D;
                    rsaLoadRecord.Objects.Clear();
                }
                else
                {
                    int rsaLoadNum = rsaLoadCase.Records.New(IRobotLoadRecordType.I_LRT_LINEAR_3D);
                    rsaLoadRecord = (RobotLoadRecordLinear3D)rsaLoadCase.Records.Get(rsaLoadNum);
                }

                if (rsaLoadRecord != null)
                {
                    // The record's objects are set to a full selection of the geometry object
                    // type, not to a bar.
                    rsaLoadRecord.Objects.Add(Import.Structure.Selections.CreateFull(IRobotObjectType.I_OT_GEOMETRY));

                    {
                        // The braces scope two separate coordinate arrays; both end points get the
                        // same OffsetVector shift as the other coordinates written here.
                        double[] c = new double[] { outStart.X, outStart.Y, outStart.Z };
                        RobotBaseUtil.OffsetWithVector(outStart, Import.OffsetVector, ref c);
                        rsaLoadRecord.SetPoint(1, c[0], c[1], c[2]);
                    }
                    {
                        double[] c = new double[] { outEnd.X, outEnd.Y, outEnd.Z };
                        RobotBaseUtil.OffsetWithVector(outEnd, Import.OffsetVector, ref c);
                        rsaLoadRecord.SetPoint(2, c[0], c[1], c[2]);
                    }
                    // Linear 3D records carry force and moment at both points: point 1 uses the
                    // ValueP and ValueM indices, point 2 the Linear3D indices.
                    rsaLoadRecord.SetValue(ValuePX, fOutStart.X);
                    rsaLoadRecord.SetValue(ValuePY, fOutStart.Y);
                    rsaLoadRecord.SetValue(ValuePZ, fOutStart.Z);
                    rsaLoadRecord.SetValue(Linear3DPX2, fOutEnd.X);
                    rsaLoadRecord.SetValue(Linear3DPY2, fOutEnd.Y);
                    rsaLoadRecord.SetValue(Linear3DPZ2, fOutEnd.Z);
                    rsaLoadRecord.SetValue(ValueMX, mOutStart.X);
                    rsaLoadRecord.SetValue(ValueMY, mOutStart.Y);
                    rsaLoadRecord.SetValue(ValueMZ, mOutStart.Z);
                    rsaLoadRecord.SetValue(Linear3DMX2, mOutEnd.X);
                    rsaLoadRecord.SetValue(Linear3DMY2, mOutEnd.Y);
                    rsaLoadRecord.SetValue(Linear3DMZ2, mOutEnd.Z);
                    rsaLoadRecord.SetValue(Linear3DLocal, smxLineLoad.Orientation == LoadOrientation.Offload ? 1 : 0);

                    sessionData.LoadsIdMap.AddMap(smxLineLoad.Id, rsaLoadRecord.UniqueId);

                    if (isExisting == false)
                    {
                        // Free-space records carry host 0 in their id, like contour records.
                        ExternalSmxParams.SetSmxRobotId(smxLineLoad, GenerateRobotIdForLoad(0, rsaLoadRecord));
                    }
                }
            }
        }

        /// <summary>
        /// Find bars lying on segment.
        /// </summary>
        /// <param name="smx"></param>
        /// <param name="n0">Start segment node.</param>
        /// <param name="n1">End segment node.</param>
        /// <returns></returns>
        private static List<Bar> FindBarsLyingOnSegment(SMXModel smx, Node n0, Node n1)
        {
            // Candidates are straight bars whose boxes meet the segment's box and that share a
            // common subsegment with it. Each bar is listed under both of its end nodes, and the
            // nodes are then sorted by their rounded signed distance along the segment from pt0.
            Point3D pt0 = Geometry.GetCooridinates(n0);
            Point3D pt1 = Geometry.GetCooridinates(n1);
            Box3D box = new Box3D(pt0, pt1);

            IEnumerable<Bar> linesIntersectingLoadSegment = smx.GetElementsIntersectBox<Bar>(box).Where(b => b.IsStraight && Geometry.DoSegmentsContainCommonSubsegment(n0.Id, n1.Id, b.StartNode, b.EndNode, smx));

            Dictionary<Node, List<Bar>> nodes2bars = new Dictionary<Node, List<Bar>>();
            foreach (Bar b in linesIntersectingLoadSegment)
            {
                Node nb0 = smx.NodesById[b.StartNode];
                if (!nodes2bars.ContainsKey(nb0))
                {
                    nodes2bars.Add(nb0, new List<Bar>());
                }
                nodes2bars[nb0].Add(b);

                Node nb1 = smx.NodesById[b.EndNode];
                if (!nodes2bars.ContainsKey(nb1))
                {
                    nodes2bars.Add(nb1, new List<Bar>());
                }
                nodes2bars[nb1].Add(b);
            }

            List<Node> nodesSorted = new List<Node>(nodes2bars.Keys);

            // RoundToEps makes nodes at almost the same distance compare equal, so tiny coordinate
            // noise does not decide the order of nodes that sit at effectively the same place.
            nodesSorted.Sort((na, nb) => Geometry.RoundToEps(Geometry.DirectedDistance(pt0, Geometry.GetCooridinates(na), pt1 - pt0)).CompareTo(Geometry.RoundToEps(Geometry.DirectedDistance(pt0, Geometry.GetCooridinates(nb), pt1 - pt0))));

            // Walks the nodes in order with one active bar. A bar is collected when the walk
            // reaches a node that also belongs to it, and at the same node the first bar not seen
            // at any earlier node becomes active. For B1 (0–5) and B2 (5–10) on a segment 0–10: n0
            // activates B1, n5 collects B1 and activates B2, n10 collects B2. A bar B3 (2–8) lying
            // under a longer B1 (0–10) is never activated because B1 is still active at n2, so
            // overlapping bars are loaded once.
            List<Bar> barsCollected = new List<Bar>();
            int activeBarId = -1;
            List<Bar> barsVisited = new List<Bar>(); // barId.

            foreach (Node node in nodesSorted)
            {
                // Bars in position at node.
                List<Bar> barsOnNode = nodes2bars[node];
                // Select active bar.
                Bar activeBar = barsOnNode.FirstOrDefault(b => b.Id == activeBarId);
                // Stop using active bar.
                if (activeBar != null)
                {
                    barsCollected.Add(activeBar);
                    activeBarId = -1;
                }

                if (activeBarId == -1) // Find new bar to use.
                {
                    Bar newBar = barsOnNode.FirstOrDefault(b => !barsVisited.Contains(b));
                    if (newBar != null)
                    {
                        activeBarId = newBar.Id;
                    }
                }

                // Every bar at a node is marked visited after the node is handled, so a bar seen
                // here cannot become active at a later node.
                barsVisited.AddRange(barsOnNode);
            }

            return barsCollected;
        }

        /// <summary>
        /// Create Point load, on a bar if the load node lies on a straight bar, otherwise in space.
        /// </summary>
        /// <param name="rsaLoadCase"></param>
        /// <param name="smxPointLoad"></param>
        private void CreateRsaPointLoad(SessionData sessionData, SMXModel smx, RobotSimpleCase rsaLoadCase, PointLoad smxPointLoad)
        {
            // Position on bar.

            double offset;
            Bar bar;
            // FindStraightBarTheNodeIsOn gives the first straight bar containing the node and the
            // distance from that bar's start node. For a bar starting at (0,0,0) and a node at
            // (3,4,0) the offset is 5, written as an absolute position.
            if (FindStraightBarTheNodeIsOn(smxPointLoad.Node, smx, out bar, out offset))
            {
                int rsaLoadNum = rsaLoadCase.Records.New(IRobotLoadRecordType.I_LRT_BAR_FORCE_CONCENTRATED);
                RobotLoadRecord rsaLoadRecord = (RobotLoadRecord)rsaLoadCase.Records.Get(rsaLoadNum);

                if (rsaLoadRecord != null)
                {
                    // The bar's Robot id must parse as an integer; it is both the record's only
                    // object and the host part of the load's Robot id.
                    int id = int.Parse(ExternalSmxParams.GetSmxRobotId(bar));
                    rsaLoadRecord.Objects.AddOne(id);
                    SetRsaPointLoadValues(rsaLoadRecord, smxPointLoad);
                    rsaLoadRecord.SetValue(BarForcePosition, offset);
                    rsaLoadRecord.SetValue(ValueRelative, 0);   //0 ~ absolute, 1 ~ relative.
                    sessionData.LoadsIdMap.AddMap(smxPointLoad.Id, rsaLoadRecord.UniqueId);
                    ExternalSmxParams.SetSmxRobotId(smxPointLoad, GenerateRobotIdForLoad(id, rsaLoadRecord));
                }
            }

            // Position is somewhere in space.

            else
            {
                // A node on no straight bar gets an auxiliary point record whose position is the
                // node's coordinates shifted by Import.OffsetVector, with host 0 in its id.
                int rsaLoadNum = rsaLoadCase.Records.New(IRobotLoadRecordType.I_LRT_POINT_AUXILIARY);
                RobotLoadRecord rsaLoadRecord = (RobotLoadRecord)rsaLoadCase.Records.Get(rsaLoadNum);

                if (rsaLoadRecord != null)
                {
                    SetRsaPointLoadValues(rsaLoadRecord, smxPointLoad);
                    Point3D ptLoadLocation = SMXModel.Node2Point3D(smx.NodesById[smxPointLoad.Node]);
                    double[] c = new double[] { ptLoadLocation.X, ptLoadLocation.Y, ptLoadLocation.Z };
                    RobotBaseUtil.OffsetWithVector(ptLoadLocation, Import.OffsetVector, ref c);
                    rsaLoadRecord.SetValue(AuxiliaryX, c[0]);
                    rsaLoadRecord.SetValue(AuxiliaryY, c[1]);
                    rsaLoadRecord.SetValue(AuxiliaryZ, c[2]);

                    sessionData.LoadsIdMap.AddMap(smxPointLoad.Id, rsaLoadRecord.UniqueId);
                    ExternalSmxParams.SetSmxRobotId(smxPointLoad, GenerateRobotIdForLoad(0, rsaLoadRecord));
                }
            }
        }


        /// <summary>
        /// Rewrites an existing record whose type stays as it is. On a bar, the selection is
        /// replaced only if it is not exactly that one bar, then values and the absolute position
        /// are written; in space, the selection is cleared and the shifted coordinates written.
        /// UpdateLoadFromSmxAction replaces non-auxiliary records whose node has left every
        /// straight bar before this is reached.
        /// </summary>
        private void UpdateRsaPointLoad(SessionData sessionData, SMXModel smx, RobotLoadRecord rsaLoadRecord, PointLoad incomingPointLoad)
        {
            // Position on bar.

            double offset;
            Bar bar;
            if (FindStraightBarTheNodeIsOn(incomingPointLoad.Node, smx, out bar, out offset))
            {
                int id = int.Parse(ExternalSmxParams.GetSmxRobotId(bar));
                if (rsaLoadRecord.Objects.Count != 1 || rsaLoadRecord.Objects.Get(1) != id)
                {
                    rsaLoadRecord.Objects.Clear();
                    rsaLoadRecord.Objects.AddOne(id);
                }
                SetRsaPointLoadValues(rsaLoadRecord, incomingPointLoad);
                rsaLoadRecord.SetValue(BarForcePosition, offset);
                rsaLoadRecord.SetValue(ValueRelative, 0);   //0 ~ absolute, 1 ~ relative.
            }
            // Position is somewhere in space.

            else
            {
                rsaLoadRecord.Objects.Clear();
                SetRsaPointLoadValues(rsaLoadRecord, incomingPointLoad);
                Point3D ptLoadLocation = SMXModel.Node2Point3D(smx.NodesById[incomingPointLoad.Node]);
                double[] c = new double[] { ptLoadLocation.X, ptLoadLocation.Y, ptLoadLocation.Z };
                RobotBaseUtil.OffsetWithVector(ptLoadLocation, Import.OffsetVector, ref c);
                rsaLoadRecord.SetValue(AuxiliaryX, c[0]);
                rsaLoadRecord.SetValue(AuxiliaryY, c[1]);
                rsaLoadRecord.SetValue(AuxiliaryZ, c[2]);
            }
        }

        /// <summary>
        /// Forces and moments use one layout on both concentrated bar and auxiliary records:
        /// ValuePX to ValuePZ, then ValueMX to ValueMZ.
        /// </summary>
        private static void SetRsaPointLoadValues(RobotLoadRecord rsaLoadRecord, PointLoad smxPointLoad)
        {
            rsaLoadRecord.SetValue(ValuePX, smxPointLoad.Fx);
            rsaLoadRecord.SetValue(ValuePY, smxPointLoad.Fy);
            rsaLoadRecord.SetValue(ValuePZ, smxPointLoad.Fz);
            rsaLoadRecord.SetValue(ValueMX, smxPointLoad.Mx);
            rsaLoadRecord.SetValue(ValueMY, smxPointLoad.My);
            rsaLoadRecord.SetValue(ValueMZ, smxPointLoad.Mz);
        }

        private static bool FindStraightBarTheNodeIsOn(int nodeId, SMXModel smx, out Bar barOut, out double offset)
        {
            // Searches only bars whose box meets a small box around the node, then tests whether
            // the node lies on the bar's two-node contour. The first match wins; with no match
            // barOut is null and offset 0, and callers act on the return value.
            Point3D ptNode = Geometry.GetCooridinates(nodeId, smx);

            // Bars residing in collision bucket for node.

            foreach (Bar bar in GetStraightBarsWithPointInTheirBox(smx, ptNode))
            {
                if (Geometry.IsNodeOnControur(new int[] { bar.StartNode, bar.EndNode }, nodeId, false, smx))
                {
                    Point3D ptStart = Geometry.GetCooridinates(bar.StartNode, smx);
                    offset = (ptStart - ptNode).Length;
                    barOut = bar;
                    return true;
                }
            }

            barOut = null;
            offset = 0;
            return false;
        }

        private static IEnumerable<Bar> GetStraightBarsWithPointInTheirBox(SMXModel smx, Point3D point)
        {
            // The query box spans the point plus and minus Geometry.VectorEps, so bars whose box
            // the node reaches only within that tolerance are still tested.
            return smx.GetElementsIntersectBox<Bar>(new Box3D(point - Geometry.VectorEps, point + Geometry.VectorEps)).Where(b => b.IsStraight);
        }

        /// <summary>
        /// Exports load cases and combinations of the Robot model.
        /// </summary>
        /// <param name="smx"></param>
        private void CreateSMXLoadCases(SessionData sessionData, Model smx)
        {
            // Rebuilds SMX cases and combinations from all Robot cases in two passes. Existing SMX
            // load cases are cleared first, while combinations are only added to. Pass one creates
            // a LoadCase for each simple or mobile case and a LoadCombination for each plain
            // combination, recording Robot number to SMX id; pass two reads the factors of plain
            // combinations and expands code combinations, which needs every factor target known
            // already.
            if (smx.Data.LoadCases.Count > 0)
            {
                smx.Data.LoadCases.Clear();
            }

            RobotCaseCollection robotCaseColl = Export.Structure.Cases.GetAll();

            // Holds both cases and combinations, so a factor pointing at another combination
            // resolves too; a factor whose case number is missing makes the indexer throw
            // KeyNotFoundException, which this method does not catch in the plain-combination
            // branch.
            Dictionary<int, int> robotCaseNumber2SmxId = new Dictionary<int, int>();
            MessageStartElementsProcess(typeof(LoadCase), robotCaseColl.Count);
            for (int i = 1; i <= robotCaseColl.Count; i++)
            {
                object smxCaseRaw = robotCaseColl.Get(i);
                // Entries that are null or not IRobotCase are skipped in both passes; code
                // combinations produce nothing in this first pass.
                if (smxCaseRaw == null) continue;
                IRobotCase smxCase = smxCaseRaw as IRobotCase;
                if (smxCase == null) continue;
                MessageProcessElement(typeof(LoadCase), smxCase.Name);
                IRobotCaseType caseType = smxCase.Type;
                switch (caseType)
                {
                    case IRobotCaseType.I_CT_SIMPLE:
                    case IRobotCaseType.I_CT_MOBILE:
                        {
                            LoadCase smxLC = new LoadCase();
                            smxLC.Name = smxCase.Name;
                            smxLC.Nature = LoadCaseNatureRsa2Smx(smxCase.Nature);                            
                            smx.Data.LoadCases.Add(smxLC);
                            ExternalSmxParams.SetSmxRobotId(smxLC, CreateLoadCaseRobotId(smxCase.Number));
                            sessionData.LoadCasesIdMap.AddMap(smxLC.Id, smxCase.Number);
                            // The same SMX id goes into LoadCasesIdMap for the later load export
                            // and into the local dictionary for the factor lookups of pass two.
                            robotCaseNumber2SmxId.Add(smxCase.Number, smxLC.Id);
                        }
                        break;
                    case IRobotCaseType.I_CT_COMBINATION:
                        RobotCaseCombination rsaCaseCombination = smxCase as RobotCaseCombination;
                        if (rsaCaseCombination != null)
                        {
                            LoadCombination smxLoadCombination = new LoadCombination();
                            smxLoadCombination.Name = rsaCaseCombination.Name;
                            IRobotCombinationType combType = rsaCaseCombination.CombinationType;
                            smxLoadCombination.State = LoadCombinationStateRsa2Smx(combType);
                            smx.Data.LoadCombinations.Add(smxLoadCombination);
                            ExternalSmxParams.SetSmxRobotId(smxLoadCombination, CreateLoadCombinationRobotId(rsaCaseCombination.Number));
                            sessionData.LoadCasesIdMap.AddMap(smxLoadCombination.Id, rsaCaseCombination.Number);
                            robotCaseNumber2SmxId.Add(smxCase.Number, smxLoadCombination.Id);
                        }
                        break;
                }
            }
            MessageEndElementsProcess(typeof(LoadCase));

            //
            // import fatcors for combinations
            //
            bool codeCombinationsEnveloped = false;
            List<int> caseNumbersInCodeCombination = new List<int>();

            MessageStartElementsProcess(typeof(LoadCase), robotCaseColl.Count);
            for (int i = 1; i <= robotCaseColl.Count; i++)
            {
                object smxCaseRaw = robotCaseColl.Get(i);
                if (smxCaseRaw == null) continue;
                IRobotCase rsaCase = smxCaseRaw as IRobotCase;
                if (rsaCase == null) continue;
                MessageProcessElement(typeof(LoadCase), rsaCase.Name);
                IRobotCaseType rsaCaseType = rsaCase.Type;
                switch (rsaCaseType)
                {
                    case RobotOM.IRobotCaseType.I_CT_COMBINATION:
                        RobotCaseCombination rsaCaseCombination = smxCaseRaw as RobotCaseCombination;
                        if (rsaCaseCombination == null)
                        {
                            continue;
                        }
                        // The combination made in pass one is found through its Robot number, and
                        // each Robot factor becomes an SMX component with the same coefficient.
                        LoadCombination smxCaseComb = smx.Data.LoadCombinationsById[robotCaseNumber2SmxId[rsaCaseCombination.Number]];
                        for (int j = 1; j <= rsaCaseCombination.CaseFactors.Count; j++)
                        {
                            RobotCaseFactor rsaCaseFactor = (RobotCaseFactor)rsaCaseCombination.CaseFactors.Get(j);
                            smxCaseComb.Components.Add(new LoadCombinationComponent()
                            {
                                Coefficient = rsaCaseFactor.Factor,
                                LoadCaseId = robotCaseNumber2SmxId[rsaCaseFactor.CaseNumber]
                            });
                        }
                        break;
                    case IRobotCaseType.I_CT_CODE_COMBINATION:
                        RobotCodeCombination rsaCodeCombination = smxCaseRaw as RobotCodeCombination;
                        // A code combination flagged START expands into one SMX combination per
                        // component; the next row without that flag closes the group by adding one
                        // enveloping combination over them. codeCombinationsEnveloped limits this
                        // to one envelope per START row.
                        if (rsaCodeCombination.Flag == IRobotCodeCmbFlag.I_CCF_START)
                        {
                            codeCombinationsEnveloped = true;
                            caseNumbersInCodeCombination.Clear();
                            for (int j = 1; j <= rsaCodeCombination.Components.Count; j++)
                            {
                                try
                                {
                                    RobotCodeCmbComponent rsaCodeCmbComp = rsaCodeCombination.Components.Get(j);
                                    string smxCodeCmdCompName;
                                    // Naming: a code combination "ULS" with three components gives
                                    // "ULS/1 [RobotCodeCombination]" to "ULS/3
                                    // [RobotCodeCombination]"; with one component it gives "ULS
                                    // [RobotCodeCombination]".
                                    if (rsaCodeCombination.Components.Count == 1)
                                        smxCodeCmdCompName = rsaCodeCombination.Name;
                                    else
                                        smxCodeCmdCompName = rsaCodeCombination.Name + "/" + j;
                                    smxCodeCmdCompName += " " + RSA_CODE_COMBINATION_SUFFIX;

                                    LoadCombination smxCodeCmbComb = new LoadCombination();

                                    // Each factor's case number goes through the pass-one
                                    // dictionary; a missing number throws into the catch below
                                    // just as an unreadable component does, and that component is
                                    // dropped.
                                    for (int k = 1; k <= rsaCodeCmbComp.Count; k++)
                                    {
                                        int smxCaseId = robotCaseNumber2SmxId[((RobotCodeCmbFactor)rsaCodeCmbComp.Get(k)).CaseNumber];
                                        LoadCombinationComponent smxLoadCombComp = new LoadCombinationComponent()
                                        {
                                            Coefficient = ((RobotCodeCmbFactor)rsaCodeCmbComp.Get(k)).Factor,
                                            LoadCaseId = smxCaseId
                                        };
                                        smxCodeCmbComb.Components.Add(smxLoadCombComp);
                                    }
                                    smxCodeCmbComb.Name = smxCodeCmdCompName;
                                    IRobotCombinationType combType = rsaCodeCombination.CombinationType;
                                    smxCodeCmbComb.State = LoadCombinationStateRsa2Smx(combType);
                                    smx.Data.LoadCombinations.Add(smxCodeCmbComb);
                                    // Collects the SMX ids of the combinations just created, which
                                    // the envelope later uses as its components.
                                    caseNumbersInCodeCombination.Add(smxCodeCmbComb.Id);
                                }
                                catch (Exception)
                                {
                                    // Not all standard codes are supported by Robot. 
                                    // Reading such a code combination component throws; the component is skipped.
                                }
                            }
                        }
                        else
                        {
                            if (codeCombinationsEnveloped)
                            {
                                string env_comb_name;
                                // The envelope name drops a trailing + or -: "ULS+" becomes
                                // "ULS+/- [RobotCodeCombination]", while "ULS" becomes "ULS
                                // [RobotCodeCombination]".
                                if (rsaCodeCombination.Name.EndsWith("+") || rsaCodeCombination.Name.EndsWith("-"))
                                {
                                    env_comb_name = rsaCodeCombination.Name.Substring(0, rsaCodeCombination.Name.Length - 1) + "+/- " + RSA_CODE_COMBINATION_SUFFIX;
                                }
                                else
                                {
                                    env_comb_name = rsaCodeCombination.Name + " " + RSA_CODE_COMBINATION_SUFFIX;
                                }
                                LoadCombination smxEnvelopedComb = new LoadCombination();
                                smxEnvelopedComb.Name = env_comb_name;
                                IRobotCombinationType combType = rsaCodeCombination.CombinationType;
                                smxEnvelopedComb.State = LoadCombinationStateRsa2Smx(combType);
                                // The envelope is flagged Envelope and gets each expanded
                                // combination as a component with coefficient 1.0.
                                smxEnvelopedComb.Envelope = true;
                                smx.Data.LoadCombinations.Add(smxEnvelopedComb);
                                foreach (int caseNumber in caseNumbersInCodeCombination)
                                {
                                    smxEnvelopedComb.Components.Add(new LoadCombinationComponent() { Coefficient = 1.0, LoadCaseId = caseNumber });
                                }
                                codeCombinationsEnveloped = false;
                            }
                        }
                        break;
                }
            }
            MessageEndElementsProcess(typeof(LoadCase));
        }

        /// <summary>
        /// Returns load combination RobotId generated by load combination robot case number in Import or factor sets number in Export.
        /// </summary>
        /// <param name="rsaCaseCombNumber"></param>
        /// <returns></returns>
        private string CreateLoadCombinationRobotId(int rsaCaseCombNumber)
        {
            // "lco:" followed by the case number, e.g. 7 gives "lco:7";
            // DecodeCaseCombNumberFromRobotId reads the number back.
            return "lco:" + rsaCaseCombNumber;
        }

        /// <summary>
        /// Returns load case Robot Id. Second is case index. Can be used for all types of loading cases. 
        /// </summary>
        /// <param name="rsaCaseNumber"></param>
        /// <returns></returns>
        private string CreateLoadCaseRobotId(int rsaCaseNumber)
        {
            // "lca:" followed by the case number, e.g. 12 gives "lca:12";
            // DecodeCaseNumberFromRobotId reads the number back.
            return "lca:" + rsaCaseNumber;
        }

        /// <summary>
        /// Same decoding as for combinations; the prefix is not checked, so either form yields its
        /// number.
        /// </summary>
        public static int? DecodeCaseNumberFromRobotId(string robotId)
        {
            return DecodeSecondPartOfRobotId(robotId);
        }

        /// <summary>
        /// Assume that robotId has two parts and second is integer e.g. lca:12.
        /// </summary>
        /// <param name="robotId"></param>
        /// <returns></returns>
        private static int? DecodeSecondPartOfRobotId(string robotId)
        {
            // Splits on ':' and needs exactly two parts with an integer second part: "lca:12"
            // gives 12, while a load id such as "lo:s3:t1:n5:p0" (five parts) or "lca:x" gives
            // null. A null robotId throws NullReferenceException from Split.
            string[] parts = robotId.Split(new char[] { ':' });

            if (parts.Count() != 2) return null;

            int caseNumber;
            if (int.TryParse(parts[1], out caseNumber))
            {
                return caseNumber;
            }
            return null;
        }

        /// <summary>
        /// Used by the combination update and delete paths; behaves exactly like
        /// DecodeCaseNumberFromRobotId.
        /// </summary>
        public static int? DecodeCaseCombNumberFromRobotId(string robotId)
        {
            return DecodeSecondPartOfRobotId(robotId);
        }

        private void CreateSMXLoad(SessionData sessionData, Model smx, int LoadCaseSmxId, int robotCaseNumber, IRobotLoadRecord rec)
        {
            // Converts one Robot load record into zero or more SMX loads in the given SMX case.
            // Each branch reads values by its record type's index layout; records on several
            // objects become one SMX load per object, and each load gets a Robot id from
            // GenerateRobotIdForLoad. Record types without a branch, such as dead loads, produce
            // nothing.
            if (((IRobotLoadRecordCommon)rec).IsAutoGenerated)
            {
                return; // Do not import crane rail loads that Robot generates automatically.
            }

            IRobotLoadRecordType recordType = rec.Type;
            switch (recordType)
            {
                case IRobotLoadRecordType.I_LRT_BAR_FORCE_CONCENTRATED:
                    // Read once per record: whether BarForcePosition is a fraction or an absolute
                    // distance from the bar start.
                    bool isBarCoordAsRelative = rec.GetValue(ValueRelative) > 0;
                    double barCoord = rec.GetValue(BarForcePosition);
                    RobotSelection savedSelection = rec.Objects;
                    // Every selected bar gets its own SMX point load with the same values.
                    for (int i = 1; i <= savedSelection.Count; i++)
                    {
                        PointLoad smxPtLoad = new PointLoad();
                        smxPtLoad.Fx = rec.GetValue(ValuePX);
                        smxPtLoad.Fy = rec.GetValue(ValuePY);
                        smxPtLoad.Fz = rec.GetValue(ValuePZ);
                        smxPtLoad.Mx = rec.GetValue(ValueMX);
                        smxPtLoad.My = rec.GetValue(ValueMY);
                        smxPtLoad.Mz = rec.GetValue(ValueMZ);
                        // Local values are rotated into global axes through the bar's coordinate
                        // system, which is why the SMX load is stored with Regular orientation in
                        // both cases.
                        bool hasOffLoad = rec.GetValue(ValueLocal) == 0 ? false : true;
                        smxPtLoad.Orientation = LoadOrientation.Regular;
                        // Loads with all six components zero are dropped.
                        if (IsPointLoadOK(smxPtLoad))
                        {
                            IRobotBar rsaBar = Export.Structure.Bars.Get(savedSelection.Get(i)) as IRobotBar;
                            if (hasOffLoad)
                            {
                                Autodesk.SMX.RSA.GeometryRsa.TransformDbl tr = CreateBarLcs(rsaBar);
                                double[] V0 = new double[] { smxPtLoad.Fx, smxPtLoad.Fy, smxPtLoad.Fz };
                                double[] M0 = new double[] { smxPtLoad.Mx, smxPtLoad.My, smxPtLoad.Mz };
                                double[] Vg = tr.Vector2Global(V0);
                                double[] Mg = tr.Vector2Global(M0);
                                smxPtLoad.Fx = Vg[0];
                                smxPtLoad.Fy = Vg[1];
                                smxPtLoad.Fz = Vg[2];
                                smxPtLoad.Mx = Mg[0];
                                smxPtLoad.My = Mg[1];
                                smxPtLoad.Mz = Mg[2];
                            }

                            //
                            // find location
                            //
                            RobotNodeServer robotNodes = Export.Structure.Nodes;

                            RobotNode sNode = robotNodes.Get(rsaBar.StartNode) as RobotNode;
                            RobotNode eNode = robotNodes.Get(rsaBar.EndNode) as RobotNode;

                            Point3D ptStart = new Point3D(sNode.X, sNode.Y, sNode.Z);
                            Point3D ptEnd = new Point3D(eNode.X, eNode.Y, eNode.Z);

                            // Absolute positions become a fraction of the bar length before
                            // interpolating between its end nodes: a bar of length 10 with
                            // position 2.5 gives 0.25, a point a quarter of the way from the start
                            // node.
                            double barCoordReal = barCoord;
                            if (isBarCoordAsRelative == false)
                            {
                                Vector3D barVector = ptEnd - ptStart;
                                double barLength = barVector.Length;
                                barCoordReal = barCoord / barLength;
                            }

                            double xloc = ptStart.X + (barCoordReal * (ptEnd.X - ptStart.X));
                            double yloc = ptStart.Y + (barCoordReal * (ptEnd.Y - ptStart.Y));
                            double zloc = ptStart.Z + (barCoordReal * (ptEnd.Z - ptStart.Z));

                            Point3D ptLoc = new Point3D(xloc, yloc, zloc);

                            // The load is attached to the SMX node EnsureNode returns for the
                            // computed point, and its Robot id embeds the bar number.
                            smxPtLoad.Node = smx.Data.EnsureNode(ptLoc).Id;
                            smxPtLoad.LoadCaseId = LoadCaseSmxId;

                            ExternalSmxParams.SetSmxRobotId(smxPtLoad, GenerateRobotIdForLoad(rsaBar.Number, rec));
                            smx.Data.Loads.Add(smxPtLoad);
                        }
                    }
                    break;

                // Auxiliary point records: position read from AuxiliaryX to AuxiliaryZ, host 0 in
                // the id, all-zero loads dropped.
                case IRobotLoadRecordType.I_LRT_POINT_AUXILIARY:
                    PointLoad smxNodePtLoad = new PointLoad();
                    smxNodePtLoad.Fx = rec.GetValue(ValuePX);
                    smxNodePtLoad.Fy = rec.GetValue(ValuePY);
                    smxNodePtLoad.Fz = rec.GetValue(ValuePZ);
                    smxNodePtLoad.Mx = rec.GetValue(ValueMX);
                    smxNodePtLoad.My = rec.GetValue(ValueMY);
                    smxNodePtLoad.Mz = rec.GetValue(ValueMZ);
                    smxNodePtLoad.Orientation = LoadOrientation.Regular;
                    if (IsPointLoadOK(smxNodePtLoad))
                    {
                        Point3D ptLoc = new Point3D();
                        ptLoc.X = rec.GetValue(AuxiliaryX);
                        ptLoc.Y = rec.GetValue(AuxiliaryY);
                        ptLoc.Z = rec.GetValue(AuxiliaryZ);

                        smxNodePtLoad.Node = smx.Data.EnsureNode(ptLoc).Id;
                        smxNodePtLoad.LoadCaseId = LoadCaseSmxId;
                        ExternalSmxParams.SetSmxRobotId(smxNodePtLoad, GenerateRobotIdForLoad(0, rec));
                        smx.Data.Loads.Add(smxNodePtLoad);
                    }
                    break;

                // Nodal forces: one SMX point load per selected node, placed at that node's
                // coordinates with the node number in the id.
                case IRobotLoadRecordType.I_LRT_NODE_FORCE:
                    RobotSelection nodeSelection = rec.Objects;
                    for (int i = 1; i <= nodeSelection.Count; i++)
                    {
                        PointLoad smxNodeForceLoad = new PointLoad();
                        smxNodeForceLoad.Fx = rec.GetValue(ValuePX);
                        smxNodeForceLoad.Fy = rec.GetValue(ValuePY);
                        smxNodeForceLoad.Fz = rec.GetValue(ValuePZ);
                        smxNodeForceLoad.Mx = rec.GetValue(ValueMX);
                        smxNodeForceLoad.My = rec.GetValue(ValueMY);
                        smxNodeForceLoad.Mz = rec.GetValue(ValueMZ);
                        smxNodeForceLoad.Orientation = LoadOrientation.Regular;
                        if (IsPointLoadOK(smxNodeForceLoad))
                        {
                            RobotNode rsaNode = (RobotNode)Export.Structure.Nodes.Get(nodeSelection.Get(i));
                            Point3D ptNode = new Point3D(rsaNode.X, rsaNode.Y, rsaNode.Z);

                            smxNodeForceLoad.Node = smx.Data.EnsureNode(ptNode).Id;
                            smxNodeForceLoad.LoadCaseId = LoadCaseSmxId;
                            ExternalSmxParams.SetSmxRobotId(smxNodeForceLoad, GenerateRobotIdForLoad(rsaNode.Number, rec));
                            smx.Data.Loads.Add(smxNodeForceLoad);
                        }
                    }
                    break;

                case IRobotLoadRecordType.I_LRT_BAR_TRAPEZOIDALE:
                    // Each selected bar yields one SMX line load per pair of consecutive trapezoid
                    // points, so PointCount 3 gives two line loads per bar, with parts 1 and 2
                    // passed as the id part.
                    IRobotLoadRecordBarTrapezoidal barTrap = rec as IRobotLoadRecordBarTrapezoidal;

                    RobotSelection savedSelection2 = rec.Objects;
                    for (int i = 1; i <= savedSelection2.Count; i++)
                    {
                        RobotBar rsaBar = Export.Structure.Bars.Get(savedSelection2.Get(i)) as RobotBar;

                        RobotNodeServer robotNodes = Export.Structure.Nodes;

                        RobotNode sNode = robotNodes.Get(rsaBar.StartNode) as RobotNode;
                        RobotNode eNode = robotNodes.Get(rsaBar.EndNode) as RobotNode;

                        Point3D ptBarStart = new Point3D(sNode.X, sNode.Y, sNode.Z);
                        Point3D ptBarEnd = new Point3D(eNode.X, eNode.Y, eNode.Z);

                        for (int k = 2; k <= barTrap.PointCount; k++)
                        {
                            LineLoad smxLineLoad = new LineLoad();

                            bool hasOffLoad = rec.GetValue(ValueLocal) != 0;

                            double offsetStart;
                            double offsetEnd;
                            double x0, y0, z0, x1, y1, z1;
                            // GetPoint returns the intensity vector and the position of a
                            // trapezoid point; positions are fractions or absolute distances as
                            // ValueRelative says.
                            barTrap.GetPoint(k - 1, out x0, out y0, out z0, out offsetStart);
                            barTrap.GetPoint(k, out x1, out y1, out z1, out offsetEnd);
                            Vector3D vectStart = new Vector3D(x0, y0, z0);
                            Vector3D vectEnd = new Vector3D(x1, y1, z1);

                            bool isOffsetRelative = rec.GetValue(ValueRelative) > 0.5;

                            double mxs = rec.GetValue(BarAlpha);
                            double mys = rec.GetValue(BarBeta);
                            double mzs = rec.GetValue(BarGamma);

                            // Nonzero angles rotate both intensity vectors, first by alpha, then
                            // beta, then gamma. For a local record the axes are the vectors from
                            // the bar's GetLCS points named barZ, barX and barY; otherwise they
                            // are the global Z, X and Y axes.
                            if (mxs != 0 || mys != 0 || mzs != 0)
                            {
                                RotateTransform3D RX = null;
                                RotateTransform3D RY = null;
                                RotateTransform3D RZ = null;

                                if (hasOffLoad)
                                {
                                    RobotGeoPoint3D barX = (RobotGeoPoint3D)Export.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_POINT_3D);
                                    RobotGeoPoint3D barY = (RobotGeoPoint3D)Export.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_POINT_3D);
                                    RobotGeoPoint3D barZ = (RobotGeoPoint3D)Export.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_POINT_3D);

                                    rsaBar.GetLCS(barX, barY, barZ);
                                    RX = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(barZ.X, barZ.Y, barZ.Z), ToDeg(mxs)));
                                    RY = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(barX.X, barX.Y, barX.Z), ToDeg(mys)));
                                    RZ = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(barY.X, barY.Y, barY.Z), ToDeg(mzs)));
                                }
                                else
                                {
                                    RX = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), ToDeg(mxs)));
                                    RY = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), ToDeg(mys)));
                                    RZ = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), ToDeg(mzs)));
                                }

                                vectStart = RX.Transform(vectStart);
                                vectEnd = RX.Transform(vectEnd);

                                vectStart = RY.Transform(vectStart);
                                vectEnd = RY.Transform(vectEnd);

                                vectStart = RZ.Transform(vectStart);
                                vectEnd = RZ.Transform(vectEnd);
                            }

                            double barCoordStart = offsetStart;
                            double barCoordEnd = offsetEnd;
                            // Same absolute-to-fraction conversion as for concentrated loads; the
                            // fractions place both end nodes of the SMX line load on the bar.
                            if (isOffsetRelative == false)
                            {
                                Vector3D barVector = ptBarEnd - ptBarStart;
                                double barLength = barVector.Length;
                                barCoordStart = offsetStart / barLength;
                                barCoordEnd = offsetEnd / barLength;
                            }

                            //
                            // find location
                            //
                            double xStart = ptBarStart.X + (barCoordStart * (ptBarEnd.X - ptBarStart.X));
                            double yStart = ptBarStart.Y + (barCoordStart * (ptBarEnd.Y - ptBarStart.Y));
                            double zStart = ptBarStart.Z + (barCoordStart * (ptBarEnd.Z - ptBarStart.Z));
                            double xEnd = ptBarStart.X + (barCoordEnd * (ptBarEnd.X - ptBarStart.X));
                            double yEnd = ptBarStart.Y + (barCoordEnd * (ptBarEnd.Y - ptBarStart.Y));
                            double zEnd = ptBarStart.Z + (barCoordEnd * (ptBarEnd.Z - ptBarStart.Z));

                            Point3D ptLocStart = new Point3D(xStart, yStart, zStart);
                            smxLineLoad.Nodes.Add(smx.Data.EnsureNode(ptLocStart).Id);

                            Point3D ptLocEnd = new Point3D(xEnd, yEnd, zEnd);
                            smxLineLoad.Nodes.Add(smx.Data.EnsureNode(ptLocEnd).Id);

                            // First() throws InvalidOperationException when no SMX bar has this
                            // Robot number, and int.Parse throws for any bar whose Robot id is not
                            // an integer; either exception ends this record and is caught in
                            // ExportLoadsToSmx.
                            Bar smxbar = smx.Data.Bars.Where(p => int.Parse(ExternalSmxParams.GetSmxRobotId(p)) == rsaBar.Number).First();
                            smxLineLoad.HostId = (smxbar != null && smxbar.Id > 0 ? smxbar.Id : 0);
                            // Stored as non-uniform with separate start and end forces; moments
                            // stay unset.
                            smxLineLoad.IsUniform = false;
                            smxLineLoad.IsProjected = rec.GetValue(ValueProjected) > 0.5;
                            smxLineLoad.Orientation = (hasOffLoad == true ? LoadOrientation.Offload : LoadOrientation.Regular);
                            smxLineLoad.Fx1 = vectStart.X;
                            smxLineLoad.Fy1 = vectStart.Y;
                            smxLineLoad.Fz1 = vectStart.Z;
                            smxLineLoad.Fx2 = vectEnd.X;
                            smxLineLoad.Fy2 = vectEnd.Y;
                            smxLineLoad.Fz2 = vectEnd.Z;
                            smxLineLoad.LoadCaseId = LoadCaseSmxId;
                            ExternalSmxParams.SetSmxRobotId(smxLineLoad, GenerateRobotIdForLoad(rsaBar.Number, rec, k - 1));
                            smx.Data.Loads.Add(smxLineLoad);
                        }
                    }
                    break;

                // Distributed moments: the three values at ValuePX to ValuePZ become the SMX start
                // moments, the load is uniform and hosted on the bar, and the positions at indices
                // 3 and 4 are not read, so the SMX load spans the whole bar.
                case IRobotLoadRecordType.I_LRT_BAR_MOMENT_DISTRIBUTED:
                    RobotSelection savedSel = rec.Objects;
                    for (int i = 1; i <= savedSel.Count; i++)
                    {
                        LineLoad smxLineLoad = new LineLoad();

                        smxLineLoad.Mx1 = rec.GetValue(ValuePX);
                        smxLineLoad.My1 = rec.GetValue(ValuePY);
                        smxLineLoad.Mz1 = rec.GetValue(ValuePZ);

                        bool hasOffLoad = rec.GetValue(ValueLocal) == 0 ? false : true;
                        smxLineLoad.Orientation = (hasOffLoad == true ? LoadOrientation.Offload : LoadOrientation.Regular);
                        smxLineLoad.IsUniform = true;

                        RobotBar rsaBar = Export.Structure.Bars.Get(savedSel.Get(i)) as RobotBar;
                        Bar smxbar = smx.Data.Bars.Where(p => int.Parse(ExternalSmxParams.GetSmxRobotId(p)) == rsaBar.Number).First();
                        smxLineLoad.HostId = smxbar.Id;
                        smxLineLoad.LoadCaseId = LoadCaseSmxId;
                        ExternalSmxParams.SetSmxRobotId(smxLineLoad, GenerateRobotIdForLoad(rsaBar.Number, rec));
                        smx.Data.Loads.Add(smxLineLoad);
                    }
                    break;

                case IRobotLoadRecordType.I_LRT_LINEAR_3D:
                    // A linear 3D record becomes one SMX line load between its two points with all
                    // twelve force and moment values; it has no host and gets Regular orientation.
                    RobotLoadRecordLinear3D bar3D = rec as RobotLoadRecordLinear3D;

                    double x, y, z;
                    LineLoad smx3DLineLoad = new LineLoad();
                    Point3D pt1, pt2;

                    bar3D.GetPoint(1, out x, out y, out z);
                    pt1 = new Point3D(x, y, z);

                    bar3D.GetPoint(2, out x, out y, out z);
                    pt2 = new Point3D(x, y, z);

                    smx3DLineLoad.Nodes.Add(smx.Data.EnsureNode(pt1).Id);
                    smx3DLineLoad.Nodes.Add(smx.Data.EnsureNode(pt2).Id);

                    smx3DLineLoad.Fx1 = bar3D.GetValue(ValuePX);
                    smx3DLineLoad.Fy1 = bar3D.GetValue(ValuePY);
                    smx3DLineLoad.Fz1 = bar3D.GetValue(ValuePZ);
                    smx3DLineLoad.Fx2 = bar3D.GetValue(Linear3DPX2);
                    smx3DLineLoad.Fy2 = bar3D.GetValue(Linear3DPY2);
                    smx3DLineLoad.Fz2 = bar3D.GetValue(Linear3DPZ2);

                    smx3DLineLoad.Mx1 = bar3D.GetValue(ValueMX);
                    smx3DLineLoad.My1 = bar3D.GetValue(ValueMY);
                    smx3DLineLoad.Mz1 = bar3D.GetValue(ValueMZ);
                    smx3DLineLoad.Mx2 = bar3D.GetValue(Linear3DMX2);
                    smx3DLineLoad.My2 = bar3D.GetValue(Linear3DMY2);
                    smx3DLineLoad.Mz2 = bar3D.GetValue(Linear3DMZ2);
                    smx3DLineLoad.LoadCaseId = LoadCaseSmxId;
                    smx3DLineLoad.Orientation = LoadOrientation.Regular;

                    ExternalSmxParams.SetSmxRobotId(smx3DLineLoad, GenerateRobotIdForLoad(0, rec));
                    smx.Data.Loads.Add(smx3DLineLoad);

                    break;

                // Uniform bar loads: one uniform SMX line load per selected bar, with equal start
                // and end forces and the projected flag carried over.
                case IRobotLoadRecordType.I_LRT_BAR_UNIFORM:
                    RobotSelection savedMomSel = rec.Objects;
                    for (int i = 1; i <= savedMomSel.Count; i++)
                    {
                        LineLoad smxMomLineLoad = new LineLoad();

                        smxMomLineLoad.Fx1 = smxMomLineLoad.Fx2 = rec.GetValue(ValuePX);
                        smxMomLineLoad.Fy1 = smxMomLineLoad.Fy2 = rec.GetValue(ValuePY);
                        smxMomLineLoad.Fz1 = smxMomLineLoad.Fz2 = rec.GetValue(ValuePZ);

                        bool hasOffLoad = rec.GetValue(ValueLocal) == 0 ? false : true;
                        smxMomLineLoad.Orientation = (hasOffLoad == true ? LoadOrientation.Offload : LoadOrientation.Regular);
                        smxMomLineLoad.IsUniform = true;

                        RobotBar rsaBar = Export.Structure.Bars.Get(savedMomSel.Get(i)) as RobotBar;
                        Bar smxbar = smx.Data.Bars.Where(p => int.Parse(ExternalSmxParams.GetSmxRobotId(p)) == rsaBar.Number).First();

                        smxMomLineLoad.HostId = smxbar.Id;

                        smxMomLineLoad.IsProjected = rec.GetValue(ValueProjected) == 0 ? false : true;
                        smxMomLineLoad.LoadCaseId = LoadCaseSmxId;
                        ExternalSmxParams.SetSmxRobotId(smxMomLineLoad, GenerateRobotIdForLoad(rsaBar.Number, rec));
                        smx.Data.Loads.Add(smxMomLineLoad);
                    }
                    break;

                // Uniform panel loads: one SMX area load per selected panel, hosted on the SMX
                // panel with that Robot id, with its contour copied from the tessellated nodes of
                // the panel's first face.
                case IRobotLoadRecordType.I_LRT_UNIFORM:
                    RobotSelection panelSelection = rec.Objects;

                    for (int i = 1; i <= panelSelection.Count; i++)
                    {
                        AreaLoad areaLoad = new AreaLoad();

                        int robotId = panelSelection.Get(i);

                        Panel loadedPanel = smx.Data.Panels.Where(p => int.Parse(ExternalSmxParams.GetSmxRobotId(p)) == robotId).First();

                        areaLoad.HostId = loadedPanel.Id;

                        areaLoad.Fx1 = rec.GetValue(ValuePX);
                        areaLoad.Fy1 = rec.GetValue(ValuePY);
                        areaLoad.Fz1 = rec.GetValue(ValuePZ);
                        areaLoad.IsUniform = true;

                        bool hasOffLoad = rec.GetValue(ValueLocal) == 0 ? false : true;
                        areaLoad.Orientation = (hasOffLoad == true ? LoadOrientation.Offload : LoadOrientation.Regular);

                        IEnumerable<int> nodes = loadedPanel.Faces.First().GetNodesWithTessellation();
                        foreach (int n in nodes)
                        {
                            areaLoad.Contour.Nodes.Add(n);
                        }

                        areaLoad.LoadCaseId = LoadCaseSmxId;

                        ExternalSmxParams.SetSmxRobotId(areaLoad, GenerateRobotIdForLoad(robotId, rec));
                        smx.Data.Loads.Add(areaLoad);
                    }
                    break;

                case IRobotLoadRecordType.I_LRT_IN_CONTOUR:
                    AreaLoad areaLoad3D = new AreaLoad();
                    RobotLoadRecordInContour in2DCont = rec as RobotLoadRecordInContour;

                    if (in2DCont != null)
                    {
                        double x3d, y3d, z3d;
                        // Contour loads need more than two contour points; smaller contours give
                        // no SMX load.
                        int nPtsDefined = (int)in2DCont.GetValue(ContourPointCount);
                        if (nPtsDefined > 2)
                        {
                            for (int i = 1; i <= nPtsDefined; i++)
                            {
                                Point3D p3 = new Point3D();
                                in2DCont.GetContourPoint(i, out x3d, out y3d, out z3d);
                                p3.X = x3d;
                                p3.Y = y3d;
                                p3.Z = z3d;
                                int nid = smx.Data.EnsureNode(p3).Id;
                                areaLoad3D.Contour.Nodes.Add(nid);
                            }

                            areaLoad3D.LoadCaseId = LoadCaseSmxId;

                            // GetPoint returns nonzero for a defined point; point 1 is always
                            // counted, points 2 and 3 only when defined. With two defined points
                            // the second triple (indices 3 to 5) becomes both the 2 and 3 values;
                            // with three the third triple (indices 6 to 8) then overrides the 3
                            // values, and IsUniform turns false in either case.
                            int nPts = 1;
                            in2DCont.GetPoint(1, out x3d, out y3d, out z3d);
                            Point3D p1 = new Point3D(x3d, y3d, z3d);
                            if (in2DCont.GetPoint(2, out x3d, out y3d, out z3d) != 0) nPts++;
                            Point3D p2 = new Point3D(x3d, y3d, z3d);
                            if (in2DCont.GetPoint(3, out x3d, out y3d, out z3d) != 0) nPts++;
                            Point3D p3_3d = new Point3D(x3d, y3d, z3d);

                            areaLoad3D.Fx1 = areaLoad3D.Fx2 = areaLoad3D.Fx3 = rec.GetValue(ValuePX);
                            areaLoad3D.Fy1 = areaLoad3D.Fy2 = areaLoad3D.Fy3 = rec.GetValue(ValuePY);
                            areaLoad3D.Fz1 = areaLoad3D.Fz2 = areaLoad3D.Fz3 = rec.GetValue(ValuePZ);
                            areaLoad3D.IsUniform = true;

                            if (nPts > 1)
                            {
                                areaLoad3D.Fx3 = areaLoad3D.Fx2 = rec.GetValue((short)(ValuePX + ContourValuesPerPoint));
                                areaLoad3D.Fy3 = areaLoad3D.Fy2 = rec.GetValue((short)(ValuePY + ContourValuesPerPoint));
                                areaLoad3D.Fz3 = areaLoad3D.Fz2 = rec.GetValue((short)(ValuePZ + ContourValuesPerPoint));
                                areaLoad3D.IsUniform = false;
                            }

                            if (nPts > 2)
                            {
                                areaLoad3D.Fx3 = rec.GetValue((short)(ValuePX + 2 * ContourValuesPerPoint));
                                areaLoad3D.Fy3 = rec.GetValue((short)(ValuePY + 2 * ContourValuesPerPoint));
                                areaLoad3D.Fz3 = rec.GetValue((short)(ValuePZ + 2 * ContourValuesPerPoint));
                                areaLoad3D.IsUniform = false;
                            }

                            // Node1Id to Node3Id are set from all three read points, defined or
                            // not.
                            areaLoad3D.Node1Id = smx.Data.EnsureNode(p1).Id;
                            areaLoad3D.Node2Id = smx.Data.EnsureNode(p2).Id;
                            areaLoad3D.Node3Id = smx.Data.EnsureNode(p3_3d).Id;

                            // Option 0 is carried as HostId -2, and the record's object selection
                            // text becomes the host part of the Robot id; for any other option the
                            // host part is "0".
                            double iAffectedObjectType = rec.GetValue(ContourObjectsOption);
                            string newSelectionString = "0";
                            if (iAffectedObjectType == 0)   // No affected objects.
                            {
                                newSelectionString = rec.Objects.ToText();

                                // Technical 'flag' that is transmitted instead of Robot's affected objects option.
                                areaLoad3D.HostId = -2;
                            }

                            bool hasOffLoad = rec.GetValue(ContourLocal) == 0 ? false : true;
                            areaLoad3D.Orientation = (hasOffLoad == true ? LoadOrientation.Offload : LoadOrientation.Regular);

                            ExternalSmxParams.SetSmxRobotId(areaLoad3D, GenerateRobotIdForLoad(newSelectionString, rec));

                            smx.Data.Loads.Add(areaLoad3D);
                        }
                    }
                    break;
            }
        }

        private bool IsPointLoadOK(PointLoad load)
        {
            // A point load is kept only if at least one of its six components is nonzero.
            if (load.Fx != 0 || load.Fy != 0 || load.Fz != 0 || load.Mx != 0 || load.My != 0 || load.Mz != 0) return true;            
            return false;
        }

        /// <summary>
        /// Convenience overloads that turn an integer host into text and supply the part number.
        /// </summary>
        private static string GenerateRobotIdForLoad(int robotHostId, IRobotLoadRecord rec)
        {
            return GenerateRobotIdForLoad(robotHostId.ToString(), rec, 0);
        }

        private static string GenerateRobotIdForLoad(string robotHostId, IRobotLoadRecord rec)
        {
            return GenerateRobotIdForLoad(robotHostId, rec, 0);
        }

        private static string GenerateRobotIdForLoad(int robotHostId, IRobotLoadRecord rec, int part)
        {
            return GenerateRobotIdForLoad(robotHostId.ToString(), rec, 0);
        }

        /// <summary>
        /// Build for load value smx robot id composed as:
        /// lo:s<strong>SelectionMembers</strong>:t<strong>LoadRecordNature</strong>:n<strong>UniqieId</strong>:p<strong>LoadRecordPartNumber</strong>
        /// </summary>
        /// <param name="rec"></param>
        /// <returns></returns>
        private static string GenerateRobotIdForLoad(string robotHostId, IRobotLoadRecord rec, int part)
        {
            // Builds "lo:s<host>:t<record type>:n<unique id>:p<part>". UniqueId is read through
            // the first interface in the chain the record implements, and a record matching none
            // gets 0. For host 12, unique id 34 and part 0 the result is "lo:s12:t<type
            // number>:n34:p0".
            int uniqueId = 0;

            if (rec is IRobotLoadRecordInContour)
            {
                uniqueId = ((IRobotLoadRecordInContour)rec).UniqueId;
            }
            else if (rec is IRobotLoadRecordLinear3D)
            {
                uniqueId = ((IRobotLoadRecordLinear3D)rec).UniqueId;
            }
            else if (rec is IRobotLoadRecord2)
            {
                uniqueId = ((IRobotLoadRecord2)rec).UniqueId;
            }
            else if (rec is IRobotLoadRecordIn3Points)
            {
                uniqueId = ((IRobotLoadRecordIn3Points)rec).UniqueId;
            }

            return "lo:s" + robotHostId + ":t" + (int)rec.Type + ":n" + uniqueId + ":p" + part;
        }

        internal void ExportLoadsToSmx()
        {
            // Cases and combinations are exported first so LoadCasesIdMap can turn each Robot case
            // number into an SMX case id. Then every record of every simple case is converted; the
            // first unsupported record of a case raises one warning for that case, and a record
            // that throws produces an empty export message before the loop moves to the next
            // record.
            SessionData sessionData = Export.SessionData;
            Model smx = Export.SmxOutput;
            IRobotStructure rStruct = Export.Structure;

            CreateSMXLoadCases(sessionData, smx);

            RobotCaseCollection robotCaseColl = rStruct.Cases.GetAll();
            MessageStartElementsProcess(typeof(Load), robotCaseColl.Count);
            for (int i = 1; i <= robotCaseColl.Count; i++)
            {
                IRobotCase robCase = (IRobotCase)robotCaseColl.Get(i);
                bool skipMessageFlag = false;
                MessageProcessElement(typeof(Load), robCase != null ? robCase.Number.ToString() : "");
                if (robCase is RobotSimpleCase)
                {
                    int robotCaseNumber = robCase.Number;
                    // CreateSMXLoadCases mapped every simple and mobile case, so this lookup finds
                    // the SMX case made for this number.
                    int LoadCaseSmxId = sessionData.LoadCasesIdMap.ByNativeId[robotCaseNumber].SmxId;
                    RobotSimpleCase robotSimpleCase = robCase as RobotSimpleCase;
                    for (int j = 1; j <= robotSimpleCase.Records.Count; j++)
                    {
                        try
                        {
                            IRobotLoadRecord rec = robotSimpleCase.Records.Get(j);
                            // Some loads types are not supported in SMX. 
                            if (IsLoadTypeSupportedInSmx(rec.Type))
                            {
                                CreateSMXLoad(sessionData, smx, LoadCaseSmxId, robotCaseNumber, rec);
                            }
                            else if (skipMessageFlag == false)
                            {
                                skipMessageFlag = true;
                                // warning. load type is not supported
                                _strategy.Observer.Message(new ExportMessage() { Type = Message.MessageType.Warning, ExportMessageContent = ExportMessage.ExportMessageType.LOAD_DATA_NOT_SUPPORTED, Table = ETable.Load });
                            }

                        }
                        catch (Exception)
                        {
                            _strategy.Observer.Message(new ExportMessage());
                        }
                    }
                }
            }
            MessageEndElementsProcess(typeof(Load));
        }

        internal void ImportLoadCasesFromSmxActions(TransferPlan plan)
        {
            // Applies SMX case actions: inserts create new cases, while updates and deletes decode
            // the case number from the base entity's "lca:" id. Actions are sorted by Kind and run
            // inside one multi-operation bracket; a failing action goes to HandleImportException
            // and the rest still run.
            SessionData sessionData = Import.SessionData;

            var xxx = plan.Actions.Where(a => a.AffectedTable == ETable.LoadCase);

            var yyy = xxx.OrderBy(c => c.Kind);
            var loadcaseActions = yyy.ToList();

            MessageStartElementsProcess(typeof(LoadCase), loadcaseActions.Count());
            Import.Structure.Cases.BeginMultiOperation();
            foreach (TransferAction action in loadcaseActions)
            {
                MessageProcessElement(typeof(LoadCase), "");
                try
                {
                    switch (action.Kind)
                    {
                        case TransferAction.ActionKind.Insert:
                            LoadCase loadCase = (LoadCase)plan.getIncomingEntity(action);
                            CreateRsaLoadCase(sessionData, loadCase);                            
                            break;

                        case TransferAction.ActionKind.Update:                          
                            // DecodeCaseNumberFromRobotId returns null for a malformed id, and
                            // .Value then throws InvalidOperationException, which the catch hands
                            // to HandleImportException.
                            UpdateRsaLoadCase(sessionData, DecodeCaseNumberFromRobotId(plan.getBaseEntityNativeId(action)).Value, (LoadCase)plan.getIncomingEntity(action));
                            break;

                        case TransferAction.ActionKind.Delete:
                            int lcNumber = DecodeCaseNumberFromRobotId(plan.getBaseEntityNativeId(action)).Value;
                            Import.Structure.Cases.Delete(lcNumber);
                            // The map entry is removed so later loads cannot resolve to the
                            // deleted number.
                            sessionData.LoadCasesIdMap.RemovElementOfNativeId(lcNumber);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Import.HandleImportException(plan, action, e);
                }
            }
            Import.Structure.Cases.EndMultiOperation();
            MessageEndElementsProcess(typeof(LoadCase));
        }

        internal void ImportLoadCasesCombFromSmxActions(TransferPlan plan)
        {
            // Same scheme for combinations. Inserts create and fill in one step, so each factor
            // must name a case or combination already in LoadCasesIdMap at that moment; updates
            // rebuild the combination in place, and deletes skip empty or undecodable ids instead
            // of throwing.
            SessionData sessionData = Import.SessionData;

            var xxx = plan.Actions.Where(a => a.AffectedTable == ETable.LoadCombination);
            var yyy = xxx.OrderBy(c => c.Kind);
            var combActions = yyy.ToList();

            MessageStartElementsProcess(typeof(LoadCombination), combActions.Count());
            Import.Structure.Cases.BeginMultiOperation();
            foreach (TransferAction action in combActions)
            {
                MessageProcessElement(typeof(LoadCombination), "");
                try
                {
                    switch (action.Kind)
                    {
                        case TransferAction.ActionKind.Insert:
                            LoadCombination loadCase = (LoadCombination)plan.getIncomingEntity(action);
                            //
                            // Some load combinations might have been exported from Robot code combinations.
                            // Such cases are exported as one combination per code combination line and one extra combination that envelopes all 
                            // the lines. The names are constructed accordingly and tagged with a special suffix.
                            // Combinations with this suffix are not imported back.
                            //
                            if (!loadCase.Name.EndsWith(RSA_CODE_COMBINATION_SUFFIX))
                            {
                                CreateEmptyRsaLoadCombination(sessionData, loadCase);
                                FillRsaLoadCombination(sessionData, loadCase);
                            }
                            break;
                        case TransferAction.ActionKind.Update:
                            // Updates decode the "lco:" id through .Value, so a malformed id
                            // throws and is passed to HandleImportException.
                            UpdateRsaLoadComb(sessionData, DecodeCaseCombNumberFromRobotId(plan.getBaseEntityNativeId(action)).Value, (LoadCombination)plan.getIncomingEntity(action));
                            break;
                        case TransferAction.ActionKind.Delete:
                            string robtId = plan.getBaseEntityNativeId(action);
                            if (!String.IsNullOrEmpty(robtId))
                            {
                                int? robotCaseNumber = DecodeCaseCombNumberFromRobotId(robtId);
                                if (robotCaseNumber.HasValue)
                                {
                                    Import.Structure.Cases.Delete(robotCaseNumber.Value);
                                    sessionData.LoadCasesIdMap.RemovElementOfNativeId(robotCaseNumber.Value);
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    Import.HandleImportException(plan, action, e);
                }
            }
            Import.Structure.Cases.EndMultiOperation();
            MessageEndElementsProcess(typeof(LoadCombination));
        }


        private bool IsLoadTypeSupportedInSmx(IRobotLoadRecordType t)
        {
            // Record types this class exchanges with SMX. I_LRT_DEAD is listed, so dead-load
            // records take part in incremental matching, although CreateSMXLoad makes no SMX load
            // from them.
            if (   t == IRobotLoadRecordType.I_LRT_POINT_AUXILIARY
                || t == IRobotLoadRecordType.I_LRT_BAR_FORCE_CONCENTRATED
                || t == IRobotLoadRecordType.I_LRT_NODE_FORCE
                || t == IRobotLoadRecordType.I_LRT_DEAD
                || t == IRobotLoadRecordType.I_LRT_LINEAR_3D
                || t == IRobotLoadRecordType.I_LRT_BAR_UNIFORM
                || t == IRobotLoadRecordType.I_LRT_BAR_MOMENT_DISTRIBUTED
                || t == IRobotLoadRecordType.I_LRT_BAR_TRAPEZOIDALE
                || t == IRobotLoadRecordType.I_LRT_UNIFORM
                || t == IRobotLoadRecordType.I_LRT_IN_CONTOUR
                )
            {
                return true;
            }
            return false;
        }

        internal void ImportLoadsFromSmxActions(TransferPlan plan)
        {
            // Indexes the Robot records that can be matched: for each supported record it rebuilds
            // the Robot id the create paths stamp and maps it to (case number, 1-based record
            // index). A record with no objects uses host 0, and one with a single object uses that
            // object as host, except trapezoidal records whose point count is not 2, which are
            // deleted; records on several objects are deleted unless they are dead loads. Actions
            // then run as deletes, updates, inserts, each failure going to HandleImportException.
            Dictionary<string, System.Tuple<int, int>> mapExistingLoadRobotId2Record = new Dictionary<string, Tuple<int, int>>();

            RobotCaseCollection caseColl = Import.Structure.Cases.GetAll();
            for (int icase = 1; icase <= caseColl.Count; icase++)
            {
                IRobotSimpleCase rsaCase = caseColl.Get(icase) as RobotOM.IRobotSimpleCase;
                if (rsaCase == null)
                {
                    continue;
                }
                RobotLoadRecordMngr loadRecords = rsaCase.Records;
                // ldNum is captured once; after a delete both i and ldNum step back so the record
                // that moved into slot i is examined next and the loop stops at the new count.
                for (int ldNum = loadRecords.Count, i = 1; i <= ldNum; i++)
                {
                    IRobotLoadRecord rec = loadRecords.Get(i);
                    if (IsLoadTypeSupportedInSmx(rec.Type))
                    {
                        System.Tuple<int, int> loadIndex = new Tuple<int, int>(((IRobotCase)rsaCase).Number, i);
                        RobotSelection hostObjSelection = rec.Objects;
                        if (hostObjSelection.Count <= 0)
                        {
                            string loadId = GenerateRobotIdForLoad(0, rec);
                            mapExistingLoadRobotId2Record[loadId] = loadIndex;
                        }
                        else if (hostObjSelection.Count == 1)
                        {
                            if (rec.Type == IRobotLoadRecordType.I_LRT_BAR_TRAPEZOIDALE)
                            {
                                if (((IRobotLoadRecordBarTrapezoidal)rec).PointCount == 2)
                                {
                                    string loadId = GenerateRobotIdForLoad(hostObjSelection.Get(1), rec, 1);
                                    mapExistingLoadRobotId2Record[loadId] = loadIndex;
                                }
                                else
                                {
                                    loadRecords.Delete(i);
                                    --i;
                                    --ldNum;
                                }
                            }
                            else
                            {
                                string loadId = GenerateRobotIdForLoad(hostObjSelection.Get(1), rec);
                                mapExistingLoadRobotId2Record[loadId] = loadIndex;
                            }
                        }
                        else
                        {
                            // Some robot internal load types crash RSA when recreated, so they are kept.
                            if (rec.Type != IRobotLoadRecordType.I_LRT_DEAD)
                            {
                                loadRecords.Delete(i);
                                --i;
                                --ldNum;
                            }
                        }
                    }
                } // for loadNum
            } // for case

            // Deletes run first because each one renumbers later records in the map, updates then
            // use the adjusted indices, and inserts, which need no map entries, come last.
            List<TransferAction> loadInserts = new List<TransferAction>(plan.Actions.Where(a => a.AffectedTable == ETable.Load && a.Kind == TransferAction.ActionKind.Insert));
            List<TransferAction> loadUpdates = new List<TransferAction>(plan.Actions.Where(a => a.AffectedTable == ETable.Load && a.Kind == TransferAction.ActionKind.Update));
            List<TransferAction> loadDeletes = new List<TransferAction>(plan.Actions.Where(a => a.AffectedTable == ETable.Load && a.Kind == TransferAction.ActionKind.Delete));

            MessageStartElementsProcess(typeof(Load), loadInserts.Count + loadUpdates.Count + loadDeletes.Count);

            foreach (TransferAction action in loadDeletes)
            {
                try
                {
                    DeleteLoadFromSmxAction(plan, action, mapExistingLoadRobotId2Record);
                }
                catch (Exception e)
                {
                    Import.HandleImportException(plan, action, e);
                }
            }
            foreach (TransferAction action in loadUpdates)
            {
                try
                {
                    UpdateLoadFromSmxAction(plan, action, mapExistingLoadRobotId2Record);
                }
                catch (Exception e)
                {
                    Import.HandleImportException(plan, action, e);
                }
            }
            foreach (TransferAction action in loadInserts)
            {
                try
                {
                    InsertLoadFromSmxAction(plan, action);
                }
                catch (Exception e)
                {
                    Import.HandleImportException(plan, action, e);
                }
            }

            MessageEndElementsProcess(typeof(Load));
        }

        private void DeleteLoadFromSmxAction(TransferPlan plan, TransferAction action, Dictionary<string, System.Tuple<int, int>> mapExistingLoadRobotId2Record)
        {
            MessageProcessElement(typeof(Load), "");

            // The base entity's native id is the Robot id stored at creation and must match a key
            // built in ImportLoadsFromSmxActions; a missing key makes the dictionary indexer throw
            // KeyNotFoundException, which the caller hands to HandleImportException.
            string loadId = plan.getBaseEntityNativeId(action);

            System.Tuple<int, int> rsaCaseRecInfo = mapExistingLoadRobotId2Record[loadId];
            IRobotSimpleCase rsaCase = Import.Structure.Cases.Get(rsaCaseRecInfo.Item1) as RobotOM.IRobotSimpleCase;

            // Deleting a record shifts the later records of the same case down by one index.
            rsaCase.Records.Delete(rsaCaseRecInfo.Item2);

            mapExistingLoadRobotId2Record.Remove(loadId);

            // Positions in Rsa collection of load records after the deleted record must be shifted.

            foreach (string loadId2 in new List<string>(mapExistingLoadRobotId2Record.Keys))
            {
                // Keeps the map in step with Robot's numbering: if records 2, 3 and 5 of a case
                // are mapped and 3 is deleted, the entry for 5 becomes 4, and entries in other
                // cases stay as they are. The keys are copied into a list first because the
                // dictionary is written during the loop.
                System.Tuple<int, int> rsaCaseRecInfo2 = mapExistingLoadRobotId2Record[loadId2];
                if (rsaCaseRecInfo2.Item1 == rsaCaseRecInfo.Item1 && rsaCaseRecInfo2.Item2 > rsaCaseRecInfo.Item2)
                {
                    mapExistingLoadRobotId2Record[loadId2] = new Tuple<int, int>(rsaCaseRecInfo2.Item1, rsaCaseRecInfo2.Item2 - 1);
                }
            }
        }

        private void UpdateLoadFromSmxAction(TransferPlan plan, TransferAction action, Dictionary<string, System.Tuple<int, int>> mapExistingLoadRobotId2Record)
        {
            MessageProcessElement(typeof(Load), "");
            string loadId = plan.getBaseEntityNativeId(action);
            Load loadUpdate = (Load)plan.getIncomingEntity(action);
            SMXModel smx = Import.SmxInput.Data;
            SessionData sessionData = Import.SessionData;

            // Updates in place when the load's Robot id matches an existing record and falls back
            // to an insert when it does not.
            if (mapExistingLoadRobotId2Record.ContainsKey(loadId))
            {
                RobotSimpleCase rsaCase = Import.Structure.Cases.Get(mapExistingLoadRobotId2Record[loadId].Item1) as RobotSimpleCase;
                if (loadUpdate is PointLoad)
                {
                    RobotLoadRecord rec = rsaCase.Records.Get(mapExistingLoadRobotId2Record[loadId].Item2) as RobotLoadRecord;
                    double offset;
                    Bar bar;
                    // When the existing record is not auxiliary and the node lies on no straight
                    // bar, the delete also renumbers the map, and the early return leaves in place
                    // the Robot id that CreateRsaPointLoad stamps instead of restoring the old
                    // one.
                    if (rec.Type != IRobotLoadRecordType.I_LRT_POINT_AUXILIARY && !FindStraightBarTheNodeIsOn(((PointLoad)loadUpdate).Node, smx, out bar, out offset))
                    {
                        // The record type cannot change, so it is replaced by a point load in space.
                        DeleteLoadFromSmxAction(plan, action, mapExistingLoadRobotId2Record);
                        CreateRsaPointLoad(sessionData, smx, rsaCase, loadUpdate as PointLoad);
                        return;
                    }
                    UpdateRsaPointLoad(sessionData, smx, rec, loadUpdate as PointLoad);
                }
                else if (loadUpdate is LineLoad)
                {
                    RobotLoadRecord rec = rsaCase.Records.Get(mapExistingLoadRobotId2Record[loadId].Item2) as RobotLoadRecord;
                    UpdateRsaLineLoad(sessionData, smx, rec, rsaCase, loadUpdate as LineLoad);
                }
                else if (loadUpdate is AreaLoad)
                {
                    IRobotLoadRecord rec = rsaCase.Records.Get(mapExistingLoadRobotId2Record[loadId].Item2);
                    UpdateRsaAreaLoad(sessionData, smx, rec, rsaCase, loadUpdate as AreaLoad);
                }
                // After an update the SMX load keeps its original Robot id, so the next transfer
                // can match the same record again.
                ExternalSmxParams.SetSmxRobotId(loadUpdate, loadId);
            }
            else
            {
                InsertLoadFromSmxAction(plan, action);
            }
        }

        private void InsertLoadFromSmxAction(TransferPlan plan, TransferAction action)
        {
            MessageProcessElement(typeof(Load), "");
            Load incmomingLoad = (Load)plan.getIncomingEntity(action);
            SessionData sessionData = Import.SessionData;
            IRobotStructure rStruct = Import.Structure;
            SMXModel smx = Import.SmxInput.Data;

            // Find the Rsa load case of the incoming load.
            LoadCase smxLoadCase = smx.LoadCasesById[incmomingLoad.LoadCaseId];
            // The SMX case must already be in LoadCasesIdMap, so case actions have to run before
            // load actions; the cast requires the mapped case to be a simple case.
            RobotSimpleCase rsaLoadCase = (RobotSimpleCase)rStruct.Cases.Get(sessionData.LoadCasesIdMap.BySmxId[smxLoadCase.Id].NativeId);

            // Loads of any type other than point, line or area produce no record.
            if (incmomingLoad is PointLoad)
            {
                CreateRsaPointLoad(sessionData, smx, rsaLoadCase, incmomingLoad as PointLoad);
            }
            else if (incmomingLoad is LineLoad)
            {
                CreateRsaLineLoad(sessionData, smx, rsaLoadCase, incmomingLoad as LineLoad);
            }
            else if (incmomingLoad is AreaLoad)
            {
                CreateRsaAreaLoad(sessionData, smx, rsaLoadCase, incmomingLoad as AreaLoad);
            }
        }
    }
}
