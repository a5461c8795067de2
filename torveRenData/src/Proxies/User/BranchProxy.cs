/*
 * Stores a user's branch records in a MongoDB collection through the MongoBase helpers, and clears
 * every cached branch entry after each write. Add builds a new Branch and inserts it. Update and
 * Delete first load the stored record with Get, change it in memory and save the whole record, so
 * the caller's values overwrite the stored ones. Each write then blocks until
 * UserCache.RemoveAllBranches finishes, so the next read goes back to the database. The overloads
 * without cfop and tax arguments leave those fields untouched.
 */
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _torveRen.Common.Text;

namespace _torveRen.Data.Proxies.User
{
    public class BranchProxy : MongoBase<Branch, MongoSecondary>, IBranch
    {
        public BranchProxy() : base(true, true, true, false)
        {
        }

        /// <summary>
        /// ObjectId.Parse throws when userId is not a valid ObjectId string, so nothing is stored
        /// for a bad id. The document is normalised with Text.FormatDocument because GetByDocument
        /// formats its argument the same way before matching.
        /// </summary>
        public Branch Add(string userId, string name, string email, string document, string document2, string landline, string postcode, string street,
            string county, string city, string state, string description, string cfop, bool taxSameCity, EnumUserTax taxType, string country, bool isInactive)
        {
            var branch = new Branch
            {
                ID_User = ObjectId.Parse(userId),
                Name = name,
                Document = Text.FormatDocument(document),
                Description = description,
                City = city,
                CreationTime = DateTimeUtil.UtcNow,
                County = county,
                Document2 = document2,
                Landline = landline,
                Postcode = postcode,
                State = state,
                Street = street,
                Email = email,
                Cfop = cfop,
                Country = country,
                IsInactive = isInactive,
                TaxSetting = new TaxSetting()
                {
                    Tax = taxType,
                    SameCity = taxSameCity
                }
            };

            MongoAdd(branch);

            // Waiting on the task means the call returns only after the branch cache is cleared.
            // Without the wait, a read made right after Add could still get the old cached list.
            Task.Run(async () => { await UserCache.RemoveAllBranches(); }).Wait();

            return branch;
        }

        /// <summary>
        /// Works like the first Add but never assigns Cfop or TaxSetting on the new branch.
        /// </summary>
        public Branch Add(string userId, string name, string email, string document, string document2, string landline, string postcode, string street,
            string county, string city, string state, string description, string country, bool isInactive)
        {
            var branch = new Branch
            {
                ID_User = ObjectId.Parse(userId),
                Name = name,
                Document = Text.FormatDocument(document),
                Description = description,
                City = city,           
                CreationTime = DateTimeUtil.UtcNow,
                County = county,
                Document2 = document2,
                Landline = landline,
                Postcode = postcode,
                State = state,
                Street = street,
                Email = email,
                Country = country,
                IsInactive = isInactive,
            };

            MongoAdd(branch);

            Task.Run(async () => { await UserCache.RemoveAllBranches(); }).Wait();

            return branch;
        }

        public Branch Update(string branchId, string name, string email, string document, string document2, string landline, string postcode, string street,
            string county, string city, string state, string description, string cfop, bool taxSameCity, EnumUserTax taxType, string country, bool isInactive)
        {
            // branchId must name a stored branch. Get returns null for a null or empty id or for
            // no match, and the first assignment below would then throw.
            var branch = Get(branchId);

            branch.Name = name;
            branch.Document = Text.FormatDocument(document);
            branch.Description = description;
            branch.City = city;
            branch.County = county;
            branch.Country = country;
            branch.Document2 = document2;
            branch.Landline = landline;
            branch.Postcode = postcode;
            branch.State = state;
            branch.Street = street;
            branch.Email = email;
            branch.Cfop = cfop;

            branch.IsInactive = isInactive;

            // A record saved without a tax setting has a null TaxSetting. Creating one here keeps
            // the two writes below from throwing.
            if (branch.TaxSetting == null)
                branch.TaxSetting = new TaxSetting();

            branch.TaxSetting.SameCity = taxSameCity;
            branch.TaxSetting.Tax = taxType;

            MongoSave(branch);

            Task.Run(async () => { await UserCache.RemoveAllBranches(); }).Wait();

            return branch;
        }

        /// <summary>
        /// Cfop and TaxSetting keep their stored values in this overload, because the loaded record
        /// is saved as it is apart from the fields set here.
        /// </summary>
        public Branch Update(string branchId, string name, string email, string document, string document2, string landline, string postcode, string street,
            string county, string city, string state, string description, string country, bool isInactive)
        {
            var branch = Get(branchId);

            branch.Name = name;
            branch.Document = Text.FormatDocument(document);
            branch.Description = description;
            branch.City = city;
            branch.County = county;
            branch.Country = country;
            branch.Document2 = document2;
            branch.Landline = landline;
            branch.Postcode = postcode;
            branch.State = state;
            branch.Street = street;
            branch.Email = email;

            branch.IsInactive = isInactive;

            MongoSave(branch);

            Task.Run(async () => { await UserCache.RemoveAllBranches(); }).Wait();

            return branch;
        }

        /// <summary>
        /// This is a soft delete: the record stays in the collection with IsInactive set, so GetAll
        /// with onlyActive false still returns it. Like Update, it throws if branchId names no
        /// branch.
        /// </summary>
        public void Delete(string branchId)
        {
            var branch = Get(branchId);

            branch.IsInactive = true;

            MongoSave(branch);

            Task.Run(async () => { await UserCache.RemoveAllBranches(); }).Wait();
        }

        public Branch Get(string branchId)
        {
            // A null or empty id returns null here instead of reaching ObjectId.Parse, which would
            // throw.
            if (!string.IsNullOrEmpty(branchId))
                return MongoSingle(Query.EQ(PropertyName<Branch>(x => x.ID), ObjectId.Parse(branchId)));

            return null;
        }

        public Branch GetByDocument(string document)
        {
            // Matches on the formatted document and on Deleted being false. IsInactive is not
            // checked, so a branch removed through Delete can still be found here.
            return MongoSingle(Query.And(Query.EQ(PropertyName<Branch>(x => x.Document), Text.FormatDocument(document)), 
                Query.EQ(PropertyName<Branch>(x => x.Deleted), false)));
        }

        public List<Branch> GetAll(string userId, bool? onlyActive = null)
        {
            // onlyActive is compared against IsInactive. With true, only branches whose IsInactive
            // is false are kept; with false, only inactive ones are kept; with null, no filter is
            // applied. Both paths sort by Name, then by City.
            if (onlyActive != null)
                return MongoSelect(x => x.ID_User == ObjectId.Parse(userId) && x.IsInactive != onlyActive)
                    .OrderBy(x => x.Name).ThenBy(x => x.City).ToList();
            else
                return MongoSelect(x => x.ID_User == ObjectId.Parse(userId))
                    .OrderBy(x => x.Name).ThenBy(x => x.City).ToList();
        }

        public List<Branch> GetAll()
        {
            // Returns every branch of every user, unsorted and unfiltered.
            return MongoSelect().ToList();
        }
    }
}
