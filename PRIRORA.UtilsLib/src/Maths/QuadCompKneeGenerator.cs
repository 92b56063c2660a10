/*
 * Evaluates a quadratic whose slope runs from 1 at T - W/2 to S at T + W/2, a soft knee of width W
 * centred on T.
 */
using System;

namespace PRIRORA.UtilsLib.Maths
{
	public class QuadCompKneeGenerator
	{
		public QuadCompKneeGenerator(double S, double T, double W)
		{
			m_S = S;
			m_T = T;
			m_W = W;
		}

		public double GetQuadCompKneeValue(double x)
		{
			return x + (m_S - 1) * Math.Pow(x - m_T + m_W / 2.0, 2) / (2.0 * m_W);
		}

		private readonly double m_S;
		private readonly double m_T;
		private readonly double m_W;
	}
}
