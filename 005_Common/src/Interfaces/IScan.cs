/*
 * Declares returning scanned data as bytes, and selecting a scanner from an IntPtr with a bool
 * result.
 */
using System;

namespace Common.Interfaces
{
    public interface IScan
    {
        byte[] Scan();

        bool SelectScanner(IntPtr ctr);
    }
}
