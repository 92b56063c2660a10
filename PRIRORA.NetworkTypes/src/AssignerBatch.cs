/*
 * Defines the messages exchanged about assigner proxies: AssignerArgs carries an input sequence
 * number and surface id, and AssignerBatchSend wraps a list of AssignerBatchElem records for
 * transport. Every type is marked for both DataContract and protobuf-net serialization. The base
 * element's ProtoInclude and KnownType attributes let either serializer rebuild the concrete
 * subclass of each list entry. Elements cover creating and expiring proxy controls, input and
 * display values, prepare info, assignments, added functions and expired handles.
 * SendProxyInputBatchElem instances are recycled through a shared static memory pool instead of
 * being allocated for each message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[ProtoContract]
	public class AssignerArgs : EventArgs, ICloneable
	{
		/// <summary>
		/// Works out to 2147483547, 100 below int.MaxValue; nothing in these types reads it.
		/// </summary>
		public const int SequenceNoStart = int.MaxValue - 100;
		/// <summary>
		/// Default held by m_sequenceNo, so a fresh AssignerArgs reports -1 until a number is
		/// assigned.
		/// </summary>
		public const int NoSequenceNo = -1;
		/// <summary>
		/// Marker value that sets programmatic changes apart from numbered input; it is also
		/// negative, so it cannot clash with -1.
		/// </summary>
		public const int ProgrammaticInputSequenceNo = -2;

		[DataMember]
		[ProtoMember(1)]
		public int SequenceNo
		{
			get => m_sequenceNo;
			set => m_sequenceNo = value;
		}

		/// <summary>
		/// Gets or sets the source of the input that caused this value change.
		/// </summary>
		public short SurfaceId
		{
			get => m_surfaceId;
			set => m_surfaceId = value;
		}

		/// <summary>
		/// Overwrites any real sequence number with -2, which makes IsProgrammaticInput true from
		/// then on.
		/// </summary>
		public void MarkAsProgrammaticInput()
		{
			SequenceNo = ProgrammaticInputSequenceNo;
		}

		public bool IsProgrammaticInput => SequenceNo == ProgrammaticInputSequenceNo;

		public override string ToString()
		{
			var builder = new System.Text.StringBuilder(base.ToString());
			builder.Append(" ");
			// Formats the stored short through the SurfaceId type rather than as a raw number.
			builder.Append(((SurfaceId)SurfaceId).ToString());
			builder.Append(" SequenceNo:");
			// Invariant culture keeps the number's text the same on every locale.
			builder.Append(SequenceNo.ToString(CultureInfo.InvariantCulture));

			return builder.ToString();
		}

		/// <summary>
		/// MemberwiseClone copies the runtime type, so a subclass is cloned as that subclass with
		/// all its fields, but only shallowly: referenced objects are shared.
		/// </summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		private int m_sequenceNo = NoSequenceNo;
		private short m_surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId;
	}


	[DataContract]
	[ProtoContract]
	public class AssignerBatchSend
	{
		/// <summary>
		/// The private field is the serialized member; Batch exposes this same list reference, so
		/// edits through Batch change what is sent.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		private List<AssignerBatchElem> m_batch;

		public List<AssignerBatchElem> Batch => m_batch;

		/// <summary>
		/// Stores the caller's list as given, without copying it.
		/// </summary>
		public AssignerBatchSend(List<AssignerBatchElem> batch)
		{
			m_batch = batch;
		}

		// Needed for deserialization.
		public AssignerBatchSend()
		{
		}
	}

	/// <summary>
	/// To add an element type, add both a KnownType and a ProtoInclude entry. Keep the existing
	/// ProtoInclude tags 100-107 unchanged, because protobuf-net writes these numbers to identify
	/// the subclass on the wire.
	/// </summary>
	[KnownType(typeof(CreateProxyControlBatchElem))]
	[KnownType(typeof(EpireProxyControlBatchElem))]
	[KnownType(typeof(SendProxyInputBatchElem))]
	[KnownType(typeof(ReturnProxyDisplayBatchElem))]
	[KnownType(typeof(MakeAssignmentBatchElem))]
	[KnownType(typeof(ReturnNewFunctionAddedElem))]
	[KnownType(typeof(ReturnProxyPrepareAndControlInfoBatchElem))]
	[KnownType(typeof(ReturnExpiredFunctionHandleBatchElem))]
	[DataContract]
	[ProtoInclude(100, typeof(CreateProxyControlBatchElem))]
	[ProtoInclude(101, typeof(EpireProxyControlBatchElem))]
	[ProtoInclude(102, typeof(SendProxyInputBatchElem))]
	[ProtoInclude(103, typeof(ReturnProxyDisplayBatchElem))]
	[ProtoInclude(104, typeof(MakeAssignmentBatchElem))]
	[ProtoInclude(105, typeof(ReturnNewFunctionAddedElem))]
	[ProtoInclude(106, typeof(ReturnProxyPrepareAndControlInfoBatchElem))]
	[ProtoInclude(107, typeof(ReturnExpiredFunctionHandleBatchElem))]
	[ProtoContract]
	public class AssignerBatchElem
	{
		/// <summary>
		/// protobuf-net numbers each subclass's members in its own scope, so this tag 1 does not
		/// clash with tag 1 in the subclasses.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public long AddTime
		{
			get; set;
		}

		public override string ToString() => base.ToString() + " AddTime:" + AddTime.ToString();
	}

	[DataContract]
	[ProtoContract]
	public class CreateProxyControlBatchElem : AssignerBatchElem
	{
		[DataMember]
		[ProtoMember(1)]
		public int FunctionHandle
		{
			get; set;
		}

		[DataMember]
		[ProtoMember(2)]
		public FunctionId FunctionId
		{
			get; set;
		}

		public CreateProxyControlBatchElem(int functionHandle, FunctionId functionId)
		{
			FunctionHandle = functionHandle;
			FunctionId = functionId;
		}

		// Needed for deserialization.
		public CreateProxyControlBatchElem()
		{
		}

		/// <summary>
		/// The null-conditional makes a missing FunctionId print as empty brackets instead of
		/// throwing.
		/// </summary>
		public override string ToString() => base.ToString() + " FunctionHandle:" + FunctionHandle.ToString() + " FunctionId:[" + FunctionId?.ToString() + "]";
	}

	[DataContract]
	[ProtoContract]
	public class EpireProxyControlBatchElem : AssignerBatchElem
	{
		[DataMember]
		[ProtoMember(1)]
		public int ControlHandle
		{
			get; set;
		}

		[DataMember]
		[ProtoMember(2)]
		public int FunctionHandle
		{
			get; set;
		}

		[DataMember]
		[ProtoMember(3)]
		public FunctionId FunctionId
		{
			get; set;
		}

		public EpireProxyControlBatchElem(int controlHandle, int functionHandle, FunctionId functionId)
		{
			ControlHandle = controlHandle;
			FunctionHandle = functionHandle;
			FunctionId = functionId;
		}

		// Needed for deserialization.
		public EpireProxyControlBatchElem()
		{
		}

		public override string ToString() => base.ToString() + "ControlHandle:" + ControlHandle.ToString() + " FunctionHandle:" + FunctionHandle.ToString() + " FunctionId:[" + FunctionId?.ToString() + "]";
	}

	[DataContract]
	[ProtoContract]
	public class SendProxyInputBatchElem : AssignerBatchElem, IMemoryPoolable
	{
		/// <summary>
		/// One pool shared by the whole process; Free gives an instance back to it.
		/// </summary>
		public static MemoryPool<SendProxyInputBatchElem> MemoryPool => s_memoryPool;

		/// <summary>
		/// Clears the handle, value and time so a recycled instance does not carry an earlier
		/// message's data.
		/// </summary>
		public void Reset()
		{
			ControlHandle = 0;
			Value = null;
			AddTime = 0;
		}

		public void Free()
		{
			MemoryPool.Free(this);
		}

		// Needed for deserialization.
		public SendProxyInputBatchElem()
		{
		}

		[DataMember]
		[ProtoMember(1)]
		public int ControlHandle
		{
			get; set;
		}

		[DataMember]
		[ProtoMember(2)]
		public ValueEventArgs Value
		{
			get; set;
		}

		[DataMember]
		[ProtoMember(3)]
		public int SequenceNo
		{
			get; set;
		}

		public override string ToString() => base.ToString() + " ControlHandle:" + ControlHandle.ToString() + " InputValue:[" + Value?.ToString() + "] Sequence No." + SequenceNo.ToString();

		private static readonly MemoryPool<SendProxyInputBatchElem> s_memoryPool = new MemoryPool<SendProxyInputBatchElem>(true);
	}

	[DataContract]
	[ProtoContract]
	public class MakeAssignmentBatchElem : AssignerBatchElem
	{
		public MakeAssignmentBatchElem()
		{
		}

		[DataMember]
		[ProtoMember(1)]
		public FunctionId FunctionId
		{
			get; set;
		}

		[DataMember]
		[ProtoMember(2)]
		public AssignerFunctionLocation FunctionLocation
		{
			get; set;
		}

		[DataMember]
		[ProtoMember(3)]
		public ControlId ControlId
		{
			get; set;
		}

		/// <summary>
		/// FunctionLocation needs no null check: the switch patterns in
		/// AssignerFunctionLocationHelper require constants, so the type must be an enum.
		/// </summary>
		public override string ToString() => base.ToString() + " FunctionId:[" + FunctionId?.ToString() + "] FunctionLocation:[" + FunctionLocation.ToString() + "] ControlId:[" + ControlId?.ToString() + "]";
	}

	[DataContract]
	[ProtoContract]
	public class ReturnProxyDisplayBatchElem : AssignerBatchElem
	{
		/// <summary>
		/// Private fields carry the data, so after construction these values change only through
		/// deserialization; the public getters are read-only.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		private int m_functionHandle;

		[DataMember]
		[ProtoMember(2)]
		private ValueEventArgs m_display;

		public int FunctionHandle => m_functionHandle;

		public ValueEventArgs Display => m_display;

		/// <summary>
		/// Not set by the constructor; it stays 0 unless assigned afterwards.
		/// </summary>
		[DataMember]
		[ProtoMember(3)]
		public int SequenceNo
		{
			get; set;
		}

		public ReturnProxyDisplayBatchElem(int functionHandle, ValueEventArgs display)
		{
			m_functionHandle = functionHandle;
			m_display = display;
		}

		// Needed for deserialization.
		public ReturnProxyDisplayBatchElem()
		{
		}

		public override string ToString() => base.ToString() + " FunctionHandle:[" + FunctionHandle.ToString() + "] DisplayValue:[" + Display?.ToString() + "] Sequence No. " + SequenceNo.ToString();
	}

	[DataContract]
	[ProtoContract]
	public class ReturnProxyPrepareAndControlInfoBatchElem : AssignerBatchElem
	{
		[DataMember]
		[ProtoMember(1)]
		private int m_functionHandle;

		[DataMember]
		[ProtoMember(2)]
		private int m_controlHandle;

		[DataMember]
		[ProtoMember(3)]
		private PrepareEventArgs m_prepare;

		public int FunctionHandle => m_functionHandle;

		public int ControlHandle => m_controlHandle;

		public PrepareEventArgs Prepare => m_prepare;

		/// <summary>
		/// Set separately from the constructor and defaults to 0.
		/// </summary>
		[DataMember]
		[ProtoMember(4)]
		public int SequenceNo
		{
			get; set;
		}

		public ReturnProxyPrepareAndControlInfoBatchElem(int functionHandle, int controlHandle, PrepareEventArgs prepare)
		{
			m_functionHandle = functionHandle;
			m_controlHandle = controlHandle;
			m_prepare = prepare;
		}

		// Needed for deserialization.
		public ReturnProxyPrepareAndControlInfoBatchElem()
		{
		}

		public override string ToString() => base.ToString() + " FunctionHandle:" + FunctionHandle.ToString() + " ControlHandle:" + ControlHandle.ToString() + " Prepare:[" + Prepare?.ToString() + "] Sequence No. " + SequenceNo.ToString();
	}

	[DataContract]
	[ProtoContract]
	public class ReturnNewFunctionAddedElem : AssignerBatchElem
	{
		/// <summary>
		/// Only a parameterless constructor exists, so callers set FunctionId through the property.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public FunctionId FunctionId
		{
			get; set;
		}

		// needed for deserialization.
		public ReturnNewFunctionAddedElem()
		{

		}

		public override string ToString() => base.ToString() + " FunctionId:[" + FunctionId?.ToString() + "]";
	}

	[DataContract]
	[ProtoContract]
	public class ReturnExpiredFunctionHandleBatchElem : AssignerBatchElem
	{
		/// <summary>
		/// Both handles are fixed by the constructor or by deserialization; no setters exist.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		private int m_functionHandle;

		[DataMember]
		[ProtoMember(2)]
		private int m_controlHandle;

		public int FunctionHandle => m_functionHandle;

		public int ControlHandle => m_controlHandle;

		public ReturnExpiredFunctionHandleBatchElem(int functionHandle, int controlHandle)
		{
			m_functionHandle = functionHandle;
			m_controlHandle = controlHandle;
		}

		// Needed for deserialization.
		public ReturnExpiredFunctionHandleBatchElem()
		{

		}

		public override string ToString() => base.ToString() + " FunctionHandle:" + FunctionHandle.ToString() + " ControlHandle:" + ControlHandle.ToString();
	}
}
