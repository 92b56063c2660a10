/*
 * Wraps the event created by CreateFtdiEventHandle; a failed creation returns zero, which this
 * base class treats as an invalid handle.
 */
using Microsoft.Win32.SafeHandles;

namespace PRIRORA.Communication.Ftdi
{
    public sealed class FtdiUnixSafeEventHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public FtdiUnixSafeEventHandle()
            : base(true)
        {
            SetHandle(FtdiDriverUnixHelper.CreateFtdiEventHandle());
        }

        protected override bool ReleaseHandle()
        {
            return FtdiDriverUnixHelper.DestroyFtdiEventHandle(handle);
        }
    }
}
