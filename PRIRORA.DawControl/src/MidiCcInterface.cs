/*
 * Sets up a MIDI CC-only control interface. It creates a MidiCcProtocolHandler and leaves the DAW
 * protocol handler and connection manager null.
 */
using System;

namespace PRIRORA.DawControl
{
	public class MidiCcInterface : IDawControlInterface, IDisposable
	{
	    public DawProtocolHandler DawProtocolHandler { get; }
	    public DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; }
	    public MidiCcProtocolHandler MidiCcProtocolHandler { get; }
        public MidiCcInterface()
		{
		    DawProtocolHandler = null;
			DawControlProtocolConnectionManager = null;
			MidiCcProtocolHandler = new MidiCcProtocolHandler();
		}
		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The as-casts with null-conditional calls make disposal do nothing for members that are
		/// null or not IDisposable.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
			    (DawControlProtocolConnectionManager as IDisposable)?.Dispose();
			    (DawProtocolHandler as IDisposable)?.Dispose();
			}
		}
		#endregion
	}
}
