/*
 * Converts each DAW automation mode to the display's matching mode case by case, and any value
 * without a case becomes Off.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.EvratixDisplay
{
	public static class NcGraphicsAutoModeHelpers
	{
		public static NcGraphicsAutoMode ToNcGraphicsAutoMode(this DawAutoMode dawAutoMode)
		{
			switch (dawAutoMode)
			{
				case DawAutoMode.Off:
					return NcGraphicsAutoMode.Off;
				case DawAutoMode.Read:
					return NcGraphicsAutoMode.Read;
				case DawAutoMode.Write:
					return NcGraphicsAutoMode.Write;
				case DawAutoMode.Trim:
					return NcGraphicsAutoMode.Trim;
			}
			return NcGraphicsAutoMode.Off;
		}
	}
}
