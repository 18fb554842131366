/*
 * Turns raw image bytes into a frozen WPF BitmapImage that is fully decoded before its backing
 * stream is disposed. Null or empty input gives null.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace NotaryArchiveUI.UIExtensions
{
    public static class BytesToBitmapImage
    {
        public static BitmapImage ToBitmapImage(this byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;

            var image = new BitmapImage();
            using (var mem = new MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad makes EndInit read the whole stream now; otherwise the image would read
                // it later, after the using block has disposed it.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            // A frozen image cannot be changed and can be used from threads other than the one
            // that created it.
            image.Freeze();
            return image;
        }
    }
}
