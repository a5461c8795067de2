/*
 * Device states; ACTIVE is zero, the default, and None is -1.
 */
using System;

namespace _torveRen.Common.Enumerator
{
    [Flags]
    public enum EnumDeviceStatus
    {
        ACTIVE = 0,
        DELETED = 4,
        NO_DEVICE = 5,
        SWAPPED = 6,
        STOCK = 7,
        None = -1
    }
}
