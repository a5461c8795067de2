/*
 * Weather station placement stored in a byte: CLOUD is 0, ON_PREMISSE is 1.
 */
namespace _torveRen.Common.Domain
{
    public enum EWeatherStationType : byte 
    {
        CLOUD,
        ON_PREMISSE
    }
}
