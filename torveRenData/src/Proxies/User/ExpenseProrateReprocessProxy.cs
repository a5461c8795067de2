/*
 * Stores expense prorate reprocess entries in MongoDB through MongoBaseNew. Callers insert entries
 * in bulk, list the ones dated before a cutoff, and delete them one at a time by id.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.User
{
    public class ExpenseProrateReprocessProxy : MongoBaseNew<ExpenseProrateReprocess>, IExpenseProrateReprocess
    {
        public ExpenseProrateReprocessProxy() :base(true, true, true , true, false)
        {

        }

        public void InsertBulk(List<ExpenseProrateReprocess> expenses)
        {
            // An empty list is skipped, so no insert is issued with nothing to write. A null list
            // throws on Count.
            if (expenses.Count > 0)
            {
                MongoInsert(expenses);
            }
        }

        public void Delete(ObjectId id)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, id));
        }

        public List<ExpenseProrateReprocess> GetAll(DateTime date)
        {
            // Lt is a strict comparison, so an entry dated exactly at date is left out.
            return MongoList(mongoFilter.Lt(x => x.Date, date));
        }
    }
}
