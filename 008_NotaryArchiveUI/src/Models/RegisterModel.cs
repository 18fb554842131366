/*
 * Plain property holders with no logic. NotaryEntry keeps its date as a string and has three
 * string lists that stay null until assigned; Draft stores a DateTime.
 */
using System;
using System.Collections.Generic;

namespace NotaryArchiveUI.Models
{
    public class NotaryEntry
    {
        public string ConfirmationType { get; set; }
        public string NotarySerialNumber { get; set; }
        public string AdditionDate { get; set; }
        public List<string> IdentificationCertificates { get; set; }
        public List<string> NotaryConformation { get; set; }
        public List<string> AdditionalDocuments { get; set; }
    }

    public class Draft
    {
        public string TemplateName { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
