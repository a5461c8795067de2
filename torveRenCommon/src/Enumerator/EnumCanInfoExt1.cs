using System;

namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Bit flags continuing CAN permissions beyond EnumCanInformation; each new member needs its
    /// own power of two.
    /// </summary>
    [Flags] //Enumeracion CAN com bits para validar permissoes 
    public enum EnumCanInfoExt1 : long
    {
        None = 0
        ,Pitch = 1
        ,EngineLoad = 2
    }
}
