/*
 * Stores MONITRIIP stop events per device and user, and lists a user's stops within an interval,
 * oldest first. Add passes the time through ToUtc before inserting. The UserId plus DateTime index
 * matches the GetAll query.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class MonitriipStopProxy : MongoBaseNew<MonitriipStop>, IMonitriipStop
{
	public void Add(string userId, string deviceId, EnumMonitriipStopReasonCode type, DateTime dateTime)
	{
		var stop = new MonitriipStop
		{
			DeviceId = ObjectId.Parse(deviceId),
			UserId = ObjectId.Parse(userId),
			DateTime = dateTime.ToUtc(),
			Type = type,
		};
		MongoInsert(stop);
	}

	public List<MonitriipStop> GetAll(string userId, Interval interval)
	{
		// Both interval bounds are inclusive, so a stop exactly at Start or at End is returned.
		return MongoList(
			mongoFilter.And(
			mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
			mongoFilter.Gte(x => x.DateTime, interval.Start),
			mongoFilter.Lte(x => x.DateTime, interval.End)),
			mongoSort.Ascending(x => x.DateTime));
	}

	internal void CreateIndexes()
	{
		MongoIndex(
			mongoIndexKeys.Ascending(x => x.UserId)
			              .Ascending(x => x.DateTime));

	}
}
