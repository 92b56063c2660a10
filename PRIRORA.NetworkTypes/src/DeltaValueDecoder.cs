using System;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Turns the relative moves of DeltaValueEventArgs into whole units on a scale of
	/// nominalFullTurnDelta units per turn. A fast move (Speed above |DeltaValue|) is accelerated by
	/// Speed / |DeltaValue|, at most maxAcceleration times. The fraction of a unit left over is kept
	/// for the next move, so slow turns still add up.
	/// </summary>
	public class DeltaValueDecoder
	{
		private readonly int m_nominalFullTurnDelta;
		private readonly int m_maxAcceleration;
		private double m_remainder;

		public DeltaValueDecoder(int nominalFullTurnDelta, int maxAcceleration)
		{
			m_nominalFullTurnDelta = nominalFullTurnDelta;
			m_maxAcceleration = maxAcceleration;
		}

		public int ProcessDeltaValue(DeltaValueEventArgs deltaValueEventArgs)
		{
			var delta = deltaValueEventArgs.DeltaValue;
			if (delta == 0 || deltaValueEventArgs.FullTurnDelta == 0)
			{
				return 0;
			}

			var acceleration = Math.Clamp((double)deltaValueEventArgs.Speed / Math.Abs(delta), 1, Math.Max(1, m_maxAcceleration));
			var exact = m_remainder + delta * acceleration * m_nominalFullTurnDelta / deltaValueEventArgs.FullTurnDelta;
			var units = (int)Math.Truncate(exact);
			m_remainder = exact - units;
			return units;
		}
	}
}
