/*
 * Input checks that usually throw InvalidOperationException when a value breaks a rule and
 * otherwise return without effect. Several checks accept null or blank input and return early,
 * while the notary license, pages format and settings checks reject it. The notary license and
 * pages checks share IsValidNumber, and the settings check reads the user settings through the
 * injected connector.
 */
using Common.Interfaces;
using Common.Interfaces.IDAL;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace BL
{
    public class ValidatorHandler : IValidator
    {
        private readonly IUserSettingsConnector _userSettingsConnector;
        public ValidatorHandler(IUserSettingsConnector userSettingsConnector)
        {
            _userSettingsConnector = userSettingsConnector;
        }

        public void ValidateIsDigitsOnly(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return;
            }
            foreach (var c in number ?? "")
            {
                // Only ASCII 0–9 pass, so other Unicode digits, such as Arabic-Indic ones, are
                // rejected.
                if (c < '0' || c > '9')
                {
                    throw new InvalidOperationException($"number [{number}] not contain only digits");
                }
            }
        }

        public void ValidateDirectoryPath(string path)
        {
            try
            {
                // GetFullPath checks only the path's syntax, so the directory need not exist. Any
                // exception, including the one for null, becomes InvalidOperationException.
                Path.GetFullPath(path);
            }
            catch (Exception)
            {
                throw new InvalidOperationException($"Invalid directory path [{path}]");
            }
        }

        public void ValidateIsraeliId(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (id.Length != 9)
                {
                    throw new InvalidOperationException($"Invalid Israeli id [{id}]");
                }

                // Digits at even indexes count once and digits at odd indexes count twice, a
                // product above 9 loses 9, and the sum must be a multiple of 10. For example,
                // 000000018 gives 1*2=2 at index 7 plus 8 at index 8, a total of 10, which is
                // valid. A 7 at an odd index counts 14-9=5.
                int total = 0;
                for (int index = 0; index < 9; index++)
                {
                    // A non-digit character makes int.Parse throw FormatException rather than
                    // InvalidOperationException.
                    int item = int.Parse(id[index].ToString());
                    item *= (index % 2) + 1;
                    if (item > 9)
                    {
                        item -= 9;
                    }
                    total += item;
                }
                if (total % 10 != 0)
                {
                    throw new InvalidOperationException($"Invalid Israeli id [{id}]");
                }
            }
        }

        public void ValidateName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            // Allows Hebrew letters, ASCII letters, apostrophes, whitespace and hyphens, from 1 to
            // 50 characters in all.
            var regex = new Regex(@"^[א-ת'a-zA-Z\s\-]{1,50}$");
            if (!regex.IsMatch(name))
            {
                throw new InvalidOperationException($"Invalid name [{name}], name should contain only letters and name should of size from 1 to 50");
            }
        }

        public void ValidateIsSettingsInit()
        {
            if (string.IsNullOrWhiteSpace(_userSettingsConnector.ReadUserSettingsInDBOrCache("ValidateIsSettingsInit").RootFilePath))
            {
                throw new InvalidOperationException($"Settings is not init");
            }
        }

        public void ValidateImageType(string extention)
        {
            if (string.IsNullOrWhiteSpace(extention))
            {
                return;
            }
            // The comparison ignores case but needs the leading dot: .PNG passes and png fails.
            if (extention.ToLower() != ".png" && extention.ToLower() != ".jpeg" && extention.ToLower() != ".jpg" && extention.ToLower() != ".gif")
            {
                throw new InvalidOperationException("Invalid image type. Type should start with dot, for example: '.png'");
            }
        }

        public void ValidateNotaryLicense(string license)
        {
            // The license must be all ASCII digits and fit in an int, so 12345678901 fails the
            // TryParse even though it is digits only.
            if (string.IsNullOrWhiteSpace(license) || !IsValidNumber(license) || !int.TryParse(license, out _))
            {
                throw new InvalidOperationException($"Invalid notary license [{license}]");
            }
        }

        public void ValidateEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return;
            }
            var regex = new Regex(@"^[a-zA-Z0-9_\.-]+@([a-zA-Z0-9-]+\.)+[a-zA-Z]{2,6}$");
            if (!regex.IsMatch(email))
            {
                throw new InvalidOperationException($"Invalid email [{email}]");
            }
        }

        public void ValidatePagesFormat(string pagesNumbers)
        {
            if (string.IsNullOrWhiteSpace(pagesNumbers))
            {
                throw new InvalidOperationException($"Invalid pages format [{pagesNumbers}]");
            }
            // Only the whole string is trimmed, so each comma-separated part must be bare digits:
            // 1,3,5 passes, while 1, 3 and 1-3 fail.
            var datas = pagesNumbers.Trim().Split(',');
            foreach (var data in datas)
            {
                if (!IsValidNumber(data))
                {
                    throw new InvalidOperationException($"Invalid pages format [{pagesNumbers}]");
                }
            }
        }

        private bool IsValidNumber(string item)
        {
            var regex = new Regex(@"^[0-9]+$");
            return regex.IsMatch(item);
        }
    }
}
