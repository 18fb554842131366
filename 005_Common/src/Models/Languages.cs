/*
 * A list of Language entries. The copy constructor copies each entry through Language's own copy
 * constructor, and a null argument throws.
 */
using System.Collections.Generic;

namespace Common.Models
{
    public class Languages
    {
        public List<Language> LanguagesInputs { get; set; } = new List<Language>();

        public Languages() 
        { 
        }

        public Languages(Languages languages)
        {
            foreach (var item in languages.LanguagesInputs)
            {
                this.LanguagesInputs.Add(new Language(item));
            }
        }
    }
}
