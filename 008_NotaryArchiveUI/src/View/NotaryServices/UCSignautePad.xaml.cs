/*
 * A customer-signature pad. Strokes drawn on the ink canvas are rendered on confirmation into PNG
 * bytes kept in ClientSignature, SignatureIsOk is set to true, and the DoOnClose callback is
 * invoked. Cancel invokes the same callback without touching either property, so the caller reads
 * SignatureIsOk to tell the two outcomes apart.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NotaryArchiveUI.View.NotaryServices
{
    /// <summary>
    /// פנאי ליצירת חתימת לקוח
    /// </summary>
    public partial class UCSignautePad : UserControl
    {
        public UCSignautePad()
        {
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// האם אושרה חתימת לקוח
        /// </summary>
        public bool SignatureIsOk { get; set; }

        /// <summary>
        /// חתימת לקוח
        /// </summary>
        public byte[] ClientSignature { get; set; }

        /// <summary>
        /// delegate הפונקציה המבוצעת בלחחיצה על כפתור הסגירה
        /// </summary>
        public Action<UCSignautePad> DoOnClose { get; set; }
        #endregion Properties

        #region Events
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Only the drawn strokes are cleared, so a signature already saved in ClientSignature
            // and SignatureIsOk stay as they were.
            inkCanvas.Strokes.Clear();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With an empty canvas the message is shown and the pad stays open, with no bytes
            // stored and no callback.
            if (inkCanvas.Strokes.Count == 0)
            {
                CustomMessageBox.Show("שגיאה", "לא הוכנסה דוגמאת חתימת לקוח", true, null);
                return;
            }

            // The bytes and the flag are set before DoClose, so the callback already sees the
            // finished signature.
            SetSignatureToBitmapBytes();
            SignatureIsOk = true;
            DoClose();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }
        #endregion Events

        private void DoClose()
        {
            if (DoOnClose != null)
                DoOnClose(this);
        }

        private void SetSignatureToBitmapBytes()
        {
            System.Windows.Controls.InkCanvas ic = new System.Windows.Controls.InkCanvas();
            ic.Strokes = this.inkCanvas.Strokes;
            // The bitmap size comes from these bounds truncated to whole pixels, so a width of
            // 120.7 becomes 120.
            System.Windows.Rect r = VisualTreeHelper.GetDescendantBounds(ic);
            double dpi = 96;
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)r.Width, (int)r.Height, dpi, dpi, System.Windows.Media.PixelFormats.Default);
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(ic);
                // The canvas is painted through a brush into a rectangle at the origin with the
                // bounds' size, so the image covers only that area.
                dc.DrawRectangle(vb, null, new Rect(new System.Windows.Point(), r.Size));
            }
            rtb.Render(dv);
            // The rendered bitmap is encoded as a single-frame PNG.
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            byte[] data;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);
                memoryStream.Position = 0;
                data = memoryStream.ToArray();
            }

            // This replaces any signature bytes stored by an earlier confirmation.
            this.ClientSignature = data;
        }
    }
}
