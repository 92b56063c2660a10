using System.Threading;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;


namespace PRIRORA.SettingsFileStorage
{
	/// <summary>
	/// One pending storage request for a named client registry; the waiting client blocks on
	/// CompletionNotifier and then reads ErrorStr and ResultPathInfoStr.
	/// </summary>
	public class ClientRegistryOperation
	{
		internal ClientRegistryOperation( string clientRegistryName, FileOperation operation, string path )
		{
			ErrorStr = null;
			RegistryName = clientRegistryName;
			Operation = operation;
			Path = path;
			ResultPathInfoStr = string.Empty;
			// Resolving here means an unmapped operation throws in the constructor, so no request
			// object exists without an action.
			OperationAction = FileOperationToActionLookup.GetActionForFileOperation( operation );
			// Starts unsignalled so the waiting client blocks until the executing side sets it;
			// auto-reset releases one waiter.
			CompletionNotifier = new AutoResetEvent( false );
		}


		public string RegistryName { get; }
		public FileOperation Operation { get; }
		public string Path { get; }
		public AutoResetEvent CompletionNotifier { get; }

		public string ResultPathInfoStr { get; internal set; }
		public string ErrorStr { get; internal set; }


		// It's not possible to be informed of exceptions across a thread boundary.
		// Instead, the executing application sets this error message if it
		// encounters an error. The client should check this error message after
		// the operation completes
		public bool FinishedWithError()
		{
			return !string.IsNullOrEmpty( ErrorStr );
		}


		internal StorageOperationAction OperationAction { get; private set; }
	}
}
