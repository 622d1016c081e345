/*
 * Names the kinds of struct list; trailing members alias earlier values, so one kind can carry
 * several names.
 */
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure.StructLists
{
    public enum StructListType
    {
        NODE,
        ELEMENT,
        MEMBER,
        CASE,
        LINE,
        AREA,
        REGION,
        /// <summary>
        /// Element2D is 7, FEMeshIDs 8 and MISC 9; every alias after them reuses ELEMENT or
        /// Element2D.
        /// </summary>
        Element2D, FEMeshIDs, MISC, Node = NODE, Element = ELEMENT, Elements = ELEMENT, Elements1d = ELEMENT, BeamIDs = ELEMENT, Elements2d = Element2D, Panel = Element2D, GuidPanel = Element2D
    }

}
