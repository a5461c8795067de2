/*
 * SIM card carriers numbered 0 to 3. The first carrier, at 0, is also the default of an unset
 * field.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumSimcardCompany
    {
        VODAFONE    = 0,
        ESEYE    = 1,
        ALGAR    = 2,
        CLARO    = 3
    }
}
