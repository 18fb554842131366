/*
 * One price entry for an event type, used by CalcHandler, which reads the confirmation and
 * translation rates from it. Signer prices come from the user inputs instead.
 */
using Common.Enums;

namespace Common.Models
{
    public class FixedPrices
    {
        public TemplateType EventType { get; set; }
        public float FirstSignerPrice { get; set; }
        public float EveryOtherSignerPrice { get; set; }
        public float AdditionalConfirmationPrice { get; set; }
        public float EveryAdditional100UpTo1000 { get; set; }
        public float EveryAdditional100Beyond1000 { get; set; }

        public FixedPrices()
        {
        }

        /// <summary>
        /// Copies all six values; CalcCommonFixedPrices uses this for its deep copy, and a null
        /// argument throws.
        /// </summary>
        public FixedPrices(FixedPrices fixedPrices)
        {
            this.EventType = fixedPrices.EventType;
            this.FirstSignerPrice = fixedPrices.FirstSignerPrice;
            this.EveryOtherSignerPrice = fixedPrices.EveryOtherSignerPrice;
            this.AdditionalConfirmationPrice = fixedPrices.AdditionalConfirmationPrice;
            this.EveryAdditional100UpTo1000 = fixedPrices.EveryAdditional100UpTo1000;
            this.EveryAdditional100Beyond1000 = fixedPrices.EveryAdditional100Beyond1000;
        }
    }
}
