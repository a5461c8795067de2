/*
 * Two fleet classes with Portuguese display texts; LIGHT (0) is the default.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumFleetType
    {
        [Description("Leve")]
        LIGHT = 0,
        [Description("Pesada")]
        HEAVY = 1
    }
}
