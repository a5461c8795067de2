/*
 * Declares a single read of device products that takes no filter.
 */
namespace _torveRen.Data.Interfaces.Device
{

    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;

    public interface IDeviceProduct
    {

        List<DeviceProduct> GetAll();

    }
}
