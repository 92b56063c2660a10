/*
 * Pins an object for the lifetime of the handle so that its address stays fixed, and converts
 * implicitly to a native pointer to the pinned data. Disposing with managed cleanup frees the
 * handle.
 */
using System.Runtime.InteropServices;

namespace PRIRORA.UtilsLib.NativeInterop
{
	public sealed class PinnedHandle : DisposableObject
	{
		public PinnedHandle(object objectToPin)
		{
			// Null is rejected because a handle to null has no object data to pin.
			PriroraAssert.Assert(objectToPin != null, "Unable to pin null object");
			m_gcHandle = GCHandle.Alloc(objectToPin, GCHandleType.Pinned);
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			if (canDisposeManagedResources)
			{
				if (m_gcHandle.IsAllocated)
					m_gcHandle.Free();
			}
			base.Dispose(canDisposeManagedResources);
		}

		public static implicit operator nint(PinnedHandle handle)
		{
			PriroraAssert.Assert(handle.m_gcHandle.IsAllocated, "Unable to convert unallocated PinnedHandle to IntPtr");
			// The address stays valid only until Dispose frees the handle.
			return handle.m_gcHandle.AddrOfPinnedObject();
		}

		private readonly GCHandle m_gcHandle;
	}
}
