/*
 * Hidden integer parameter for InsertPoint values, using the enum-aware reading of ggEnumParam.
 */
using Grasshopper;
using ZenviNia.Structure.Props;
using System;

namespace ZenviNia.GH
{
    public class ParameterInsertPoint : ggEnumParam<InsertPoint>
    {
        public ParameterInsertPoint() : base()
        {
        }

        /// <summary>
        /// Grasshopper identifies this parameter type in saved files by this GUID, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{2f46b1b2-f68b-4287-b3ce-e2c45b114d4d}"); }
        }
    }
}
