/*
 * Computes a price from user inputs with an optional VAT that defaults to 1, returns common fixed
 * prices per template type, and takes fixed prices, VAT and outside-work rates through
 * SetFixedPrices.
 */
using Common.Enums;
using Common.Models;

namespace Common.Interfaces
{
    public interface ICalculator
    {
        float CalculatePrice(CalcUserInputs infoModel, float vat = 1);

        CalcCommonFixedPrices GetPricesByEventType(TemplateType templateType);

        void SetFixedPrices(FixedPrices fixedPrices, float vat, float outsideWorkFirstHour, float outsideWorkEveryExtraHalfHour, float restHoursFactor);
    }
}
