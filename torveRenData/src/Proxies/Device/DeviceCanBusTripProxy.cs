/*
 * Stores and queries CAN bus trip records in MongoDB, each tied to a device ObjectId and a
 * CreationTime. Insert and Add write trips. Delete and the list queries match one or more devices
 * within an inclusive CreationTime range taken from an Interval. The two per-device averaging
 * methods each start a filter list with an In condition on device or driver id. They then pass it
 * to GetAverageKilometersPerLiters, which adds further conditions, derives each trip's distance
 * from the odometer readings and sums consumption and distance per id. Id strings go through
 * ObjectId.Parse, so a malformed id throws before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using Enumerable = System.Linq.Enumerable;

namespace _torveRen.Data.Proxies.Device;

public class DeviceCanBusTripProxy : MongoBaseNew<DeviceCanBusTrip>, IDeviceCanBusTrip
{
	public DeviceCanBusTripProxy() : base(false, true, true, true)
  {
  }

	public void Insert(List<DeviceCanBusTrip> trips) => this.MongoInsert<DeviceCanBusTrip>(trips, (InsertManyOptions) null);

	/// <summary>
	/// Both bounds are inclusive, so a trip whose CreationTime equals interval.Start or
	/// interval.End is also removed.
	/// </summary>
	public void Delete(string deviceId, Interval interval) => this.MongoDelete(this.mongoFilter.And(new FilterDefinition<DeviceCanBusTrip>[3]
  {
    this.mongoFilter.Eq<ObjectId>((Expression<Func<DeviceCanBusTrip, ObjectId>>) (x => x.DeviceId), ObjectId.Parse(deviceId)),
    this.mongoFilter.Gte<DateTime>((Expression<Func<DeviceCanBusTrip, DateTime>>) (x => x.CreationTime), interval.Start),
    this.mongoFilter.Lte<DateTime>((Expression<Func<DeviceCanBusTrip, DateTime>>) (x => x.CreationTime), interval.End)
  }));

	/// <summary>
	/// Only the readings passed in are set on the new trip; EngineOn, DriverId and TotalConsumption
	/// are not assigned here, so the filters that test them depend on how those values are set
	/// elsewhere.
	/// </summary>
	public DeviceCanBusTrip Add(
		string deviceId,
		int? startHourmeter,
		int? endHourmeter,
		double? startOdometer,
		double? endOdometer,
		int? startConsumption,
		int? endConsumption,
		List<DeviceCanBusTripRange> speedRange,
		List<DeviceCanBusTripRange> rpmRange,
		List<DeviceCanBusTripRange> acceleratorRange,
		List<DeviceCanBusTripRange> turboRange,
		int? totalNeutralNumber,
		int? totalNeutralTime,
		int? totalAbruptAcceleration,
		int? totalAbruptDeceleration,
		DateTime creationTime)
  {
    DeviceCanBusTrip trip = new DeviceCanBusTrip()
    {
      DeviceId = ObjectId.Parse(deviceId),
      CreationTime = creationTime,
      AcceleratorRange = acceleratorRange,
      EndConsumption = endConsumption,
      EndHourmeter = endHourmeter,
      EndOdometer = endOdometer,
      RpmRange = rpmRange,
      SpeedRange = speedRange,
      StartConsumption = startConsumption,
      StartOdometer = startOdometer,
      StartHourmeter = startHourmeter,
      TotalAbruptAcceleration = totalAbruptAcceleration,
      TotalAbruptDeceleration = totalAbruptDeceleration,
      TotalNeutralNumber = totalNeutralNumber,
      TotalNeutralTime = totalNeutralTime,
      TurboRange = turboRange
    };
    this.MongoInsert<DeviceCanBusTrip>(trip, (InsertOneOptions) null);
    // The returned object is the same instance handed to the insert call.
    return trip;
  }

	public List<ViewDeviceCanBusTrip> GetAllForView(
		List<string> devicesId,
		Interval interval)
  {
		FilterDefinitionBuilder<ViewDeviceCanBusTrip> builders = Builders<ViewDeviceCanBusTrip>.Filter;
		SortDefinitionBuilder<ViewDeviceCanBusTrip> sorts = Builders<ViewDeviceCanBusTrip>.Sort;
		// Works like the single-device GetAll, but reads ViewDeviceCanBusTrip for many devices and
		// sorts only by CreationTime, so trips of different devices interleave in the result.
		return this.MongoListView<ViewDeviceCanBusTrip>(builders.And(builders.In<ObjectId>((Expression<Func<ViewDeviceCanBusTrip, ObjectId>>)(x => x.DeviceId), Enumerable.Select(devicesId, new Func<string, ObjectId>(x => ObjectId.Parse(x)))), builders.Gte<double>((Expression<Func<ViewDeviceCanBusTrip, double>>)(x => x.EngineOn), 15.0), builders.Gte<DateTime>((Expression<Func<ViewDeviceCanBusTrip, DateTime>>)(x => x.CreationTime), interval.Start), builders.Lte<DateTime>((Expression<Func<ViewDeviceCanBusTrip, DateTime>>)(x => x.CreationTime), interval.End)), sorts.Ascending((Expression<Func<ViewDeviceCanBusTrip, object>>)(x => x.CreationTime)));
  }

	public List<DeviceCanBusTrip> GetAll(
		string deviceId,
		Interval interval)
  {
    return this.MongoList(this.mongoFilter.And(new FilterDefinition<DeviceCanBusTrip>[4]
    {
      this.mongoFilter.Eq<ObjectId>((Expression<Func<DeviceCanBusTrip, ObjectId>>) (x => x.DeviceId), ObjectId.Parse(deviceId)),
      this.mongoFilter.Gte<double?>((Expression<Func<DeviceCanBusTrip, double?>>) (x => x.EngineOn), new double?(15.0)),
      this.mongoFilter.Gte<DateTime>((Expression<Func<DeviceCanBusTrip, DateTime>>) (x => x.CreationTime), interval.Start),
      this.mongoFilter.Lte<DateTime>((Expression<Func<DeviceCanBusTrip, DateTime>>) (x => x.CreationTime), interval.End)
    }), this.mongoSort.Ascending((Expression<Func<DeviceCanBusTrip, object>>) (x => x.CreationTime)));
  }

	public List<DeviceCanBusTrip> GetAll(
		List<string> devicesId,
		Interval interval)
  {
    // Unlike the single-device overload, this has no EngineOn condition, and sorting by DeviceId
    // before CreationTime keeps each device's trips contiguous.
    return this.MongoList(this.mongoFilter.And(new FilterDefinition<DeviceCanBusTrip>[3]
    {
      this.mongoFilter.In<ObjectId>((Expression<Func<DeviceCanBusTrip, ObjectId>>) (x => x.DeviceId), Enumerable.Select<string, ObjectId>((IEnumerable<string>) devicesId, (Func<string, ObjectId>) (x => ObjectId.Parse(x)))),
      this.mongoFilter.Gte<DateTime>((Expression<Func<DeviceCanBusTrip, DateTime>>) (x => x.CreationTime), interval.Start),
      this.mongoFilter.Lte<DateTime>((Expression<Func<DeviceCanBusTrip, DateTime>>) (x => x.CreationTime), interval.End)
    }), this.mongoSort.Ascending((Expression<Func<DeviceCanBusTrip, object>>) (x => x.DeviceId)).Ascending((Expression<Func<DeviceCanBusTrip, object>>) (x => x.CreationTime)));
  }

	public List<AverageKilometersPerLiter> GetDeviceAverageKilometersPerLiters(
		List<string> devicesIds,
		Interval interval)
  {
    List<FilterDefinition<DeviceCanBusTrip>> filter = new List<FilterDefinition<DeviceCanBusTrip>>();
    // An empty id list yields an In over an empty array, which matches no document, so the result
    // is empty.
    filter.Add(this.mongoFilter.In<ObjectId>((Expression<Func<DeviceCanBusTrip, ObjectId>>) (x => x.DeviceId), Enumerable.Select<string, ObjectId>((IEnumerable<string>) devicesIds, (Func<string, ObjectId>) (x => ObjectId.Parse(x)))));
    return this.GetAverageKilometersPerLiters(filter, "DeviceId", interval);
  }

	public List<AverageKilometersPerLiter> GetDriverAverageKilometersPerLiters(
		List<string> driversIds,
		Interval interval)
  {
    List<FilterDefinition<DeviceCanBusTrip>> filter = new List<FilterDefinition<DeviceCanBusTrip>>();
    // Each id is lifted to ObjectId? to match the nullable DriverId, so trips without a driver
    // never match.
    filter.Add(this.mongoFilter.In<ObjectId?>((Expression<Func<DeviceCanBusTrip, ObjectId?>>) (x => x.DriverId), Enumerable.Select<string, ObjectId?>((IEnumerable<string>) driversIds, (Func<string, ObjectId?>) (x => ObjectId.Parse(x)))));
    return this.GetAverageKilometersPerLiters(filter, "DriverId", interval);
  }

	/// <summary>
	/// The caller's filter list is extended in place with the conditions below, so a list reused
	/// across calls keeps growing.
	/// </summary>
	public List<AverageKilometersPerLiter> GetAverageKilometersPerLiters(
		List<FilterDefinition<DeviceCanBusTrip>> filter,
		string groupType,
		Interval interval)
  {
    // Trips qualify only with StartOdometer above 0, EngineOn of at least 20 (stricter than the 15
    // used by the listings) and TotalConsumption above 5, all within the interval.
    filter.AddRange((IEnumerable<FilterDefinition<DeviceCanBusTrip>>) new FilterDefinition<DeviceCanBusTrip>[5]
    {
      this.mongoFilter.Gt<double?>((Expression<Func<DeviceCanBusTrip, double?>>) (x => x.StartOdometer), new double?(0.0)),
      this.mongoFilter.Gte<double?>((Expression<Func<DeviceCanBusTrip, double?>>) (x => x.EngineOn), new double?(20.0)),
      this.mongoFilter.Gt<double?>((Expression<Func<DeviceCanBusTrip, double?>>) (x => x.TotalConsumption), new double?(5.0)),
      this.mongoFilter.Gte<DateTime>((Expression<Func<DeviceCanBusTrip, DateTime>>) (x => x.CreationTime), interval.Start),
      this.mongoFilter.Lte<DateTime>((Expression<Func<DeviceCanBusTrip, DateTime>>) (x => x.CreationTime), interval.End)
    });
    // Keeps the grouping field under its own name, copies TotalConsumption and computes Distance
    // as EndOdometer minus StartOdometer; for example, 1200.5 to 1250.5 gives 50.
    BsonDocument projection = new BsonDocument()
    {
      {
        groupType ?? "",
        (BsonValue) ("$" + groupType)
      },
      {
        "TotalConsumption",
        (BsonValue) "$TotalConsumption"
      },
      {
        "Distance",
        (BsonValue) new BsonDocument(
          "$subtract",
          (BsonValue) new BsonArray()
          {
            (BsonValue) "$EndOdometer",
            (BsonValue) "$StartOdometer"
          })
      }
    };
    // Groups by the value of groupType, so _id holds the device or driver id. For example, two
    // trips with consumption 10 and 6 and distances 50 and 30 give Consumption 16 and Distance 80;
    // no ratio is computed in this stage.
    BsonDocument group = new BsonDocument()
    {
      {
        "_id",
        (BsonValue) ("$" + groupType)
      },
      {
        "Consumption",
        (BsonValue) new BsonDocument()
        {
          {
            "$sum",
            (BsonValue) "$TotalConsumption"
          }
        }
      },
      {
        "Distance",
        (BsonValue) new BsonDocument()
        {
          {
            "$sum",
            (BsonValue) "$Distance"
          }
        }
      }
    };
    // Runs the combined filter, then the projection, then the group. The resulting documents are
    // turned into JSON and deserialized, so AverageKilometersPerLiter must map the _id,
    // Consumption and Distance fields.
    return BsonSerializer.Deserialize<List<AverageKilometersPerLiter>>(IAggregateFluentExtensions.Group<BsonDocument>(IAggregateFluentExtensions.Project<DeviceCanBusTrip>(this.MongoAggregate(this.mongoFilter.And((IEnumerable<FilterDefinition<DeviceCanBusTrip>>) filter)), (ProjectionDefinition<DeviceCanBusTrip, BsonDocument>) projection), (ProjectionDefinition<BsonDocument, BsonDocument>) group).ToList<BsonDocument>().ToJson<List<BsonDocument>>());
  }

	/// <summary>
	/// With this unique index, the server rejects a second trip for the same device carrying an
	/// identical CreationTime.
	/// </summary>
	public void CreateIndexes() => this.MongoIndex(this.mongoIndexKeys.Ascending((Expression<Func<DeviceCanBusTrip, object>>) (x => x.DeviceId)).Ascending((Expression<Func<DeviceCanBusTrip, object>>) (x => x.CreationTime)), new CreateIndexOptions()
  {
    Unique = new bool?(true)
  });
}
