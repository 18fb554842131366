/*
 * Runs one TWAIN acquisition through a form that acts as an application message filter. When
 * shown, the form disables itself, registers as a filter and starts acquisition, and
 * PreFilterMessage then asks the TWAIN wrapper to classify each message. A transfer-ready result
 * turns every returned page handle into a Bitmap, builds PdfAsByteArray from them and closes the
 * form. Close, null and long runs of non-TWAIN results end the scan instead. EndingScan undoes the
 * Shown setup only while _inProcess is set, so the several paths that call it do not unregister
 * twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Common.Interfaces;
using FileHandler;
using TwainLib;
using TwainScennerTesting;

namespace Scanner
{
    /// <summary>
    /// Represents a form that scans a document through TWAIN and generates a PDF of the scanned pages.
    /// </summary>
    public class TwainScanningForm : Form, IMessageFilter
    {
        private readonly ILogs _log;
        /// <summary>
        /// Bound to this form's window handle in the constructor; its source is closed on every
        /// branch that ends the scan.
        /// </summary>
        private readonly Twain _tw;
        private readonly IFileHandler _fileHandler;
        private readonly IPdf _pdf;

        /// <summary>
        /// Pages of the current transfer; cleared before use and disposed once the PDF is built.
        /// </summary>
        private readonly List<Bitmap> _images;

        /// <summary>
        /// Set between the Shown setup and EndingScan, so the filter is added and removed at most
        /// once per scan.
        /// </summary>
        private bool _inProcess;
        /// <summary>
        /// Counter values 0 to 239 are incremented, so the 241st consecutive Not result ends the
        /// scan.
        /// </summary>
        private const int MAX_NOT_CALLS = 240;

        private IContainer components;

        [DllImport("kernel32.dll", ExactSpelling = true)]
        private static extern IntPtr GlobalFree(IntPtr handle);

        /// <summary>
        /// Consecutive Not results; any other command resets it to zero.
        /// </summary>
        public int PreFilterMessageNotCounter { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] PdfAsByteArray { get; set; }

        /// <summary>
        /// Instantiates a new instance of the TwainScanningForm class.
        /// </summary>
        public TwainScanningForm(IFileHandler fileHandler, ILogs log, IPdf pdf)
        {
            InitializeComponent();
            _log = log;

            _tw = new Twain();
            // Reading Handle here creates the window handle the wrapper needs before Acquire runs.
            _tw.Init(this.Handle);

            _fileHandler = fileHandler;
            _pdf = pdf;

            _images = new List<Bitmap>();
        }

        /// <summary>
        /// Filters out a message before it is dispatched.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            _log.Info("Scanning [PreFilterMessage] starts");

            try
            {
                TwainCommand cmd = _tw.PassMessage(ref m);

                _log.Info($"Scanning [PreFilterMessage] command: {cmd}");

                // Not means the message is not for TWAIN; returning false lets normal dispatch
                // handle it.
                if (cmd == TwainCommand.Not)
                {
                    if (PreFilterMessageNotCounter >= MAX_NOT_CALLS)
                    {
                        // Scanning proccess stopped by driver (driver didnt respond)
                        EndingScan();
                        _tw.CloseSrc();
                        MessageBox.Show("דרייבר הסורק לא מותקן", "שגיאה",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                        return false;
                    }

                    PreFilterMessageNotCounter++;
                    return false;
                }

                // Only an unbroken run of Not results counts toward the limit.
                PreFilterMessageNotCounter = 0;

                switch (cmd)
                {
                    // CloseRequest and CloseOk are handled identically.
                    case TwainCommand.CloseRequest:
                        EndingScan();
                        _tw.CloseSrc();
                        Close();
                        break;
                    case TwainCommand.CloseOk:
                        EndingScan();
                        _tw.CloseSrc();
                        Close();
                        break;
                    case TwainCommand.TransferReady:
                        //document - multiple pages
                        _images.Clear();

                        // Retrieves a list of handles to images
                        ArrayList pics = _tw.TransferPictures();
                        // The filter is removed and the source closed once the handles are in
                        // hand; conversion needs only the handles.
                        EndingScan();
                        _tw.CloseSrc();

                        // Move through each picture and add it to list of images
                        const int ITERATION = 1;
                        for (var loop = 0; loop < pics.Count; loop += ITERATION)
                        {
                            // Lock memory
                            IntPtr dibptr = Twain.GlobalLock((IntPtr)pics[loop]);

                            // In memory DIB
                            Bitmap memoryImage = DibToImage.WithStream(dibptr);

                            // Unlock and release memory
                            Twain.GlobalUnlock((IntPtr)pics[loop]);
                            // Each handle is unlocked and freed right after its Bitmap is made,
                            // one page per iteration.
                            GlobalFree((IntPtr)pics[loop]);

                            _images.Add(memoryImage);
                        }

                        // The PDF must be built before the loop below disposes the images it
                        // reads.
                        PdfAsByteArray = _pdf.CreatePdf(_images);

                        foreach (var image in _images)
                        {
                            image.Dispose();
                        }

                        Close();
                        break;

                    case TwainCommand.Null:
                        EndingScan();
                        _tw.CloseSrc();
                        Close();
                        break;

                    // Device events are consumed without ending the scan.
                    case TwainCommand.DeviceEvent:
                        break;
                }

                _log.Info("Scanning [PreFilterMessage] finished");

                // True swallows the message so it is not dispatched further.
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and the message is passed on; scan state and the open form are
                // left as they were.
                _log.Error($"Scanning error [PreFilterMessage]: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Re-enables and activates the form only if a scan was running, so callers may invoke it
        /// unconditionally.
        /// </summary>
        private void EndingScan()
        {
            if (_inProcess)
            {
                _log.Info("Ending scan");
                Application.RemoveMessageFilter(this);

                _inProcess = false;
                this.Enabled = true;
                this.Activate();
            }
        }

        /// <summary>
        /// Setup is skipped if a scan is already running, but Acquire is still called.
        /// </summary>
        private void ScanningForm_Shown(object sender, EventArgs e)
        {
            _log.Info("Scanning [on Form Shown] starts");

            try
            {
                if (!_inProcess)
                {
                    this.Enabled = false;
                    _inProcess = true;
                    Application.AddMessageFilter(this);
                }

                _tw.Acquire();
                _log.Info("Scanning [on Form Shown] finished");
            }
            catch (Exception ex)
            {
                _log.Error("TWAIN scanner: Scanning error - ", ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ScanningForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(313, 224);
            this.Name = "TwainScanningForm";
            this.Text = "ScaningForm";
            this.Shown += new System.EventHandler(this.ScanningForm_Shown);
            this.ResumeLayout(false);

        }
    }
}
