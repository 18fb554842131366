using Common.Interfaces;
using FileHandler;
using Scanner;
using System;
using TwainLib;

namespace Scan
{
    /// <summary>
    /// Scans through TWAIN: TwainScanningForm runs the driver and turns the pages into a PDF.
    /// Null when the scan is cancelled or fails.
    /// </summary>
    public class TwainScanner : IScan
    {
        private readonly IFileHandler _fileHandler;
        private readonly ILogs _log;
        private readonly IPdf _pdf;

        public TwainScanner(IFileHandler fileHandler, ILogs log, IPdf pdf)
        {
            _fileHandler = fileHandler;
            _log = log;
            _pdf = pdf;
        }

        public byte[] Scan()
        {
            try
            {
                using (var form = new TwainScanningForm(_fileHandler, _log, _pdf))
                {
                    form.ShowDialog();
                    return form.PdfAsByteArray;
                }
            }
            catch (Exception ex)
            {
                _log.Error("TWAIN scanner: Scan failed", ex);
                return null;
            }
        }

        /// <summary>
        /// Shows the TWAIN source selection dialog for the given window.
        /// </summary>
        public bool SelectScanner(IntPtr ctr)
        {
            try
            {
                var twain = new Twain();
                twain.Init(ctr);
                return twain.Select();
            }
            catch (Exception ex)
            {
                _log.Error("TWAIN scanner: Select scanner failed", ex);
                return false;
            }
        }
    }
}
