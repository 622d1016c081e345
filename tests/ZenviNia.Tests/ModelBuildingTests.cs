using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;

namespace ZenviNia.Tests
{
    /// <summary>Grasshopper model building (issue 21): the components solved in a document behind the licence check.</summary>
    public class ModelBuildingTests
    {
        [Fact]
        public void SectionComponentsAllocateAndRecordTheirSections()
        {
            using (new Licensed())
            {
                var tee = Licensed.Comp<ggGenerateT>(0.3, 0.2, 0.01, 0.015);
                var fromShape = Licensed.Comp<ggCreateSectionProperty>(tee, "T300", "S355", 5);
                var fromText = Licensed.Comp<ggCreateSectionProperty>("dia100", null, "S355");
                var outline = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(0.2, 0, 0), new Point3d(0.2, 0.4, 0), new Point3d(0, 0.4, 0), new Point3d(0, 0, 0) });
                var fromCurve = Licensed.Comp<ggCreateSectionProperty>(outline, "Drawn", "S355");
                var nominated = Licensed.Comp<ggNominateSectionProperty>("IPE 300");
                var doc = Licensed.Solve(tee, fromShape, fromText, fromCurve, nominated);
                var shape = (StructPropSec)Licensed.One<GH_StructPropSec>(fromShape).Value;
                Assert.Equal(("T300", 5, "S355"), (shape.mName, shape.ID, shape.mStrMaterial));
                Assert.Equal("dia100", Licensed.One<GH_StructPropSec>(fromText).Value.mName);
                Assert.IsType<StructUserCurveProperties>(((StructPropSec)Licensed.One<GH_StructPropSec>(fromCurve).Value).mProperties);
                var nom = Licensed.One<GH_StructPropSec>(nominated).Value;
                Assert.Equal(("IPE 300", StructObj.STATUS.Existing), (nom.mName, nom.Status));
                // a nominated name already in the model is that section
                var again = Licensed.Comp<ggNominateSectionProperty>("T300");
                doc.AddObject(again, false);
                doc.NewSolution(true);
                Assert.Same(ggGHUtil.findSection("T300"), Licensed.One<GH_StructPropSec>(again).Value);
                Assert.Equal(4, ggGHUtil.ActiveModel.chb.cmc.Count(s => s != null && !s.crp));
            }
        }
    }
}
