using Common.Enums;

namespace Common.Models
{
    /// <summary>
    /// One language of the notary, with the name and address written in it.
    /// </summary>
    public class Language
    {
        public LanguageType LangType { get; set; }
        public string Code { get; set; }
        public string LangName { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }

        public Language()
        {
        }

        public Language(Language language)
        {
            LangType = language.LangType;
            Code = language.Code;
            LangName = language.LangName;
            Name = language.Name;
            Address = language.Address;
        }
    }
}
