/*
 * Declares service calls for templates, notary status, prices and languages. Each call reports
 * failure text through an out errorMessage string.
 */
using Common.Models;

namespace Common.Interfaces
{
    public interface INotaryServiceAPIConnector
    {
        void ReadAndUpdateTemplates(out string errorMessage);

        bool IsNotaryActive(out string errorMessage);

        CalcCommonFixedPrices GetPrices(out string errorMessage);

        Languages GetLanguages(out string errorMessage);
    }
}
