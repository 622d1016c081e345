/*
 * Public entry point for SMX import into Robot. The constructor saves Robot's interactive flag,
 * switches it off and installs an SMXImportStrategy with empty session data. ImportFromSMX
 * forwards to that strategy, and Dispose restores the saved flag before base disposal, so the flag
 * comes back only when the importer is disposed.
 */
using System;
using System.Collections.Generic;

using RobotOM;
using OpenAPI = RobotOM;

using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using Autodesk.SMX.RSA.ElementUtils;

namespace Autodesk.SMX.RSA
{
    public class SMXImporter : RobotAccess
    {
        internal SMXImportStrategy ImportStrategy
        {
            get { return (SMXImportStrategy)_strategy; }
        }
        /// <summary>
        /// The true default is overwritten in the constructor before the flag changes.
        /// </summary>
        bool _old_RSA_Interactive = true;
        public SMXImporter(Model smxInput, RobotApplication robotApp, IObserver observer)
            : base(robotApp)
        {
            _old_RSA_Interactive = RSA_Interactive;
            RSA_Interactive = false;
            Init(smxInput, false, observer);
        }
        void Init(Model smxInput, bool clearAllRsaLabels, IObserver observer)
        {
            // The constructor passes false here, so existing Robot labels are kept.
            _strategy = new SMXImportStrategy(smxInput, new SessionData(), this, observer, clearAllRsaLabels);
        }

        public override void Dispose()
        {
            RSA_Interactive = _old_RSA_Interactive;
            base.Dispose();
        }

        /// <summary>
        /// Import model from SMX
        /// </summary>
        public ETransferResult ImportFromSMX(bool ignoreIncomingUserIds = false, List<int> nodesNumbersDestinationRestriction = null, List<int> objNumbersDestinationRestriction = null, UpdateAspectSelection aspectSelection = null)
        {
            return ImportStrategy.ImportFromSMX(ignoreIncomingUserIds, nodesNumbersDestinationRestriction, objNumbersDestinationRestriction, aspectSelection);
        }
    }

}
