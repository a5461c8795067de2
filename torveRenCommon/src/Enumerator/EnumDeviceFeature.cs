/*
 * Device feature codes 0 to 8, with ALL at zero as the default value.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDeviceFeature
    {
        ALL = 0,
        RPM = 1,
        KEYBOARD = 2,
        SENSORS = 3,
        DELIVERY_CONTROL = 4,
        BLOCKER = 5,
        TEMPERATURE_SENSOR = 6,
        CAN = 7,
        TABLET = 8
    }
}
