/*
 * Declares plan storage keyed by string plan, user and device ids. Plans are added and renewed
 * with a start date, an int value and an int validity. They are then changed through status,
 * last-check, value, readjust-percentage and move calls, and each of these takes the updater's id
 * and name. Reads select plans by device, user, status or an Interval, and GetTotal returns totals
 * for a list of users.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Data.User;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserPlan
    {
        /// <summary>
        /// Dates and amounts travel as plain ints and DateTime; referencedPlanId stays null unless
        /// the plan points at another one, and type defaults to TELEMETRY.
        /// </summary>
        UserPlan Add(string creatorId, string userId, string deviceId, DateTime startIn, int value, int validity, UserPlanContract contract, string referencedPlanId = null, EnumUserPlanType type = EnumUserPlanType.TELEMETRY);

        void Update(string planId, string deviceId, string updaterId, string updaterName, DateTime startIn, DateTime lastCheck, int value);
        void Renew(string planId, string updaterId, string updaterName, DateTime startIn, int value, int validity, UserPlanContract contract);
        void UpdateStatus(string planId, string updaterId, string updaterName, EnumPlanStatus status);
        /// <summary>
        /// UpdateLastCheck and UpdateLastCheckByDevices each set one date across a batch; the first
        /// selects plans by plan ids and the second by device ids.
        /// </summary>
        void UpdateLastCheck(List<string> plansId, string updaterId, string updaterName, DateTime date);        
        void UpdateLastCheckByDevices(List<string> devicesId, string updaterId, string updaterName, DateTime date);
        /// <summary>
        /// Takes two new values for every listed plan, newValueNfe alongside newValue.
        /// </summary>
        void UpdateValue(List<string> plansId, string updaterId, string updaterName, int newValue, int newValueNfe);
        void Move(string planId, string updaterId, string updaterName, string newUserId);

        bool HasPlan(string deviceId, EnumUserPlanType type);
        /// <summary>
        /// The type filter is nullable and defaults to null, so callers may omit it; the list
        /// overload takes no type at all.
        /// </summary>
        UserPlan GetByDevice(string deviceId, EnumUserPlanType? type = null);
        UserPlan GetLastByDevice(string deviceId);
        List<UserPlan> GetByDevice(List<string> devicesId);
        UserPlan Get(string planId);
        /// <summary>
        /// Here status is nullable, while the GetAll overload below requires one.
        /// </summary>
        List<UserPlan> GetAll(string userId, EnumPlanStatus? status);
        List<UserPlan> NewGetAllByUserIds(List<string> userIds, EnumPlanStatus? status);
        List<UserPlan> GetAll(EnumPlanStatus status);
        UserPlan GetFirstActive(string userId);
        long GetAllCount(EnumPlanStatus status);
        List<UserPlan> GetAllInserted(Interval interval);
        List<UserPlan> GetAllRenewed(Interval interval);
        List<UserPlan> GetAllCancelled(Interval interval);
        List<UserPlan> GetAllToBePaid(string userId);

        List<UserPlanTotalData> GetTotal(List<string> usersId);

        void UpdateReadjustPorcent(string planid, string updaterId, string updaterName, double readjustPorcent);

    }
}
