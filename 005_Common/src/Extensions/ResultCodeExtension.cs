using System;

namespace Common.Extensions
{
    public static class ResultCodeExtension
    {
        /// <summary>
        /// The Description text of the member, as EnumDescription gives it.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return value.EnumDescription();
        }

        /// <summary>
        /// The member's number as text, e.g. "4".
        /// </summary>
        public static string GetNumericString(this Enum value)
        {
            return Convert.ToInt32(value).ToString();
        }
    }
}
