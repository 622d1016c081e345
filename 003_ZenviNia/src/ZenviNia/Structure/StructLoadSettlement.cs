/*
 * Carries a settlement load on a node list and load case. The magnitude is passed to the base
 * constructor, and only the direction is kept on this class. The list type reports the expression
 * as nodes.
 */
using ZenviNia.Ifc;
using ZenviNia.Structure.StructLists;
using RobotOM;
using System;
using System.Collections.Generic;

namespace ZenviNia.Structure
{
    namespace StructLoads
    {
        [System.Serializable]
        public class StructLoadSettlement : StructLoad
        {
            internal DIRECTION Direction;
            public StructLoadSettlement(string list, int caseID, DIRECTION dir, double load) : base(list, caseID, load)
            {
                Direction = dir;
            }
            internal static new StructLoadSettlement Parse(string str, StructureModel.ScaleFactors scale)
            {
                return ParseSettlement(getFields(str), scale);
            }
            /// <summary>
            /// Reports nodes as the list type, the same as the node force load does.
            /// </summary>
            internal override StructListType GetListType()
            {
                return StructListType.NODE;
            }
            internal static StructLoadSettlement ParseSettlement(List<string> fields, StructureModel.ScaleFactors scale)
            {
                if (fields == null)
                    return null;
                string typ = TextParser.cbl(fields[0]);
                return null;
            }
        }
    }
}
