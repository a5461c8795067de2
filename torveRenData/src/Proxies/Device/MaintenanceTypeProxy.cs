/*
 * Stores per-user maintenance types in MongoDB through the base-class helpers. Records are keyed
 * by user and name. The list form of Update upserts one document per name, and CreateIndexes makes
 * that pair unique, so repeating a name never creates a second record. The item form of Update
 * targets one document by Id and rewrites only Name, Quantity and Value, so the stored UserId is
 * kept.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class MaintenanceTypeProxy : MongoBaseNew<MaintenanceType>, IMaintenanceType
{
	/// <summary>
	/// Each name gets its own upsert. A name the user already has matches its record and is left as
	/// it is. A missing name is inserted with only UserId and Name set.
	/// </summary>
	public void Update(string userId, List<string> names)
	{
		foreach (var name in names)
		{
			MongoUpdate(
				mongoFilter.And(
				mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
				mongoFilter.Eq(x => x.Name, name)),
				mongoUpdate.Combine(
					mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
					mongoUpdate.Set(x => x.Name, name)),
				new UpdateOptions() { IsUpsert = true });
		}
	}

	public void Add(MaintenanceType item)
	{
		MongoInsert(item);
	}

	public void Update(MaintenanceType item)
	{
		MongoUpdate(
			mongoFilter.Eq(x => x.Id, item.Id),
			mongoUpdate.Combine(
				mongoUpdate.Set(x=>x.Name, item.Name),
				mongoUpdate.Set(x=>x.Quantity, item.Quantity),
				mongoUpdate.Set(x=>x.Value, item.Value)
				));
	}

	public MaintenanceType Get(string id)
	{
		return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
	}

	public MaintenanceType Get(string userId, string name)
	{
		return MongoFirstOrDefault(
			mongoFilter.And(
				mongoFilter.Eq(x=>x.UserId, ObjectId.Parse(userId)),
				mongoFilter.Eq(x=>x.Name, name)
				));
	}

	public List<MaintenanceType> GetAll(string userId)
	{
		return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoSort.Ascending(x => x.Name));
	}

	public void DeleteBulk(List<string> ids)
	{
		MongoDelete(mongoFilter.In(x => x.Id, ids.Select(ObjectId.Parse)));
	}

	internal void CreateIndexes()
	{
		MongoIndex(mongoIndexKeys.Ascending(x => x.UserId).Ascending(x => x.Name), new CreateIndexOptions() { Unique = true });
	}
}
