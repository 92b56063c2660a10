using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using JetBrains.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.EvratixDisplay
{
	/// <summary>
	/// A class to obtain the bytes of pixel data from an image. From these bytes we make its checksum which is used
	/// for comparison in the image cache.
	/// </summary>
	public class CyrefenImage
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CyrefenImage");

		private readonly byte[] m_pixelData;

		public uint Width { get; }
		public uint Height { get; }

		public string PixelChecksum { get; }

	    public byte[] GetPixelData()
	    {
	        return m_pixelData.ToArray();
	    }

		public uint PixelDataLength => (uint)m_pixelData.Length;

	    // static is per type. There's one hashProvider for all instances of CyrefenImage, constructed once
	    private static readonly SHA256CryptoServiceProvider hashProvider = new SHA256CryptoServiceProvider();
		private CyrefenImage(uint width, uint height, [NotNull] byte[] pixelData)
		{
			Width = width;
			Height = height;
			m_pixelData = pixelData;
			// The checksum covers only the pixel bytes, so images with the same pixels but
			// different dimensions hash alike.
			PixelChecksum = Convert.ToBase64String(hashProvider.ComputeHash(pixelData));

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Created {this}");
		}
		/// <summary>
		/// Produces an CyrefenImage from the supplied file. Presently only 565 format bitmaps are supported.
		/// </summary>
		/// <param name="filename">Name of the image file, relative to the current directory</param>
		/// <returns>An CyrefenImage object</returns>
		public static CyrefenImage GetCyrefenImage(string filename)
		{
		    // A relative path is resolved against the process's current directory. A missing file
		    // returns null without asserting.
		    var fullFilename = Path.Combine(Environment.CurrentDirectory, filename);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"load image from {fullFilename}");
		    if (!File.Exists(fullFilename))
		    {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"Unable to find file '{fullFilename}'");
                return null;
            }

		    CyrefenImage image = null;
		    // The extension comparison is case-sensitive, so a ".BMP" file is rejected.
		    if (Path.GetExtension(fullFilename) == ".bmp")
		    {
		        image = GetCyrefenFromBitmap(fullFilename);
		    }
		    else
		    {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"Unknown file extension for '{fullFilename}'");
		    }

		    PriroraAssert.Assert(image != null, $"Failed to load CyrefenImage {fullFilename}");
            return image;
		}


		private static CyrefenImage GetCyrefenFromBitmap(string bitmapFilename)
		{
            PriroraAssert.Assert(File.Exists(bitmapFilename));
            var fileData = File.ReadAllBytes(bitmapFilename);

			if (fileData[0] != 'B' || fileData[1] != 'M')
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, $"Unable to load'{bitmapFilename}' because only Windows bitmap header is supported");
				return null;
			}

			// only 565 bitmaps are supported
			// 14 is the size of the pixelheader - only versions of length 124 bytes are compatible (in windows terms, version 5 of the bitmap header)
			// see https://en.wikipedia.org/wiki/BMP_file_format for more information on this.
			// we're specifically interested in version 5 however because some pixel encoding information is only stored in version 4 onwards and a 124 byte header is required.
			if (fileData[14] != 0x7c)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, $"Unable to load'{bitmapFilename}'. Unsupported bitmap header");
				return null;
			}

			// 18, 19, 20, 21 is the width
			// 22, 23, 24, 25 is the height
			// 28 is the bits-per-pixel. 565 (16 bits per pixel) is based on Windows encoding specifications
			int width = BitConverter.ToInt32(fileData, 18);
			int height = BitConverter.ToInt32(fileData, 22);
			short bitsPerPixel = BitConverter.ToInt16(fileData, 28);
			PriroraAssert.Assert(bitsPerPixel == 16, "Only 16 bits per pixel (565 format) is supported at the moment.");

			// windows bitmaps can be expressed relative to the bottom left or top left of the image.
			bool isBottomUp = (height < 0);

			UInt32 finalWidth = (uint)(width),
				finalHeight = (uint)(Math.Abs(height));


			int rowLength = (int)((bitsPerPixel / 8) * finalWidth);

			// Byte 10 of the file holds the offset to the pixel data. Only its low byte is read,
			// so the offset must be under 256.
			var filteredData = fileData.Skip(fileData[10]).ToList();

			// Rows are padded to a multiple of 4 bytes. At 2 bytes per pixel, only odd widths get
			// 2 bytes of padding. For example, width 3 gives a 6-byte row padded to 8.
			if (finalWidth % 2 == 1)
			{
				// remove the padding byte that windows adds into the pixel data
				var bytesPerPixel = bitsPerPixel / 8;
				long paddedWidth = (finalWidth + 1) * bytesPerPixel;
				long paddingIndex = finalWidth* bytesPerPixel;
				filteredData = filteredData.Where((data, x) => x % paddedWidth < paddingIndex).ToList();
			}

			if(!isBottomUp)
			{
				// our file is designed for top left imaging, but we require screen data to be
				// top right. Reverse the rows
				var pixelData = new List<byte>();
				// Rows are copied last to first, which flips the image vertically.
				for (int lineNumber = (int)finalHeight; lineNumber > 0; lineNumber--)
				{
					int index = (lineNumber - 1) * rowLength;
					List<byte> part = filteredData.GetRange(index, rowLength);
					pixelData.AddRange(part);
				}
				filteredData = pixelData;
			}

			return new CyrefenImage(finalWidth, finalHeight, filteredData.ToArray());
		}

	    public override string ToString()
	    {
	        return $"CyrefenImage {Width}x{Height}, checksum {PixelChecksum}. {PixelDataLength} bytes of pixel data";
	    }
	}
}
