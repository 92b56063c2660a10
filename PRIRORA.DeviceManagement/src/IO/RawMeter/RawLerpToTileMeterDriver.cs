using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.IO.RawMeter
{
	public class RawLerpToTileMeterDriver : TileMeterDriver
	{
		public delegate void MeterDisplayCallback(int index, byte signalTileValue, byte peakTileValue, bool overload, bool overloadInfiniteHold);

		/// <summary>
		/// Array of double valued numbers to scale, must be ordered in monotonic increasing order.
		/// </summary>
		(double, byte)[] m_lerpArray;
		readonly int m_index;
		readonly MeterDisplayCallback m_callback;

		public RawLerpToTileMeterDriver(MeterDisplayCallback callback, int index, (double, byte)[] lerpArray)
		{
			PriroraAssert.Assert(callback != null, "No data updated callback provided");
			m_index = index;
			m_callback = callback;
			// The array reference is kept, not copied, so later changes to it by the caller affect
			// conversions.
			UpdateLerpArray(lerpArray);

		}

		public void UpdateLerpArray((double, byte)[] lerpArray)
		{
			PriroraAssert.Assert(lerpArray != null, "No lerp array provided.");
			// At least two points are needed so there is always a pair to interpolate between.
			PriroraAssert.Assert(lerpArray.Length >= 2, "Incomplete frame to value conversion");
			m_lerpArray = lerpArray;
		}

		private static double RemapValueToRange(double sourceValue, double sourceRangeMin, double sourceRangeMax, double targetRangeMin, double targetRangeMax)
		{
			// Equal source bounds would divide by zero. Adjacent points with the same Item1 are
			// never passed here, because the loop moves past them.
			PriroraAssert.Assert(!(sourceRangeMax.Equals(sourceRangeMin)));

			double targetRange = targetRangeMax - targetRangeMin;
			double sourceRange = sourceRangeMax - sourceRangeMin;

			if (sourceRangeMin <= sourceValue && sourceValue <= sourceRangeMax)
			{
				// For example, 5 in 0 to 10 mapped onto 20 to 40 gives 30.
				return (((sourceValue - sourceRangeMin) * (targetRange / sourceRange)) + targetRangeMin);
			}
			else if (sourceRangeMin > sourceValue)
			{
				// Return a clamped value if the meter value falls below the minimum.
				return targetRangeMin;
			}

			// Return a clamped value if the meter value is above the maximum.
			return targetRangeMax;
		}

		/// <summary>
		/// Values below the first point map to the first byte, and values at or above the last
		/// point map to the last byte.
		/// </summary>
		private static byte ConvertSignalToTileValue(double meterValue, (double, byte)[] lerpArray)
		{
			PriroraAssert.Assert(lerpArray.Length >= 2, "Incomplete frame to value conversion");

			// If below Min LEDs, push it to the lowest end of the frame table i.e. the first element
			if (meterValue < lerpArray[0].Item1)
			{
				return lerpArray[0].Item2;
			}

			// Lerp between the two elements in the middle of the frame table, that are closest to encapsulating the meter value
			for (int i = 0; i <= lerpArray.Length - 2; i++)
			{
				// The first point whose Item1 is above the value closes the interval, so an exact
				// hit on a point uses that point's byte.
				if (meterValue < lerpArray[i + 1].Item1)
				{
					// The result is truncated by the cast, not rounded. For example, 2.9 becomes
					// 2.
					return (byte)RemapValueToRange(meterValue, lerpArray[i].Item1, lerpArray[i + 1].Item1, lerpArray[i].Item2, lerpArray[i + 1].Item2);
				}
			}
			// If we haven't returned by now, then we're Over LEDs. Return the highest end of the frame table i.e. the last element
			return lerpArray[lerpArray.Length - 1].Item2;
		}

		public override void DisplayTestModeFraction(double fractionLit)
		{
			// Do nothing on test mode i.e. we'll display the wavegen outputs
		}

		public override void SendLevel(double level)
		{
			SendLevel(level, 0.0, false);
		}

		/// <summary>
		/// The combined-overload overload isn't overridden, so SendLevel(level) reaches this one
		/// only through the base class.
		/// </summary>
		protected override bool SendLevel(double level, double peakLevel, bool overloadCurrent, bool overloadInfiniteHold)
		{
			// Convert signalValue and peakValue to the appropriate table entry per lerp array
			byte signalTileValue = ConvertSignalToTileValue(level, m_lerpArray);
			// The peak goes through the same table. A peak of 0.0 from SendLevel(level) maps to
			// whatever byte the table gives at 0.0.
			byte peakTileValue = ConvertSignalToTileValue(peakLevel, m_lerpArray);
			m_callback?.Invoke(m_index, signalTileValue, peakTileValue, overloadCurrent, overloadInfiniteHold);
			return true;
		}

		public override void TurnOff()
		{
			// Tell consumer to turn off using relevant "ClearLevel" equivalent
			m_callback?.Invoke(m_index, 0, 0, false, false);
		}
	}
}
