/*
 * Models one message exchanged as XML under a "msg" root. Parameters live in the ParamList
 * dictionary, and XmlSerializer reaches them only through the Params string of comma-separated
 * key=value pairs. TargetReaders, KeyList, Key and HostelId parse particular entries of that
 * dictionary, and ToXml builds the XML text by hand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Serialization;

namespace Domain.ReaderManager
{
    [XmlRoot("msg")]
    public class XmlPacket
    {
        #region Properties

        [XmlElement("sender")]
        public string Sender { get; set; }
        [XmlElement("target")]
        public string Target { get; set; }
        [XmlElement("topic")]
        public string Topic { get; set; }
        [XmlElement("command")]
        public CommandsEnum Command { get; set; }
        [XmlElement("params")]
        public string Params
        {
            get
            {
                // Pairs follow dictionary enumeration order, e.g. ReaderId=4 and Readers=5/6 give
                // "ReaderId=4,Readers=5/6".
                return string.Join(",", ParamList.Select(x => x.Key + "=" + x.Value));
            }

            set
            {
                // Setting replaces all parameters; null or empty leaves the list empty, and empty
                // pairs such as from "a=1,,b=2", or pairs without '=', are skipped.
                ParamList.Clear();
                if (string.IsNullOrEmpty(value)) return;
                foreach (string pr in value.Split(','))
                {
                    if(pr.Contains('='))
                        ParamList.Add(pr.Split('=')[0], pr.Split('=')[1]);
                }
            }
        }
        public XmlPacket()
        {
            // XmlSerializer calls this constructor before assigning Params, and the setter clears
            // ParamList, so the dictionary must already exist.
            ParamList = new Dictionary<string, string>();
        }

        /// <summary>
        /// XmlSerializer cannot handle a Dictionary, so this property is skipped and travels only
        /// through Params.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> ParamList { get; set; }

        /// <summary>
        /// Combines ReaderId and the slash-separated Readers list, e.g. "4/5/6" gives 4,5,6; a
        /// non-numeric ReaderId or Readers entry is dropped silently.
        /// </summary>
        [XmlIgnore]
        public List<int> TargetReaders
        {
            get
            {
                List<int> targets = new List<int>();
                if(ParamList.ContainsKey("ReaderId"))
                {
                    if (int.TryParse(ParamList["ReaderId"], out int reader))
                        targets.Add(reader);
                }
                if (ParamList.ContainsKey("Readers"))
                {
                    foreach (string v in ParamList["Readers"].Split('/'))
                        if (int.TryParse(v, out int reader))
                            targets.Add(reader);
                }
                return targets;
            }
        }

        #endregion

        #region Methods

        public string GetParam(string ParName)
        {
            if (ParamList.ContainsKey(ParName))
            {
                // A missing key gives an empty string rather than an exception.
                return ParamList[ParName];
            }
            else return "";
        }

        /// <summary>
        /// Built by concatenation with XML-escaped values; Topic is not written.
        /// </summary>
        public string ToXml()
        {
            string res = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
            res += "<msg>";
            res += "<sender>" + SecurityElement.Escape(Sender) + "</sender>";
            res += "<target>" + SecurityElement.Escape(Target) + "</target>";
            // The enum is written by member name, e.g. "RFID_BEEP".
            res += "<command>" + Command + "</command>";
            res += "<params>" + SecurityElement.Escape(Params) + "</params>";
            res += "</msg>";
            return res;
        }

        #endregion

        [XmlIgnore]
        public List<string> KeyList
        {
            get
            {
                // Unlike GetParam, this indexer throws KeyNotFoundException when "KeyList" is
                // absent; "1/2" gives "1" and "2".
                return ParamList["KeyList"].Split('/').ToList();
            }
        }

        [XmlIgnore]
        public string Key
        {
            get
            {
                // Throws KeyNotFoundException when "Key" is absent.
                return ParamList["Key"];
            }
        }

        [XmlIgnore]
        public int HostelId
        {
            get
            {
                int hostelId = 0;
                if (ParamList.ContainsKey("HostelId"))
                    int.TryParse(ParamList["HostelId"], out hostelId);
                return hostelId;
            }
        }
    }
}
