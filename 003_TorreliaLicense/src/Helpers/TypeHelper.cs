/*
 * Extension method that reports whether an object's runtime type is one of eleven built-in numeric
 * types.
 */
using System;

namespace Torrelia.License.Helpers
{
    public static class TypeHelper
    {
        public static bool IsNumericType(this object o)
        {
            // Works on the TypeCode, so an enum value reports its underlying integer type and
            // counts as numeric. Char, Boolean and String return false, and a null argument
            // throws.
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
    }
}
