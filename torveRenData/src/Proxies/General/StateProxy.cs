/*
 * Adds states with their city lists, replaces a state's cities and lists all states ordered by
 * name. Both writes clear the states held in StateCache after the database write, so later cached
 * reads load the new data.
 */
using System.Collections.Generic;
using _torveRen.Data.Interfaces.General;
using _torveRen.Common.Domain;
using System;
using System.Linq;
using System.Threading.Tasks;
using _torveRen.Data.Framework.Context;
using MongoDB.Driver.Builders;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using _torveRen.Data.Caching;
using Newtonsoft.Json;

namespace _torveRen.Data.Proxies.General
{
    public class StateProxy : MongoBase<State, MongoSecondary>, IState
	{
		#region Constructors

        public StateProxy() : base(true, true, true, false)
		{
			
		}
		
		#endregion
		
		#region  Methods

        public State Add(string name, string code, string capital, List<City> cities)
        {
            var item = new State()
            {
                Capital = capital,
                Cities = cities,
                Code = code,
                CreationTime = DateTimeUtil.UtcNow,
                Name = name
            };

            MongoAdd(item);

            // Wait blocks until the cache is cleared, and a failure surfaces as an
            // AggregateException. Because clearing happens only after MongoAdd, a read that
            // refills the cache afterwards already sees the new state.
            Task.Run(async () =>
            {
                await StateCache.RemoveAllStates();
            }).Wait();

            return item;
        }

        public void Update(string stateId, List<City> cities)
        {
            // The whole Cities array is replaced, not merged with the stored one.
            MongoUpdate(
                Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(stateId)),
                MongoDB.Driver.Builders.Update.SetWrapped(PropertyName(x => x.Cities), cities)
            );

            Task.Run(async () =>
            {
                await StateCache.RemoveAllStates();
            }).Wait();
        }

        public List<State> GetAll()
        {
            return MongoSelect().OrderBy(x => x.Name).ToList();
        }

        #endregion

        #region Private Methods
        internal void CreateIndexes()
        {
        }
        #endregion
    }
}
