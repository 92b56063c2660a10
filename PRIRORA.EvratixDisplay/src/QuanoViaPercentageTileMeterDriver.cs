using System;
using PRIRORA.DeviceManagement;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.EvratixDisplay
{
	/// <summary>
	/// Takes level (in dB) ranges from zero and displays it as a percentage on the CYREFEN meters via a class provided
	/// callback rather than by sending messages directly. This enables reusability and testability for the driver logic.
	/// If the user wants a percentage meter that decreases from max to min, they can flip the values sent to the two
	/// levels to the constructor i.e. put the min level sent to hundredPercentLevel and the max level sent to
	/// zeroPercentMeter.
	/// </summary>
	public class QuanoViaPercentageTileMeterDriver : TileMeterDriver, IHasMeterRangeInfo
	{
		/// <summary>
		/// Callback that will be provided the meter value (out of 100). Reverse direction meters are handled in constructor.
		/// </summary>
		public delegate void MeterDisplayCallback(int stripIndex, int leg, byte signalPercentageValue, byte peakPercentageValue);

		private readonly MeterDisplayCallback m_meterDisplayCallback;

		private readonly int m_leg;

		private readonly int m_stripIndex;

		private readonly double m_minMeterLevel;
		private readonly double m_maxMeterLevel;
		private readonly bool m_reversed;

		double IHasMeterRangeInfo.MinMeterdB => m_minMeterLevel;

		double IHasMeterRangeInfo.MaxMeterdB => m_maxMeterLevel;

		double IHasMeterRangeInfo.InitialMeterdB
		{
			get
			{
				return m_reversed ? m_maxMeterLevel : m_minMeterLevel;
			}
		}

		public QuanoViaPercentageTileMeterDriver(double zeroPercentLevel, double hundredPercentLevel, MeterDisplayCallback meterDisplayCallback, int stripIndex, int leg = 0)
		{
			// The two levels must differ, because their difference is the divisor in the
			// percentage calculation.
			PriroraAssert.Assert(zeroPercentLevel != hundredPercentLevel, "QuanoViaPercentageTileMeterDriver: min level mustn't equal max level");
			m_stripIndex = stripIndex;
			m_leg = leg;

			// The levels are stored with min below max, and the reversal is remembered and applied
			// after scaling.
			m_reversed = hundredPercentLevel < zeroPercentLevel;
			m_minMeterLevel = m_reversed ? hundredPercentLevel : zeroPercentLevel;
			m_maxMeterLevel = m_reversed ? zeroPercentLevel : hundredPercentLevel;

			m_meterDisplayCallback = meterDisplayCallback;
		}

		private byte LevelToPercentageMeterVal(double meterLevel)
		{
			// For example, with a min of -60 and a max of 0, a level of -15 gives 75%. A reversed
			// meter then shows 25%.
			double percentage = 100.0 * (meterLevel - m_minMeterLevel) / (m_maxMeterLevel - m_minMeterLevel);
			if (m_reversed)
			{
				percentage = 100 - percentage;

			}

			// The value is clamped to 0 to 100 before the byte conversion, so out-of-range levels
			// never throw here.
			return Convert.ToByte(RangeLimitHelper.RangeLimit(percentage, 0, 100));
		}

		private void ApplyLevelToMeter(byte levelPercentage, byte peakPercentage)
		{
			m_meterDisplayCallback(m_stripIndex, m_leg, levelPercentage, peakPercentage);
		}

		public override void TurnOff()
		{
			ApplyLevelToMeter(0, 0);
		}

		public override void SendLevel(double level)
		{
			ApplyLevelToMeter(LevelToPercentageMeterVal(level), 0);
		}

		/// <summary>
		/// Returns true after passing both the level and peak percentages to the callback.
		/// </summary>
		protected override bool SendLevel(double level, double peakLevel, bool overload)
		{
			ApplyLevelToMeter(LevelToPercentageMeterVal(level), LevelToPercentageMeterVal(peakLevel));
			return true;
		}

		public override void DisplayTestModeFraction(double fractionLit)
		{
			// No clamping is applied here, so a fraction outside 0 to 1.0 makes Convert.ToByte
			// throw. The conversion rounds the value rather than truncating it.
			ApplyLevelToMeter(Convert.ToByte(100 * fractionLit), 0);
		}
	}
}
