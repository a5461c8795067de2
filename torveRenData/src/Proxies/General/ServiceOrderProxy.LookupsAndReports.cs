/*
 * Runs read-only MongoDB queries over service orders: the latest order by a per-year number,
 * fetches by id, device, production order or payment order, and two report queries. Each method
 * builds a filter, and sometimes a sort or projection, with the inherited mongoFilter, mongoSort
 * and mongoProjection builders. It then hands them to the inherited MongoList or
 * MongoFirstOrDefault helpers to run. String ids go through ObjectId.Parse, so a malformed id
 * throws a FormatException before any query is sent. The report methods AND together a required
 * owner condition, optional conditions and a date window picked by an enum, and exclude a fixed
 * set of fields from the results.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.General
{
    public partial class ServiceOrderProxy : MongoBaseNew<ServiceOrder>, IServiceOrder
    {
        #region Get

        /// <summary>
        /// Sorts that year's orders by Number descending and keeps one, so it returns the highest
        /// number issued in the year, or null when the year has none. Example: year Y holds numbers
        /// 3, 9 and 5, so the order numbered 9 is returned.
        /// </summary>
        public ServiceOrder GetLastEntered(int year)
        {
            return MongoList
            (
                filter: mongoFilter.Eq(x => x.Year, year),
                sort: mongoSort.Descending(x => x.Number),
                skip: 0,
                limit: 1
            ).FirstOrDefault();
        }

        /// <summary>
        /// Returns the most recent order for the device whose status is not CANCELLED, or the
        /// default when none qualifies.
        /// </summary>
        public ServiceOrder GetLastNotCanceled(string deviceId)
        {
            var filter = mongoFilter.And
            (
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Ne(x => x.Status, EnumServiceOrderStatus.CANCELLED)
            );

            // Descending Id works as newest-first here because an ObjectId begins with its
            // creation timestamp in seconds.
            return MongoFirstOrDefault(filter, mongoSort.Descending(x => x.Id), false, true);
        }

        /// <summary>
        /// Same lookup as GetLastEntered but on the nested production order's year and number.
        /// Orders without a production order never match the year filter.
        /// </summary>
        public ServiceOrder GetLastEnteredProductionOrder(int year)
        {
            return MongoList
            (
                filter: mongoFilter.Eq(x => x.ProductionOrder.Year, year),
                sort: mongoSort.Descending(x => x.ProductionOrder.Number),
                skip: 0,
                limit: 1
            ).FirstOrDefault();
        }

        /// <summary>
        /// Same as the production-order variant but on the nested payment order's year and number.
        /// </summary>
        public ServiceOrder GetLastEnteredPaymentOrder(int year)
        {
            return MongoList
            (
                filter: mongoFilter.Eq(x => x.PaymentOrder.Year, year),
                sort: mongoSort.Descending(x => x.PaymentOrder.Number),
                skip: 0,
                limit: 1
            ).FirstOrDefault();
        }

        /// <summary>
        /// Equality on _id, so at most one document matches.
        /// </summary>
        public ServiceOrder Get(string orderId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(orderId)));
        }

        /// <summary>
        /// Returns every order linked to the given production order id; an unknown id yields an
        /// empty list.
        /// </summary>
        public List<ServiceOrder> GetAll(string productionOrderId)
        {
            var filter = mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productionOrderId));

            return MongoList(filter);
        }

        /// <summary>
        /// Both conditions must hold, so year 5 with number 12 does not match year 6 with number
        /// 12.
        /// </summary>
        public List<ServiceOrder> GetAllFromOPYearAndNumber(int productionOrderYear, int productionOrderNumber)
        {
            var filter = mongoFilter.And
            (
                mongoFilter.Eq(x => x.ProductionOrder.Year, productionOrderYear),
                mongoFilter.Eq(x => x.ProductionOrder.Number, productionOrderNumber)
            );

            return MongoList(filter);
        }

        public List<ServiceOrder> GetAllPaymentOrder(string paymentOrderId)
        {
            var filter = mongoFilter.Eq(x => x.PaymentOrder.Id, ObjectId.Parse(paymentOrderId));

            return MongoList(filter);
        }

        /// <summary>
        /// An empty devicesId or status list makes its $in condition match nothing, so the result
        /// is empty. This differs from GetReport, where empty lists are ignored.
        /// </summary>
        public List<ServiceOrder> GetAll(List<string> devicesId, List<EnumServiceOrderStatus> status)
        {
            var filterDevice = mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse));
            var filterStatus = mongoFilter.In(x => x.Status, status);

            var filter = mongoFilter.And(filterDevice, filterStatus);

            return MongoList(filter);
        }

        /// <summary>
        /// Sorting ascending by Id gives a stable order, so consecutive pages neither overlap nor
        /// skip documents.
        /// </summary>
        public List<ServiceOrder> GetAll(Paging paging)
        {
            return MongoList
            (
                filter: mongoFilter.Empty,
                paging: paging,
                sort: mongoSort.Ascending(x => x.Id)
            );
        }

        /// <summary>
        /// The empty filter matches every document, so the whole collection is loaded into memory.
        /// </summary>
        public List<ServiceOrder> GetAll()
        {
            return MongoList(mongoFilter.Empty);
        }

        public List<ServiceOrder> GetAllByOrderIds(List<string> orderIds)
        {
            // And with a single argument only wraps the $in filter. Duplicate ids in orderIds
            // still return each document once.
            return MongoList(mongoFilter.And(mongoFilter.In(x => x.Id, orderIds.Select(ObjectId.Parse))));
        }

        public List<ServiceOrder> GetAllByProductOrder(string productOrderId, int? version)
        {
            var filterProductOrder = mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productOrderId));
            // When version is null, this equality matches orders whose production-order version is
            // null or missing, not every version.
            var filterVersion = mongoFilter.Eq(x => x.ProductionOrder.Version, version);

            var filter = mongoFilter.And(filterProductOrder, filterVersion);

            var result = MongoList(filter);

            return result;
        }

        public List<ServiceOrder> GetByDevice(string userId, string deviceId)
        {
            var filterUser = mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId));
            var filterDevice = mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId));

            var filter = mongoFilter.And(filterUser, filterDevice);

            // Sorting happens in memory after the fetch, by Year and then Number. Example: (Y2,1),
            // (Y1,7), (Y1,2) comes back as (Y1,2), (Y1,7), (Y2,1).
            return MongoList(filter).OrderBy(x => x.Year).ThenBy(x => x.Number).ToList();
        }

        /// <summary>
        /// Company-scoped report: companyId is always applied. Each list narrows the result only
        /// when it is non-null and non-empty, so a null or empty list means no restriction on that
        /// field.
        /// </summary>
        public List<ServiceOrder> GetReport(string companyId, List<string> users, List<string> testers, List<string> assigners, List<string> installers, List<EnumServiceOrderType> types, List<EnumServiceOrderMaintenanceReason> maintenanceReasons, List<EnumServiceOrderUninstallReason> uninstallReasons, List<EnumServiceOrderStatus> statuses, EnumServiceOrderReportFilter filter, Interval interval, params System.Linq.Expressions.Expression<Func<ServiceOrder, object>>[] exclude)
        {
            var filters = new List<FilterDefinition<ServiceOrder>>();

            filters.Add(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)));

            if (users is not null && users.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.UserId, users.Select(ObjectId.Parse)));
            }

            if (testers is not null && testers.Count > 0)
            {
                // The tester, assigner, installer and uninstall-reason filters name their fields
                // by string, so these names must match the stored field names exactly.
                filters.Add(mongoFilter.In("TesterId", testers.Select(ObjectId.Parse)));
            }

            if (assigners is not null && assigners.Count > 0)
            {
                filters.Add(mongoFilter.In("AssignedToId", assigners.Select(ObjectId.Parse)));
            }

            if (installers is not null && installers.Count > 0)
            {
                filters.Add(mongoFilter.In("InstallerId", installers.Select(ObjectId.Parse)));
            }

            if (types is not null && types.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.Type, types));
            }

            if (maintenanceReasons is not null && maintenanceReasons.Count > 0)
            {
                // Filters on the value of the nullable maintenance reason. Orders without a reason
                // never match once this filter is active.
                filters.Add(mongoFilter.In(x => x.MaintenanceReason.Value, maintenanceReasons));
            }

            if (uninstallReasons is not null && uninstallReasons.Count > 0)
            {
                filters.Add(mongoFilter.In("UninstallReason", uninstallReasons));
            }

            if (statuses is not null && statuses.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.Status, statuses));
            }

            // The enum picks which date field the interval bounds, and both bounds are inclusive.
            switch (filter)
            {
                case EnumServiceOrderReportFilter.CREATION_TIME:

                    // GenerateNewId(DateTime) builds an id whose timestamp prefix is the given
                    // time. Comparing whole ids against these bounds therefore selects orders by
                    // the second they were created, without a separate creation field.
                    ObjectId startExecute = ObjectId.GenerateNewId(interval.Start);
                    ObjectId endExecute = ObjectId.GenerateNewId(interval.End);

                    filters.Add(mongoFilter.Gte(x => x.Id, startExecute));
                    filters.Add(mongoFilter.Lte(x => x.Id, endExecute));
                    break;

                case EnumServiceOrderReportFilter.END_TIME:
                    filters.Add(mongoFilter.Gte(x => x.EndTime, interval.Start));
                    filters.Add(mongoFilter.Lte(x => x.EndTime, interval.End));
                    break;

                case EnumServiceOrderReportFilter.START_TIME:
                    filters.Add(mongoFilter.Gte(x => x.StartTime, interval.Start));
                    filters.Add(mongoFilter.Lte(x => x.StartTime, interval.End));
                    break;

                case EnumServiceOrderReportFilter.EXPECTED_START_TIME:
                    filters.Add(mongoFilter.Gte(x => x.ExpectedStartTime, interval.Start));
                    filters.Add(mongoFilter.Lte(x => x.ExpectedStartTime, interval.End));
                    break;

                // Any enum value without a case throws. A new report filter value needs a case
                // here and in the other GetReport overload.
                default:
                    throw new Exception($"EnumServiceOrderReportFilter.{filter} not found!");
            }

            // These exclusions keep values, signatures, checklists and product lists out of every
            // report row, so those properties come back unset.
            var projections = new List<ProjectionDefinition<ServiceOrder>>
            {
                mongoProjection.Exclude(p => p.CommissionValue),
                mongoProjection.Exclude(p => p.ServiceValue),
                mongoProjection.Exclude(p => p.ResponsibleDocument),
                mongoProjection.Exclude(p => p.ResponsibleName),
                mongoProjection.Exclude(p => p.ResponsibleSignature),
                mongoProjection.Exclude(p => p.Checklist),
                mongoProjection.Exclude(p => p.Products),
            };

            if (exclude is not null && exclude.Length > 0)
            {
                // Caller-supplied expressions add further exclusions on top of the fixed set. A
                // duplicate of a fixed exclusion just repeats it.
                projections.AddRange(exclude.Select(expression => mongoProjection.Exclude(expression)));
            }

            // The conditions are ANDed, so an order must satisfy the company, every active list
            // filter and the date window.
            return MongoList(mongoFilter.And(filters), mongoProjection.Combine(projections));
        }

        /// <summary>
        /// User-scoped report with at most one type and one status. A null type or status adds no
        /// condition, and the order in which conditions are added does not change the result.
        /// </summary>
        public List<ServiceOrder> GetReport(string userId, Interval interval, EnumServiceOrderType? type, EnumServiceOrderStatus? status, EnumServiceOrderReportFilter filter)
        {
            var filters = new List<FilterDefinition<ServiceOrder>>();

            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));

            switch (filter)
            {
                case EnumServiceOrderReportFilter.CREATION_TIME:

                    ObjectId startExecute = ObjectId.GenerateNewId(interval.Start);
                    ObjectId endExecute = ObjectId.GenerateNewId(interval.End);

                    filters.Add(mongoFilter.Gte(x => x.Id, startExecute));
                    filters.Add(mongoFilter.Lte(x => x.Id, endExecute));
                    break;

                case EnumServiceOrderReportFilter.END_TIME:
                    filters.Add(mongoFilter.Gte(x => x.EndTime, interval.Start));
                    filters.Add(mongoFilter.Lte(x => x.EndTime, interval.End));
                    break;

                case EnumServiceOrderReportFilter.START_TIME:
                    filters.Add(mongoFilter.Gte(x => x.StartTime, interval.Start));
                    filters.Add(mongoFilter.Lte(x => x.StartTime, interval.End));
                    break;

                case EnumServiceOrderReportFilter.EXPECTED_START_TIME:
                    filters.Add(mongoFilter.Gte(x => x.ExpectedStartTime, interval.Start));
                    filters.Add(mongoFilter.Lte(x => x.ExpectedStartTime, interval.End));
                    break;

                default:
                    throw new Exception($"EnumServiceOrderReportFilter.{filter} not found!");
            }

            if (status is not null)
            {
                filters.Add(mongoFilter.Eq(x => x.Status, status.Value));
            }

            if (type is not null)
            {
                filters.Add(mongoFilter.Eq(x => x.Type, type.Value));
            }

            // Repeats the first overload's fixed exclusions inline, so a change to either list
            // must be mirrored in the other to keep both reports returning the same fields.
            return MongoList(mongoFilter.And(filters), mongoProjection.Combine
            (
                mongoProjection.Exclude(p => p.CommissionValue),
                mongoProjection.Exclude(p => p.ServiceValue),
                mongoProjection.Exclude(p => p.ResponsibleDocument),
                mongoProjection.Exclude(p => p.ResponsibleName),
                mongoProjection.Exclude(p => p.ResponsibleSignature),
                mongoProjection.Exclude(p => p.Checklist),
                mongoProjection.Exclude(p => p.Products)
            ));
        }
        #endregion
    }
}
