/*
 * Defines log severity levels and RFID error codes with fixed numeric values.
 */
namespace ReaderManager.BusinessLogic.Enums
{
    public enum LogType
    {
        Verbose,
        Info,
        Warning,
        Error,
        Critical
    }

    public enum RfidErrors
    {
        SavedInvalidKey = 1,
        ExceededWriteLimit = 2,
        Unknown = 99
    }
}
