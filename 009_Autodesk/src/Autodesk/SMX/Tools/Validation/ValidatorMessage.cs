/*
 * Holds one validation finding: a code from the Messages enum, a severity type and the model
 * elements it concerns, and renders them as a single line of text.
 */
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.SMX.Tools.Validation
{
    public class ValidatorMessage : Message
    {
        public enum Messages
        {
            NoMaterialAssignedForBar,
            IncorrectMaterialAssignedForBar,
            IncorrectMaterialAssignedForPanel,
            OverlappingBars,
            NoPanelSectionAssignedForPanel,
            NoSectionAssignedForBar,
            IncorrectSectionAssignedForBar,
            ZeroLenBar,
            ZeroPanelThickness,
            WrongMaterialPoissonCoefficient,
            WrongMaterialYoungModulus,
            NoLoads,
            NoLoadCases,
            ZeroLenLinearLoad,
            UnsupportedStructure,
            UnsupportedPartOfStructure,
            NoAnalyticalModel,
            IncorrectAreaLoadBoundary,
            IncorrectPanelArea,
            TaperedSectionTransferedAsNonTapered,
            NonSupportedSectionAssignedForBar,
            UnsupportedBackgroundCalculationSection,
            UnsupportedSection,
            UnsupportedSectionFineResults,
            NoMaterialAssignedForPanel,
        }

        public List<Element> SmxElements { get; private set; }
        public Messages Message { get; private set; }

        /// <summary>
        /// The elements are copied into a new list, so later changes to the passed sequence do not
        /// affect the message.
        /// </summary>
        public ValidatorMessage(Messages message, MessageType messageType, IEnumerable<Element> smxElements)
        {
            Message = message;
            Type = messageType;
            SmxElements = new List<Element>(smxElements);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}: SMX:{2}", Type, Message, GetElemsDesc());
        }

        private object GetElemsDesc()
        {
            // Adds a comma only once the accumulator is non-empty, so the result has no leading
            // comma and an empty list gives an empty string.
            return SmxElements.Select(e => GetElemDesc(e)).Aggregate("", (acc, s) => (acc == "" ? "" : acc + ",") + s);
        }
        private object GetElemDesc(Element e)
        {
            return string.Format("{0}({1})", e.GetType().Name, e.Id);
        }

    }
}
