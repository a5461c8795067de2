/*
 * Stores per-user notation goals, keeping the Value text alongside a ValueInSeconds derived from
 * it by DateTimeUtil.HourMinuteToSeconds. Insert and Update both recompute ValueInSeconds whenever
 * they write Value, so the two fields stay in step.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class NotationGoalProxy : MongoBaseNew<NotationGoal>, INotationGoal
{
	public void Insert(NotationGoal notationGoal)
	{
		notationGoal.ValueInSeconds = DateTimeUtil.HourMinuteToSeconds(notationGoal.Value);
		MongoInsert(notationGoal);
	}

	public void Delete(string id)
	{
		MongoDelete(mongoFilter.Eq(x=>x.Id, new ObjectId(id)));
	}

	public void Update(string id, string value)
	{
		MongoUpdate(
			mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), 
			mongoUpdate.Combine(
				mongoUpdate.Set(x=>x.Value, value),
				mongoUpdate.Set(x=>x.ValueInSeconds, DateTimeUtil.HourMinuteToSeconds(value))
				));
	}

	public NotationGoal Get(string id)
	{
		return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
	}

	public List<NotationGoal> GetAllByUser(string userId)
	{
		return MongoList(mongoFilter.And(
			mongoFilter.Eq(x=>x.UserId, ObjectId.Parse(userId))));
	}

	/// <summary>
	/// Returns the first goal that matches both the user and the notation code, or the default when
	/// none matches.
	/// </summary>
	public NotationGoal GetByCode(int code, string userId)
	{
		return MongoFirstOrDefault(
			mongoFilter.And(
			mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
			mongoFilter.Eq(x => x.NotationCode, code)));
	}
}
