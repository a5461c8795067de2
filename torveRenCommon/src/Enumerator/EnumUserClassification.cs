/*
 * User classes with labels. NONE is 0, so an unset field means unclassified; A to C are 1 to 3.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumUserClassification
    {
        [Description("Nenhum")] NONE = 0,
        [Description("A")] A = 1,
        [Description("B")] B = 2,
        [Description("C")] C = 3
    }
}
