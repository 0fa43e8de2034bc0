/*
 * Declares the callback type for errors, carrying a reader id, code and message.
 */
using System;

namespace ReaderManager.BusinessLogic
{
    [Serializable]
    public delegate void CustomErrorEvent(int ReaderId, int Code, string Error);
}
