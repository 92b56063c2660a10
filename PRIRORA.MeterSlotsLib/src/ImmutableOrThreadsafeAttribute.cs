using System;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Marks a type whose instances may be shared between threads without locking.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum)]
    public sealed class ImmutableOrThreadsafeAttribute : Attribute
    {
    }
}
