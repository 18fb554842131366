/*
 * Combinable bit flags; for example, NotaryBook | Will has the value 3.
 */
using System;

namespace Common.Enums
{
    [Flags]
    public enum NotaryDataType
    {
        NotaryBook = 1 << 0,
        Will = 1 << 1,
        NotaryBookPrinted = 1 << 2,
        WillPrinted = 1 << 3
    }
}
