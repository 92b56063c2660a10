/*
 * Meter driver that ignores single levels and test-mode fractions. It passes whole value arrays
 * straight to its callback, and TurnOff sends an empty array instead.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.IO.RawMeter
{
	public class RawArrayMeterDriver : TileMeterDriver
	{
		public delegate void MeterDisplayCallback(IReadOnlyList<double> valueArray);

		readonly MeterDisplayCallback m_updateCallback;

		public RawArrayMeterDriver(MeterDisplayCallback callback)
		{
			PriroraAssert.Assert(callback != null, $"{nameof(RawArrayMeterDriver)} requires a non null callback");
			m_updateCallback = callback;
		}

		public override void DisplayTestModeFraction(double fractionLit)
		{
			// Default: do nothing
		}

		public override void SendLevel(double level)
		{
			// Do nothing (currently used by Analog Chart Level Display)
		}

		public override void TurnOff()
		{
			// Set the level/peak back to "NoValue"
			m_updateCallback(Array.Empty<double>());
		}

		public void SendValueArray(IReadOnlyList<double> valueArray)
		{
			// The list is not copied, so the callback receives the caller's own instance.
			m_updateCallback(valueArray);
		}
	}
}
