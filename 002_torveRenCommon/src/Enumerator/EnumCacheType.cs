namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Values start at 1 and identify cache kinds, so never reuse a number.
    /// </summary>
    public enum EnumCacheType
    {
        DEVICE = 1,
        DEVICE_SERIAL = 2,
        DEVICEGROUP = 3,
        USER = 4,
        USERGEOFENCE = 5,
        USERPOINTS = 6,
        USERDRIVERS = 7,
        USERMACROS = 8,
        USERBRANCHES = 9,
        COMPANY = 10,
        DRIVER = 11,
        DRIVERGROUP = 12,
        FIPE = 13,
        STATE = 14,
        EMPLOYEE = 15,
        WEATHERSTATIONS = 16,
        USERWEATHERHISTORY = 17,
        WEATHERHISTORY = 18,
        SOIL = 19,
        DM1 = 20,
        WKMOVDAY = 21,
        WKMOVDAY_DEVICEID = 22,
        TEMP = 23,
        VEHICLEINFO = 24,
        VEHICLEINFOGROUP = 25
    }
}
