/*
 * A strategy that adds nothing to SMXStrategy and passes the Robot access object and observer to
 * its constructor.
 */
using System;

using Autodesk.SMX.Core;
using Autodesk.SMX.RSA.ElementUtils;

namespace Autodesk.SMX.RSA
{
    internal class EmbeddedSMXAccessStrategy : SMXStrategy
    {
        public EmbeddedSMXAccessStrategy(RobotAccess robotAccess, IObserver observer)
            : base(robotAccess, observer)
        {
        }
    }
}
