/*
 * Forwards meter levels to one of two consumer callbacks, each tagged with a fixed index. Each
 * public constructor sets just one callback field. The two protected SendLevel overloads return
 * whether their own callback was present, so the single-argument SendLevel tries the
 * combined-overload path first and falls back to the double-overload path. TurnOff invokes
 * whichever callback exists.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.IO.Graph
{
	public class RawMeterDriver : TileMeterDriver
	{
		public delegate void MeterDisplayCombinedOverloadCallback(int index, bool shouldTurnOff, double signalValuedB, double peakValuedB, bool combinedOverload);
		public delegate void MeterDisplayDoubleOverloadCallback(int index, bool shouldTurnOff, double signalValuedB, double peakValuedB, bool overload, bool overloadInfiniteHold);

		public RawMeterDriver(MeterDisplayCombinedOverloadCallback callback, int index = 0)
			: this(index)
		{
			// If the callback is null, both fields stay null, and every SendLevel and TurnOff call
			// then does nothing.
			PriroraAssert.Assert(callback != null, $"{nameof(RawMeterDriver)} requires a non null callback");
			m_updateCombinedOverloadCallback = callback;
		}

		public RawMeterDriver(MeterDisplayDoubleOverloadCallback callback, int index = 0)
			: this(index)
		{
			PriroraAssert.Assert(callback != null, $"{nameof(RawMeterDriver)} requires a non null callback");
			m_updateDoubleOverloadCallback = callback;
		}

		private RawMeterDriver(int index)
		{
			m_index = index;
		}

		public override void DisplayTestModeFraction(double fractionLit)
		{
			// Default do nothing
		}

		public override void SendLevel(double level)
		{
			// The single-level call uses the combined-overload path with peak 0 and no overload,
			// and falls back to the double-overload path when the driver was built with that callback.
			if (!SendLevel(level, 0.0, false))
			{
				SendLevel(level, 0.0, false, false);
			}
		}

		protected override bool SendLevel(double level, double peakLevel, bool overload)
		{
			if (m_updateCombinedOverloadCallback != null)
			{
				// Level updates always pass shouldTurnOff as false; only TurnOff passes true.
				m_updateCombinedOverloadCallback(m_index, false, level, peakLevel, overload);
				return true;
			}
			return false;
		}

		protected override bool SendLevel(double level, double peakLevel, bool overloadCurrent, bool overloadInfiniteHold)
		{
			if (m_updateDoubleOverloadCallback != null)
			{
				m_updateDoubleOverloadCallback(m_index, false, level, peakLevel, overloadCurrent, overloadInfiniteHold);
				return true;
			}
			return false;
		}

		public override void TurnOff()
		{
			// Tell consumer to turn off using signalValue and peakValue of NoValue
			m_updateCombinedOverloadCallback?.Invoke(m_index, true, 0, 0, false);
			// Both calls are null-conditional, so only the callback set at construction fires,
			// with shouldTurnOff true and every level and flag zeroed.
			m_updateDoubleOverloadCallback?.Invoke(m_index, true, 0, 0, false, false);
		}

		private readonly MeterDisplayCombinedOverloadCallback m_updateCombinedOverloadCallback;
		private readonly MeterDisplayDoubleOverloadCallback m_updateDoubleOverloadCallback;
		/// <summary>
		/// Passed unchanged as the first argument of every callback.
		/// </summary>
		private readonly int m_index;
	}
}
