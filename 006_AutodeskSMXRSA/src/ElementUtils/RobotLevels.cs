/*
 * Copies levels between Robot storeys and SMX data: export tags each storey's Level with the id
 * level:number, import rebuilds the whole storey list in elevation order, and the global entry
 * runs that rebuild only when the plan changes levels other than by unique id.
 */
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using RobotOM;

namespace Autodesk.SMX.RSA.ElementUtils
{
    /// <summary>Levels are Robot storeys, kept as one whole: any change of levels rebuilds the storey list.</summary>
    internal class RobotLevels : RobotBaseUtil
    {
        public RobotLevels(SMXStrategy strategy) : base(strategy) { }

        internal void ExportLevelsToSmx()
        {
            var storeys = Export.Structure.Storeys;
            MessageStartElementsProcess(typeof(Level), storeys.Count);
            // Storeys are read 1-based, and i also becomes the number in the id.
            for (int i = 1; i <= storeys.Count; i++)
            {
                var storey = storeys.Get(i);
                var level = new Level { Name = storey.Name, Elevation = storey.Level };
                Export.SmxOutput.Data.Levels.Add(level);
                ExternalSmxParams.SetSmxRobotId(level, "level:" + i);
            }
            MessageEndElementsProcess(typeof(Level));
        }

        internal void ImportLevelsFromSmx()
        {
            var levels = Import.SmxInput.Data.Levels.OrderBy(l => l.Elevation).ToList();
            // Empty input returns before DeleteAll, so the existing storeys stay.
            if (levels.Count == 0) return;
            var storeys = Import.Structure.Storeys;
            storeys.DeleteAll();
            // After the sort, levels[0] is the lowest: elevations 3, 0, 6 give base level 0 and
            // storeys created in the order 0, 3, 6.
            storeys.BaseLevel = levels[0].Elevation;
            MessageStartElementsProcess(typeof(Level), levels.Count);
            foreach (var level in levels)
            {
                MessageProcessElement(typeof(Level), level.Id);
                var number = storeys.Create2(string.IsNullOrEmpty(level.Name) ? "Level " + level.Id : level.Name, level.Elevation);
                ExternalSmxParams.SetSmxRobotId(level, "level:" + number);
            }
            MessageEndElementsProcess(typeof(Level));
        }

        /// <summary>When the plan changes any level, the storeys are built again from the incoming levels.</summary>
        internal void ImportLevelsFromSmxGlobal(TransferPlan plan)
        {
            if (!plan.Actions.Any(a => a.AffectedTable == ETable.Level && a.Kind != TransferAction.ActionKind.ByUniqueId))
                return;
            // Empty input is cleared here, since ImportLevelsFromSmx would return early and keep
            // the old storeys.
            if (Import.SmxInput.Data.Levels.Count == 0)
                Import.Structure.Storeys.DeleteAll();
            else
                ImportLevelsFromSmx();
        }
    }
}
