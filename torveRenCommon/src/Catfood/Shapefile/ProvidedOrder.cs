/*
 * Byte order choice, where Big is 0 and Little is 1.
 */
namespace _torveRen.Common.Catfood.Shapefile
{
    public enum ProvidedOrder
    {
        Big = 0,
        Little = 1
    }
}
