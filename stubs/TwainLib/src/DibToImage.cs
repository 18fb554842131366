// Part of the TWAIN device library stand-in (stubs/TwainLib): the DIB converter the scanning
// form calls. It does the real work: a packed DIB in memory (BITMAPINFOHEADER, colour table,
// pixels) is copied behind a BITMAPFILEHEADER and read as a Bitmap.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace TwainScennerTesting
{
    public static class DibToImage
    {
        private const int FILE_HEADER_SIZE = 14;
        private const int BI_RGB = 0;
        private const int BI_BITFIELDS = 3;

        /// <summary>
        /// Bitmap from a locked packed DIB; the bytes are copied, so the memory may be unlocked after.
        /// </summary>
        public static Bitmap WithStream(IntPtr dibPtr)
        {
            int headerSize = Marshal.ReadInt32(dibPtr, 0);
            int width = Marshal.ReadInt32(dibPtr, 4);
            int height = Marshal.ReadInt32(dibPtr, 8);
            short bitCount = Marshal.ReadInt16(dibPtr, 14);
            int compression = Marshal.ReadInt32(dibPtr, 16);
            int imageSize = Marshal.ReadInt32(dibPtr, 20);
            int colorsUsed = Marshal.ReadInt32(dibPtr, 32);

            if (colorsUsed == 0 && bitCount <= 8)
            {
                colorsUsed = 1 << bitCount;
            }

            int masksSize = (compression == BI_BITFIELDS && headerSize == 40) ? 12 : 0;
            int stride = ((width * bitCount + 31) / 32) * 4;
            if (imageSize == 0 || compression == BI_RGB)
            {
                imageSize = stride * Math.Abs(height);
            }

            int offset = headerSize + masksSize + colorsUsed * 4;
            int dibSize = offset + imageSize;

            byte[] bmp = new byte[FILE_HEADER_SIZE + dibSize];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            BitConverter.GetBytes(FILE_HEADER_SIZE + offset).CopyTo(bmp, 10);
            Marshal.Copy(dibPtr, bmp, FILE_HEADER_SIZE, dibSize);

            using (var stream = new MemoryStream(bmp))
            {
                // The Bitmap must not keep the stream, so it is copied into a new one.
                using (var image = new Bitmap(stream))
                {
                    return new Bitmap(image);
                }
            }
        }
    }
}
