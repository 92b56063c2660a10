/*
 * Abstracts a signalable event with an OS handle, set, timed wait and reset.
 */
using System.Runtime.InteropServices;

namespace PRIRORA.ValdaRio
{
     public interface IReceivedDataEvent
    {
        SafeHandle SafeHandle { get; }
        void SetEvent();
        void WaitOne(int timeoutMs);
        void Reset();
    }
}
