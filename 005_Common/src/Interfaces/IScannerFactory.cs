/*
 * Declares obtaining an IScan, either the default one or one for a specific ScanDriverType.
 */
using Common.Enums;

namespace Common.Interfaces
{
    public interface IScannerFactory
    {
        IScan GetScanner();

        IScan GetScannerByType(ScanDriverType scanDriverType);
    }
}
