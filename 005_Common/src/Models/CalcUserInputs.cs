/*
 * Holds the calculator's raw inputs. FillInfo fills them from a list of strings by fixed position,
 * indexes 0 to 6 in declaration order, and takes the rest-hours flag separately.
 */
using System.Collections.Generic;

namespace Common.Models
{
    public class CalcUserInputs
    {
        public float FirstSignerPrice { get; set; }

        public float EveryOtherSignerPrice { get; set; }

        public int NumberOfSigners { get; set; }

        public int NumberOfAdditionalConfirmations { get; set; }

        public int NumberOfWordsInTranslation { get; set; }

        public int OutSideWorkHours { get; set; }

        public int OutSideWorkMinutes { get; set; }

        public bool RestHoursConfirmation { get; set; }

        /// <summary>
        /// info needs at least 7 items. An empty string becomes 0, while other non-numeric text or
        /// null makes Parse throw, and parsing follows the current culture.
        /// </summary>
        public void FillInfo(List<string> info, bool restHoursConfirmation)
        {
            FirstSignerPrice = ReturnFloatValue(info[0]);
            EveryOtherSignerPrice = ReturnFloatValue(info[1]);
            NumberOfSigners = ReturnIntValue(info[2]);
            NumberOfAdditionalConfirmations = ReturnIntValue(info[3]);
            NumberOfWordsInTranslation = ReturnIntValue(info[4]);
            OutSideWorkHours = ReturnIntValue(info[5]);
            OutSideWorkMinutes = ReturnIntValue(info[6]);
            RestHoursConfirmation = restHoursConfirmation;
        }

        private int ReturnIntValue(string s)
        {
            if (s == "")
            {
                return 0;
            }
            return int.Parse(s);
        }

        private float ReturnFloatValue(string s)
        {
            if (s == "")
            {
                return 0;
            }
            return float.Parse(s);
        }
    }
}
