using Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using WIA;

namespace Scan
{
    /// <summary>
    /// Scans through WIA: the device dialog picks the scanner, the page comes back as a bitmap
    /// and IPdf.CreatePdf makes the PDF. Null when the scan is cancelled or fails.
    /// </summary>
    public class WiaScanner : IScan
    {
        private readonly ILogs _log;
        private readonly IPdf _pdf;

        public WiaScanner(ILogs log, IPdf pdf)
        {
            _log = log;
            _pdf = pdf;
        }

        public byte[] Scan()
        {
            try
            {
                var dialog = new CommonDialog();
                ImageFile imageFile = dialog.ShowAcquireImage(WiaDeviceType.ScannerDeviceType, WiaImageIntent.TextIntent,
                    WiaImageBias.MaximizeQuality, FormatID.wiaFormatBMP, false, true, false);
                if (imageFile == null)
                {
                    return null;
                }

                var imageBytes = (byte[])imageFile.FileData.get_BinaryData();
                using (var stream = new MemoryStream(imageBytes))
                using (var image = new Bitmap(stream))
                {
                    return _pdf.CreatePdf(new List<Bitmap> { image });
                }
            }
            catch (Exception ex)
            {
                _log.Error("WIA scanner: Scan failed", ex);
                return null;
            }
        }

        /// <summary>
        /// Shows the WIA device dialog; true if a scanner was chosen.
        /// </summary>
        public bool SelectScanner(IntPtr ctr)
        {
            try
            {
                var dialog = new CommonDialog();
                Device device = dialog.ShowSelectDevice(WiaDeviceType.ScannerDeviceType, true, false);
                return device != null;
            }
            catch (Exception ex)
            {
                _log.Error("WIA scanner: Select scanner failed", ex);
                return false;
            }
        }
    }
}
