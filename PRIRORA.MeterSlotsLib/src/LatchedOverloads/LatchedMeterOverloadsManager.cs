using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads
{
	/// <summary>
	/// A class used internally that manages the state of all latched overloads in the
	/// MeterManangerUI instance that creates it, and the individual Thundermeter tab
	/// views.
	/// </summary>
	public class LatchedMeterOverloadsManager
	{
		private readonly object m_lock = new object();
		private readonly ILatchedMeterOverloadsCache m_overloadCache;
        private readonly IGlobalLatchedOverloadsUpdater m_updater;

		/// <summary>
		/// All overloads that are currently set in all subscribed Thundermeters.
		/// </summary>
		private readonly Dictionary<MeterEntry, ILatchedMeterOverload> m_currentOverloads =
			new Dictionary<MeterEntry, ILatchedMeterOverload>();

		/// <summary>
		/// Initializes a new instance of <see cref="LatchedMeterOverloadsManager"/>.
		/// </summary>
		public LatchedMeterOverloadsManager(ILatchedMeterOverloadsCache overloadCache, IGlobalLatchedOverloadsUpdater updater)
		{
			m_overloadCache = overloadCache;
            m_updater = updater;
            m_overloadCache.OverloadActivated += OnOverloadActivated;
            // The Diags instance registers its commands with the interpreter, and those commands
            // keep it and this manager alive.
            new Diags(this);
		}

		/// <summary>
		/// Records a newly activated overload and updates the global overload state.
		/// </summary>
		void OnOverloadActivated(object sender, LatchedMeterOverloadEventArgs e)
		{
			lock (m_lock)
			{
				// A repeated activation for a meter that is already latched is ignored, so the
				// global state is not pushed again.
				if (!m_currentOverloads.ContainsKey(e.Overload.Entry))
				{
					m_currentOverloads.Add(e.Overload.Entry, e.Overload);
					UpdateGlobalOverloadState();
				}
			}
		}

		/// <summary>
		/// Entries that are not latched are skipped. The global state is pushed even when nothing
		/// was removed.
		/// </summary>
		public void ClearLatchedOverloads(IReadOnlyCollection<MeterEntry> overloadMeterEntries)
		{
			lock (m_lock)
			{
				foreach (var metEntryToReset in overloadMeterEntries)
				{
					if (m_currentOverloads.TryGetValue(metEntryToReset, out var overload))
					{
						overload.ClearOverload();
						m_currentOverloads.Remove(metEntryToReset);
					}
				}

				UpdateGlobalOverloadState();
			}
		}

		/// <summary>
		/// Clears all currently active overloads from all Thundermeter contexts.
		/// </summary>
		public void ClearAllLatchedOverloads()
		{
			lock (m_lock)
			{
				foreach (var overload in m_currentOverloads.Values)
				{
					overload.ClearOverload();
				}

				// Clear runs after the loop, because changing the dictionary while enumerating its
				// values would throw.
				m_currentOverloads.Clear();
				UpdateGlobalOverloadState();
			}
		}

		void UpdateGlobalOverloadState()
		{
			m_updater.UpdateOverloadState(m_currentOverloads.Count > 0);
		}

		void ShowAllOverloads()
		{
			// This runs without taking m_lock, so it can race with an activation on another
			// thread.
			foreach (var overload in m_currentOverloads.Values)
			{
				System.Console.WriteLine($@"{overload.Entry}");
			}
		}

		/// <summary>
		/// Console commands to control `LatchedMeterOverloadsManager`.
		/// </summary>
		private class Diags
		{
			readonly LatchedMeterOverloadsManager m_manager;
			public Diags(LatchedMeterOverloadsManager mgr)
			{
				m_manager = mgr;
				var level = Interp.Instance.FindOrAddLevel("Overloads", "Meter Overload Control");
				level.AddCmd(new Cmd("Reset", "Reset All Overloads", ResetCmd));
				level.AddCmd(new Cmd("Show",  "Show All Overloads", ShowAll));
			}
			void ResetCmd() => m_manager.ClearAllLatchedOverloads();
			void ShowAll()  => m_manager.ShowAllOverloads();
		}
	}
}
