/*
 * Groups the per-function memento storage instances that share one file id and category, applies
 * loaded values to them by function signature, and gathers their current values for saving.
 * Instances add themselves through RegisterMementoFileStorageGenericStorage. The signature lookup
 * is built once, on the first load, from the instances registered by then. Loaded entries with an
 * unknown signature, or claimed by a registered migration scheme for the memento version, go
 * through the migration manager, and any left over are logged as orphans. One lock guards the
 * instance list, the lookup and change notification, and each reported value change is passed on
 * as the ValueChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using FunctionId = PRIRORA.NetworkTypes.FunctionId;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// This assumes one-to-one relationship with functions. meaning each file stream has unique functions
	/// </summary>
	public class MementoFileStorage
	{
		#region Private Members

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
			"MementoFileStorage", System.Diagnostics.SourceLevels.Information);

		/// <summary>
		/// Registration order is kept, and it sets the iteration order for saving, clearing and
		/// display.
		/// </summary>
		private readonly List<MementoFileStorageGenericStorage> m_registeredStorageInstances = new List<MementoFileStorageGenericStorage>();
		/// <summary>
		/// Keyed by each function id's SignatureString and filled only by
		/// BuildStorageInstancesDictionary.
		/// </summary>
		private readonly Dictionary<string, MementoFileStorageGenericStorage> m_signaturesToStorageLookup = new Dictionary<string, MementoFileStorageGenericStorage>();
		private readonly object m_lock = new object();
		private readonly ObsoleteDataMigrationManager m_dataMigrationManager = new ObsoleteDataMigrationManager();
		private FileStorageFileId m_fileId;
		private FileStorageCategory m_category;

		#endregion

		#region Events

		public event EventHandler ValueChanged;

		#endregion Events

		#region Constructor/Destructor
		public MementoFileStorage(FileStorageFileId fileId, FileStorageCategory category)
		{
			m_fileId = fileId;
			m_category = category;
		}

		#endregion Constructor/Destructor

		#region MFS Public Methods

		private string DebugStr => $"{m_fileId}.{m_category}";

		public void RegisterMementoFileStorageGenericStorage(MementoFileStorageGenericStorage storage)
		{
			lock (m_lock)
			{
				m_registeredStorageInstances.Add(storage);
			}
		}

		public void RegisterMigrationScheme(MigrationScheme migrationScheme)
		{
			m_dataMigrationManager.RegisterMigrationScheme(migrationScheme);
		}

		/// <summary>
		/// Expects an empty lookup and is called under m_lock. A duplicate signature trips the
		/// assert, and Dictionary.Add would also throw on it.
		/// </summary>
		private void BuildStorageInstancesDictionary()
		{
			PriroraAssert.Assert(m_signaturesToStorageLookup.Count == 0);

			foreach (var storageInstance in m_registeredStorageInstances)
			{
				string signatureString = storageInstance.GenericFunction.GenericAssignerFunction.Id.SignatureString();
				PriroraAssert.Assert(!m_signaturesToStorageLookup.ContainsKey(signatureString), DebugStr + " Duplicate function signatures found! ("+signatureString+")");
				m_signaturesToStorageLookup.Add(signatureString, storageInstance);
			}
		}

		/// <summary>
		/// Called by an instance when its function is assigned. The event is raised while m_lock is
		/// held, so handlers run inside the lock.
		/// </summary>
		public void StorageInstanceValueChanged(MementoFileStorageGenericStorage storageInstance)
		{
			lock (m_lock)
			{
				if (s_trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
						$"{DebugStr} StorageInstanceValueChanged for {storageInstance.FunctionSignature}");
				}
				OnValueChanged(storageInstance);
			}
		}

		/// <summary>
		/// True when any instance's function value differs from the value it last loaded, was
		/// cleared to, or handed out for saving.
		/// </summary>
		public bool ValuesChanged
		{
			get
			{
				lock (m_lock)
				{
					return m_registeredStorageInstances.Any(i => i.FunctionValueChanged);
				}
			}
		}

		// signaturesAndValues is all of the saved values
		public void ApplyLoadDataFromMemento(Dictionary<string, ValueEventArgs> signaturesAndValues, int mementoVersion, int currentFileVersion)
		{
			lock (m_lock)
			{
				// The lookup stays empty until the first load builds it.
				if (m_signaturesToStorageLookup.Count == 0)
				{
					BuildStorageInstancesDictionary();
				}

				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"{DebugStr} ApplyLoadDataFromMemento Memento func count {signaturesAndValues.Count}, registered func count {m_registeredStorageInstances.Count}.");

				// Holds entries that could not be applied directly: unknown signatures, and those
				// a migration scheme claims for this memento version.
				var orphanSignaturesAndValues = new Dictionary<string, ValueEventArgs>();
				var applied = new List<string>();

				// Apply
				foreach (var keyval in signaturesAndValues)
				{
					MementoFileStorageGenericStorage reg;
					if (m_signaturesToStorageLookup.TryGetValue(keyval.Key, out reg))
					{
						// A value claimed by a scheme is not applied as saved, even though its
						// function is registered.
						if (m_dataMigrationManager.MigrationRequired(keyval.Key, mementoVersion))
						{
							orphanSignaturesAndValues.Add(keyval.Key, keyval.Value);
						}
						else
						{
							reg.ApplyLoadedMementoValue(keyval.Value);
							applied.Add(keyval.Key);
						}
					}
					else
					{
						orphanSignaturesAndValues.Add(keyval.Key, keyval.Value);
					}
				}

				// Migration targets are all registered signatures not yet applied. Example: the
				// memento holds A, B and X, and A is applied directly. A scheme claims B and X is
				// unknown, so the targets are every signature except A. If migration yields a
				// value for Y, applied holds 2 of 3 and the warning reports 1 of 3.
				if (orphanSignaturesAndValues .Count > 0)
				{
					// Patch
					var migratedVals = m_dataMigrationManager.GetMigratedMementoData(
						orphanSignaturesAndValues,
						m_signaturesToStorageLookup.Keys.Except(applied).ToList(),
						mementoVersion, currentFileVersion);

					if (migratedVals != null)
					{
						// Apply the migrated values
						foreach (var sigAndVal in migratedVals)
						{
							// Migrated signatures with no registered instance are dropped.
							if (m_signaturesToStorageLookup.TryGetValue(sigAndVal.Key, out var reg))
							{
								reg.ApplyLoadedMementoValue(sigAndVal.Value);
								applied.Add(sigAndVal.Key);
							}
						}
					}

					// This compares the count of applied signatures, including migrated targets,
					// with the count of incoming entries. It yields a number, not a list of the
					// specific orphans.
					if (applied.Count < signaturesAndValues.Count)
					{
						int trulyOrphanDataCount = signaturesAndValues.Count - applied.Count;
						s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, string.Format(
							"{0} ApplyLoadDataFromMemento Can't find functions for {1}/{2} of the incoming load memento values when applying data to {3} functions.",
							DebugStr, trulyOrphanDataCount, signaturesAndValues.Count, m_signaturesToStorageLookup.Count));
					}
				}

				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"{DebugStr} ApplyLoadDataFromMemento finished.");
			}
		}
		#endregion

		/// <summary>
		/// Resets every instance, clear-only ones included, to its function's init value and
		/// records that as its stored value.
		/// </summary>
		public void ClearData()
		{
			lock (m_lock)
			{
				foreach (var storageInstance in m_registeredStorageInstances)
				{
					storageInstance.ClearFunctionValue();
				}
			}
		}


		/// <summary>
		/// Each returned value is recorded as last applied, so ValuesChanged is false right after
		/// gathering. Clear-only instances are left out, and a repeated signature would make Add
		/// throw.
		/// </summary>
		public Dictionary<string, ValueEventArgs> GetValuesForMemento()
		{
			lock (m_lock)
			{
				var rv = new Dictionary<string, ValueEventArgs>();
				foreach (var storageInstance in m_registeredStorageInstances)
				{
					if (!storageInstance.IsClearOnly)
					{
						var valueForMemento = storageInstance.GetValueForMemento();
						storageInstance.SetLastStorageAppliedValue(valueForMemento);
						rv.Add(storageInstance.FunctionSignature, valueForMemento);
					}
				}
				return rv;
			}
		}

		private void OnValueChanged(object sender)
		{
			ValueChanged?.Invoke(sender, EventArgs.Empty);
		}

		/// <summary>
		/// Prints the summary line, then each instance whose value differs from its stored one.
		/// </summary>
		public void Show(string preamble)
		{
			Console.WriteLine(preamble + ToString());
			if (ValuesChanged)
			{
				Console.WriteLine(preamble + "Changed functions:");
				foreach (var storageInstance in m_registeredStorageInstances)
				{
					if (storageInstance.FunctionValueChanged)
					{
						Console.WriteLine(
							$"{preamble}{DebugStr} {storageInstance.GenericFunction.GenericAssignerFunction.Id} {storageInstance}");
					}
				}
			}
		}

		public void ShowAllFunctions(string preamble)
		{
			foreach (var storageInstance in m_registeredStorageInstances)
			{
				Console.WriteLine(
					$"{preamble}{DebugStr} {storageInstance.GenericFunction.GenericAssignerFunction.Id} {storageInstance}");
			}
		}

		/// <summary>
		/// Reports the file id, category and whether any instance has unsaved changes.
		/// </summary>
		public override string ToString()
		{
			return $"{DebugStr}  Changed Data={ValuesChanged}";
		}
	}
}
