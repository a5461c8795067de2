/*
 * Identification methods with explicit values 0 to 2; APP carries Obsolete, so references to it
 * raise a warning.
 */
using System;

namespace _torveRen.Common.Enumerator
{
    public enum EnumDriverIdentificationType
    {
        NONE = 0,
        RFID = 1,
        [Obsolete] APP = 2
    }
}
