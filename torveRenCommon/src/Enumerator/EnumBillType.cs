/*
 * Bill categories with explicit values 0 to 16; OTHER is zero and the default. Values are set by
 * hand, so a new member needs 17 or higher to avoid reusing a value.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumBillType
    {
        OTHER = 0,
        PRODUCTS = 1,
        OTHER_SERVICE = 2,
        TRACKING_SERVICE = 3,
        DEBT_PAYMENT = 4,
        INSTALATION_SERVICE = 5,
        MAINTENANCE_SERVICE = 6,
        UNINSTALATION_SERVICE = 7,
        DEVICE_PAYMENT = 8,
        FINE_PAYMENT = 9,
        UPGRADE_SERVICE = 10,
        DOWNGRADE_SERVICE = 11,
        INSTALATION_REINSTALATION_SERVICE = 12,
        UNINSTALATION__REINSTALATION_SERVICE = 13,
        TRAFFIC_FINE_PAYMENT = 14,
        SAAS_PAYMENT = 15,
        DEVELOPMENT_PAYMENT = 16
    }
}
