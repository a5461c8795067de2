/*
 * Declares storage of dated monthly cost and revenue figures, stamped with the changing user's id
 * and name, and listed by Interval.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IOperationalInformation
    {
        void Add(string creatorId, DateTime informationDate, int monthlyCost, int monthlyRevenue, string updateUserId, string updateUserName);
        /// <summary>
        /// Update has no creatorId parameter, unlike Add.
        /// </summary>
        void Update(string id, DateTime informationDate, int monthlyCost, int monthlyRevenue, string updateUserId, string updateUserName);
        void Delete(string id);
        OperationalInformation Get(string id);
        List<OperationalInformation> GetAll(Interval interval);
    }
}
