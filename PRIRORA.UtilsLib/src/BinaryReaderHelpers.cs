using System.IO;

namespace PRIRORA.UtilsLib
{
	public static class BinaryReaderHelpers
	{
		/// <summary>
		/// Reads two bytes, most significant first (BinaryReader itself reads little-endian).
		/// </summary>
		public static ushort ReadUInt16BigEndian(BinaryReader reader)
		{
			int high = reader.ReadByte();
			return (ushort)((high << 8) | reader.ReadByte());
		}
	}
}
