/*
 * Export options: whether to export everything or only a selection, and the Robot node and object
 * numbers that make up that selection.
 */
using System.Collections.Generic;

namespace Autodesk.SMX.RSA
{
    internal class ExportSettings
    {
        internal enum ExportSelectionMode
        {
            ExportAll,
            ExportSelectionOnly
        }
        public ExportSelectionMode SelectionMode { get; set; }
        public HashSet<int> ObjectsSelection { get; set; }
        public HashSet<int> NodesSelection { get; set; }

        /// <summary>
        /// Copies both sequences into new sets, which drops duplicates; a null argument throws.
        /// </summary>
        internal void SetSelection(IEnumerable<int> nodesSelection, IEnumerable<int> objectsSelection)
        {
            ObjectsSelection = new HashSet<int>(objectsSelection);
            NodesSelection = new HashSet<int>(nodesSelection);
        }
    }
}
