/*
 * Writes notary names onto a seal image and returns the result as PNG bytes. Each non-blank name
 * is split into at most two lines by GetSplittedName and drawn in black 25-point Arial, centered
 * across the full bitmap width. AddTextToSeal moves a shared ref top offset down past each drawn
 * line, so later names appear below earlier ones.
 */
using Common.Extensions;
using Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Common.Models;

namespace BL
{
    public class SealManipulatorHandler : ISealManipulator
    {
        private ILogs _log;

        public SealManipulatorHandler(ILogs logs)
        {
            _log = logs;
        }



        /// <summary>
        /// top starts at 150 and moves down 20 for each blank Arabic or additional name. A Hebrew
        /// name alone therefore starts at 190, and all three names start at 150.
        /// </summary>
        public byte[] CreateNotarySealWithNames(byte[] seal, string hebName, string arabName, string additinalName)
        {
            // The stream stays open until PNG encoding, since a GDI+ Bitmap built from a stream
            // needs that stream for its lifetime.
            using (MemoryStream memoryStream = new MemoryStream(seal))
            {
                using (var bitmap = new Bitmap(memoryStream))
                {
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        using (var arialFont = new Font("Arial", 25))
                        {
                            float top = 150f +
                                (string.IsNullOrWhiteSpace(arabName) ? 20f : 0) +
                                (string.IsNullOrWhiteSpace(additinalName) ? 20f : 0);
                            float firstColLocation = 300;
                            float secondColLocation = 190;

                            if (!string.IsNullOrWhiteSpace(hebName))
                            {
                                // Hebrew and Arabic lines are drawn right-to-left, while the
                                // additional name further down uses the default left-to-right
                                // format.
                                StringFormat stringFormat = new StringFormat(StringFormatFlags.DirectionRightToLeft);
                                stringFormat.Alignment = StringAlignment.Center;
                                AddTextToSeal(graphics, GetSplittedName(hebName), arialFont, firstColLocation, stringFormat, bitmap, ref top);
                            }

                            if (!string.IsNullOrWhiteSpace(arabName))
                            {
                                StringFormat stringFormat_ar = new StringFormat(StringFormatFlags.DirectionRightToLeft);
                                stringFormat_ar.Alignment = StringAlignment.Center;
                                AddTextToSeal(graphics, GetSplittedName(arabName), arialFont, firstColLocation, stringFormat_ar, bitmap, ref top);
                            }

                            if (!string.IsNullOrWhiteSpace(additinalName))
                            {
                                StringFormat stringFormat_ADD = new StringFormat();
                                stringFormat_ADD.Alignment = StringAlignment.Center;

                                AddTextToSeal(graphics, GetSplittedName(additinalName), arialFont, secondColLocation, stringFormat_ADD, bitmap, ref top);
                            }
                        }
                    }
                    return bitmap.ToByteArray(ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Blank lines are skipped without moving top; each drawn line takes a 25-pixel band, and a
        /// 3-pixel gap follows every name, drawn or not.
        /// </summary>
        private void AddTextToSeal(Graphics graphics, List<string> names, Font arialFont, float xLocation, StringFormat stringFormat, Bitmap b, ref float top)
        {
            foreach (var line in names)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    RectangleF lineRect = new RectangleF(0, top, b.Width, 25);
                    graphics.DrawString(line, arialFont, Brushes.Black, lineRect, stringFormat);
                    top += 25;
                }
            }
            top += 3;
        }

        /// <summary>
        /// Words go to the first line while it is empty or while its length plus the next word
        /// stays under Cache.SealInternalNameCharsCountInARow. After the first overflow, every
        /// later word goes to the second line. With a limit of 15, "Anna Maria Smith" gives "Anna
        /// Maria " (5 + 5 = 10 &lt; 15) and "Smith " (11 + 5 = 16). A first word longer than the
        /// limit still stays on the first line.
        /// </summary>
        private List<string> GetSplittedName(string fullName)
        {
            var namesArr = fullName.Trim().Split(' ');
            var firstStr = new StringBuilder();
            var second = new StringBuilder();
            foreach (var name in namesArr)
            {
                if (second.Length == 0 && (firstStr.Length == 0 || firstStr.Length + name.Length < Cache.SealInternalNameCharsCountInARow))
                {
                    firstStr.Append(name + " ");
                    continue;
                }
                second.Append(name + " ");
            }
            return new List<string> { firstStr.ToString(), second.ToString() };
        }
    }
}
