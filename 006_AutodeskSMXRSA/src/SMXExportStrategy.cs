/*
 * Builds an SMX model from the open Robot project. Each export sets the selection mode, reloads
 * the session data and embedded SMX model from Robot parameters, and runs the element exporters in
 * a fixed order that fills a fresh SmxOutput. It then records the selected Robot ids and merges
 * foreign attributes and elements from the embedded model.
 */
using System.Collections.Generic;
using System.Linq;

using RobotOM;
using OpenAPI = RobotOM;

using Autodesk.SMX.Core;
using Autodesk.SMX.RSA.ElementUtils;

namespace Autodesk.SMX.RSA
{
    internal class SMXExportStrategy : SMXStrategy
    {
        internal SessionData SessionData { get; private set; }
        internal Model EmbededSmx { get; private set; }
        internal Model SmxOutput { get; private set; }
        internal ExportSettings Settings { get; private set; }

        public SMXExportStrategy(RobotAccess robotAccess, IObserver observer)
            : base(robotAccess, observer)
        {
            Sections.InitContentGenerator();
            Settings = new ExportSettings();
        }

        /// <summary>
        /// Resets the mode because Settings outlives each call, and an earlier selective export
        /// would otherwise leave ExportSelectionOnly set.
        /// </summary>
        public Model ExportToSmx()
        {
            Settings.SelectionMode = ExportSettings.ExportSelectionMode.ExportAll;
            return ExportToSmxInternal();
        }

        private Model ExportToSmxInternal()
        {
            try
            {
                // Runs first on every export, so each call starts from what Robot holds now.
                InitDataFromParams();

                SmxOutput = new Model();

                // Nodes is independent export (does not depend on other exports)
                Nodes.ExportNodesToSmx();

                Bars.ExportBarsToSmx();

                Panels.ExportPanelsToSmx();

                // Do supports after exporting the frame, because we need to know the direction of the incidents
                Supports.ExportSupportsToSmx();

                Loads.ExportLoadsToSmx();

                RigidLinks.ExportRigidLinksToSmx();

                Levels.ExportLevelsToSmx();

                // Selective mode marks only the chosen Robot ids as selected; otherwise every
                // Robot id found in the output is marked.
                if (Settings.SelectionMode == ExportSettings.ExportSelectionMode.ExportSelectionOnly)
                {
                    SmxOutput.Data.Selection = true;
                    ExternalSmxParams.SetRobotSelection(SmxOutput, GetSelectionFromRsa(SmxOutput, Settings.NodesSelection, Settings.ObjectsSelection));
                }
                else
                {
                    SmxOutput.Data.Selection = false;
                    ExternalSmxParams.SetRobotSelection(SmxOutput, SmxOutput.GetFullSelection(ExternalSmxParams.AttrNameRobotId));
                }

                SmxOutput.Data.ForeignIdName = ExternalSmxParams.AttrNameRobotId;
                // ForeignIdName is set first, and the same RobotId name is passed to the merge
                // with the embedded model.
                SmxOutput.MergeForeignAttribsAndElemsFrom(EmbededSmx, SmxOutput.Data.ForeignIdName, true);

                return SmxOutput;
            }
            catch (ExceptionProcessAbort)
            {
                // A process abort from any exporter yields null instead of a partial model; other
                // exceptions reach the caller.
                return null;
            }
        }

        /// <summary>
        /// Node numbers go through RobotNodes.GenerateNodeRobotId and object numbers become decimal
        /// strings, e.g. object 12 gives "12"; node ids come first.
        /// </summary>
        private IEnumerable<string> GetSelectionFromRsa(Model SmxOutput, IEnumerable<int> robotNodesNumbers, IEnumerable<int> robotObjectsNumbers)
        {
            return robotNodesNumbers.Select(n => RobotNodes.GenerateNodeRobotId(n))
                .Concat(
                    robotObjectsNumbers.Select(n => n.ToString())
                ).ToList();
        }

        /// <summary>
        /// Stores copies of both lists before exporting; a null list throws in SetSelection.
        /// </summary>
        public Model ExportToSmx(List<int> nodesSelection, List<int> objectsSelection)
        {
            Settings.SelectionMode = ExportSettings.ExportSelectionMode.ExportSelectionOnly;
            Settings.SetSelection(nodesSelection, objectsSelection);
            return ExportToSmxInternal();
        }

        /// <summary>
        /// Loaded session data keeps its bar, object, load, load case and node-on-edge or
        /// node-on-object maps, while the section, thickness, material and node id maps are
        /// replaced by empty ones.
        /// </summary>
        private void InitDataFromParams()
        {
            SessionData = GetSessionDataFromParams();
            if (SessionData == null)
            {
                SessionData = new SessionData();
            }
            else
            {
                SessionData.SectionsMap = new SectionsMap();
                SessionData.ThicknessMap = new ThicknessMap();
                SessionData.MaterialsMap = new MaterialsMap();
                SessionData.NodesIdMap = new IdMap1To1();
            }

            EmbededSmx = GetEmbededSmxFromParams();
            if (EmbededSmx == null)
            {
                EmbededSmx = new Model(); // if it wasn't possible to retrieve Embeded SMX, we start from an empty model and build from the ground
            }
        }
    }
}
