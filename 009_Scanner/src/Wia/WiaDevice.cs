// Stand-in for the device side of WIA (Windows Image Acquisition, the Windows COM scanner API
// "WIA"): only the members 009_Scanner's WiaScanner calls. It reaches no device, so each call
// ends as WIA does on a machine without a scanner: a COMException with WIA_S_NO_DEVICE_AVAILABLE.
using System.Runtime.InteropServices;

namespace WIA
{
    public enum WiaDeviceType
    {
        ScannerDeviceType = 1
    }

    public enum WiaImageIntent
    {
        TextIntent = 4
    }

    public enum WiaImageBias
    {
        MaximizeQuality = 131072
    }

    public static class FormatID
    {
        public const string wiaFormatBMP = "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}";
    }

    public class Device
    {
    }

    public class Vector
    {
        private byte[] _data;

        public object get_BinaryData()
        {
            return _data;
        }
    }

    public class ImageFile
    {
        public Vector FileData { get; private set; }
    }

    public class CommonDialog
    {
        private const int WIA_S_NO_DEVICE_AVAILABLE = unchecked((int)0x80210015);

        public Device ShowSelectDevice(WiaDeviceType DeviceType, bool AlwaysSelectDevice, bool CancelError)
        {
            throw new COMException("No WIA device is available", WIA_S_NO_DEVICE_AVAILABLE);
        }

        public ImageFile ShowAcquireImage(WiaDeviceType DeviceType, WiaImageIntent Intent, WiaImageBias Bias, string FormatID, bool AlwaysSelectDevice, bool UseCommonUI, bool CancelError)
        {
            throw new COMException("No WIA device is available", WIA_S_NO_DEVICE_AVAILABLE);
        }
    }
}
