/*
 * Stores at most one telephone per user and type. Save looks up the existing entry by user and
 * type, then either builds a new one or changes the number of the one it found, and MongoSave
 * writes the result. Lookup by number matches on digits only, in a JavaScript expression run by
 * the server.
 */
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using _torveRen.Common.Utilities;
using _torveRen.Common.Text;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Domain;
using _torveRen.Data.Interfaces.User;
using _torveRen.Data.Framework.Context;

namespace _torveRen.Data.Proxies.User
{
	public class UserTelephoneProxy : MongoBase<UserTelephone, MongoPrimary>, IUserTelephone
	{
		public UserTelephone Save(string userId, string number, EnumTelephoneType telephoneType)
		{
			// The number is checked against a length of 0 to 25 before any lookup.
			Asserter.Check(number, minLength: 0, maxLength: 25);

			UserTelephone userTel = Get(userId, telephoneType);
			if (userTel == null)
			{
				userTel = new UserTelephone
				{
					ID_User = ObjectId.Parse(userId),
					Number = number,
					Type = telephoneType.ToInt(),
					CreationTime = DateTimeUtil.UtcNow,
					Timestamp = DateTimeUtil.UtcNow.Ticks
				};
			}
			else
			{
				// An existing entry keeps its CreationTime and Type. Only Number and the
				// tick-based Timestamp change.
				userTel.Number = number;
				userTel.Timestamp = DateTimeUtil.UtcNow.Ticks;
			}

			MongoSave(userTel);

			return userTel;
		}

		public List<UserTelephone> Get(string telephoneNumber)
		{
			// The stored Number has its non-digits removed by the JavaScript replace, so "(11)
			// 9999-0000" becomes "1199990000". The input goes through Text.OnlyNumbers and is
			// placed inside the script string. The query runs as a $where expression, which is
			// evaluated against each document.
			return MongoSelect(Query.Where(MongoDB.Bson.BsonJavaScript.Create(
				$"this.Number.replace(/[^\\d]/g, '') == " +
				$"'{Text.OnlyNumbers(telephoneNumber, "")}'"
			))).ToList();
		}

		public List<UserTelephone> GetAll()
		{
			return MongoSelect().ToList();
		}

		public UserTelephone Get(string userId, EnumTelephoneType telephoneType)
		{
			// Type is compared as the int that ToInt returns, which is the same form Save stores.
			return MongoSingle(Query.And(
					Query.EQ(PropertyName<UserTelephone>(x => x.ID_User, false), ObjectId.Parse(userId)),
					Query.EQ(PropertyName<UserTelephone>(x => x.Type, false), telephoneType.ToInt())
				), true);
		}

		public List<UserTelephone> GetAll(string userId)
		{
			return MongoSelect(
				Query.EQ(PropertyName<UserTelephone>(x => x.ID_User, false), ObjectId.Parse(userId))
			).ToList();
		}

		internal void CreateIndexes()
		{
		}
	}
}
