/*
 * Declares the contract to read a device's period logs and to record, per action and creation
 * time, the movement periods and the flags that go with them.
 */
namespace _torveRen.Data.Interfaces.Device
{
    using System;
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;

    public interface IDevicePeriodLog
    {

        List<DevicePeriodLog> Get(string deviceId);
        void InsertLogDevicePeriodOfMovement(string deviceId, string actionId, DateTime creationTime, List<Period> periods, bool allowMovementOnHoliday, bool blockAutomatically, bool enableEngineOffAlertInWorkPeriod);

    }
}
