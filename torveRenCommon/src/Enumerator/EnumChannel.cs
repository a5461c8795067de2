/*
 * Delivery channels: EMAIL is zero, the default, and PUSH is one.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumChannel
    {
        EMAIL = 0,
        PUSH = 1
    }
}
