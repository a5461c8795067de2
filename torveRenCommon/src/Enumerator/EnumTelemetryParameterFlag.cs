/*
 * Bit flags for telemetry parameters. None is 0 and Hide is 1, so flags combine with | and are
 * tested with &. Any new member needs its own power of two.
 */
using System;

namespace _torveRen.Common.Enumerator
{
    [Flags]
    public enum EnumTelemetryParameterFlag
    {
        None = 0,
        Hide = 1,
    }
}
