/*
 * Integration tests that drive the real worker through a live MQTT broker. The static constructor
 * starts Program.worker once and connects a second client to the report topic, whose handler
 * deserializes every report into a shared blocking queue. Each test publishes a hand-built XML
 * command and takes reports off that queue in arrival order, waiting up to ten seconds for each
 * one. The queue and the worker's readers are shared by all tests, so a report one test leaves
 * untaken is read by the next, and a reader id keeps its keys from one test to the next.
 */
using Domain.ReaderManager;
using MQTTnet;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace ReaderManager.Tests
{
    /// <summary>
    /// Needs the MQTT broker on localhost:1883; the worker is started once, as Program does.
    /// </summary>
    public class ReaderWorkerTests
    {
        /// <summary>
        /// Reports are added on the MQTT client's receive path and taken on test threads; TryTake
        /// with a timeout waits for them to arrive.
        /// </summary>
        private static readonly BlockingCollection<XmlPacket> reports = new BlockingCollection<XmlPacket>();
        private static readonly IMqttClient client = new MqttClientFactory().CreateMqttClient();

        static ReaderWorkerTests()
        {
            // A static constructor runs once per test run, before any test publishes, so the
            // shared worker is started exactly once.
            Program.worker.Start();
            XmlSerializer serializer = new XmlSerializer(typeof(XmlPacket));
            client.ApplicationMessageReceivedAsync += e =>
            {
                reports.Add((XmlPacket)serializer.Deserialize(new StringReader(e.ApplicationMessage.ConvertPayloadToString())));
                return System.Threading.Tasks.Task.CompletedTask;
            };
            client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("localhost").Build()).GetAwaiter().GetResult();
            client.SubscribeAsync("ReaderManager/report").GetAwaiter().GetResult();
        }

        private static void Publish(string command, string pars)
        {
            // pars is inserted verbatim inside params, so a & or < in it would have to be
            // XML-escaped by the caller.
            client.PublishStringAsync("ReaderManager", "<msg><sender>Test</sender><command>" + command + "</command><params>" + pars + "</params></msg>").GetAwaiter().GetResult();
        }

        private static XmlPacket Send(string command, string pars)
        {
            Publish(command, pars);
            // Only the first report is taken; a test that triggers several must take the rest
            // itself, or they stay queued for the next test.
            Assert.True(reports.TryTake(out XmlPacket report, TimeSpan.FromSeconds(10)), "no report");
            return report;
        }

        [Fact]
        public void AddKeyReachesEachReader()
        {
            // Readers=1/2 targets two readers, so one ADDKEY yields two reports, taken in the
            // order the worker publishes them: reader 1, then reader 2.
            XmlPacket first = Send("RFID_ADDKEY", "Readers=1/2,Key=K1,HostelId=7");
            Assert.True(reports.TryTake(out XmlPacket second, TimeSpan.FromSeconds(10)), "no second report");
            Assert.Equal(CommandsEnum.RFID_ADDKEY, first.Command);
            Assert.Equal("ReaderManager", first.Sender);
            Assert.Equal(new[] { "1", "2" }, new[] { first.GetParam("ReaderId"), second.GetParam("ReaderId") });
            Assert.Contains("K1", second.KeyList);
        }

        [Fact]
        public void EmptyKeyGivesError()
        {
            // The empty Key= is expected to produce an RFID_ERROR report instead of ADDKEY, with
            // code 1 and the reader id carried in its params.
            XmlPacket report = Send("RFID_ADDKEY", "ReaderId=3,Key=,HostelId=7");
            Assert.Equal(CommandsEnum.RFID_ERROR, report.Command);
            Assert.Equal("3", report.GetParam("ReaderId"));
            Assert.Equal("1", report.GetParam("Code"));
        }

        [Fact]
        public void KeyCommandsChangeTheReadersKeys()
        {
            // Traces one reader's key list: KEYDATA replaces all keys with K1/K2 under hostel 5,
            // ADDKEY adds K3 under hostel 6, DELETEKEYHOSTEL 5 removes K1 and K2 to leave K3, and
            // DELETEKEY K3 leaves an empty list.
            Assert.Equal("K1/K2", Send("RFID_KEYDATA", "ReaderId=4,KeyList=K1/K2,HostelId=5").GetParam("KeyList"));
            Assert.Equal("K1/K2/K3", Send("RFID_ADDKEY", "ReaderId=4,Key=K3,HostelId=6").GetParam("KeyList"));
            Assert.Equal("K3", Send("RFID_DELETEKEYHOSTEL", "ReaderId=4,HostelId=5").GetParam("KeyList"));
            Assert.Equal("", Send("RFID_DELETEKEY", "ReaderId=4,Key=K3").GetParam("KeyList"));
        }

        [Fact]
        public void OnlyRfidCommandsReachTheReaders()
        {
            // LOGOUT must yield no report; if it reached a reader, its report would be taken first
            // and the command check below would fail.
            Publish("LOGOUT", "ReaderId=4");
            Assert.Equal(CommandsEnum.RFID_OPENDOOR, Send("RFID_OPENDOOR", "ReaderId=4").Command);
        }
    }
}
