/*
 * File kinds; NONE is 0, the default, and INVOICE_SERVICE is 1.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumFileType
    {
        NONE = 0,
        INVOICE_SERVICE = 1
    }
}
