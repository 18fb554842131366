/*
 * Computes a notary fee from user inputs and a price entry. GetPricesByEventType copies
 * Cache.AllPrices and keeps only the entries for one event type. SetFixedPrices stores an entry
 * and the outside-work and rest-hours rates, and it must run before CalculatePrice, which reads
 * _fixedPrices on every call. The fee sums the signer, confirmation, translation and outside-hours
 * charges, then adds the rest-hours surcharge, then applies VAT.
 */
using Common.Enums;
using Common.Interfaces;
using System.Linq;

namespace Common.Models
{
    public class CalcHandler : ICalculator
    {
        private FixedPrices _fixedPrices;
        private float _outsideWorkFirstHour;
        private float _ousideWorkEveryExtraHalfHour;
        private float _restHoursFactor;

        public CalcCommonFixedPrices GetPricesByEventType(TemplateType eventType)
        {
            var result = new CalcCommonFixedPrices(Cache.AllPrices);
            result.FixedPrices = result.FixedPrices.Where(x => x.EventType == eventType).ToList();

            return result;
        }

        public void SetFixedPrices(FixedPrices fixedPrices, float vat, float outsideWorkFirstHour, float outsideWorkEveryExtraHalfHour, float restHoursFactor)
        {
            this._fixedPrices = fixedPrices;
            this._outsideWorkFirstHour = outsideWorkFirstHour;
            this._ousideWorkEveryExtraHalfHour = outsideWorkEveryExtraHalfHour;
            this._restHoursFactor = restHoursFactor;
        }

        public float CalculatePrice(CalcUserInputs userInputs, float vat = 1.0f)
        {
            float price;

            price = userInputs.FirstSignerPrice;
    
            // Every signer after the first costs EveryOtherSignerPrice; for 3 signers that is 2
            // times it.
            price += (userInputs.EveryOtherSignerPrice * (userInputs.NumberOfSigners - 1));

            price += (userInputs.NumberOfAdditionalConfirmations * this._fixedPrices.AdditionalConfirmationPrice);

            //calculate over 100 words
            if (userInputs.NumberOfWordsInTranslation > 100)
            {
                // From 101 to 1000 words, each started hundred beyond the first costs one unit:
                // 250 words gives 249 / 100 = 2, and 1000 gives 9.
                if (userInputs.NumberOfWordsInTranslation <= 1000)
                {
                    int moreThan100Words = userInputs.NumberOfWordsInTranslation - 1;
                    moreThan100Words = (moreThan100Words / 100);

                    price += (moreThan100Words * this._fixedPrices.EveryAdditional100UpTo1000);
                }
                else
                {
                    price += (9 * this._fixedPrices.EveryAdditional100UpTo1000);
                    int moreThan1000Words = (userInputs.NumberOfWordsInTranslation - 1000);
                    // The first 1000 words count as 9 units; the units beyond 1000 are (words −
                    // 1000) / 100 + 1, so 1050 words gives 1 and 1100 gives 2.
                    moreThan1000Words = (moreThan1000Words / 100) + 1;

                    price += (moreThan1000Words * this._fixedPrices.EveryAdditional100Beyond1000);
                }
            }

            //calculate out of work hours
            int totalMinutesNotInWork = (userInputs.OutSideWorkHours * 60) + userInputs.OutSideWorkMinutes;

            if (totalMinutesNotInWork > 0)
            {
                price += this._outsideWorkFirstHour;
            }

            // Minutes beyond the first hour are rounded up to half hours. For example, 61 minutes
            // gives (1 + 29) / 30 = 1 and 91 minutes gives (31 + 29) / 30 = 2.
            if (totalMinutesNotInWork > 60)
            {
                totalMinutesNotInWork -= 60;
                totalMinutesNotInWork += 29;
                totalMinutesNotInWork /= 30;

                price += (totalMinutesNotInWork * this._ousideWorkEveryExtraHalfHour);
            }

            //calculate rest hours
            if (userInputs.RestHoursConfirmation) 
            {
                // The surcharge applies to the total so far, including the outside-work fees; a
                // factor of 0.5 on 200 gives 300.
                price += (price * this._restHoursFactor);
            }
     
            // VAT is applied last as a multiplier: the default 1.0 leaves the price unchanged, and
            // 1.17 turns 300 into 351.
            price *= vat;

            return price;
        }
    }
}
