/*
 * The outcome of a PDF validation: whether the process finished, a summary and per-signature
 * details.
 */
using System.Collections.Generic;

namespace Common.Models
{
    public class PDFValidationResult
    {
        /// <summary>
        /// Signatures starts empty rather than null.
        /// </summary>
        public PDFValidationResult()
        {
            Signatures = new List<SigDetails>();
        }
        public bool IsValidetionProcessDone { get; set; }
        public List<SigDetails> Signatures { get; set; }
        public string Summary { get; set; }
    }
}
