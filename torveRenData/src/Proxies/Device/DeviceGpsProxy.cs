/*
 * Stores and edits GPS position records of devices in a MongoDB collection through the helpers of
 * the inherited base class. Positions are keyed by their own ObjectId and linked to a device
 * through ID_Device; every string id is parsed with ObjectId.Parse, so a malformed id throws
 * before any query is sent. Inserts, single and bulk field updates, deletes and two lookups of the
 * previous position all share the collection settings fixed in the constructor. Several members
 * order or filter by CreationTime, so rewriting that field with UpdatePosition changes what those
 * members return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.Device;

public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
{
	/// <summary>
	/// Passes the caller's duplicate-key choice and three fixed true flags to the base, then
	/// switches on the inherited temp-collection fields and sets a fixed 48-hour start time in UTC,
	/// so every instance uses the same collection settings.
	/// </summary>
	public DeviceGpsProxy(bool doThrowDuplicateKeyException = false)
		: base(doThrowDuplicateKeyException, true, true, true)
	{
		doUseTempCollection = true;
		doUseTempCollection48Hr = true;
		tempCollectionStarTimeUtc48Hr = DateTimeUtil.ToUtc(new DateTime(2017, 12, 25));
	}

	/// <summary>
	/// Acknowledged write concern makes the insert wait for the server to confirm the write before
	/// the result is returned.
	/// </summary>
	public bool Add(DeviceGps deviceGps)
	{
		return MongoAdd(deviceGps, WriteConcern.Acknowledged);
	}

	/// <summary>
	/// Sorts the batch by CreationTime before inserting, so records reach the server oldest first
	/// whatever order the caller built them in; OrderBy is stable, so positions with equal times
	/// keep their input order, and a null list throws from LINQ.
	/// </summary>
	public bool Add(List<DeviceGps> bulk)
	{
		return MongoAddBatch((from x in bulk
							 orderby x.CreationTime
							 select x).ToList(), new MongoInsertOptions
							 {
								 WriteConcern = WriteConcern.Acknowledged
							 });
	}

	/// <summary>
	/// Matches the device and the exact CreationTime value, so a time that differs by even a tick
	/// finds nothing and null is returned.
	/// </summary>
	public DeviceGps GetDeviceGpsByCreationTime(string deviceId, DateTime Time)
	{
		List<IMongoQuery> query = new List<IMongoQuery>
		{
			Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.CreationTime, false), Time),
			Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID_Device, false), ObjectId.Parse(deviceId))
		};
		DeviceGps result = MongoSingle(Query.And(query), SortBy.Ascending(PropertyName<DeviceGps>((DeviceGps x) => x.CreationTime, false)), true);
		if (result == null)
		{
			return null;
		}
		return result;
	}

	/// <summary>
	/// Writes every event flag, geofence, point of interest, event list, speed and location at once
	/// as a single combined update on one position.
	/// </summary>
	public void UpdateEvent(string deviceGpsId, bool speedExceed, bool NormalSpeedReturn, bool idlingTimeExceed, bool driverNotIdentified, bool driverNotAuthenticated, string ibutton, string driverId, List<EnumEventLogType> events, DeviceGeoFence geoFence, DevicePointOfInterest pointOfInterest, int speed, LocationNew location)
	{
		List<UpdateBuilder> updateBuilders = new List<UpdateBuilder>();
		updateBuilders.Add(Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceEvent.SpeedExceed, false), speedExceed));
		updateBuilders.Add(Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceEvent.NormalSpeedReturn, false), NormalSpeedReturn));
		updateBuilders.Add(Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceEvent.IdlingTimeExceed, false), idlingTimeExceed));
		updateBuilders.Add(Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceEvent.DriverNotIdentified, false), driverNotIdentified));
		updateBuilders.Add(Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceEvent.DriverNotAuthenticated, false), driverNotAuthenticated));
		updateBuilders.Add(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.GeoFence, false), geoFence));
		updateBuilders.Add(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.PointOfInterest, false), pointOfInterest));
		updateBuilders.Add(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.EventsType, false), events));
		updateBuilders.Add(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.Speed, false), speed));
		updateBuilders.Add(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.Location, false), location));
		// This is the same list object, so the conditional additions below join the same combined
		// update.
		List<UpdateBuilder> updateElement = updateBuilders;
		// An empty iButton leaves both stored iButton fields as they are instead of blanking them;
		// a present one goes to the top-level field and to DeviceComm.
		if (!string.IsNullOrEmpty(ibutton))
		{
			updateElement.Add(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.Ibutton, false), ibutton));
			updateElement.Add(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceComm.IButton, false), ibutton));
		}
		// A missing driver id, or one equal to ObjectId.Empty, leaves the stored DriverId
		// unchanged.
		if (!string.IsNullOrEmpty(driverId) && driverId != ObjectId.Empty.ToString())
		{
			updateElement.Add(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.DriverId, false), ObjectId.Parse(driverId)));
		}
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.Combine(updateElement));
	}

	public void UpdateLocation(string deviceGpsId, LocationNew location)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.Combine(Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.Location, false), location)));
	}

	/// <summary>
	/// The In query together with UpdateFlags.Multi updates every listed position; without Multi
	/// the server would change only the first match.
	/// </summary>
	public void UpdateLocation(List<string> gpsId, LocationNew location)
	{
		MongoUpdate(Query.In(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), from x in gpsId
																					select BsonValue.Create(ObjectId.Parse(x))), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.Location, false), location), UpdateFlags.Multi);
	}

	public void UpdatePointOfInterest(string deviceGpsId, DevicePointOfInterest pointOfInterest)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.PointOfInterest, false), pointOfInterest));
	}

	public void UpdateGeoFence(string deviceGpsId, DeviceGeoFence geoFence)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.GeoFence, false), geoFence));
	}

	public void UpdateCanBus(string deviceGpsId, DeviceCanBus deviceCanBus)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceCanBus, false), deviceCanBus));
	}

	public void UpdateComm(string deviceGpsId, DeviceComm deviceComm)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceComm, false), deviceComm));
	}

	public void UpdateLinearInput(string deviceGpsId, DeviceLinearInput deviceLinearInput)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceLinearInput, false), deviceLinearInput));
	}

	/// <summary>
	/// Sets only the odometer inside DeviceCanBus on all listed positions, leaving the other CAN
	/// bus fields untouched.
	/// </summary>
	public void UpdateCanOdometerBulk(List<string> deviceGpsId, int? odometer)
	{
		MongoUpdate(Query.In(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), from x in deviceGpsId
																					select BsonValue.Create(ObjectId.Parse(x))), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceCanBus.Odometer, false), odometer), UpdateFlags.Multi);
	}

	/// <summary>
	/// Replaces the whole DeviceLinearInput subdocument, the same write as UpdateLinearInput.
	/// </summary>
	public void UpdateGpsOdometer(string deviceGpsId, DeviceLinearInput input)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceLinearInput, false), input));
	}

	public void UpdateEngineRunning(string deviceGpsId, bool engineRunning)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.SetWrapped(PropertyName<DeviceGps>((DeviceGps x) => x.EngineRunning, false), engineRunning));
	}

	/// <summary>
	/// Sets DriverId and DeviceComm.IButton together on every listed position; the HashSet keeps
	/// ids from repeating in the In list.
	/// </summary>
	public void UpdateDriver(HashSet<string> positionsId, string driverId, string ibutton)
	{
		MongoUpdate(Query.In(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), from x in positionsId
																					select BsonValue.Create(ObjectId.Parse(x))), Update.Combine(Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DriverId, false), ObjectId.Parse(driverId)), Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceComm.IButton, false), ibutton)), UpdateFlags.Multi);
	}

	/// <summary>
	/// Moves the listed positions to another device by rewriting ID_Device, which changes what the
	/// device-scoped deletes and lookups below will find.
	/// </summary>
	public void UpdateDeviceId(HashSet<string> positionsId, string deviceId)
	{
		MongoUpdate(Query.In(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), from x in positionsId
																					select BsonValue.Create(ObjectId.Parse(x))), Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.ID_Device, false), ObjectId.Parse(deviceId)), UpdateFlags.Multi);
	}

	/// <summary>
	/// Updates only Location.RoadType through a dotted path, keeping the rest of the stored
	/// location.
	/// </summary>
	public void UpdateRoadType(string deviceGpsId, EnumRoadType roadType)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(deviceGpsId)), Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.Location.RoadType, false), roadType));
	}

	/// <summary>
	/// Same write as UpdateDriver, plus TrueDriver set to true on each listed position.
	/// </summary>
	public void UpdateTrueDriver(HashSet<string> positionsId, string driverId, string ibutton)
	{
		MongoUpdate(Query.In(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), from x in positionsId
																					select BsonValue.Create(ObjectId.Parse(x))), Update.Combine(Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DriverId, false), ObjectId.Parse(driverId)), Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DeviceComm.IButton, false), ibutton), Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.TrueDriver, false), true)), UpdateFlags.Multi);
	}

	public void DeleteAllPositions(string deviceId)
	{
		MongoDelete(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID_Device, false), ObjectId.Parse(deviceId)));
	}

	/// <summary>
	/// Removes only positions of this device whose MemoryIndex equals the given value exactly.
	/// </summary>
	public void DeleteAllPositionsForMemoryIndex(ObjectId deviceID, uint memoryIndex)
	{
		MongoDelete(Query.And(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID_Device, false), deviceID), Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.MemoryIndex, false), memoryIndex)));
	}

	/// <summary>
	/// LT is strict: a position stamped exactly at the given time is kept, and the time is passed
	/// through ToUtc before comparing.
	/// </summary>
	public void DeleteAllBefore(string deviceId, DateTime before)
	{
		MongoDelete(Query.And(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID_Device, false), ObjectId.Parse(deviceId)), Query.LT(PropertyName<DeviceGps>((DeviceGps x) => x.CreationTime, false), before.ToUtc())));
	}

	/// <summary>
	/// GTE removes the position holding this memory index as well as every higher one for the
	/// device; for example, with 10 the indexes 10, 11 and 12 all go.
	/// </summary>
	public void DeleteAllAfter(string deviceId, long memoryIndex)
	{
		MongoDelete(Query.And(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID_Device, false), ObjectId.Parse(deviceId)), Query.GTE(PropertyName<DeviceGps>((DeviceGps x) => x.MemoryIndex, false), memoryIndex)));
	}

	public void Delete(string positionId)
	{
		MongoDelete(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(positionId)));
	}

	/// <summary>
	/// Reads the two newest positions by CreationTime and tests the second one, the position before
	/// the latest; for stored times 1, 2 and 3 the list is [3, 2] and time 2 is checked, and with
	/// fewer than two stored positions the result is false.
	/// </summary>
	public bool IsLastEdn2On(string deviceId)
	{
		List<DeviceGps> gps = MongoSelect(Query.And(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID_Device, false), ObjectId.Parse(deviceId))), SortBy.Descending(PropertyName<DeviceGps>((DeviceGps x) => x.CreationTime, false)), 2, true).ToList();
		if (gps.Count() < 2)
		{
			return false;
		}
		return gps[1].DeviceInput.Edn2 == EnumEventType.ON.ToInt();
	}

	/// <summary>
	/// Same rule as IsLastEdn2On, comparing the Edn3 input of the second-newest position with ON.
	/// </summary>
	public bool IsLastEdn3On(string deviceId)
	{
		List<DeviceGps> gps = MongoSelect(Query.And(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID_Device, false), ObjectId.Parse(deviceId))), SortBy.Descending(PropertyName<DeviceGps>((DeviceGps x) => x.CreationTime, false)), 2, true).ToList();
		if (gps.Count() < 2)
		{
			return false;
		}
		return gps[1].DeviceInput.Edn3 == EnumEventType.ON.ToInt();
	}

	/// <summary>
	/// Overwrites CreationTime, which moves the position within every ordering and time filter used
	/// in this class.
	/// </summary>
	public void UpdatePosition(string gpsId, DateTime dateTime)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(gpsId)), Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.CreationTime, false), dateTime));
	}

	/// <summary>
	/// Stores ObjectId.Empty instead of removing the field, the value that UpdateEvent declines to
	/// write as a driver.
	/// </summary>
	public void RemoveDriverId(string gpsId)
	{
		MongoUpdate(Query.EQ(PropertyName<DeviceGps>((DeviceGps x) => x.ID, false), ObjectId.Parse(gpsId)), Update.Set(PropertyName<DeviceGps>((DeviceGps x) => x.DriverId, false), ObjectId.Empty));
	}
}
