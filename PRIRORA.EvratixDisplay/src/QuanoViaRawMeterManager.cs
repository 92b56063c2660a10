using PRIRORA.DeviceManagement;
using PRIRORA.UtilsLib;
using PRIRORA.DeviceManagement.IO.Graph;
using static PRIRORA.DeviceManagement.IO.Graph.RawMeterDriver;

namespace PRIRORA.EvratixDisplay
{
	/// <summary>
	/// The IO Port and logical device operation delivers us generic raw meter drivers which calculate meter values for
	/// various meter indices and we must communicate those values to the Evratix hardware ourselves using the
	/// supplied callback. This class constructs an array of raw meter drivers to receive the generic meter
	/// values and keeps the meter information for each of them.
	/// </summary>
	internal class QuanoViaRawMeterManager
	{
		private readonly MeterInfo[] m_meterInfos;
		private readonly RawMeterDriver[] m_meterDrivers;
		private readonly MeterInfo m_initialMeterInfo;

		/// <summary>
		/// Constructs a manager and provides it with the number of drivers discovered in the device stack. Constructs an array of interface delegates
		/// for IO Ports to call when they update meter state and an array of MeterInfos which maintain state about the meter settings.
		/// </summary>
		/// <param name="callback">callback for receiving device stack meter overload responses</param>
		/// <param name="numRawMeterDrivers">device stack</param>
		/// <param name="initialMeterInfo">MeterInfo to use for initialisation</param>
		public QuanoViaRawMeterManager(MeterDisplayCombinedOverloadCallback callback, int numRawMeterDrivers, MeterInfo initialMeterInfo)
		{
			PriroraAssert.Assert(callback != null, "QuanoViaRtaTileMeterManager requires a non null callback");
			PriroraAssert.Assert(numRawMeterDrivers > 0, "QuanoViaRtaTileMeterManager requires valid number of legs");
			PriroraAssert.Assert(initialMeterInfo != null, "QuanoViaRtaTileMeterManager requires a non null initial meter info");
			m_initialMeterInfo = initialMeterInfo;

			// construct an array of meter drivers. We will associate each meter leg with a driver which is then subscribed to combine
			// stack meter value callbacks. There will be an instance for each discovered stack device.
			m_meterInfos = new MeterInfo[numRawMeterDrivers];
			m_meterDrivers = new RawMeterDriver[numRawMeterDrivers];

			for (int i = 0; i < numRawMeterDrivers; ++i)
			{
				// Every slot starts out referring to the same MeterInfo instance.
				m_meterInfos[i] = m_initialMeterInfo;
				m_meterDrivers[i] = new RawMeterDriver(callback, i);
			}
		}

		public MeterInfo[] GetMeterInfos()
		{
			// Returns the internal array itself, so callers see later UpdateMinMax changes and can
			// also change its entries.
			return m_meterInfos;
		}

		internal TileMeterDriver[] GetMeterDrivers()
		{
			// we only know the meter drivers are suitable for use in legs
			TileMeterDriver[] tileMeterDrivers = m_meterDrivers;
			return tileMeterDrivers;
		}

		public void UpdateMinMax(double min, double max)
		{
			// A new MeterInfo is built so that the shared initial instance is left unchanged. The
			// segments become just the two ends of the range.
			var updatedMeterInfo = new MeterInfo
			{
				Name = m_initialMeterInfo.Name,
				Segments = new[] { min, max}
			};

			for (int i = 0; i < m_meterInfos.Length; ++i)
			{
				m_meterInfos[i] = updatedMeterInfo;
			}
		}
	}
}
