/*
 * Receives XML packets on the ReaderManager MQTT topic and deserializes each one. For commands
 * whose name starts with RFID_, it applies the command to one DoorReader per target reader id,
 * creating and caching each reader on first use. Each reader's Processed and Failed events are
 * wired to handlers that wrap the outcome in a new XmlPacket and publish it on
 * ReaderManager/report through the same client. Nothing is received until Start has registered the
 * handler, connected and subscribed, in that order.
 */
using Domain.ReaderManager;
using MQTTnet;
using ReaderManager.BusinessLogic.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace ReaderManager.BusinessLogic
{
    /// <summary>
    /// Takes reader messages from the MQTT broker, carries the RFID_ commands out on the door readers
    /// and publishes what they report.
    /// </summary>
    public class ReaderWorker
    {
        /// <summary>
        /// Start subscribes to this exact topic only, so the reports published on the
        /// ReaderManager/report subtopic below are not delivered back to this worker.
        /// </summary>
        private const string Topic = "ReaderManager";
        private const string ReportTopic = "ReaderManager/report";

        /// <summary>
        /// One client serves both directions: it receives commands and publishes reports.
        /// </summary>
        private readonly IMqttClient client = new MqttClientFactory().CreateMqttClient();
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(XmlPacket));
        /// <summary>
        /// Readers keyed by id and filled lazily by GetReader, so a reader and its event
        /// subscriptions live as long as the worker.
        /// </summary>
        private readonly Dictionary<int, DoorReader> readers = new Dictionary<int, DoorReader>();

        /// <summary>
        /// Connects to the broker named by READER_BROKER (default localhost) and subscribes.
        /// </summary>
        public void Start()
        {
            string host = Environment.GetEnvironmentVariable("READER_BROKER") ?? "localhost";
            // The handler is attached before connecting, so it is already in place when the
            // subscription starts delivering.
            client.ApplicationMessageReceivedAsync += e => Handle(e.ApplicationMessage.ConvertPayloadToString());
            // Blocks on the async calls; a failed connect or subscribe throws out of Start.
            client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer(host).Build()).GetAwaiter().GetResult();
            client.SubscribeAsync(Topic).GetAwaiter().GetResult();
        }

        private Task Handle(string payload)
        {
            XmlPacket packet = (XmlPacket)serializer.Deserialize(new StringReader(payload));
            Log(LogType.Info, "Message " + packet.Command + " " + packet.Params);
            // Filters on the enum member's name: for example, LOGOUT is logged above and then
            // dropped, while RFID_OPENDOOR goes on to the readers.
            if (!packet.Command.ToString().StartsWith("RFID_"))
                return Task.CompletedTask;
            // The command runs once per id in TargetReaders, so a packet naming readers 1 and 2
            // makes one call on each; an empty list does nothing.
            foreach (int id in packet.TargetReaders)
            {
                DoorReader reader = GetReader(id);
                switch (packet.Command)
                {
                    case CommandsEnum.RFID_ADDKEY:
                        reader.AddKey(packet.Key, packet.HostelId);
                        break;
                    case CommandsEnum.RFID_DELETEKEY:
                        reader.DeleteKey(packet.Key);
                        break;
                    case CommandsEnum.RFID_DELETEKEYHOSTEL:
                        reader.DeleteHostelKeys(packet.HostelId);
                        break;
                    case CommandsEnum.RFID_KEYDATA:
                        reader.SetKeys(packet.KeyList, packet.HostelId);
                        break;
                    // Every other RFID_ command carries no key data and is handed to the reader
                    // unchanged.
                    default:
                        reader.Send(packet.Command);
                        break;
                }
            }
            // All work above runs synchronously, so an already completed task is returned.
            return Task.CompletedTask;
        }

        private DoorReader GetReader(int id)
        {
            // Creating a reader only on the first mention of its id subscribes the handlers once
            // per reader; otherwise each message would add duplicate subscriptions and duplicate
            // reports.
            if (!readers.TryGetValue(id, out DoorReader reader))
            {
                reader = new DoorReader(id);
                reader.Processed += OnProcessed;
                reader.Failed += OnFailed;
                readers.Add(id, reader);
            }
            return reader;
        }

        private void OnProcessed(string Cmd, string Data)
        {
            // The reader names its command as a string; Enum.Parse turns it back into CommandsEnum
            // and throws ArgumentException if the name is not a member.
            Report(LogType.Info, Enum.Parse<CommandsEnum>(Cmd), Data);
        }

        private void OnFailed(int ReaderId, int Code, string Error)
        {
            // Failure details are flattened into Key=Value pairs, e.g. reader 3, code 1, error
            // "Empty key" gives ReaderId=3,Code=1,Error=Empty key.
            Report(LogType.Error, CommandsEnum.RFID_ERROR, "ReaderId=" + ReaderId + ",Code=" + Code + ",Error=" + Error);
        }

        private void Report(LogType type, CommandsEnum command, string data)
        {
            XmlPacket report = new XmlPacket { Sender = "ReaderManager", Command = command, Params = data };
            Log(type, "Report " + report.Command + " " + report.Params);
            // Publishing blocks inside the reader callback, so each report goes out before Handle
            // moves on to the next target reader.
            client.PublishStringAsync(ReportTopic, report.ToXml()).GetAwaiter().GetResult();
        }

        private static void Log(LogType type, string text)
        {
            // Local time only, with no date.
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " [" + type + "] " + text);
        }
    }
}
