/*
 * Declares storage for plan summaries: insert one, or read one by plan type and a cutoff date.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserPlanSummary
    {
        void Insert(UserPlanSummary summary);
        UserPlanSummary Get(EnumUserPlanType type, DateTime before);
    }
}
