using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
	/// <summary>
	/// A request to run a file operation on the named storage; a null path means the storage's own
	/// file.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class FileOperationRequest
	{
		public FileOperationRequest()
		{
		}

		public FileOperationRequest(string registryName, FileOperation operation, string path = null)
		{
			RegistryName = registryName;
			Operation = operation;
			Path = path;
		}

		[DataMember]
		[ProtoMember(1)]
		public string RegistryName { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public FileOperation Operation { get; private set; }

		[DataMember]
		[ProtoMember(3)]
		public string Path { get; private set; }

		public override string ToString() => $"{Operation} {RegistryName} {Path}";
	}
}
