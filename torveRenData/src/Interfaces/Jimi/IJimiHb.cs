/*
 * Reads hb_his records by id or by IMEI, where end defaults to null.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Jimi;

public interface IJimiHb
{
    hb_his Get(string id);
    List<hb_his> GetByDeviceImei(string imei, DateTime start, DateTime? end = null);
}
