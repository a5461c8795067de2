/*
 * Video sections, numbered 0 to 6 in order. CONTROL_AREA is 0, so it is the default of an unset
 * field.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumVideoSection
    {
        CONTROL_AREA    = 0,
        TELEMETRY       = 1,
        JOURNEY         = 2,
        MANAGEMENT      = 3,
        MONITRIIP       = 4,
        EQUIPMENT       = 5,
        DEVICE          = 6
    }
}
