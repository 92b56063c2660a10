/*
 * Packs registered images one after another into a single pixel store on the device and draws from
 * that store. RegisterCyrefenImage gives each new key the next free pixel offset, worked out from
 * the images already stored, so the order of registration fixes the layout.
 * TransmitRegisteredImages uploads each image's bytes in SetMemory blocks at its offset.
 * DrawCyrefenImage and DebugImageCache only send DrawCyrefenBlock messages that point at stored
 * offsets; they do not upload any pixels themselves.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DeviceManagement;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.EvratixDisplay
{
    public class CyrefenImageManager
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EvratixImageManager", SourceLevels.Information);

        /// <summary>
        /// This is the largest number of pixel bytes put in one SetMemory message, and an image is
        /// split into as many blocks as it needs.
        /// </summary>
        private const int MaxTxBlock = 128;
        
        private readonly PriroraDevice m_device;
        private readonly uint m_totalMemory;

        /// <summary>
        /// Records where a registered image lives: Offset counts 2-byte pixels from the start of
        /// device memory, not bytes.
        /// </summary>
        struct CyrefenStoredImage
        {
            public string DebugName;
            public CyrefenImage Image;
            public uint Offset;
        }

        /// <summary>
        /// Keyed by the caller's image id. A stored key is never replaced, so its Offset stays
        /// fixed once it is registered.
        /// </summary>
        readonly Dictionary<string, CyrefenStoredImage> m_ImageStore = new Dictionary<string, CyrefenStoredImage>();


        public CyrefenImageManager(PriroraDevice device, uint availableMemory)
        {
            m_device = device;
            m_totalMemory = availableMemory;
            s_trace.TraceEvent(TraceEventType.Information, 0, $"CyrefenBitmapManager initialised to manage {availableMemory} bytes");
        }


        /// <summary>
        /// Throws KeyNotFoundException for an unregistered id, whereas DrawCyrefenImage ignores an
        /// unknown id.
        /// </summary>
        public uint GetCyrefenImageWidth(string imageId)
        {
            return m_ImageStore[imageId].Image.Width;
        }


        /// <summary>
        /// Sums the bytes of every image already stored, so a new image starts right after them.
        /// For example, one stored 128x160 image holds 40960 bytes, which gives offset 20480 for
        /// the next image.
        /// </summary>
        private uint GetNextOffset()
        {
            uint totalStoredBytes = 0;
            foreach (CyrefenStoredImage cyrefenStoredImage in m_ImageStore.Values)
            {
                totalStoredBytes += cyrefenStoredImage.Image.PixelDataLength;
            }

            // each pixel is 2 bytes, the offset is specified in pixels
            uint offset = totalStoredBytes / 2;

            PriroraAssert.Assert(offset < m_totalMemory, "Offset was outside of total memory storage");
            return offset;
        }


        public void RegisterCyrefenImage(CyrefenImage image, string key)
        {
            PriroraAssert.Assert(image != null, $"Image for {key} was null");

            if (m_ImageStore.ContainsKey(key))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"BitmapManager already registered image with {key} key");
                return;
            }

            // GetNextOffset runs before the entry is added, so the new image's own bytes are not
            // counted in its offset. A duplicate key returns before this line and uses up no
            // space.
            m_ImageStore[key] = new CyrefenStoredImage
            {
                Image = image,
                Offset = GetNextOffset(),
                DebugName = key
            };
        }

        public void TransmitRegisteredImages()
        {
            foreach (var cyrefenStoredImage in m_ImageStore.Values)
            {
                TransferCyrefenImageToDevice(cyrefenStoredImage);
            }
        }

        private void TransferCyrefenImageToDevice(CyrefenStoredImage cyrefenStoredImage)
        {
            var rawimage = cyrefenStoredImage.Image.GetPixelData();
            var offset = cyrefenStoredImage.Offset;

            int remainingBytes = rawimage.Length;
            uint totalBytesSent = 0;
            // This is ceiling division: 300 bytes gives (300 + 127) / 128 = 3 blocks of 128, 128
            // and 44 bytes, while an empty image gives 0 and sends nothing.
            int numBlocks = (remainingBytes + MaxTxBlock - 1) / MaxTxBlock;

            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"rawimage data is {rawimage.Length} bytes big, will take {numBlocks} blocks");

            while (remainingBytes > 0)
            {
                int bytesInBlock = remainingBytes < MaxTxBlock ? remainingBytes : MaxTxBlock;
                // Bytes sent are halved to get pixels, so with an image offset of 1000 the three
                // blocks above start at 1000, 1064 and 1128.
                uint offsetInMemory = offset + totalBytesSent / 2;
                var message = TxMessage.Allocate((byte)MsgOut.SetMemory);
                message.AddUInt(offsetInMemory);

                for (int i = 0; i < bytesInBlock; i++)
                {
                    message.AddByte(rawimage[totalBytesSent]);
                    totalBytesSent++;
                    remainingBytes--;
                }

                message.End();

                // The key holds the block's offset and the image checksum, so each block of each
                // distinct image gets its own key.
                m_device.QueueForSend($"imageblock{offsetInMemory}_{cyrefenStoredImage.Image.PixelChecksum}", message, true);
            }
        }


        public void DrawCyrefenImage(byte x, byte y, byte screenIndex, string imageId)
        {
            CyrefenStoredImage cyrefenStoredImage;
            if (m_ImageStore.TryGetValue(imageId, out cyrefenStoredImage))
            {
                DrawBitmaptoDisplay(x, y, screenIndex, cyrefenStoredImage);
            }
        }

        private void DrawBitmaptoDisplay(byte x, byte y, byte screenIndex, CyrefenStoredImage cyrefenStoredImage)
        {
            var message = TxMessage.Allocate((byte)MsgOut.DrawCyrefenBlock);
            message.AddByte((byte)DisplayBlockMessageParams.StreamPixels);
            message.AddByte(screenIndex);
            message.AddByte(x); // top left x
            // Corners are inclusive, so x = 10 with a 32-pixel-wide image ends at 41.
            message.AddByte((byte) (x + cyrefenStoredImage.Image.Width - 1)); // bottom right x
            message.AddByte(y); // top left y
            message.AddByte((byte) (y + cyrefenStoredImage.Image.Height - 1)); // bottom right y
            message.AddUInt(cyrefenStoredImage.Offset);
            message.End();

            // Keyed by position and screen rather than by image id, so the last image drawn at a position wins.
            m_device.QueueForSend($"CyrefenBitmap{x}_{y}_{screenIndex}", message);
        }


        /// <summary>
        /// Points each of four screens at consecutive 128x160 regions, with corners 0..0x7f by
        /// 0..0x9f inclusive, starting at screenIndex * 20480 pixels, for example 40960 for screen
        /// 2.
        /// </summary>
        public void DebugImageCache()
        {
            for (byte screenIndex = 0; screenIndex < 4; screenIndex++)
            {
                var message = TxMessage.Allocate((byte)MsgOut.DrawCyrefenBlock);
                message.AddByte((byte)DisplayBlockMessageParams.StreamPixels);
                message.AddByte(screenIndex);
                message.AddByte(0); // top left x
                message.AddByte(0x7f); // bottom right x
                message.AddByte(0); // top left y
                message.AddByte(0x9f); // bottom right y
                message.AddUInt(screenIndex * 160u * 128u);
                message.End();

                m_device.QueueForSend($"DebugScreen{screenIndex}", message, true);
            }
        }
    }
}
