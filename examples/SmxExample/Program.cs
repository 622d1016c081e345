/*
 * Main runs a fixed sequence of steps. BuildModel fills the data lists of a new Model, where items
 * refer to each other by numbers counted from 1 in the order they were added. The validator and
 * the importer both report through one ConsoleObserver, which prints every message except progress
 * and answers every confirmation with yes. Validation and import go through Run, so an exception
 * ends only that step and the later steps still execute. Robot receives the model read back from
 * XML, not the one built, and PrintRobot then inspects the project and clears any SMX data
 * embedded in it. Exceptions raised outside Run are not caught, and Main returns 0 whenever it
 * reaches its end.
 */
using System;
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using Autodesk.SMX.RSA;
using Autodesk.SMX.Tools.Validation;
using RobotOM;

namespace SmxExample
{
    /// <summary>
    /// Builds a small SMX model, validates it, round-trips it through XML and imports it into Robot (here the RobotOM
    /// stand-in). Steps that go through WPF's Media3D types stop under Mono; their exception is printed.
    /// </summary>
    static class Program
    {
        class ConsoleObserver : IObserver
        {
            public void Message(Message message)
            {
                if (message.Type != Autodesk.SMX.Core.Message.MessageType.Progress) Console.WriteLine("  message: " + message.Data);
            }
            public bool ShouldContinue() { return true; }
            public bool Confirm(ObserverConfirmationDesc request) { Console.WriteLine("  confirm " + request + ": yes"); return true; }
        }

        static int Main()
        {
            var observer = new ConsoleObserver();
            var model = BuildModel();
            Console.WriteLine("Model: {0} nodes, {1} bars, {2} panels, {3} loads", model.Data.Nodes.Count, model.Data.Bars.Count, model.Data.Panels.Count, model.Data.Loads.Count);

            Console.WriteLine("Validation:");
            Run(() => new Validator(model, observer).RunValidation());

            var xml = model.ExportToXmlString();
            var back = Model.ImportFromXmlString(xml);
            // True only when writing the read-back model gives exactly the text that was read, so
            // any field the reader or writer drops or reformats shows up as False.
            Console.WriteLine("XML round trip: {0} characters, same text after reading back: {1}", xml.Length, back.ExportToXmlString() == xml);

            var robot = new RobotApplicationClass();
            // A fresh 3D frame project is opened before the import, so the counts PrintRobot
            // reports come from this import alone.
            robot.Project.New(IRobotProjectType.I_PT_FRAME_3D);
            Console.WriteLine("Import into Robot:");
            Run(() => Import(back, robot, observer));
            PrintRobot(robot, observer);
            return 0;
        }

        static Model BuildModel()
        {
            var model = new Model();
            var d = model.Data;
            foreach (var p in new[] { new[] { 0.0, 0, 0 }, new[] { 0.0, 0, 3 }, new[] { 5.0, 0, 3 }, new[] { 5.0, 0, 0 } })
                d.Nodes.Add(new Node { X = p[0], Y = p[1], Z = p[2] });
            d.Materials.Add(new Material { Name = "S235", MaterialType = MaterialType.Steel, E = 2.1e11, NU = 0.3, RO = 7850 });
            // Dimensions = { ... } has no new, so C# sets b and h on the object the SectionParam
            // already holds instead of replacing it; that object must exist after construction, or
            // this line throws NullReferenceException.
            d.Sections.Add(new SectionParam { Name = "RECT 200x300", SectionType = SectionType.RECT, Dimensions = { b = 0.2, h = 0.3 } });
            foreach (var ends in new[] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 4 } })
            {
                var bar = d.AddBar(ends[0], ends[1]);
                bar.MaterialId = 1;
                bar.SectionId = 1;
            }
            d.PointSupportTypes.Add(new PointSupportType { Name = "Fixed", UX = Yes, UY = Yes, UZ = Yes, RX = Yes, RY = Yes, RZ = Yes });
            // Supports go on the first and fourth nodes added, the two at Z = 0, and both use
            // support type 1, the only one defined.
            d.PointSupports.Add(new PointSupport { Node = 1, PointSupportTypeId = 1 });
            d.PointSupports.Add(new PointSupport { Node = 4, PointSupportTypeId = 1 });
            d.LoadCases.Add(new LoadCase { Name = "Live", Nature = LoadCaseNature.LiveLoad });
            // Node 2 is the point at (0, 0, 3); the load belongs to load case 1, "Live", the only
            // case defined.
            d.Loads.Add(new PointLoad { Node = 2, LoadCaseId = 1, Fx = 10000 });
            return model;
        }

        /// <summary>
        /// Shorthand for the six degree-of-freedom fields of the support type in BuildModel; an
        /// enum value is a compile-time constant, so it can be declared const.
        /// </summary>
        const BoundaryConditionsDegreesOfFreedom Yes = BoundaryConditionsDegreesOfFreedom.Yes;

        static void Import(Model model, RobotApplication robot, IObserver observer)
        {
            // The using block disposes the importer even when ImportFromSMX throws; the exception
            // then reaches Run, which prints it.
            using (var importer = new SMXImporter(model, robot, observer))
                Console.WriteLine("  result: " + importer.ImportFromSMX(true));
        }

        static void PrintRobot(RobotApplication robot, IObserver observer)
        {
            var structure = robot.Project.Structure;
            Console.WriteLine("Robot project: {0} nodes, {1} bars, {2} objects", structure.Nodes.GetAll().Count, structure.Bars.GetAll().Count, structure.Objects.GetAll().Count);
            using (var reset = new SMXReset(robot, observer))
            {
                Console.WriteLine("  SMX data stored in the project: " + reset.IsEmbededSMXData());
                if (reset.IsEmbededSMXData())
                {
                    // The embedded model is read back as the Robot parameter named ImportedSmx,
                    // and only its length is printed; the check after RemoveEmbededSMXData shows
                    // whether the removal took effect.
                    Console.WriteLine("  stored model: {0} characters", reset.GetRobotParameter("ImportedSmx").Length);
                    reset.RemoveEmbededSMXData();
                    Console.WriteLine("  after reset: " + reset.IsEmbededSMXData());
                }
            }
        }

        static void Run(Action step)
        {
            // Only the exception's type name and the first line of its message are printed, so a
            // multi-line message is cut at the first newline and stack traces and inner exceptions
            // are not shown.
            try { step(); }
            catch (Exception e) { Console.WriteLine("  stopped: {0}: {1}", e.GetType().Name, e.Message.Split('\n').First()); }
        }
    }
}
