/*
 * A price table: a list of FixedPrices entries, each tagged with an event type, plus VAT and the
 * outside-work and rest-hours rates they share. The copy constructor makes a deep copy, so
 * CalcHandler can filter the copy's list without touching Cache.AllPrices.
 */
using System.Collections.Generic;

namespace Common.Models
{
    public class CalcCommonFixedPrices
    {
        public List<FixedPrices> FixedPrices { get; set; }
        public float VAT { get; set; }
        public float OusideWorkFirstHour { get; set; }
        public float OusideWorkEveryExtraHalfHour { get; set; }
        public float RestHoursFactor { get; set; }

        public CalcCommonFixedPrices()
        {
            
        }

        public CalcCommonFixedPrices(CalcCommonFixedPrices commonFixedPrices)
        {
            // A null source leaves every field at its default, including FixedPrices as null.
            if (commonFixedPrices == null) { return; }
            FixedPrices = new List<FixedPrices>();
            this.VAT = commonFixedPrices.VAT;
            this.OusideWorkFirstHour = commonFixedPrices.OusideWorkFirstHour;
            this.OusideWorkEveryExtraHalfHour = commonFixedPrices.OusideWorkEveryExtraHalfHour;
            this.RestHoursFactor = commonFixedPrices.RestHoursFactor;
      
            foreach (var item in commonFixedPrices.FixedPrices)
            {
                FixedPrices.Add(new FixedPrices(item));
            }
        }
    }
}
