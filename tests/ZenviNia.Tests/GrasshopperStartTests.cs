/*
 * Builds a two-bar frame from components in a document obtained from the document server, solves
 * it, then adds a bake component and presses its button with simulated mouse events. After the
 * click, the Robot project must hold three nodes and two bars. The finally block removes the
 * document, restores the Robot application reference and closes the project, so a failed assertion
 * leaves no state behind for the next test.
 */
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH;
using ZenviNia.GH.Structure;

namespace ZenviNia.Tests
{
    // The Grasshopper start: ggGH loaded through the component server, its document from the document server.
    public class GrasshopperStartTests
    {
        [Fact]
        public void BakeAddedToSolvedDocumentBakesFromItsButton()
        {
            var savedApp = ggGHUtil.RobotApplication;
            using (new Licensed())
            {
                // Registering the plug-in's components through the component server, before the
                // document exists, follows the same order as a Grasshopper start.
                Instances.ComponentServer.LoadAssembly(typeof(ggGHAssemblyPriority).Assembly);
                GH_Document doc = Instances.DocumentServer.AddNewDocument();
                try
                {
                    var material = Licensed.Comp<ggNominateMaterial>("C30/37", 1);
                    var box = Licensed.Comp<ggGenerateWeldedBox>(0.4, 0.2, 0.0, 0.01, 0.015);
                    // The section takes the box component's output as its shape and names its
                    // material with the same string as the nominated material.
                    var section = Licensed.Comp<ggCreateRCBEAMSection>(box, "RC400x200", "C30/37");
                    var n1 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0));
                    var n2 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3));
                    var n3 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(4, 0, 3));
                    // Both beams share node n2, which is why the counts asserted later are three
                    // nodes and two bars.
                    foreach (var c in new GH_Component[] { material, box, section, n1, n2, n3,
                        Licensed.Comp<ggCreateBeam>(section, n1, n2), Licensed.Comp<ggCreateBeam>(section, n2, n3) })
                        doc.AddObject(c, false);
                    // The frame is solved first, so the bake component added next joins a document
                    // that has already been solved.
                    doc.NewSolution(true);

                    var bake = new ggBakeModelRobot();
                    doc.AddObject(bake, false);
                    // A solution that does not expire all objects computes the newly added bake
                    // component while the rest keep their results.
                    doc.NewSolution(false);
                    Assert.Equal(GH_SolutionPhase.Computed, bake.Phase);

                    var button = (GH_ComponentAttributes)bake.Attributes;
                    button.PerformLayout();
                    // Layout has to run first so that Bounds is set. The click lands centred
                    // horizontally and 11 units above the attributes' bottom edge, which is where
                    // the test expects the button.
                    var click = new GH_CanvasMouseEvent(MouseButtons.Left, new PointF(button.Bounds.Left + button.Bounds.Width / 2, button.Bounds.Bottom - 11));
                    button.RespondToMouseDown(new GH_Canvas(), click);
                    button.RespondToMouseUp(new GH_Canvas(), click);
                    // The counts are read from the project of a newly created application object.
                    var robot = new RobotOM.RobotApplicationClass().Project.Structure;
                    Assert.Equal(3, robot.Nodes.GetAll().Count);
                    Assert.Equal(2, robot.Bars.GetAll().Count);
                }
                finally
                {
                    Instances.DocumentServer.RemoveDocument(doc);
                    ggGHUtil.RobotApplication = savedApp;
                    new RobotOM.RobotApplicationClass().Project.Close();
                }
            }
        }
    }
}
