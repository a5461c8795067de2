/*
 * Reads gps_his records by id, in full, by IMEI with an optional end time, or by an ObjectId.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Jimi;

public interface IJimiGps
{
    gps_his Get(string id);
    List<gps_his> GetAll();
    List<gps_his> GetByDeviceImei(string imei, DateTime start, DateTime? end = null);
    List<gps_his> GetNewPositions(MongoDB.Bson.ObjectId objectId);
}
