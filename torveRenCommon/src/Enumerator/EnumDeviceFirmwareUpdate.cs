/*
 * Firmware update stages 1 to 5; zero names no stage.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDeviceFirmwareUpdate
    {
        Created = 1,

        VendorNotified = 2,

        UpdateStarted = 3,

        UpdateFinished = 4,

        CanceledByUser = 5
    }
}
