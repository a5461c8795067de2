/*
 * Keeps named driver groups per user in MongoDB, each group holding a list of driver id strings.
 * Changes to a group are read-modify-write: Get loads it, the name or list is changed in memory,
 * and MongoSave writes the whole document back. Lookups by id, user and name use the Query
 * builders with PropertyName for field names. The bulk removals and listings use MongoSelect with
 * lambda expressions instead.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.Device
{
	public class DriverGroupProxy : MongoBase<DriverGroup, MongoPrimary>, IDriverGroup
	{
		public DriverGroupProxy() : base(true, true, true, false)
		{
		}

		#region Insert / Update

		/// <summary>
		/// Only Add trims the name. The list starts empty so that later AddDriver calls can append
		/// to it.
		/// </summary>
		public DriverGroup Add( string userId, string name )
		{
			var group = new DriverGroup()
			{
				ID_User = ObjectId.Parse(userId),
				Name = name.Trim(),
				Drivers = new List<string>()
			};

			MongoAdd(group);

			return group;
		}

		public void Update( string groupId, string name )
		{
			var group = Get(groupId);

			group.Name = name;

			MongoSave(group);
		}

		/// <summary>
		/// No duplicate check is made, so adding the same driver twice stores it twice.
		/// </summary>
		public void AddDriver( string groupId, string driverId )
		{
			var group = Get(groupId);

			group.Drivers.Add(driverId);

			MongoSave(group);
		}
		#endregion

		#region Consultas / Exists

		public bool DoesDriverBelongToAnyGroup( string userId, string driverId )
		{
			// Query.In on the array field with a single value matches groups whose Drivers list
			// contains driverId.
			var query = Query.And(Query.EQ(PropertyName<DriverGroup>(x => x.ID_User), ObjectId.Parse(userId)),
								  Query.In(PropertyName<DriverGroup>(x => x.Drivers), new List<BsonValue>() { driverId }));

			var mongoResult = MongoSingle(query);

			return (mongoResult != null);
		}

		/// <summary>
		/// Regex.Escape makes characters such as '.' or '(' in the name match literally instead of
		/// acting as regex syntax.
		/// </summary>
		public bool IsGroup( string userId, string name )
		{
			// The name is matched whole and case-insensitively.
			var query = Query.And(Query.EQ(PropertyName<DriverGroup>(x => x.ID_User), ObjectId.Parse(userId)),
								  Query.Matches(PropertyName<DriverGroup>(x => x.Name), BsonRegularExpression.Create(new Regex("^" + Regex.Escape(name) + "$", RegexOptions.IgnoreCase))));

			var mongoResult = MongoSingle(query);

			return (mongoResult != null);
		}

		#endregion

		#region Deletes

		public void DeleteDriver( string groupId, string driverId )
		{
			var group = Get(groupId);

			// List.Remove drops only the first occurrence, so a driver that was added twice still
			// remains once.
			group.Drivers.Remove(driverId);

			MongoSave(group);
		}

		public void DeleteFromAnyGroup( string driverId )
		{
			// The matches are copied with ToList before the loop, and each DeleteDriver call
			// reloads its group by id and saves it again.
			var querie = MongoSelect(x => x.Drivers.Contains(driverId));

			foreach (var item in querie.ToList())
			{
				DeleteDriver(item.ID_String, driverId);
			}
		}

		public void DeleteFromAnyGroup( string driverId, string userId )
		{
			// Same as the overload above, but limited to groups owned by userId.
			var querie = MongoSelect(x => x.ID_User == ObjectId.Parse(userId) && x.Drivers.Contains(driverId));

			foreach (var item in querie.ToList())
			{
				DeleteDriver(item.ID_String, driverId);
			}
		}

		public void Delete( string groupId )
		{
			MongoDelete(Query.EQ(PropertyName<DriverGroup>(x => x.ID), ObjectId.Parse(groupId)));
		}
		#endregion

		#region Selects

		public DriverGroup Get( string groupId )
		{
			var query = Query.EQ(PropertyName<DriverGroup>(x => x.ID), ObjectId.Parse(groupId));

			return MongoSingle(query);
		}

		public List<DriverGroup> GetAll( string userId )
		{
			var querie = MongoSelect(x => x.ID_User == ObjectId.Parse(userId));

			return querie.OrderBy(x => x.Name).ToList();
		}

		public List<DriverGroup> GetAllByDriverId( string driverId )
		{
			var querie = this.MongoSelect(x => x.Drivers.Contains(driverId));

			return querie.OrderBy(x => x.Name).ToList();
		}
		#endregion

		internal void CreateIndexes()
		{
		}
	}
}
