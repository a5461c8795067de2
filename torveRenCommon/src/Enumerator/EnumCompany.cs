/*
 * Two company codes with explicit values zero and one.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumCompany
    {
        KUHN = 0,
        NORVELIX = 1
    }
}
