/*
 * Converts a DAW automation status to the display status of the same name case by case, so the two
 * enums' underlying numbers are free to differ.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.EvratixDisplay
{
	public static class NcGraphicsAutoStatusHelpers
	{
		public static NcGraphicsAutoStatus ToNcGraphicsAutoStatus(this DawAutoStatus dawAutoStatus)
		{
			switch (dawAutoStatus)
			{
				case DawAutoStatus.Blank:
					return NcGraphicsAutoStatus.Blank;
				case DawAutoStatus.Off:
					return NcGraphicsAutoStatus.Off;
				case DawAutoStatus.Read:
					return NcGraphicsAutoStatus.Read;
				case DawAutoStatus.Write:
					return NcGraphicsAutoStatus.Write;
				case DawAutoStatus.Latch:
					return NcGraphicsAutoStatus.Latch;
				case DawAutoStatus.Touch:
					return NcGraphicsAutoStatus.Touch;
				case DawAutoStatus.TrimRead:
					return NcGraphicsAutoStatus.TrimRead;
				case DawAutoStatus.TrimWrite:
					return NcGraphicsAutoStatus.TrimWrite;
				case DawAutoStatus.TrimLatch:
					return NcGraphicsAutoStatus.TrimLatch;
				case DawAutoStatus.TrimTouch:
					return NcGraphicsAutoStatus.TrimTouch;
			}
			// Values without a case, including out-of-range casts, map to Off rather than Blank.
			return NcGraphicsAutoStatus.Off;
		}
	}
}
