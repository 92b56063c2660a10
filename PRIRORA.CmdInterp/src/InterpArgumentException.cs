using System;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Thrown when typed input can't be read as the value a command wants; the interpreter loop
    /// reports its message and carries on.
    /// </summary>
    public class InterpArgumentException : Exception
    {
        public InterpArgumentException(string message)
            : base(message)
        {
        }

        public InterpArgumentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
