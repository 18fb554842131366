using Common.Enums;
using System;

namespace Common.Models
{
    /// <summary>
    /// Paged search filter. Top is the page size and Skip is the offset.
    /// </summary>
    public class NotarySearchModel
    {
        public int Top { get; set; }
        public int Skip { get; set; }
        public string NotaryInternalNumber { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public NotaryDataType NotaryDataType { get; set; }
        public TemplateType TemplateType { get; set; }
        public bool SearchBoth;
        public NotarySearchModel(NotaryDataType notaryDataType)
        {
            this.NotaryDataType = notaryDataType;
            // Book or printed-book searches cover all template types; any other data type is
            // limited to will approval templates.
            this.TemplateType = notaryDataType.HasFlag(NotaryDataType.NotaryBook) || notaryDataType.HasFlag(NotaryDataType.NotaryBookPrinted) ? TemplateType.All : TemplateType.WillApproval;
            this.Top = 50;
        }
    }
}
