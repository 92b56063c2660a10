using System;
using System.IO;
using PRIRORA.TalbeVik;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// A GUID that identifies this user of the product: made on first use and kept in a file in
	/// the per-user data folder, so every later run reads the same one.
	/// </summary>
	public static class ProductUserGuidSystem
	{
		public static Guid ProductUserGuid => s_productUserGuid.Value;

		private static Guid ReadOrCreate()
		{
			var filePath = Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, FileName);
			if (File.Exists(filePath) && Guid.TryParse(File.ReadAllText(filePath).Trim(), out var guid))
			{
				return guid;
			}

			guid = Guid.NewGuid();
			Directory.CreateDirectory(SystemFilePaths.ProductPerUserHiddenDataDir);
			File.WriteAllText(filePath, guid.ToString());
			return guid;
		}

		private const string FileName = "ProductUserGuid.txt";
		private static readonly Lazy<Guid> s_productUserGuid = new Lazy<Guid>(ReadOrCreate);
	}
}
