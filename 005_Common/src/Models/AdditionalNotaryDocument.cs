/*
 * An extra document on a notary record, with id, title, type and file content, held in
 * NotaryRecord.AdditinalNotoryDocuments.
 */
using Common.Enums;
using Common.Models;
using System;

namespace Common.Models
{
    public class AdditionalNotaryDocument
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public FileData FileData { get; set; }
        public AdditionalDocumentType Type { get; set; }
    }
}
