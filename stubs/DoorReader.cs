// Stand-in for the RFID door reader device, which this machine lacks: it keeps its keys in memory
// and reports what it carried out through the program's delegates.
using Domain.ReaderManager;
using ReaderManager.BusinessLogic.Enums;
using System.Collections.Generic;
using System.Linq;

namespace ReaderManager.BusinessLogic
{
    /// <summary>
    /// Stands in for one door reader; keys map to their hostel id.
    /// </summary>
    public class DoorReader
    {
        private const int Capacity = 16;
        private readonly int readerId;
        private readonly Dictionary<string, int> keys = new Dictionary<string, int>();

        public event CustomProcessEvent Processed;
        public event CustomErrorEvent Failed;

        public DoorReader(int ReaderId)
        {
            readerId = ReaderId;
        }

        public void AddKey(string Key, int HostelId)
        {
            if (Save(Key, HostelId))
                Report(CommandsEnum.RFID_ADDKEY);
        }

        public void DeleteKey(string Key)
        {
            keys.Remove(Key);
            Report(CommandsEnum.RFID_DELETEKEY);
        }

        public void DeleteHostelKeys(int HostelId)
        {
            foreach (string key in keys.Where(x => x.Value == HostelId).Select(x => x.Key).ToList())
                keys.Remove(key);
            Report(CommandsEnum.RFID_DELETEKEYHOSTEL);
        }

        public void SetKeys(List<string> KeyList, int HostelId)
        {
            keys.Clear();
            if (KeyList.All(x => Save(x, HostelId)))
                Report(CommandsEnum.RFID_KEYDATA);
        }

        public void Send(CommandsEnum Command)
        {
            Report(Command);
        }

        private bool Save(string Key, int HostelId)
        {
            if (string.IsNullOrEmpty(Key))
                Failed?.Invoke(readerId, (int)RfidErrors.SavedInvalidKey, "Empty key");
            else if (!keys.ContainsKey(Key) && keys.Count >= Capacity)
                Failed?.Invoke(readerId, (int)RfidErrors.ExceededWriteLimit, "Key memory full");
            else
            {
                keys[Key] = HostelId;
                return true;
            }
            return false;
        }

        private void Report(CommandsEnum Command)
        {
            Processed?.Invoke(Command.ToString(), "ReaderId=" + readerId + ",KeyList=" + string.Join("/", keys.Keys));
        }
    }
}
