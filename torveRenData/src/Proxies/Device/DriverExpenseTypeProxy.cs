/*
 * Persists driver expense types in MongoDB, each owned by a user and a branch and carrying a name,
 * a value, a period and an active flag. Add inserts a new document, and Exists lets callers check
 * a name within a user and branch beforehand. The Update, Delete and Get calls address one
 * document by its id string. Listings are sorted by name, either for one user across all branches
 * or for one branch filtered by active state, and CreateIndexes enforces the user, branch and name
 * uniqueness in the database itself.
 */
using System.Collections.Generic;

using _torveRen.Data.Framework;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;

using MongoDB.Bson;
using MongoDB.Driver;
using System.Linq.Expressions;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Proxies.Device
{
	//******************************************************************************************************
	// Classe DriverExpenseTypeProxy
	//******************************************************************************************************

	public class DriverExpenseTypeProxy : MongoBaseNew<DriverExpenseType>, IDriverExpenseType
	{
		public DriverExpenseTypeProxy() : base(true, true, true, true, false)
		{
		}

		#region Insert / Update

		/// <summary>
		/// Both id strings go through ObjectId.Parse, which throws on text that is not a valid
		/// ObjectId, so nothing is inserted in that case; CreationTime is stamped here in UTC.
		/// </summary>
		public DriverExpenseType Add(string userId, string branchId, string name, long value, Period period, bool status)
		{
			var expenseType = new DriverExpenseType()
			{
				BranchId = ObjectId.Parse(branchId),
				UserId = ObjectId.Parse(userId),
				Name = name,
				CreationTime = DateTimeUtil.UtcNow,
				Value = value,
				Period = period,
				IsActive = status
			};

			MongoInsert(expenseType);

			return expenseType;
		}

		#endregion

		#region Exists / Update / Delete / CreateIndex

		public bool Exists(string userId, string branchId, string name)
		{
			// The name is compared with plain equality, so the check is case-sensitive.
			var mongoResult = MongoCount(mongoFilter.And(
				mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
				mongoFilter.Eq(x => x.BranchId, ObjectId.Parse(branchId)),
				mongoFilter.Eq(x => x.Name, name)));

			return mongoResult > 0;
		}

		/// <summary>
		/// Only the editable fields are set; UserId, BranchId and CreationTime keep their inserted
		/// values. Once the unique index exists, a new name that clashes within the same user and
		/// branch is refused by the database.
		/// </summary>
		public void Update( string expenseTypeId, string name, long value, Period period, bool status )
		{
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseTypeId)),
						mongoUpdate.Combine(
							mongoUpdate.Set(x => x.Name, name),
							mongoUpdate.Set(x => x.Value, value),
							mongoUpdate.Set(x => x.Period, period),
							mongoUpdate.Set(x => x.IsActive, status)));
		}

		public void Update( string expenseTypeId, bool isActive )
		{
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseTypeId)),
						mongoUpdate.Combine(
							mongoUpdate.Set(x => x.IsActive, isActive)));
		}

		public void Delete( string expenseTypeId )
		{
			MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseTypeId)));
		}

		internal void CreateIndexes()
		{
			MongoIndex(mongoIndexKeys.Ascending(x => x.UserId).Ascending(x => x.BranchId).Ascending(x => x.Name), new CreateIndexOptions { Unique = true });
		}
    
		#endregion

		#region Selects

		public DriverExpenseType Get( string expenseTypeId )
		{
			return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseTypeId)));
		}

		public List<DriverExpenseType> GetAll( string userId )
		{
			return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoSort.Ascending(x => x.Name));
		}

		/// <summary>
		/// IsActive is matched exactly, so passing false returns only the inactive types, not all
		/// of them.
		/// </summary>
		public List<DriverExpenseType> GetAllByBranch( string branchId, bool isActive )
		{
			return MongoList(mongoFilter.And(
								mongoFilter.Eq(x => x.BranchId, ObjectId.Parse(branchId)),
								mongoFilter.Eq(x => x.IsActive, isActive)),
							mongoSort.Ascending(x => x.Name));
		}
		#endregion
	}
}
