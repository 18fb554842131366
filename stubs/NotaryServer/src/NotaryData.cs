// Stand-in for the notary service (not the real service): reads the data files the stand-in
// ships (Data/notaries.json, languages.json, prices.json, templates.json, Templates/*.pdf) on
// every request, so an edit shows at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace NotaryServer
{
    public class NotaryData
    {
        private readonly string _folder;

        public NotaryData(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// The notary with this licence number, or null for a number that is unknown or not a number.
        /// </summary>
        public Notary FindNotary(string licenseNumber)
        {
            if (!int.TryParse(licenseNumber?.Trim(), out int number))
            {
                return null;
            }
            return read<List<Notary>>("notaries.json").FirstOrDefault(x => x.LicenseNumber == number);
        }

        public PricesResponse ReadPrices()
        {
            return read<PricesResponse>("prices.json");
        }

        /// <summary>
        /// The languages the notary is licensed in, in the order of languages.json; name and
        /// address stay empty for the notary to fill in.
        /// </summary>
        public LanguagesResponse LanguagesOf(Notary notary)
        {
            List<LanguageItem> all = read<List<LanguageItem>>("languages.json");
            return new LanguagesResponse
            {
                LanguagesInputs = all.Where(x => notary.Languages.Any(code => string.Equals(code, x.Code, StringComparison.OrdinalIgnoreCase))).ToList()
            };
        }

        /// <summary>
        /// Every template without its file.
        /// </summary>
        public List<TemplateItem> ListTemplates()
        {
            return read<List<TemplateIndexEntry>>("templates.json")
                .Select(x => new TemplateItem { Id = x.Id, Name = x.Name, Type = x.Type, UpdateDate = x.UpdateDate })
                .ToList();
        }

        /// <summary>
        /// One template with its PDF, or null when the id is not in templates.json.
        /// </summary>
        public TemplateItem ReadTemplate(string id)
        {
            TemplateIndexEntry entry = read<List<TemplateIndexEntry>>("templates.json")
                .FirstOrDefault(x => string.Equals(x.Id, id?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                return null;
            }
            return new TemplateItem
            {
                Id = entry.Id,
                Name = entry.Name,
                Type = entry.Type,
                UpdateDate = entry.UpdateDate,
                Data = File.ReadAllBytes(Path.Combine(_folder, "Templates", entry.File))
            };
        }

        private T read<T>(string fileName)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(_folder, fileName)), NotaryServerHost.Json);
        }
    }

    public class Notary
    {
        public int LicenseNumber { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public List<string> Languages { get; set; } = new List<string>();
    }

    public class LanguageItem
    {
        public int LangType { get; set; }
        public string Code { get; set; }
        public string LangName { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class LanguagesResponse
    {
        public List<LanguageItem> LanguagesInputs { get; set; }
    }

    public class FixedPricesItem
    {
        public int EventType { get; set; }
        public float FirstSignerPrice { get; set; }
        public float EveryOtherSignerPrice { get; set; }
        public float AdditionalConfirmationPrice { get; set; }
        public float EveryAdditional100UpTo1000 { get; set; }
        public float EveryAdditional100Beyond1000 { get; set; }
    }

    public class PricesResponse
    {
        public List<FixedPricesItem> FixedPrices { get; set; }
        public float VAT { get; set; }
        public float OusideWorkFirstHour { get; set; }
        public float OusideWorkEveryExtraHalfHour { get; set; }
        public float RestHoursFactor { get; set; }
    }

    public class TemplateIndexEntry
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public DateTime UpdateDate { get; set; }
        public string File { get; set; }
    }

    public class TemplateItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime UpdateDate { get; set; }
        public byte[] Data { get; set; }
        public int Type { get; set; }
    }

    public class NotaryInfoRequest
    {
        public int LicenseNumber { get; set; }
    }

    public class TemplateRequest
    {
        public string Token { get; set; }
        public string TemplateId { get; set; }
    }

    public class ValidationRequest
    {
        public string Data { get; set; }
        public string DataFileName { get; set; }
    }
}
