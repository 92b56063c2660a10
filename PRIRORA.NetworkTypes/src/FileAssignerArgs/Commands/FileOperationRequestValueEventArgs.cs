/*
 * Wraps a FileOperationRequest as a value, with the surface id handed to the base.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
	/// <summary>
	/// A file-operation request sent as input to a function.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class FileOperationRequestValueEventArgs : ValueEventArgs
	{
		public FileOperationRequestValueEventArgs()
		{
		}

		public FileOperationRequestValueEventArgs(FileOperationRequest request, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// The request is stored by reference, not copied. A null request stays null, and
			// ToString then prints nothing after "Request:".
			Request = request;
		}

		[DataMember]
		[ProtoMember(1)]
		public FileOperationRequest Request { get; private set; }

		public override string ToString() => base.ToString() + " Request:" + Request;
	}
}
