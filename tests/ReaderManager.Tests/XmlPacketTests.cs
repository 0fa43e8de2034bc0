/*
 * Unit tests of XmlPacket parsing that need no broker. Each test builds a msg document by hand and
 * deserializes it with XmlSerializer. It then checks the values the worker relies on:
 * TargetReaders, HostelId, KeyList, GetParam, the params text and a round trip through ToXml.
 */
using Domain.ReaderManager;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace ReaderManager.Tests
{
    public class XmlPacketTests
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(XmlPacket));

        private static XmlPacket Parse(string xml)
        {
            return (XmlPacket)serializer.Deserialize(new StringReader(xml));
        }

        private static XmlPacket Parse(string command, string pars)
        {
            return Parse("<msg><sender>Desk</sender><command>" + command + "</command><params>" + pars + "</params></msg>");
        }

        [Fact]
        public void ParamsSkipEmptyPairsAndRoundTrip()
        {
            // &amp; is the XML escape for &, so the params text is a=1&2,,c,b=2; the empty pair
            // and c, which has no =, are expected to be dropped, leaving two pairs.
            XmlPacket packet = Parse("RFID_ADDKEY", "a=1&amp;2,,c,b=2");
            Assert.Equal(2, packet.ParamList.Count);
            Assert.Equal("a=1&2,b=2", packet.Params);

            // Reparsing the ToXml output succeeds only if the & is escaped again, and the params
            // are expected to come back unchanged.
            XmlPacket back = Parse(packet.ToXml());
            Assert.Equal(CommandsEnum.RFID_ADDKEY, back.Command);
            Assert.Equal("a=1&2,b=2", back.Params);

            Assert.Empty(Parse("RFID_BEEP", "").ParamList);
            // A null Params is expected to give an empty list rather than throw.
            packet.Params = null;
            Assert.Empty(packet.ParamList);
        }

        [Fact]
        public void TargetReadersJoinReaderIdAndReaders()
        {
            // ReaderId and Readers are expected to combine, ReaderId first; in the second case the
            // non-numeric and empty entries are expected to be skipped, leaving only 4.
            Assert.Equal(new[] { 3, 4, 5 }, Parse("RFID_BEEP", "ReaderId=3,Readers=4/5").TargetReaders);
            Assert.Equal(new[] { 4 }, Parse("RFID_BEEP", "ReaderId=x,Readers=4/x/").TargetReaders);
        }

        [Fact]
        public void MissingOrBadValuesGiveDefaults()
        {
            // A missing or non-numeric HostelId is expected to fall back to 0, and GetParam to
            // return an empty string for a missing key.
            Assert.Equal(0, Parse("RFID_DELETEKEYHOSTEL", "ReaderId=1").HostelId);
            Assert.Equal(0, Parse("RFID_DELETEKEYHOSTEL", "HostelId=x").HostelId);
            Assert.Equal(7, Parse("RFID_DELETEKEYHOSTEL", "HostelId=7").HostelId);
            Assert.Equal("", Parse("RFID_BEEP", "ReaderId=1").GetParam("Key"));
            Assert.Equal(new[] { "A", "B" }, Parse("RFID_KEYDATA", "KeyList=A/B").KeyList);
        }
    }
}
