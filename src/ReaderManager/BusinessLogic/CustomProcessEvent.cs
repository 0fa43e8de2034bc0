/*
 * Declares the callback type that passes a command string with its data.
 */
namespace ReaderManager.BusinessLogic
{
    public delegate void CustomProcessEvent(string Cmd, string Data);
}
