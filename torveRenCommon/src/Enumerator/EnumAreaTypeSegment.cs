/*
 * Area segment kinds with Portuguese Description labels; NORMAL is zero, the default.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumAreaTypeSegment
    {
        [Description("Normal")] NORMAL = 0,
        [Description("Manutenção")] MAINTENANCE = 1
    }
}
