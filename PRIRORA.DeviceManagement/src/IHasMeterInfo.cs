/*
 * Describes level meters by their dB segment thresholds and groups them for test mode.
 * MeterControlInfo reduces one meter, or several merged meters, to a name and a segment count, and
 * TestModeMeterCollection adds those counts up. Every collection constructor ends in the array
 * constructor, which copies the array, so later edits to the caller's array do not reach the
 * collection.
 */
using System.Linq;
using System.Collections.Generic;

namespace PRIRORA.DeviceManagement
{
	public class MeterInfo : IHasMeterRangeInfo
	{
		public string Name { get; set; }
		public double[] Segments { get; set; }	// dB

		public int SegmentCount => Segments.Length;
		/// <summary>
		/// First and Last throw on an empty Segments array, and they are only the minimum and
		/// maximum if Segments is ordered from low to high.
		/// </summary>
		public double MinMeterdB => Segments.First();
		public double MaxMeterdB => Segments.Last();
		/// <summary>
		/// For example, Segments {-40, -20, 0} give a minimum of -40, a maximum of 0 and an initial
		/// value of -41.
		/// </summary>
		public double InitialMeterdB => MinMeterdB - 1;
	}

	public class TestModeMeterCollection
	{
		public class MeterControlInfo
		{
			public MeterControlInfo(string name, int numSegments)
			{
				Name = name;
				NumSegments = numSegments;
			}
			public MeterControlInfo(MeterInfo meterInfo)
				: this(meterInfo.Name, meterInfo.SegmentCount) { }
			public MeterControlInfo(string name, params MeterInfo[] meterInfos)
				: this(name, meterInfos.Sum(curMeterInfo => curMeterInfo.SegmentCount)) { }

			public string Name { get; }
			public int NumSegments { get; }
		}

		public TestModeMeterCollection()
			: this(new MeterControlInfo[0]) { }
		public TestModeMeterCollection(MeterInfo meterInfo)
			: this(new MeterControlInfo(meterInfo)) { }
		public TestModeMeterCollection(TestModeMeterCollection.MeterControlInfo meterControlInfo)
			: this(new MeterControlInfo[] { meterControlInfo }) { }
		public TestModeMeterCollection(params MeterInfo[] meterInfos)
			: this(meterInfos.Select(curMeterInfo => new MeterControlInfo(curMeterInfo)).ToArray()) { }
		public TestModeMeterCollection(params MeterControlInfo[] meterControlInfos)
		{
			MeterControlInfos = meterControlInfos.ToArray();
		}

		public int TotalSegments => MeterControlInfos.Sum(curMeterControlInfo => curMeterControlInfo.NumSegments);
		public IReadOnlyList<MeterControlInfo> MeterControlInfos { get; }
	}
}
