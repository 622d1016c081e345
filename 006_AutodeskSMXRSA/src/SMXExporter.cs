/*
 * Public entry point for SMX export: it sets up Robot access, installs an SMXExportStrategy bound
 * to itself and forwards both ExportToSmx overloads to it.
 */
using System.Collections.Generic;

using RobotOM;

using Autodesk.SMX.Core;
using Autodesk.SMX.RSA.ElementUtils;

namespace Autodesk.SMX.RSA
{
    public class SMXExporter : RobotAccess
    {
        /// <summary>
        /// The cast throws if _strategy holds another strategy type.
        /// </summary>
        internal SMXExportStrategy ExportStrategy
        {
            get { return (SMXExportStrategy)_strategy; }
        }

        public SMXExporter(RobotApplication robotApp, IObserver observer)
            : base(robotApp)
        {
            _strategy = new SMXExportStrategy(this, observer);
        }

        public Model ExportToSmx()
        {
            return ExportStrategy.ExportToSmx();
        }

        public Model ExportToSmx(List<int> nodesSelection, List<int> objectsSelection)
        {
            return ExportStrategy.ExportToSmx(nodesSelection, objectsSelection);
        }
    }
}
