/*
 * Records MONITRIIP line entries for a device and its user and reads them back oldest first by
 * DateTime. Times go through ToUtc both when a line is added and when the device query builds its
 * lower bound, so stored values and filters use the same conversion. The two indexes in
 * CreateIndexes match the two GetAll overloads: UserId then DateTime, and DeviceId then DateTime.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class MonitriipLineProxy : MongoBaseNew<MonitriipLine>, IMonitriipLine
{
	public void Add(string userId, string deviceId, int identification, string code, string name, EnumMonitriipTripType type,
		EnumMonitriipCodeLineSense direction, DateTime dateTime)
	{
		var line = new MonitriipLine
		{
			DeviceId = ObjectId.Parse(deviceId),
			UserId = ObjectId.Parse(userId),
			Code = code,
			Name = name,
			DateTime = dateTime.ToUtc(),
			Direction = direction,
			Identification = identification,
			Type = type,
		};
		MongoInsert(line);
	}

	public void Delete(string lineId)
	{
		MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(lineId)));
	}

	public MonitriipLine Get(string lineId)
	{
		return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(lineId)));
	}

	public List<MonitriipLine> GetAll(string userId)
	{
		return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoSort.Ascending(x => x.DateTime));
	}

	/// <summary>
	/// Returns the device's lines at or after startFrom, with the bound inclusive, oldest first.
	/// </summary>
	public List<MonitriipLine> GetAll(string deviceId, DateTime startFrom)
	{
		return MongoList(
			mongoFilter.And(
			mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
			mongoFilter.Gte(x => x.DateTime, startFrom.ToUtc())),
			mongoSort.Ascending(x => x.DateTime));
	}

	internal void CreateIndexes()
	{
		MongoIndex(
			mongoIndexKeys.Ascending(x => x.UserId)
			              .Ascending(x => x.DateTime));
		MongoIndex(
			mongoIndexKeys.Ascending(x => x.DeviceId)
			              .Ascending(x => x.DateTime));

	}
}
