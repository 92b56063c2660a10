/*
 * Carries a finished registry file operation to event handlers: the requested registry name,
 * operation and path, plus the resulting path info and any error message.
 */
using System;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;


namespace PRIRORA.SettingsFileStorage
{
	public class ClientRegistryOperationResultEventArgs : EventArgs
	{
		public ClientRegistryOperationResultEventArgs(
			string registryName,
			FileOperation operation,
			string path,
			string pathInfo,
			string errorMsg )
		{
			RegistryName = registryName;
			Operation = operation;
			Path = path;
			ResultPathInfo = pathInfo;
			ErrorMessage = errorMsg;
		}


		public string RegistryName { get; }
		public FileOperation Operation { get; }
		public string Path { get; }

		public string ResultPathInfo { get; }
		public string ErrorMessage { get; }


		/// <summary>
		/// A null or empty message counts as success.
		/// </summary>
		public bool CompletedOk => string.IsNullOrEmpty( ErrorMessage );
	}
}
