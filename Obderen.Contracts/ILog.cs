/*
 * Logging contract with four severity levels, exception overloads for Error and Warning, and a
 * writable stream.
 */
using System;
using System.IO;

namespace Obderen.Contracts
{
    public interface ILog
    {
        void Debug(string msg);
        void Error(string msg);
        void Error(string msg, Exception exc);
        void Info(string msg);
        void Warning(string msg);
        void Warning(string msg, Exception exc);
        StreamWriter GetStream();
    }
}
