/*
 * Declares two serializable exception types that add no members of their own; each has the usual
 * parameterless, message, and message-plus-inner-exception constructors plus a serialization
 * constructor, all passing straight to Exception.
 */
using System;
using System.Runtime.Serialization;


namespace PRIRORA.TalbeVik.RobustFile
{
	[Serializable]
	public class FileCorruptException : Exception
	{
		public FileCorruptException()
		{
		}

		public FileCorruptException(string message) : base(message)
		{
		}

		public FileCorruptException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor used when the exception is rebuilt from serialized data; it is
		/// protected, so it is reachable only from serialization and subclasses.
		/// </summary>
		protected FileCorruptException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
		{
		}
	}

	[Serializable]
	public class DataInvalidException : Exception
	{
		public DataInvalidException()
		{
		}

		public DataInvalidException(string message) : base(message)
		{
		}

		public DataInvalidException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected DataInvalidException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
		{
		}
	}
}
