/*
 * Decoding result codes; NONE comes first and has the default value zero.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EBcDecodeError
    {
        NONE,
        BAD_FORMED,
        EVENT_UNKNOWN,
        CHECKSUM,
        INSERTION_DEVICE_GPS_FAIL
    }        
}
