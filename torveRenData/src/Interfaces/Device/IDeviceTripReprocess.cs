/*
 * Declares the contract for trips awaiting reprocessing: insert a batch, read all of them, and
 * delete by a list of ObjectId values.
 */
namespace _torveRen.Data.Interfaces.Device
{
    using MongoDB.Bson;
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;

    public interface IDeviceTripReprocess
    {

        void DeleteAll(List<ObjectId> ids);

        void Insert(List<DeviceTripReprocess> trips);

        List<DeviceTripReprocess> GetAll();
    }
}
