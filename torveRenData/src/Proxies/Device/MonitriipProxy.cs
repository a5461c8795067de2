/*
 * Queues MONITRIIP events per device until they are marked sent. Each typed Add method starts from
 * SetMonitriip, which fills the shared identity fields and stamps CreationTime. It then sets Type
 * and only the fields of that event kind before inserting. GetAll pulls unsent records oldest
 * first by CreationTime, and UpdateAsSent flags one record so later GetAll calls skip it. InTrip
 * reads the newest TRIP record to tell whether a trip is open.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class MonitriipProxy : MongoBaseNew<Monitriip>, IMonitriip
{
	/// <summary>
	/// Builds the fields every event shares. CreationTime is stamped here rather than taken from
	/// the caller, so GetAll and InTrip order records by insertion time, not by eventTime.
	/// </summary>
	private Monitriip SetMonitriip(string userId, string deviceId, string plate, string imei, DateTime eventTime)
	{
		return new Monitriip
		{
			DeviceId = ObjectId.Parse(deviceId),
			UserId = ObjectId.Parse(userId),
			Plate = plate,
			EventTime = eventTime,
			Imei = imei,
			CreationTime = DateTimeUtil.UtcNow
		};
	}

	/// <summary>
	/// Inserts the records as given. SetMonitriip is not applied here, so CreationTime, Type and
	/// the other fields must already be set by the caller.
	/// </summary>
	public void AddLocation(List<Monitriip> data)
	{
		MongoInsert(data);
	}

	public void AddLocation(
		string userId,
		string deviceId,
		string plate,
		string imei,
		DateTime eventTime,
		double speed,
		int travelledDistance,
		EnumMonitriipEngineSituation engineSituation,
		EnumMonitriipDoorSituation doorSituation)
	{
		var retorno = SetMonitriip(userId, deviceId, plate, imei, eventTime);
		retorno.Type = EnumMonitriipType.LOCATION;
		retorno.Speed = speed;
		retorno.TravelledDistance = travelledDistance;
		retorno.EngineSituation = engineSituation;
		retorno.DoorSituation = doorSituation;
		MongoInsert(retorno);
	}

	public void AddDriver(
		string userId,
		string deviceId,
		string plate,
		string imei,
		DateTime eventTime,
		string driverId,
		EnumMonitriipEventType eventType)
	{
		var retorno = SetMonitriip(userId, deviceId, plate, imei, eventTime);
		retorno.Type = EnumMonitriipType.DRIVER;
		retorno.DriverId = ObjectId.Parse(driverId);
		retorno.EventType = eventType;
		MongoInsert(retorno);
	}

	public void AddStop(
		string userId,
		string deviceId,
		string plate,
		string imei,
		DateTime eventTime,
		EnumMonitriipStopReasonCode stopReasonCode)
	{
		var retorno = SetMonitriip(userId, deviceId, plate, imei, eventTime);
		retorno.Type = EnumMonitriipType.STOP;
		retorno.StopReasonCode = stopReasonCode;
		MongoInsert(retorno);
	}

	public void AddStartEndTrip(string userId,
		string deviceId,
		string plate,
		string imei,
		DateTime eventTime,
		string lineId,
		EnumMonitriipEventType eventType)
	{
		var retorno = SetMonitriip(userId, deviceId, plate, imei, eventTime);
		retorno.Type = EnumMonitriipType.TRIP;
		retorno.LineId = ObjectId.Parse(lineId);
		retorno.EventType = eventType;
		MongoInsert(retorno);
	}

	public void UpdateAsSent(string itemId)
	{
		MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(itemId)), mongoUpdate.Set(x => x.Sent, true));
	}

	public List<Monitriip> GetAll(int numberToTake = 1000)
	{
		return MongoList(mongoFilter.Eq(x=>x.Sent, false), mongoSort.Ascending(x=>x.CreationTime), 0, numberToTake);
	}

	/// <summary>
	/// Reads the latest start or end trip event for this device. It reports being in a trip only
	/// when that event is a start; with no such event it returns false.
	/// </summary>
	public bool InTrip(string deviceId)
	{
		// Only TRIP records count, and the newest by CreationTime decides. For example, after a
		// START and then an END, the result is false.
		var last = MongoFirstOrDefault(
			mongoFilter.And(
			mongoFilter.Eq(x=>x.DeviceId, ObjectId.Parse(deviceId)),
			mongoFilter.Eq(x=>x.Type, EnumMonitriipType.TRIP)),
			mongoSort.Descending(x=>x.CreationTime));
		if (last is not null && !last.Id.ToString().Equals(""))
		{
			return last.EventType == EnumMonitriipEventType.START;
		}
		return false;
	}

	internal void CreateIndexes()
    {
		// Matches GetAll, which filters on Sent and orders by CreationTime.
		MongoIndex(mongoIndexKeys.Ascending(x => x.Sent).Ascending(x => x.CreationTime));
		// This is a TTL index: MongoDB removes each record about 30 days after its CreationTime,
		// whether or not it was sent.
		MongoIndex(mongoIndexKeys.Ascending(x => x.CreationTime), new CreateIndexOptions()
        {
	        ExpireAfter = TimeSpan.FromDays(30)
        });
    }
}
