/*
 * Builds MongoDB filters over users and returns lists for selecting installers, active, blocked,
 * judicial, protested, billing and risk-monitoring users. Each method composes a filter with the
 * inherited mongoFilter builder and passes it to the inherited MongoList. Most then sort the
 * returned users by name, creation time or bill due date before turning them into a list. The
 * methods share no state of their own and need no call order. Several treat a user as active when
 * Status is ACTIVE or UNLIMITED.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.User
{
    public partial class UserProxy : MongoBaseNew<Common.Domain.User>, IUser
    {
        /// <summary>
        /// Users must have the INSTALLER privilege and be ACTIVE or UNLIMITED. They are ordered by
        /// Name.
        /// </summary>
        public List<Common.Domain.User> GetAllInstallers()
        {
            return MongoList(mongoFilter.And([
                mongoFilter.Eq(x => x.Privileges, EnumPrivilege.INSTALLER),
                mongoFilter.Or([
                    mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()),
                    mongoFilter.Eq(x => x.Status, EnumUserStatus.UNLIMITED.ToInt())
                ])
            ])).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// ObjectId.Parse throws if companyId is not a valid ObjectId string, before any query
        /// runs.
        /// </summary>
        public List<Common.Domain.User> GetAllActive(string companyId)
        {
            return MongoList(mongoFilter.And([
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoFilter.Or([
                    mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()),
                    mongoFilter.Eq(x => x.Status, EnumUserStatus.UNLIMITED.ToInt())
                ])
            ])).OrderBy(x => x.CreationTime).ToList();
        }

        public List<Common.Domain.User> GetAllActive()
        {
            return MongoList(mongoFilter.Or([
                mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()),
                mongoFilter.Eq(x => x.Status, EnumUserStatus.UNLIMITED.ToInt())
            ])).OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Without extraFilter this matches only on status. With one, the driver translates the
        /// expression and ANDs it with the status test, so it can only narrow the result.
        /// </summary>
        public List<Common.Domain.User> GetAllActive(System.Linq.Expressions.Expression<Func<Common.Domain.User, bool>>? extraFilter = null)
        {
            var filter = mongoFilter.Or([
                mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()),
                mongoFilter.Eq(x => x.Status, EnumUserStatus.UNLIMITED.ToInt())
            ]);

            var combinedFilter = extraFilter != null
                ? mongoFilter.And(filter, mongoFilter.Where(extraFilter))
                : filter;

            return MongoList(combinedFilter).OrderBy(x => x.CreationTime).ToList();
        }


        public List<Common.Domain.User> GetAllToUpdateDriverListEmbedded()
        {
            return MongoList(mongoFilter.Eq(x => x.UpdateDriverListEmbedded, true)).OrderBy(x => x.CreationTime).ToList();
        }

        public List<Common.Domain.User> GetManufacturerUsers(string companyId)
        {
            return MongoList(mongoFilter.And([
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoFilter.Eq(x => x.Privileges, EnumPrivilege.MANUFACTURER)
            ])).OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Each interval is optional. A null interval adds no condition, so with both null every
        /// user of the company is returned. When both are given, a user must fall inside both
        /// ranges. Bounds are inclusive on Start and End.
        /// </summary>
        public List<Common.Domain.User> GetAllBlockedAndUnBlockedUsers(string company, Interval blockedIn, Interval unBlockedIn)
        {
            List<FilterDefinition<Common.Domain.User>> filters = [mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(company))];

            if (blockedIn != null)
            {
                filters.Add(mongoFilter.Gte(x => x.BlockingTime, blockedIn.Start));
                filters.Add(mongoFilter.Lte(x => x.BlockingTime, blockedIn.End));
            }

            if (unBlockedIn != null)
            {
                filters.Add(mongoFilter.Gte(x => x.ActivationTime, unBlockedIn.Start));
                filters.Add(mongoFilter.Lte(x => x.ActivationTime, unBlockedIn.End));
            }

            return MongoList(mongoFilter.And(filters)).OrderBy(x => x.CreationTime).ToList();
        }

        public List<Common.Domain.User> GetAllJudicial()
        {
            return MongoList(mongoFilter.Eq(x => x.Status, EnumUserStatus.JUDICIAL.ToInt())).OrderBy(x => x.CreationTime).ToList();
        }

        public List<Common.Domain.User> GetAllJudicialReturned()
        {
            return MongoList(mongoFilter.Eq(x => x.Status, EnumUserStatus.JUDICIAL_RETURN.ToInt())).OrderBy(x => x.CreationTime).ToList();
        }

        public List<Common.Domain.User> GetAllDeleted()
        {
            return MongoList(mongoFilter.Eq(x => x.Status, EnumUserStatus.DELETED.ToInt())).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// No sort is applied here, so the order is whatever MongoList returns.
        /// </summary>
        public List<Common.Domain.User> GetAllMonitoringActive()
        {
            return MongoList(mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true)).ToList();
        }

        /// <summary>
        /// Only the Enabled test goes into the query. The responsible check runs on the returned
        /// users through Responsibles.Contains.
        /// </summary>
        public List<Common.Domain.User> GetAllMonitoredByResponsible(string responsibleId)
        {
            return MongoList(mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true)).Where(x => x.RiskManagementProgram.Responsibles.Contains(responsibleId)).ToList();
        }
        /// <summary>
        /// The Exists and Eq conditions together match only documents that have
        /// HasBeenSentToProtest stored as true.
        /// </summary>
        public List<Common.Domain.User> GetAllProtestedUsers()
        {
            return MongoList(mongoFilter.And([
                mongoFilter.Exists(x => x.HasBeenSentToProtest),
                mongoFilter.Eq(x => x.HasBeenSentToProtest, true)
                ])).OrderBy(x => x.Name).ToList();
        }

        public List<Common.Domain.User> GetAllRegistryUsers()
        {
            return MongoList(mongoFilter.And([
                mongoFilter.Exists(x => x.HasBeenSentToRegistry),
                mongoFilter.Eq(x => x.HasBeenSentToRegistry, true)
                ])).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Generated bills are listed soonest due first.
        /// </summary>
        public List<Common.Domain.User> GetAllForCharging()
        {
            return MongoList(mongoFilter.Eq(x => x.BillStatus, EnumUserBillStatus.Generated.ToInt())).OrderBy(x => x.BillDueDate).ToList();
        }

        /// <summary>
        /// This filter uses string field names and integer enum values. It keeps only ACTIVE users,
        /// not UNLIMITED ones, and excludes documents whose ID is ObjectId.Empty.
        /// </summary>
        public List<Common.Domain.User> GetAllEmployee()
        {
            return MongoList(mongoFilter.And([
                mongoFilter.Or([
                    mongoFilter.Eq("Privileges", EnumPrivilege.EMPLOYEE.ToInt()),
                    mongoFilter.Eq("Privileges", EnumPrivilege.EMPLOYEE.ToInt())
                ]),
                mongoFilter.Ne(x => x.ID, ObjectId.Empty),
                mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt())
            ])).OrderBy(x => x.Name).ToList();
        }

        public List<Common.Domain.User> GetAllRiskManagement()
        {
            return MongoList(mongoFilter.And([
                mongoFilter.Eq("BusinessType", EnumBusinessType.RISK_MANAGER.ToInt()),
                mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt())
            ])).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// A user matches when PaymentDay equals the day of the month that falls
        /// numberOfDaysBeforeExpiration days ahead. Their LastCheckPayment must also be unset or
        /// earlier than today. The result is not sorted.
        /// </summary>
        public List<Common.Domain.User> GetUsersToCreateBill(int numberOfDaysBeforeExpiration)
        {
            // Taking the date part means "today" starts at midnight UTC. Any LastCheckPayment
            // earlier in the current day therefore still counts as not before today.
            var today = DateTimeUtil.UtcNow.Date;
            // Only the day of the month is compared. For example, on day 28 of a 30-day month with
            // 5 days ahead, the target is day 3 of the next month, so users with PaymentDay 3
            // match.
            var expirationDay = today.AddDays(numberOfDaysBeforeExpiration);

            return MongoList(mongoFilter.And([
            mongoFilter.Eq(x => x.PaymentDay, expirationDay.Day),
            mongoFilter.Or([
                    mongoFilter.Eq(x => x.LastCheckPayment, null),
                    mongoFilter.Lt(x => x.LastCheckPayment, today)
                ])
            ]));
        }


        internal void CreateIndexes()
        {
        }
    }
}
