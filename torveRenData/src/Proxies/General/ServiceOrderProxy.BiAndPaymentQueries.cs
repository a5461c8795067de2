/*
 * Builds MongoDB queries over service orders and runs them through the inherited MongoList and
 * MongoCount helpers, using the inherited mongoFilter and mongoProjection builders. Each query
 * method starts from an owner condition (CompanyId, or UserId for new installs), adds conditions
 * on status, type, dates or payment state, and joins them with And. Every listing method also
 * passes a projection that leaves out heavy or sensitive fields such as signatures, timeline and
 * checklist. GetAllByCreationTime filters on the document Id instead of a date field, so it relies
 * on ObjectIdFromTime to turn date bounds into Id bounds. GetAllPayment also sorts its results in
 * memory after the query returns.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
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
        #region Payment

        /// <summary>
        /// Retorna a quantidade de serviços com pagamento pendente
        /// </summary>
        /// <param name="companyId">Company Id</param>
        /// <returns>Quantity of ServiceOrder</returns>
        public long GetTotalPayment(string? companyId)
        {
            // Counts the company's orders that have a PaymentOrder whose status is one of the five
            // listed open stages. The Exists condition leaves out orders with no payment order at
            // all. A companyId that is not a valid 24-hex-digit ObjectId string makes
            // ObjectId.Parse throw before any query runs.
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                                              mongoFilter.Exists(x => x.PaymentOrder),
                                              mongoFilter.Or(mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.OPENED),
                                                             mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.AWAITING_PAYMENT),
                                                             mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.SERVICE_VALIDATED),
                                                             mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.DEVICE_VALIDATED),
                                                             mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.INVOICE_RECEIVED)))
                                             );
        }
        #endregion

        #region BI

        /// <summary>
        /// Retorna a lista dos serviços
        /// </summary>
        /// <param name="companyId">CompanyId</param>
        /// <param name="status">status</param>
        /// <returns>Lista de Serviços</returns>
        public List<ServiceOrder?> GetAllByCompany(string? companyId, EnumServiceOrderStatus status)
        {
            // The filters are collected in a list and joined with a single And, so every condition
            // must hold for a document to match.
            var filters = new List<FilterDefinition<ServiceOrder>>();
            filters.Add(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)));

            filters.Add(mongoFilter.Eq(x => x.Status, status));

            // Fields left out by the projection are not read from the database, so on the returned
            // objects those members keep their default values. Callers must not rely on them or
            // save these objects back as complete orders.
            return MongoList(mongoFilter.And(filters), projection: mongoProjection.Combine(
                                                                            mongoProjection.Exclude(p => p.CommissionValue),
                                                                            mongoProjection.Exclude(p => p.ResponsibleDocument),
                                                                            mongoProjection.Exclude(p => p.ResponsibleName),
                                                                            mongoProjection.Exclude(p => p.ResponsibleSignature),
                                                                            mongoProjection.Exclude(p => p.Observations),
                                                                            mongoProjection.Exclude(p => p.TimeLine),
                                                                            mongoProjection.Exclude(p => p.Checklist)));
        }
        #endregion 

        #region BI GetAll

        /// <summary>
        /// Retorna a lista de Ordem de Serviços por status, tipo e tempo final do serviço
        /// </summary>
        /// <param name="companyId">CompanyId</param>
        /// <param name="status">status</param>
        /// <param name="type">type</param>
        /// <param name="endTime">endTime</param>
        /// <returns>Lista de Serviços</returns>
        public List<ServiceOrder?> GetAll(string? companyId, List<EnumServiceOrderStatus> status, List<EnumServiceOrderType> type, Interval endTime = null)
        {
            // Shares its shape with GetAllByCreationTime but bounds EndTime instead of creation
            // time. It also lets the time window be left out.
            var filters = new List<FilterDefinition<ServiceOrder>>();
            filters.Add(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)));

            // The In filters take whole lists, so a document passes when its Status and its Type
            // each appear in the given lists. An empty list matches no documents, so the result
            // would then be empty.
            filters.Add(mongoFilter.In(x => x.Status, status));
            filters.Add(mongoFilter.In(x => x.Type, type));
        
            // With no endTime, orders are returned whatever their end time is. With one, both
            // bounds are inclusive, so an order ending exactly at Start or End is kept.
            if(endTime != null)
            {
                filters.Add(mongoFilter.Gte(x => x.EndTime, endTime.Start));
                filters.Add(mongoFilter.Lte(x => x.EndTime, endTime.End));
            }

            return MongoList(mongoFilter.And(filters), projection: mongoProjection.Combine(
                                                                            mongoProjection.Exclude(p => p.CommissionValue),
                                                                            mongoProjection.Exclude(p => p.ResponsibleDocument),
                                                                            mongoProjection.Exclude(p => p.ResponsibleName),
                                                                            mongoProjection.Exclude(p => p.ResponsibleSignature),
                                                                            mongoProjection.Exclude(p => p.Observations),
                                                                            mongoProjection.Exclude(p => p.TimeLine),
                                                                            mongoProjection.Exclude(p => p.Checklist)));
        }

        /// <summary>
        /// Retorna a lista de Ordem de Serviços por status, tipo e data de criação
        /// </summary>
        /// <param name="companyId">CompanyId</param>
        /// <param name="status">status</param>
        /// <param name="type">type</param>
        /// <param name="interval">interval</param>
        /// <returns>Lista de Serviços</returns>
        public List<ServiceOrder?> GetAllByCreationTime(string? companyId, List<EnumServiceOrderStatus> status, List<EnumServiceOrderType> type, Interval interval)
        {
            // Creation time is not read from a stored field. It is taken from the ObjectId Id,
            // whose first four bytes hold the second the id was generated.
            var filters = new List<FilterDefinition<ServiceOrder>>();
            filters.Add(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)));

            filters.Add(mongoFilter.In(x => x.Status, status));
            filters.Add(mongoFilter.In(x => x.Type, type));
            // The lower bound pads the remaining Id bytes with 0x00 and the upper bound pads them
            // with 0xFF. These are the smallest and largest ids for their seconds, so every order
            // created from the start second through the end second falls inside the range.
            filters.Add(mongoFilter.Gte(x => x.Id, ObjectIdFromTime(interval.Start, 0x00)));
            filters.Add(mongoFilter.Lte(x => x.Id, ObjectIdFromTime(interval.End, 0xFF)));

            return MongoList(mongoFilter.And(filters), projection: mongoProjection.Combine(
                                                                            mongoProjection.Exclude(p => p.CommissionValue),
                                                                            mongoProjection.Exclude(p => p.ResponsibleDocument),
                                                                            mongoProjection.Exclude(p => p.ResponsibleName),
                                                                            mongoProjection.Exclude(p => p.ResponsibleSignature),
                                                                            mongoProjection.Exclude(p => p.Observations),
                                                                            mongoProjection.Exclude(p => p.TimeLine),
                                                                            mongoProjection.Exclude(p => p.Checklist)));
        }
        #endregion

        #region Payment

        /// <summary>
        /// Retorna todos os serviços com pagamento pendente
        /// </summary>
        /// <param name="companyId">Company Id</param>
        /// <returns>Lista de Serviços</returns>
        public List<ServiceOrder?> GetAllPayment(string? companyId)
        {
            // Unlike GetTotalPayment, this query has no Exists check on PaymentOrder. It lists
            // orders in the same five open payment statuses.
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                                             mongoFilter.Or(mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.OPENED),
                                                            mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.AWAITING_PAYMENT),
                                                            mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.SERVICE_VALIDATED),
                                                            mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.DEVICE_VALIDATED),
                                                            mongoFilter.Eq(x => x.PaymentOrder.Status, EnumPaymentOrderStatus.INVOICE_RECEIVED)))
                                             , projection: mongoProjection.Combine(
                                                                            mongoProjection.Exclude(p => p.CommissionValue),
                                                                            mongoProjection.Exclude(p => p.ResponsibleDocument),
                                                                            mongoProjection.Exclude(p => p.ResponsibleName),
                                                                            mongoProjection.Exclude(p => p.ResponsibleSignature),
                                                                            mongoProjection.Exclude(p => p.Observations),
                                                                            mongoProjection.Exclude(p => p.TimeLine),
                                                                            mongoProjection.Exclude(p => p.Checklist)))
                                                            .OrderByDescending(x => x.PaymentOrder.Status == EnumPaymentOrderStatus.OPENED)
                                                            .ThenByDescending(x => x.PaymentOrder.Status == EnumPaymentOrderStatus.AWAITING_PAYMENT)
                                                            .ThenByDescending(x => x.PaymentOrder.Status == EnumPaymentOrderStatus.SERVICE_VALIDATED)
                                                            .ThenByDescending(x => x.PaymentOrder.Status == EnumPaymentOrderStatus.DEVICE_VALIDATED)
                                                            .ThenByDescending(x => x.PaymentOrder.Status == EnumPaymentOrderStatus.INVOICE_RECEIVED)
                                                            .ThenByDescending(x => x.PaymentOrder.Status == EnumPaymentOrderStatus.PAID)
                                                            .ThenBy(x => x.PaymentOrder.ExpectedPayment)
                                                            .ThenBy(x => x.InstallerName).ToList();
        }
        #endregion

        #region Map

        /// <summary>
        /// Retorna a lista de service order
        /// </summary>
        /// <param name="companyId">Company Id</param>
        /// <returns>Lista de ServiceOrder</returns>
        public List<ServiceOrder?> GetAllByCompanyNoFilter(string? companyId)
        {
            // Only the company condition is applied, so this returns every order of the company,
            // whatever its status or type. The usual projection still applies.
            var filters = new List<FilterDefinition<ServiceOrder>>();
            filters.Add(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)));

            return MongoList(mongoFilter.And(filters), projection: mongoProjection.Combine(
                                                                            mongoProjection.Exclude(p => p.CommissionValue),
                                                                            mongoProjection.Exclude(p => p.ResponsibleDocument),
                                                                            mongoProjection.Exclude(p => p.ResponsibleName),
                                                                            mongoProjection.Exclude(p => p.ResponsibleSignature),
                                                                            mongoProjection.Exclude(p => p.Observations),
                                                                            mongoProjection.Exclude(p => p.TimeLine),
                                                                            mongoProjection.Exclude(p => p.Checklist)));
        }
        #endregion

        #region Devoluções

        /// <summary>
        /// Retorna os serviços com os produtos para devolução
        /// </summary>
        /// <param name="companyId">Company id</param>
        /// <param name="userId">User ID</param>
        /// <param name="installerId">Installer ID</param>
        /// <param name="status">Status da devolução</param>
        /// <returns>Lista de Service Order</returns>
        public List<ServiceOrder?> GetAllReturn(string? companyId, string? userId, string? installerId, EnumServiceOrderReturnStatus status)
        {
            // Finds finished, cancelled or unproductive orders of the listed types whose current
            // products are in the requested return status. The results can be narrowed to one user
            // or one installer.
            var filters = new List<FilterDefinition<ServiceOrder>>();
            filters.Add(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)));

            // Only orders whose Type matches one of the values listed in this Or pass this
            // condition.
            filters.Add(mongoFilter.Or(mongoFilter.Eq(x => x.Type, EnumServiceOrderType.MAINTENANCE),
                                       mongoFilter.Eq(x => x.Type, EnumServiceOrderType.UNINSTALL),
                                       mongoFilter.Eq(x => x.Type, EnumServiceOrderType.MAINTENANCE)));

            filters.Add(mongoFilter.Or(mongoFilter.Eq(x => x.Status, EnumServiceOrderStatus.FINISH),
                                       mongoFilter.Eq(x => x.Status, EnumServiceOrderStatus.CANCELLED),
                                       mongoFilter.Eq(x => x.Status, EnumServiceOrderStatus.UNPRODUCTIVE)));

            // The Status condition on the next line is checked against CurrentProducts. This
            // condition requires CurrentProducts to be present.
            filters.Add(mongoFilter.Exists(x => x.CurrentProducts)); //with currentproducts

            filters.Add(mongoFilter.Eq(x => x.CurrentProducts.Status, status));

            // userId and installerId are optional. A null or empty value adds no condition, while
            // a value that is not a valid ObjectId string makes ObjectId.Parse throw.
            if (!string.IsNullOrEmpty(userId))
            {
                filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            }

            if (!string.IsNullOrEmpty(installerId))
            {
                filters.Add(mongoFilter.Eq(x => x.InstallerId, ObjectId.Parse(installerId)));
            }


            return MongoList(mongoFilter.And(filters), projection: mongoProjection.Combine(
                                                                            mongoProjection.Exclude(p => p.CommissionValue),
                                                                            mongoProjection.Exclude(p => p.ResponsibleDocument),
                                                                            mongoProjection.Exclude(p => p.ResponsibleName),
                                                                            mongoProjection.Exclude(p => p.ResponsibleSignature),
                                                                            mongoProjection.Exclude(p => p.Observations),
                                                                            mongoProjection.Exclude(p => p.TimeLine),
                                                                            mongoProjection.Exclude(p => p.Checklist)));
        }
        #endregion

        #region All New Install

        /// <summary>
        /// Retorna todos os serviçoes de implantação pelo userID
        /// </summary>
        /// <param name="userId">Usuário ID</param>
        /// <returns>Lista de ServiceOrder</returns>
        public List<ServiceOrder?> GetAllNewInstall(string? userId)
        {
            // This query is keyed by UserId rather than CompanyId. It returns only orders of type
            // NEW_INSTALL.
            var filters = new List<FilterDefinition<ServiceOrder>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            filters.Add(mongoFilter.Eq(x => x.Type, EnumServiceOrderType.NEW_INSTALL));

            // This projection also leaves out ServiceValue and Products, which the other listing
            // methods return.
            return MongoList(mongoFilter.And(filters), projection: mongoProjection.Combine(
                                                                            mongoProjection.Exclude(p => p.CommissionValue),
                                                                            mongoProjection.Exclude(p => p.ServiceValue),
                                                                            mongoProjection.Exclude(p => p.ResponsibleDocument),
                                                                            mongoProjection.Exclude(p => p.ResponsibleName),
                                                                            mongoProjection.Exclude(p => p.ResponsibleSignature),
                                                                            mongoProjection.Exclude(p => p.Observations),
                                                                            mongoProjection.Exclude(p => p.TimeLine),
                                                                            mongoProjection.Exclude(p => p.Checklist),
                                                                            mongoProjection.Exclude(p => p.Products)));
        }
        #endregion

        /// <summary>
        /// Builds an ObjectId whose four-byte timestamp is the given time, with the other eight
        /// bytes all set to fill. The result can serve as a range bound on Id. A null time makes
        /// time.Value throw, so both interval bounds must be set.
        /// </summary>
        private static ObjectId ObjectIdFromTime(DateTime? time, byte fill)
        {
            // The time is converted to UTC and measured from the Unix epoch, and any fraction of a
            // second is dropped by Math.Floor. For example, 1970-01-01 00:01:40.7 UTC gives 100
            // seconds.
            var seconds = (long)Math.Floor((time.Value.ToUniversalTime() - BsonConstants.UnixEpoch).TotalSeconds);
            // Every byte starts as fill. Only the first four are then overwritten with the
            // timestamp, so the padding stays 0x00 for a lower bound and 0xFF for an upper bound.
            var bytes = Enumerable.Repeat(fill, 12).ToArray();
            // The seconds are written big-endian, most significant byte first, as the ObjectId
            // timestamp layout requires. Each cast keeps only the low eight bits of the shifted
            // value, so 100 seconds becomes the bytes 00 00 00 64.
            bytes[0] = (byte)(seconds >> 24);
            bytes[1] = (byte)(seconds >> 16);
            bytes[2] = (byte)(seconds >> 8);
            bytes[3] = (byte)seconds;
            return new ObjectId(bytes);
        }


    }
}
