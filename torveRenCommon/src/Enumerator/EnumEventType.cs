/*
 * Fifteen event states with explicit values 0 to 14; NONE is 0, the value of an unset field.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumEventType
    {
        NONE = 0,
        TRUE = 1,
        OK = 2,
        TIMEOUT = 3,
        IN = 4,
        OUT = 5,
        ON = 6,
        OFF = 7,
        STOP = 8,
        IGNOFF = 9,
        FAIL = 10,
        REMOVED = 11,
        BREAK = 12,
        MANUAL = 13,
        VIOLATED = 14
    }
}
