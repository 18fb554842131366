/*
 * Template record with an id, name, update time, raw data bytes and template category.
 */
using Common.Enums;
using System;

namespace Common.Models
{
    public class TemplateResponse
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime UpdateDate { get; set; }
        public byte[] Data { get; set; }
        public TemplateType Type { get; set; }
    }
}
