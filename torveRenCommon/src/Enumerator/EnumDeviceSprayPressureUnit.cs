/*
 * Pressure units numbered 0 to 4 by position; Psi is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDeviceSprayPressureUnit
    {
        Psi,
        Bar,
        Kpa,
        Pa,
        Milibar
    }
}
