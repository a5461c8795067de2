/*
 * Declares the contract for device share tokens: add one and get it back, read or remove it by id,
 * change only its expiration time, and list tokens for several devices.
 */
namespace _torveRen.Data.Interfaces.Device
{

    using System;
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;

    public interface IDeviceShareToken
    {

        DeviceShareToken Add(DeviceShareToken deviceSharedToken);

        void Update(string id, DateTime expirationTime);

        DeviceShareToken Get(string id);

        void Remove(string id);

        List<DeviceShareToken> GetAll(List<string> deviceId);


    }

}
