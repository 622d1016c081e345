/*
 * Exposes the values of Struct2DProp.PROP2DTYPE as a selectable parameter; all behaviour comes
 * from the generic ggEnumParam base.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Geometry;

using ZenviNia.Structure;
using ZenviNia.Structure.Props;
#pragma warning disable 1591

namespace ZenviNia.GH.Structure
{
    public class ggAreaType : ggEnumParam<Struct2DProp.PROP2DTYPE>
    {
        public ggAreaType()
          : base("ReferenceData", "AreaElemType") { }
        /// <summary>
        /// Saved documents use this fixed GUID to find the parameter.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{803672cc-3d51-4b41-9c91-b6842c75f96a}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.NodeRestraint; } }
    }
}
