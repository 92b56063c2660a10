/*
 * Wraps an AssignerRegularity value as EventArgs, and the derived class adds an int Regular beside
 * it. Both classes set readonly fields once in the constructor and expose them through getter-only
 * properties, so the values stay fixed after construction.
 */
using System;

namespace PRIRORA.NetworkTypes
{
	public class AssignerRegularityEventArgs : EventArgs
	{
		private readonly AssignerRegularity m_regularity;
		public AssignerRegularity Regularity { get { return m_regularity; } }

		public AssignerRegularityEventArgs( AssignerRegularity regularity )
		{
			m_regularity = regularity;
		}
	}
	public class AssignerRegularityRegularEventArgs : AssignerRegularityEventArgs
	{
		private readonly int m_regular;
		public int Regular { get { return m_regular; } }

		public AssignerRegularityRegularEventArgs( AssignerRegularity regularity, int regular )
			: base( regularity )
		{
			m_regular = regular;
		}
	}
}
