/*
 * Kinds of service order, numbered 0 to 7 with no gaps. NEW_INSTALL is 0, so an order whose type
 * was never assigned reads as a new install.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumServiceOrderType
    {
        NEW_INSTALL             = 0,
        INSTALL_REINSTALLATION  = 1,
        UNINSTALL               = 2,
        MAINTENANCE             = 3,
        UNINSTALL_REINSTALLATION = 4,
        UPGRADE = 5,
        DOWNGRADE = 6,
        UNINSTALL_COMPETITOR = 7
    }
}
