using System;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// Ties one function to one memento file chosen by file id and category; the shared provider
	/// must be set before any instance is built.
	/// </summary>
	public class MementoFileStorageGenericStorage : StorageGenericStorage
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
			"MementoFileStorageGenericStorage", System.Diagnostics.SourceLevels.Warning);

		private static IMementoFileStorageProvider s_storageProvider;
		private readonly MementoFileStorage m_storage;
		private ValueEventArgs m_lastStorageAppliedValue;


		#region Constructor/Destructor

		/// <summary>
		/// Storage to/from memento files where memento file is decided by regularity
		/// </summary>
		public MementoFileStorageGenericStorage(GenericFunction genericFunction, AssignerRegularity regularity,
			FileStorageCategory category, bool clearOnly = false)
			: this(genericFunction, GenericStorageLib.MementoFileStorageFileIdMap.GetDefaultFileIdForRegularity(regularity), category, clearOnly)
		{
		}

		/// <summary>
		/// Storage to/from memento files where a specific file (fileId) is used.
		/// </summary>
		public MementoFileStorageGenericStorage(GenericFunction genericFunction, FileStorageFileId fileId,
			FileStorageCategory category, bool clearOnly = false)
			: base(genericFunction)
		{
			// Throws if SetMementoFileStorageProvider has not been called yet, since the provider
			// is static and starts null.
			m_storage = s_storageProvider.GetMementoFileStorage(fileId, category);
			m_storage.RegisterMementoFileStorageGenericStorage(this);
			IsClearOnly = clearOnly;
			// Starts with the init value as the baseline, so a function is unchanged until it
			// moves away from its init value.
			m_lastStorageAppliedValue = genericFunction.InitValue;
		}
		#endregion Constructor/Destructor

		#region Public Properties

		public bool IsClearOnly { get; }

		/// <summary>
		/// Compared against the last loaded, saved or cleared value, not against the init value.
		/// </summary>
		public bool FunctionValueChanged => !GenericFunction.CurrentUngroupedValue.Equals(m_lastStorageAppliedValue);

		public string FunctionSignature => GenericFunction.GenericAssignerFunction.Id.SignatureString();

		#endregion

		#region implement base storage methods
		/// <summary>
		/// Gets called when a value is assigned to the function.
		/// </summary>
		public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
		{
			// Clear-only instances never report changes, so they never trigger ValueChanged.
			if (IsClearOnly)
			{
				return;
			}
			m_storage.StorageInstanceValueChanged(this);
		}

		#endregion

		/// <summary>
		/// This assigns the function to a value loaded from a memento file.
		/// </summary>
		public void ApplyLoadedMementoValue(ValueEventArgs loadedValue)
		{
			if (IsClearOnly)
			{
				return;
			}

			try
			{
				// This has to set isLoadingfromMem because the normal assignment (like at startup for the first time when no value is specified). 
				// This is too tricky to explain but if you remove the isLoading then this stops working because of some of the rules allowing the
				// SetUngroupedValue to happen.
				if (!GenericFunction.CurrentUngroupedValue.Equals(loadedValue))
				{
					Loading = true;
					GenericFunction.SetUngroupedValue(loadedValue, false, FunctionNewValueOrigin.Unknown);
				}
				SetLastStorageAppliedValue(loadedValue);
			}
			catch (Exception ex)
			{
				// A failing assignment is only traced; the baseline is then left unchanged, so the
				// function shows as changed.
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"ApplyLoadedMementoValue threw on {GenericFunction.GenericAssignerFunction.Id}: {ex}");
			}
			finally
			{
				// whatever else happens, reset this.
				if (Loading == true)
				{
					Loading = false;
				}
			}

		}

		public void SetLastStorageAppliedValue(ValueEventArgs valueEventArgs)
		{
			m_lastStorageAppliedValue = valueEventArgs;
		}

		public ValueEventArgs GetValueForMemento()
		{
			if (IsClearOnly)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetCurrentSavedValue invalid for this ClearOnly instance {FunctionSignature}");
				return null;
			}
			return GenericFunction.CurrentUngroupedValue;
		}

		/// <summary>
		/// Unlike the load path, this also runs for clear-only instances and applies the init value
		/// even if it already matches.
		/// </summary>
		public void ClearFunctionValue()
		{
			var storeInitValue = GenericFunction.InitValue;
			GenericFunction.SetUngroupedValue(storeInitValue, false, FunctionNewValueOrigin.Unknown);
			SetLastStorageAppliedValue(storeInitValue);
		}

		public static void SetMementoFileStorageProvider(IMementoFileStorageProvider storageProvider)
		{
			// Only one provider per process; a second call trips the assert.
			PriroraAssert.Assert(s_storageProvider == null, "IMementoFileStorageProvider can only be set once.");
			s_storageProvider = storageProvider;
		}

		public override string ToString()
		{
			return $"[{GenericFunction.GenericAssignerFunction.Id}] (CUR={GenericFunction.CurrentUngroupedValue}) (DATA={m_lastStorageAppliedValue})";
		}
	}
}
