/*
 * Encodes an image in the given format into a new byte array through a memory stream that is
 * disposed afterwards.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Common.Extensions
{
    public static class ImageExtensions
    {
        public static byte[] ToByteArray(this System.Drawing.Image image, ImageFormat format)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, format);
                return memoryStream.ToArray();
            }
        }
    }
}
