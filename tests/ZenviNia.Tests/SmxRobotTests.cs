/*
 * Tests of the SMX data kept with a Robot project: storing and removing the embedded model text
 * through project parameters, and serializing the maps that link SMX ids to native ids. The first
 * test needs a live RobotApplicationClass and opens a new 3D frame project; the second uses only
 * XmlSerializer.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.SMX.RSA;
using RobotOM;
using Xunit;

namespace ZenviNia.Tests
{
    public class SmxRobotTests
    {
        [Fact]
        public void SmxResetFindsAndRemovesTheSmxDataStoredInTheRobotProject()
        {
            var robot = new RobotApplicationClass();
            robot.Project.New(IRobotProjectType.I_PT_FRAME_3D);
            var xml = SmxModelTests.Frame().ExportToXmlString();
            using (var reset = new SMXReset(robot, null))
            {
                Assert.False(reset.IsEmbededSMXData());
                Assert.Null(reset.GetRobotParameter("ImportedSmx"));
                // The embedded-data check is made only after both parameters are written, and
                // RemoveEmbededSMXData must clear it again.
                reset.SetRobotParameter("ImportedSmx", xml);
                reset.SetRobotParameter("SessionData", "<SessionData/>");
                Assert.True(reset.IsEmbededSMXData());
                Assert.Equal(xml, reset.GetRobotParameter("ImportedSmx"));
                reset.RemoveEmbededSMXData();
                Assert.False(reset.IsEmbededSMXData());
            }
        }

        [Fact]
        public void SessionDataIdMapsRoundTripThroughXml()
        {
            var data = new SessionData();
            data.NodesIdMap.AddMap(1, 101);
            data.BarsIdMap.AddMap(7, 11);
            // One SMX bar can map to several native bars, while each native id maps back to a
            // single SMX id.
            data.BarsIdMap.AddMap(7, 12);
            // Nodes lying on edges map to an edge description rather than to a plain native id.
            data.SmxNodesOnRsaEdgesIdMap.AddMap(3, new EdgeInfo { ObjectRsaId = 20, EdgeIndexFrom1 = 2 });
            var serializer = new XmlSerializer(typeof(SessionData));
            var writer = new StringWriter();
            serializer.Serialize(writer, data);

            var back = (SessionData)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(101, back.NodesIdMap.BySmxId[1].NativeId);
            Assert.Equal(1, back.NodesIdMap.ByNativeId[101].SmxId);
            Assert.Equal(new[] { 11, 12 }, back.BarsIdMap.BySmxId[7].Select(e => e.NativeId));
            Assert.Equal(7, back.BarsIdMap.ByNativeId[12].SmxId);
            Assert.Equal(20, back.SmxNodesOnRsaEdgesIdMap.BySmxId[3].Single().RsaEdgeInfo.ObjectRsaId);
            // Removing by native id must also drop the entry looked up by SMX id, which keeps both
            // directions of the map in step.
            back.NodesIdMap.RemovElementOfNativeId(101);
            Assert.False(back.NodesIdMap.BySmxId.ContainsKey(1));
        }
    }
}
