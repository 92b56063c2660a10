/*
 * Three policies decide whether the next event should be suppressed, and each is cleared by
 * ResetState. They are a log-spaced list of counts that pass, a fixed count cap, and a heat level
 * that rises with each event and cools over time.
 */
using System;

namespace PRIRORA.UtilsLib
{
	public class ExpBackoffThrottler : IThrottles
	{
		public static bool ShouldThrottle(int count)
		{
			// Lets through counts 1 to 9, then every 10th below 100, every 100th below 1000 and
			// every 1000th after that. For example, 25 is throttled and 30 passes.
			return !((count < 10) || (count < 100 && count % 10 == 0) || (count < 1000 && count % 100 == 0) || count % 1000 == 0);
		}

		public bool ShouldThrottle()
		{
			// The count is incremented first, so the first call tests 1.
			return ShouldThrottle(++m_count);
		}

		public void ResetState()
		{
			m_count = 0;
		}

		private int m_count;
	}

	public class MaxCountThrottler : IThrottles
	{
		public MaxCountThrottler(int maxCount) => m_maxCount = maxCount;

		public bool ShouldThrottle()
		{
			// With maxCount 3, calls 1 to 3 pass and the 4th onward are throttled until
			// ResetState.
			return ++m_count > m_maxCount;
		}

		public void ResetState()
		{
			m_count = 0;
		}

		private readonly int m_maxCount;
		private          int m_count;
	}

	public class HotThrottler : IThrottles
	{
		public HotThrottler(double heatUpAmount, uint coolDownDelayMs, double coolDownRate)
		{
			m_heatUpAmount  = heatUpAmount;
			m_coolDownDelayMs = coolDownDelayMs;
			m_coolDownRate  = coolDownRate;
		}

		public bool ShouldThrottle()
		{
			var tickCount64  = EnvironmentEx.TickCount64;
			var delta        = tickCount64 - m_prevTickCount;
			m_prevTickCount = tickCount64;

			// Cooling starts only after coolDownDelayMs of quiet. For example, a rate of 0.5 and a
			// gap 2000 ms past the delay lower the heat by 1.
			if (delta > m_coolDownDelayMs)
			{
				var applicableDelta = delta - m_coolDownDelayMs;
				m_temp = Math.Max(m_temp - applicableDelta * 0.001 * m_coolDownRate, 0);
			}

			// The check uses the heat from before this event adds to it, so throttling begins on
			// the event after the heat reaches 1.
			var result = m_temp.ApproximatelyEquals(1);

			// Heat is capped at 1, so a long burst needs no extra cooling beyond that level.
			m_temp = Math.Min(m_temp + m_heatUpAmount, 1);

			return result;
		}

		public void ResetState()
		{
			m_prevTickCount = 0;
			m_temp          = 0;
		}

		private readonly double m_heatUpAmount;
		private readonly ulong  m_coolDownDelayMs;
		private readonly double m_coolDownRate;

		private ulong m_prevTickCount;
		private double m_temp;
	}
}
