using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
	public class ShowfileStorageGenericStorage : StorageGenericStorage
	{
		private readonly GenericStorageProjectItem m_storage;
		private readonly bool m_legacyLoadOnly;

		public bool ClearOnly { get; }

		public bool ShowfileClearing { get; private set; }
		
		public ShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType) :
			this(genericFunction, storageType, false, false)
		{
		}

		protected ShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType, bool clearOnly, bool legacyLoadOnly) : base(genericFunction)
		{
			ClearOnly = clearOnly;
			m_legacyLoadOnly = legacyLoadOnly;
			// Storage types must be registered before any function using them is built, otherwise
			// this constructor throws.
			m_storage = GenericStorageProjectItemDictionary.TheItemDictionary.GetProjectItemType(storageType);
			if (m_storage == null)
			{
				throw new InvalidOperationException(
					$"NULL GenericStorageProjectItem for type \"{storageType}\"! This type needs to be registered during init.");
			}

			// Clear-only takes precedence over legacy-load-only when both are set.
			if (ClearOnly)
			{
				m_storage.RegisterClearOnlyShowfileStorageGenericStorage(this);
			}
			else if (legacyLoadOnly)
			{
				m_storage.RegisterLegacyLoadOnlyShowfileStorageGenericStorage(this);
			}
			else
			{
				m_storage.RegisterShowfileStorageGenericStorage(this);
			}
		}

		#region implement base storage methods

		public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
		{
			// Legacy-load-only items accept loaded values but must never receive store events.
			if (m_legacyLoadOnly)
			{
				throw new InvalidOperationException("Calling StoreEvent on a legacy load only item is not allowed.");
			}

			if (!ClearOnly)
			{
				m_storage.SetUnsavedData(GenericFunction, ungroupedVal);
			}
		}

		#endregion

		public void ApplyLoadedShowfileValue(ValueEventArgs loadedValue, bool clearing = false)
		{
			if (!GenericFunction.CurrentUngroupedValue.Equals(loadedValue))
			{
				// Values are shared through SharedCommonValues on a normal load but passed as
				// given when clearing.
				var value = clearing ? loadedValue : SharedCommonValues.ShareCommonValue(loadedValue);
				// This has to set isLoadingfromMem because the normal assignment (like at startup for the first time when no value is specified). 
				// This is too tricky to explain but if you remove the isLoading then this stops working because of some of the rules allowing the
				// SetUngroupedValue to happen.
				Loading = true;
				// Exposed during the assignment so code reacting to it can tell a clear from a
				// load; no try/finally, so a throw leaves both flags set.
				ShowfileClearing = clearing;
				GenericFunction.SetUngroupedValue(value, false, FunctionNewValueOrigin.Unknown);
				ShowfileClearing = false;
				Loading = false;
			}

		}
	}
}
