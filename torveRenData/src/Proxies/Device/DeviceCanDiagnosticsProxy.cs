/*
 * Keeps CAN and OBD diagnostic records per device in MongoDB, found by the device's ObjectId.
 * UpdateDeviceCanDiagnostics upserts, overwriting CanProperties, OBDProperties and CreationTime of
 * the matching record. Get returns the first match, and Delete removes every record for the
 * device. Insert adds a record without checking for an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class DeviceCanDiagnosticsProxy : 
  MongoBaseNew<DeviceCanDiagnostics>,
  IDeviceCanDiagnostics
{
	public DeviceCanDiagnosticsProxy() : base(false, true, true, true)
  {
  }

	public void Insert(DeviceCanDiagnostics diagnostics) => this.MongoInsert<DeviceCanDiagnostics>(diagnostics, (InsertOneOptions) null);

	public void Delete(string deviceId) => this.MongoDelete(this.mongoFilter.Eq<ObjectId>((Expression<Func<DeviceCanDiagnostics, ObjectId>>) (x => x.DeviceId), ObjectId.Parse(deviceId)));

	public DeviceCanDiagnostics Get(string deviceId) => this.MongoFirstOrDefault(this.mongoFilter.Eq<ObjectId>((Expression<Func<DeviceCanDiagnostics, ObjectId>>) (x => x.DeviceId), ObjectId.Parse(deviceId)));

	/// <summary>
	/// When nothing matches, MongoDB creates a document holding the DeviceId from the equality
	/// filter plus the three set fields. Other fields of diagnostics are never written by this
	/// call.
	/// </summary>
	public void UpdateDeviceCanDiagnostics(string deviceId, DeviceCanDiagnostics diagnostics) => this.MongoUpdate(this.mongoFilter.Eq<ObjectId>((Expression<Func<DeviceCanDiagnostics, ObjectId>>) (x => x.DeviceId), ObjectId.Parse(deviceId)), this.mongoUpdate.Combine((IEnumerable<UpdateDefinition<DeviceCanDiagnostics>>) new UpdateDefinition<DeviceCanDiagnostics>[3]
  {
    this.mongoUpdate.Set<CanProperties>((Expression<Func<DeviceCanDiagnostics, CanProperties>>) (x => x.CanProperties), diagnostics.CanProperties),
    this.mongoUpdate.Set<DateTime>((Expression<Func<DeviceCanDiagnostics, DateTime>>) (x => x.CreationTime), diagnostics.CreationTime),
    this.mongoUpdate.Set<OBDProperties>((Expression<Func<DeviceCanDiagnostics, OBDProperties>>) (x => x.OBDProperties), diagnostics.OBDProperties)
  }), new UpdateOptions()
  {
    IsUpsert = true
  });

	/// <summary>
	/// Uniqueness covers DeviceId together with CreationTime, so several records per device with
	/// different times can coexist, and Get returns only the first.
	/// </summary>
	public void CreateIndexes() => this.MongoIndex(this.mongoIndexKeys.Ascending((Expression<Func<DeviceCanDiagnostics, object>>) (x => x.DeviceId)).Ascending((Expression<Func<DeviceCanDiagnostics, object>>) (x => x.CreationTime)), new CreateIndexOptions()
  {
    Unique = new bool?(true)
  });
}
