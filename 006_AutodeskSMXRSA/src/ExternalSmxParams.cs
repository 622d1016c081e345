using System.Collections.Generic;
using System.Linq;

using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;

namespace Autodesk.SMX.RSA
{
    /// <summary>
    /// Class for operations with external parameters RobotId and RobotName.
    /// </summary>
    public class ExternalSmxParams
    {
        /// <summary>
        /// Name of RSA Id external parameter.
        /// </summary>
        public const string AttrNameRobotId = "RobotId";
        /// <summary>
        /// Name of RSA Name external parameter.
        /// </summary>
        public const string AttrNameRobotMame = "RobotName";

        /// <summary>
        /// Sets RSA Id external parameter (legacy overload).
        /// </summary>
        /// <param name="smxElement">SMX element in which external parameters are written.</param>
        /// <param name="rsaIds">One or multiple RSA Ids.</param>
        public static void SetSmxRobotIds(Element smxElement, IEnumerable<int> rsaIds)
        {
            ExternalParameters.SetSmxAttribute(smxElement, AttrNameRobotId, rsaIds);
        }

        /// <summary>
        /// Sets RSA Id external parameter (string overload).
        /// </summary>
        /// <param name="smxElement">SMX element in which external parameters are written.</param>
        /// <param name="rsaId">RSA Id.</param>
        public static void SetSmxRobotId(Element smxElement, string rsaId)
        {
            ExternalParameters.SetSmxAttribute(smxElement, AttrNameRobotId, rsaId);
        }

        /// <summary>
        /// Reads RSA Id external parameter as string.
        /// </summary>
        /// <param name="smxElement">SMX element from which external parameters are read.</param>
        public static string GetSmxRobotId(Element smxElement)
        {
            return ExternalParameters.GetSmxAttribute(smxElement, AttrNameRobotId);
        }

        /// <summary>
        /// Reads RSA Id external parameter (legacy as list of ints).
        /// </summary>
        /// <param name="smxElement">SMX element from which external parameters are read.</param>
        public static List<int> GetSmxRobotIds(Element smxElement)
        {
            // A missing attribute yields an empty list rather than null, so callers can iterate
            // without a null check.
            var attribute = ExternalParameters.GetSmxAttributeListInt(smxElement, AttrNameRobotId);
            if (attribute != null)
            {
                return attribute;
            }
            return new List<int>();
        }

        /// <summary>
        /// Selection entries are matched against the RobotId attribute, so they must use the same
        /// string form as the stored ids.
        /// </summary>
        internal static void SetRobotSelection(Model smx, IEnumerable<string> selection)
        {
            smx.SetSelection(AttrNameRobotId, selection);
        }
    }
}
