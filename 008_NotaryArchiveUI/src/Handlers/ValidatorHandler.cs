/*
 * Checks form input and reports the first problem found. Each method returns silently when the
 * value is acceptable and rejects it by throwing InvalidOperationException with a Hebrew message
 * meant for display, so a caller can chain several checks and catch one exception type. The checks
 * cover path syntax, digit-only strings, the Israeli ID check digit, two passport formats, empty
 * fields, numeric parsing and allowed name characters. The class holds no state.
 */
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NotaryArchiveUI.Handlers
{
    public class ValidatorHandler
    {
        public void ValidateDirectoryPath(string path)
        {
            try
            {
                // The results are discarded. GetFullPath and GetDirectoryName are called only
                // because they throw on null, empty or malformed paths; whether the directory
                // exists is not checked.
                Path.GetFullPath(path);
                Path.GetDirectoryName(path);
            }
            catch (Exception)
            {
                // Any underlying exception, whatever its type, is replaced by this one, and its
                // details are not kept.
                throw new InvalidOperationException("נתיב לא חוקי");
            }
        }

        public void CheckNonNumericCharsAllowSlashAndHyphen(string field, string num)
        {
            // An empty string passes, because All is true for an empty sequence. Char.IsDigit also
            // accepts non-ASCII Unicode decimal digits.
            if (num.All(x => Char.IsDigit(x) || x == '/' || x == '\\' || x == '-'))
            {
                return;
            }

            throw new InvalidOperationException("שדה " + field + " צריך להכיל ספרות או סימנים מיוחדים בלבד");
        }

        public void CheckNonNumericChars(string field, string num)
        {
            // As above, an empty string passes, and a null string makes All throw
            // ArgumentNullException instead of the Hebrew message.
            if (num.All(Char.IsDigit))
            {
                return;
            }

            throw new InvalidOperationException("שדה " + field + " צריך להכיל ספרות בלבד");
        }

        public void ValidateIsraeliId(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                throw new InvalidOperationException("יש להזין ת.ז");
            }

            if (id.Length != 9)
            {
                throw new InvalidOperationException("אורך ת.ז לא תקין");
            }

            // Worked example for "000000018": only i=7 and i=8 are non-zero. The digit 1 is
            // doubled to 2, the digit 8 is weighted 1, and the sum is 10, so the check passes.
            int sum = 0;
            for (int i = 0; i < 9; i++)
            {
                // A character that is not a digit makes int.Parse throw FormatException rather
                // than the Hebrew validation message.
                int digit = int.Parse((id[i]).ToString());
                // Weights alternate 1,2,1,2 from the left. A doubled value above 9 loses 9, which
                // equals summing its two digits; for example, 8 becomes 16, then 7.
                digit *= (i % 2) + 1;
                if (digit > 9) { digit -= 9; }
                sum += digit;
            }

            if (sum % 10 != 0)
            {
                throw new InvalidOperationException("ת.ז לא תקינה");
            }
        }

        public void ValidatePassportNum(string id, bool looseValidation)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new InvalidOperationException("יש להזין מספר דרכון");
            }

            if (!looseValidation)
            {
                // Strict form: optionally 1 to 3 uppercase Latin letters (the lookbehind only
                // re-asserts them), then 6 to 8 digits, then an optional single word character.
                // For example, "AB1234567" matches.
                Regex russiaPassportRegex = new Regex(@"^((([A-Z]){1,3}(?<=([A-Z]){1,3})))?(\d){6,8}(\w)?$");
                if (!russiaPassportRegex.IsMatch(id))
                {
                    throw new InvalidOperationException("מספר דרכון לא מתאים");
                }
            }
            else
            {
                // Loose form: exactly 8 or 9 ASCII letters or digits, with no other symbols.
                Regex passportRegex = new Regex(@"^[A-Za-z0-9]{8,9}$");
                if (!passportRegex.IsMatch(id))
                {
                    throw new InvalidOperationException("1 מספר דרכון לא מתאים");
                }
            }
        }

        public void ValidateNotEmpty(params string[] str)
        {
            foreach (var s in str)
            {
                // Throws at the first null or empty argument. A whitespace-only string passes
                // here, unlike in the name checks below.
                if (string.IsNullOrEmpty(s))
                {
                    throw new InvalidOperationException("אחד השדות ריק");
                }
            }
        }

        public void CheckFloat(string s)
        {
            // Parsing uses the current culture, so the accepted decimal separator depends on the
            // machine's settings.
            if (double.TryParse(s, out _))
            {
                return;
            }

            throw new InvalidOperationException("על השכר להיות מספר");
        }

        public void CheckInt(string s)
        {
            // A value outside the int range fails TryParse and is rejected like non-numeric text.
            if (int.TryParse(s, out _))
            {
                return;
            }

            throw new InvalidOperationException("על מספר העותקים להיות מספר");
        }

        public void ValidateNamePrev(string name, bool validateTextRegex = true)
        {
            // Whitespace-only input is rejected here, even though the regex below allows \s.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new InvalidOperationException("אחד השדות ריק");
            }

            if (validateTextRegex)
            {
                // Allows Hebrew letters in the א to ת range, ASCII letters, apostrophe, whitespace
                // and hyphen, 1 to 50 characters in total.
                Regex nameRegex = new Regex(@"^[א-ת'a-zA-Z\s\-]{1,50}$");
                if (!nameRegex.IsMatch(name))
                {
                    throw new InvalidOperationException("שמות צריכים להכיל אותיות בלבד ואורכם עד 50 תווים");
                }
            }

        }

        public void ValidateName(string name, bool validateTextRegex = true)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new InvalidOperationException("אחד השדות ריק");
            }

            if (validateTextRegex)
            {
                // Widens the previous set with digits and ~ ! # $ ^ & * ' " . , and both slash
                // kinds. The length limit stays at 1 to 50.
                Regex nameRegex = new Regex(@"^[א-ת'a-zA-Z\s\-0-9\~\!\#\$\^\&\*\'\\\""\.\,\\\//]{1,50}$");
                if (!nameRegex.IsMatch(name))
                {
                    throw new InvalidOperationException("שמות צריכים להכיל תווים מסוימים בלבד ואורכם עד 50 תווים");
                }
            }
        }
    }
}
