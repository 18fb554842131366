// Stand-in for the TWAIN device library (TwainLib): only the members 009_Scanner calls.
// It holds no data source manager and no scanner driver, so no source ever opens: Acquire
// starts nothing, PassMessage claims no window message (TwainCommand.Not) and TransferPictures
// has no images. TwainScanningForm then runs to its own "driver not installed" path and the
// scan gives no PDF. GlobalLock/GlobalUnlock are the kernel32 calls the form uses on DIB handles.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TwainLib
{
    public enum TwainCommand
    {
        Not = -1,
        Null = 0,
        TransferReady = 1,
        CloseRequest = 2,
        CloseOk = 3,
        DeviceEvent = 4
    }

    public class Twain
    {
        private IntPtr _hwnd;
        private bool _sourceOpen;

        /// <summary>
        /// Keeps the window that would own the data source; there is no data source manager to open.
        /// </summary>
        public void Init(IntPtr hwndp)
        {
            _hwnd = hwndp;
            _sourceOpen = false;
        }

        /// <summary>
        /// The source selection dialog: no source is installed, so none is selected.
        /// </summary>
        public bool Select()
        {
            return _sourceOpen;
        }

        /// <summary>
        /// Would open and enable the default source; with no driver no source opens.
        /// </summary>
        public void Acquire()
        {
            _sourceOpen = false;
        }

        /// <summary>
        /// Only an open source claims window messages; here every message is not TWAIN's.
        /// </summary>
        public TwainCommand PassMessage(ref Message m)
        {
            if (!_sourceOpen)
            {
                return TwainCommand.Not;
            }

            return TwainCommand.Null;
        }

        /// <summary>
        /// The DIB handles of the pages transferred by the open source: none without a source.
        /// </summary>
        public ArrayList TransferPictures()
        {
            return new ArrayList();
        }

        public void CloseSrc()
        {
            _sourceOpen = false;
        }

        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern bool GlobalUnlock(IntPtr handle);
    }
}
