/*
 * Maps a notary's gender, mandatory seal languages and secondary seal languages to a seal image
 * and returns it as PNG bytes. The static constructor fills a list of NotaryFetchModelMapper
 * entries once. GetNotarySeal then runs a linear FirstOrDefault search that compares all three
 * enum fields, and falls back to a fixed default entry when nothing matches. The table holds 36
 * entries: for each gender and each of three mandatory-language values, six secondary-language
 * values. Several combinations share one bitmap resource. Eng appears only under HebAndArab, and
 * EngAndGer never appears under HebAndArab.
 */
using Common.Enums;
using Common.Extensions;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

namespace NotaryArchiveUI.Models
{
    /// <summary>
    /// Static, so a single lookup table is shared by every caller in the application domain.
    /// </summary>
    public static class NotarySealSelector
    {
        /// <summary>
        /// Filled only by InitImages and only read afterwards. Insertion order matters, because
        /// FirstOrDefault returns the earliest entry when two entries have the same three keys.
        /// </summary>
        private static List<NotaryFetchModelMapper> _notaryFetchModelMappers ;



        /// <summary>
        /// The runtime runs this once, thread-safely, before the first call to GetNotarySeal, so
        /// lookups never see a partly built list.
        /// </summary>
        static NotarySealSelector()
        {
            _notaryFetchModelMappers = new List<NotaryFetchModelMapper>();
            // Must follow the list allocation, because InitImages adds to the field directly.
            InitImages();
        }

        /// <summary>
        /// Returns the matching seal as PNG bytes. A null model, or a combination with no entry,
        /// gets the Male, HebAndArab, no-secondary seal instead.
        /// </summary>
        public static byte[] GetNotarySeal(Common.Models.NotaryFetchModel notaryFetchModel)
        {
            // This is the fallback entry. If it were removed from InitImages, defaultMapper would be
            // null and any unmatched request would fail at the return.
            var defaultMapper = _notaryFetchModelMappers
                .FirstOrDefault(x => x.NotaryGender == NotaryGender.Male
            && x.NotarySealMandatoryLanguages == NotarySealMandatoryLanguages.HebAndArab
            && x.NotarySealSecondaryLanguages == NotarySealSecondaryLanguages.None);


            // A null model skips the search, and so does a combination with no entry; both leave
            // matchingMapper null. For example, Male with Heb and Eng has no entry, because Eng is
            // listed only under HebAndArab, so that request receives the default Not_HE_AR_EN
            // image.
            var matchingMapper = notaryFetchModel == null ? null : _notaryFetchModelMappers
                .FirstOrDefault(x => x.NotaryGender == notaryFetchModel.NotaryGender
            && x.NotarySealMandatoryLanguages == notaryFetchModel.NotarySealMandatoryLanguages
            && x.NotarySealSecondaryLanguages == notaryFetchModel.NotarySealSecondaryLanguages);

            // The default lookup and the PNG conversion both happen on every call; nothing is
            // cached between calls.
            return (matchingMapper ?? defaultMapper).Bitmap.ToByteArray(ImageFormat.Png);
        }
        /// <summary>
        /// Entries are grouped by gender, then by mandatory language in the order Heb, Arab,
        /// HebAndArab. Each group lists its secondary languages in a fixed order.
        /// </summary>
        private static void InitImages()
        {
            // Male with Heb and no secondary language uses Not_HE_AR_EN, the same resource as the
            // Male Arab and HebAndArab entries with None, so all three return the same image.
            var notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.None;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndFra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_EN_FR;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_EN_DE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Heb);
            // Fra maps to Not_HE_AR_FR here and in the Arab and HebAndArab groups, so the
            // mandatory language does not change the result for Fra.
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Fra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_FR;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.FraAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_FR_DE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Heb);
            // Ger likewise shares Not_HE_AR_DE across all three male mandatory-language groups.
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Ger;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_DE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // The Arab group repeats the Heb group's six secondary values. Only EngAndFra,
            // EngAndGer and FraAndGer get resources whose names differ from the Heb group's.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.None;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndFra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_AR_EN_FR;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_AR_EN_DE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Fra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_FR;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.FraAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_AR_FR_DE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Ger;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_DE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // The first entry of this group (Male, HebAndArab, None) is the fallback that
            // GetNotarySeal depends on.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.None;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // EngAndFra under HebAndArab maps to Not_HE_AR_EN, so it yields the same image as None
            // and Eng in this group.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndFra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // Eng is matched only under HebAndArab. Requests for Heb or Arab with Eng find no
            // entry and drop to the default.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Eng;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Fra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_FR;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // FraAndGer here reuses Not_HE_AR_FR, so it returns the same image as Fra in this
            // group.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.FraAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_FR;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Male,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Ger;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_DE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // The female entries repeat the male layout (same mandatory groups, same six secondary
            // values each) but mostly use _FEMALE resources. A female request with a missing
            // combination still receives the male default chosen in GetNotarySeal.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.None;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndFra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_EN_FR_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_EN_DE_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Fra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_FR_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.FraAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_FR_DE_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Heb);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Ger;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_DE_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // Female Arab entries use the same secondary values as Female Heb. None, Fra and Ger
            // reuse the shared HE_AR resources, as in the male table.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.None;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndFra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_AR_EN_FR;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_AR_EN_DE_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Fra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_FR_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.FraAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_AR_FR_DE_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.Arab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Ger;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_DE_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // Female HebAndArab maps None, EngAndFra and Eng to one resource, Not_HE_AR_EN_FEMALE.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.None;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.EngAndFra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Eng;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_EN_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // Fra and FraAndGer share Not_HE_AR_FR_FEMALE, mirroring the male HebAndArab group.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Fra;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_FR_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.FraAndGer;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_FR_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);

            // Last entry of the table. Any entry added after it is found only if no earlier entry
            // has the same three keys.
            notaryFetchModelMapper = CreateEmptyMapper(NotaryGender.Female,
                NotarySealMandatoryLanguages.HebAndArab);
            notaryFetchModelMapper.NotarySealSecondaryLanguages = NotarySealSecondaryLanguages.Ger;
            notaryFetchModelMapper.Bitmap = Properties.Resources.Not_HE_AR_DE_FEMALE;
            _notaryFetchModelMappers.Add(notaryFetchModelMapper);
        }

        /// <summary>
        /// Sets only the gender and mandatory language. The secondary language and Bitmap keep
        /// their defaults until the caller assigns them, which InitImages does for every entry
        /// before adding it.
        /// </summary>
        private static NotaryFetchModelMapper CreateEmptyMapper(NotaryGender notaryGender, NotarySealMandatoryLanguages notarySealMandatoryLanguages)
        {
            return new NotaryFetchModelMapper()
            {
                NotaryGender = notaryGender,
                NotarySealMandatoryLanguages = notarySealMandatoryLanguages
            };
        }
    }
    /// <summary>
    /// Inherits the three keys compared in GetNotarySeal from NotaryFetchModel. The added Bitmap
    /// takes no part in matching.
    /// </summary>
    public class NotaryFetchModelMapper : Common.Models.NotaryFetchModel
    {
        /// <summary>
        /// The image that GetNotarySeal converts to PNG bytes for the matched combination.
        /// </summary>
        public System.Drawing.Bitmap Bitmap { get; set; }
    }
}
