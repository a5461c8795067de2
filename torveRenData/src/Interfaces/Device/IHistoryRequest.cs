/*
 * Declares storage for history requests tied to an IMEI string. A request is inserted with a
 * request time, description, requesting user and cancel flag, deleted by id or by IMEI, and read
 * by id, by IMEI or by Interval.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device;

public interface IHistoryRequest
{
	void Insert(string imei, DateTime requestDateTime, string description, string userRequestId, bool isCancel);
    void Delete(string id);
	void DeleteFromImei(string imei);
	HistoryRequest Get(string id);
	List<HistoryRequest> GetByImei(string imei);
	List<HistoryRequest> GetByInterval(Interval interval);
}
