using System;

namespace PRIRORA.RalneRen.AppInit;

/// <summary>
/// Thrown from initialisation when another instance of the application already runs.
/// </summary>
public class MultipleInstancesForbiddenException : Exception
{
    public MultipleInstancesForbiddenException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
