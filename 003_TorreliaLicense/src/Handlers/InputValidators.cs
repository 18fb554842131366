/*
 * Checks user details: an Id must pass a nine-digit checksum and an Email must parse as a bare
 * address. The _NullableId variant also accepts a missing Id.
 */
using Torrelia.License.Models;
using System.Net.Mail;

namespace Torrelia.License.Handlers
{
    internal static class InputValidators
    {
        internal static bool ValidUserInfo(this UserInfo userInfo)
        {
            if (userInfo == null) return false;
            return userInfo.Id.IsValidID() && userInfo.Email.IsValidEmail();
        }

        internal static bool ValidUserInfo_NullableId(this UserInfo userInfo)
        {
            if (userInfo == null) return false;
            return userInfo.Id.IsValidID(nullable: true) && userInfo.Email.IsValidEmail();
        }

        private static bool IsValidEmail(this string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        private static bool IsValidID(this string id, bool nullable = false)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // Weights alternate 1 and 2 from the first digit, and doubled digits above 9 lose
                // 9. For "000000018", index 7 gives 1×2=2 and index 8 gives 8, so the sum is 10
                // and the Id is valid. A non-digit makes int.Parse throw FormatException to the
                // caller.
                if (id.Length != 9) return false;
                int sum = 0, num;
                for (int i = 0; i < 9; i++)
                {
                    num = int.Parse(id[i].ToString());
                    num *= ((i % 2) + 1);
                    if (num > 9)
                        num = num - 9;
                    sum = sum + num;
                }
                return (sum % 10 == 0);
            }
            else
                return nullable;

        }
    }
}
