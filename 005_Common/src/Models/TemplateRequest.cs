/*
 * Carries a token with a template id, name and content bytes.
 */
namespace Common.Models
{
    public class TemplateRequest
    {
        public string Token { get; set; }
        
        public string TemplateId { get; set; }

        public string TemplateName { get; set; }

        public byte[] TemplateData { get; set; }
    }
}
