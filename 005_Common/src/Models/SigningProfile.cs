/*
 * A named signing profile with a seal file and placement settings for a stamp image and a
 * signature image. The constructor gives both images the same size and top offset, so they sit on
 * one row, separated only by their left offsets. It also applies both images to all pages.
 */
using Common.Enums;
using System;

namespace Common.Models
{
    public class SigningProfile
    {
        public Guid Id { get; set; }
        public string ProfileName { get; set; }
        public FileData Seal { get; set; }
        public StampOrSigImageSizeLocationAndPaging StampImage { get; set; }
        public StampOrSigImageSizeLocationAndPaging SignatureImage { get; set; }

        /// <summary>
        /// Set default values for drag and drop
        /// 1. Width/Height 90
        /// 2. Stamp from left at 60
        /// 3. Stamp from top at 1000
        /// 4. Signature from left at 670
        /// 5. Signature from top at 1000
        /// </summary>
        public SigningProfile()
        {
            int defaultHeightAndWidth = 90;
            int defaultTop = 1000;
            // Only the signature uses defaultLeft; the stamp's left offset is the literal 60.
            int defaultLeft = 670;

            this.StampImage = new StampOrSigImageSizeLocationAndPaging
            {
                Width = defaultHeightAndWidth,
                Height = defaultHeightAndWidth,
                Left = 60,
                Top = defaultTop,
                PageSigningType = SignatureLocationType.AllPages
            };

            this.SignatureImage = new StampOrSigImageSizeLocationAndPaging
            {
                Width = defaultHeightAndWidth,
                Height = defaultHeightAndWidth,
                Left = defaultLeft,
                Top = defaultTop,
                PageSigningType = SignatureLocationType.AllPages
            };
        }
    }
}
