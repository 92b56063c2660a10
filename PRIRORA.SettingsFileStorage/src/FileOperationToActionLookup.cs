/*
 * Maps each FileOperation to a single StorageOperationAction built once in a static dictionary, so
 * every lookup for the same operation returns the same action object; unmapped operations throw.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;


namespace PRIRORA.SettingsFileStorage
{
	static class FileOperationToActionLookup
	{
		// Given an operation, resolve it to an action to carry it out.
		public static StorageOperationAction GetActionForFileOperation( FileOperation operation )
		{
			// Checking first turns an unmapped value into InvalidOperationException rather than
			// the indexer's KeyNotFoundException.
			if( s_theDictionary.ContainsKey( operation ) )
				return s_theDictionary[ operation ];

			throw new InvalidOperationException( "No action for this FileOperation" );
		}


		private static readonly
			Dictionary<FileOperation, StorageOperationAction>
			s_theDictionary =
				new Dictionary<FileOperation, StorageOperationAction>
				{
					{ FileOperation.Load, new LoadAction() },
					{ FileOperation.Save, new SaveAction() },
					{ FileOperation.Autosave, new BackgroundAutoSaveAction() },
					{ FileOperation.Restore, new RestoreAction() },
					{ FileOperation.Clear, new ClearAction() }
				};
	}
}
