/*
 * Seal settings for signing: the seal image path, default size, free text, font size and which
 * pages get the seal.
 */
using Common.Enums;
using System;

namespace Common.Models
{
    public class NotarySigningProfile
    {
        public Guid Id { get; set; }
        public string SealPath { get; set; }
        public double SealDefaultHeight { get; set; }
        public double SealDefaultWidth { get; set; }
        public string SealFreeText { get; set; }
        public int SealFontSize { get; set; }
        public SignatureLocationType PageSigningType { get; set; }
    }
}
