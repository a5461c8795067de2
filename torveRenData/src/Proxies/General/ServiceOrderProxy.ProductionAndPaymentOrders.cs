/*
 * Updates stored ServiceOrder documents in MongoDB to attach, change or detach their production
 * order and payment order, along with files, invoices and diagnostic review reasons. Each method
 * builds a list of update definitions, merges them with mongoUpdate.Combine and applies them
 * through MongoUpdate or Update, so all fields change in one write. Most methods also record a
 * ServiceOrderTimeLine entry with the acting user and the current UTC time. Production-order
 * writes match on both ProductionOrder.Id and ProductionOrder.Version, so a version the document
 * no longer holds matches nothing and changes nothing.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;
using System.Linq.Expressions;

namespace _torveRen.Data.Proxies.General
{
    public partial class ServiceOrderProxy : MongoBaseNew<ServiceOrder>, IServiceOrder
    {
        /// <summary>
        /// ObjectId.Parse is applied to creatorId, installerId, assignedToId and productionOrderId,
        /// so each must be a valid ObjectId string or the call throws before anything is written.
        /// </summary>
        public void UpdateProductionOrder(string creatorId, string creatorName, string productionOrderId, int? version, string installerId, string installerName, string assignedToId, string assignedToName,
            DateTime? expectedStartTime, string address, string installerAddress, EnumShipmentType shipmentType, string shippingAddress, string shippingObservation,
            string responsible, EnumProductOrderStatus? productionStatus, EnumServiceOrderStatus? serviceStatus, List<string> serialNumbers)
        {
            // Every field in this list is overwritten unconditionally, so passing null for an
            // address or observation stores null, and serialNumbers replaces the whole stored
            // list. The timeline entry is added with AddToSet, but its fresh timestamp keeps it
            // from matching an existing entry. When productionStatus is null, the interpolated
            // description shows empty quotes.
            List<UpdateDefinition<ServiceOrder>> updates = new()
            {
                mongoUpdate.Set(x => x.InstallerId, ObjectId.Parse(installerId)),
                mongoUpdate.Set(x => x.InstallerName, installerName),
                mongoUpdate.Set(x => x.AssignedToId, ObjectId.Parse(assignedToId)),
                mongoUpdate.Set(x => x.AssignedToName, assignedToName),
                mongoUpdate.Set(x => x.ExpectedStartTime, expectedStartTime == null ? null : expectedStartTime.Value.ToUtc()),
                mongoUpdate.Set(x => x.Address, address),
                mongoUpdate.Set(x => x.InstallerAddress, installerAddress),
                mongoUpdate.Set(x => x.ResponsibleObservation, responsible),
                mongoUpdate.Set(x => x.ProductionOrder.ShipmentType, shipmentType),
                mongoUpdate.Set(x => x.ProductionOrder.ShipmentAddress, shippingAddress),
                mongoUpdate.Set(x => x.ProductionOrder.ShipmentObservation, shippingObservation),
                mongoUpdate.Set(x => x.ProductionOrder.SerialNumbers, serialNumbers),
                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Ordem de produção atualizada '{productionStatus}'."
                })
            };

            // The two statuses are added only when supplied, so a null leaves the stored status
            // unchanged.
            if (productionStatus != null)
                updates.Add(mongoUpdate.Set(x => x.ProductionOrder.Status, productionStatus));

            if (serviceStatus != null)
                updates.Add(mongoUpdate.Set(x => x.Status, serviceStatus));

            // Atualizando tempo de espera
            if (serviceStatus != null){
                // The SLA stop list is updated in its own call, before and separately from the
                // combined update below. It receives the same id and version.
                UpdateSlaStopListByProductOrderId(productionOrderId, version, serviceStatus); 
            }

            // The version is part of the match as an optimistic check. A null version matches only
            // documents whose ProductionOrder.Version is null or missing.
            MongoUpdate(mongoFilter.And(
                mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productionOrderId)),
                mongoFilter.Eq(x => x.ProductionOrder.Version, version)),
                mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// Detaches a production order only while the service order is still IN_PRODUCTION and the
        /// version matches. It then clears ProductionOrder and SlaStops and returns the status to
        /// NEW_REQUEST. In any other status the filter matches nothing and no timeline entry is
        /// written.
        /// </summary>
        public void DeleteProductionOrder(string creatorId, string creatorName, string productionOrderId, int? version)
        {
            List<UpdateDefinition<ServiceOrder>> updates = new()
            {
                mongoUpdate.Unset(x => x.ProductionOrder),
                mongoUpdate.Unset(x => x.SlaStops),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.NEW_REQUEST),
                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Ordem de produção deletada."
                })
            };

            MongoUpdate(mongoFilter.And(
                mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productionOrderId)),
                mongoFilter.Eq(x => x.ProductionOrder.Version, version),
                mongoFilter.Eq(x => x.Status, EnumServiceOrderStatus.IN_PRODUCTION)),
                mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// Performs the same detach as DeleteProductionOrder, but matches the service order by its
        /// own id. It has no version or status condition and writes no timeline entry.
        /// </summary>
        public void RemoveServiceOrderFromProductionOrder(string idOs)
        {
            List<UpdateDefinition<ServiceOrder>> updates = new()
            {
                mongoUpdate.Unset(x => x.ProductionOrder),
                mongoUpdate.Unset(x => x.SlaStops),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.NEW_REQUEST)
            };

            MongoUpdate(mongoFilter.And(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(idOs))),
                mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// Clears PaymentOrder on every service order whose id is in idsList, matched with a single
        /// In filter. An empty list matches no document. No timeline entry is recorded.
        /// </summary>
        public void RemoveServiceOrderFromPaymentOrder(List<string> idsList)
        {
            List<UpdateDefinition<ServiceOrder>> updates = new()
            {
                mongoUpdate.Unset(x => x.PaymentOrder)
            };

            MongoUpdate(mongoFilter.In(x => x.Id, idsList.Select(ObjectId.Parse)),
                        mongoUpdate.Combine(updates));
        }
        /// <summary>
        /// Returns false and writes nothing unless the review flag is set and at least one reason
        /// is given. Otherwise each reason is turned into its resource text, and any value without
        /// a case becomes an empty string. For example, [WITHOUT_SIGNAL, INCORRECT_PROVIDER] yields
        /// "&lt;text1&gt;, &lt;text2&gt;" inside the warning message. Update stores the enum list
        /// and that message, and the method returns true once the call completes.
        /// </summary>
        public bool UpdateDiagnosticReviewReasons(string updaterId, string updaterName, string serviceOrderId, bool diagnosticReview, List<EnumServiceOrderFinishWarningsReasons> diagnosticReviewReasons)
        {
            if (!diagnosticReview || diagnosticReviewReasons == null || diagnosticReviewReasons.Count == 0)
                return false;

            IEnumerable<string> reasons = diagnosticReviewReasons.Select(s =>
            {
                return s switch
                {
                    EnumServiceOrderFinishWarningsReasons.WITHOUT_SIGNAL => Resources.Erp.ServiceOrder.Index.FinishWarningsReasonsWITHOUT_SIGNAL,
                    EnumServiceOrderFinishWarningsReasons.INCORRECT_PROVIDER => Resources.Erp.ServiceOrder.Index.FinishWarningsReasonsINCORRECT_PROVIDER,
                    EnumServiceOrderFinishWarningsReasons.INCORRECT_CONFIG_OF_IDENTIFIER => Resources.Erp.ServiceOrder.Index.FinishWarningsReasonsINCORRECT_CONFIG_OF_IDENTIFIER,
                    EnumServiceOrderFinishWarningsReasons.DIDNT_TEST_IDENTIFIER => Resources.Erp.ServiceOrder.Index.FinishWarningsReasonsDIDNT_TEST_IDENTIFIER,
                    EnumServiceOrderFinishWarningsReasons.INCORRECT_CONFIG_OF_MAXIO => Resources.Erp.ServiceOrder.Index.FinishWarningsReasonsINCORRECT_CONFIG_OF_MAXIO,
                    _ => ""
                };
            });

            Update(updaterId, updaterName, serviceOrderId, $"Atenção: Serviço finalizado com pendências - \"{String.Join(", ", reasons)}\"",
                mongoUpdate.Set(x => x.DiagnosticReviewReasons, diagnosticReviewReasons));

            return true;
        }
        /// <summary>
        /// Matches by PaymentOrder.Id alone, with no version check. AddToSet skips a file entry
        /// only when both key and name equal an existing one, so the same fileId with a different
        /// name is stored a second time.
        /// </summary>
        public void AddPaymentOrderFile(string creatorId, string creatorName, string paymentOrderId, string fileId, string fileName)
        {
            List<UpdateDefinition<ServiceOrder>> updates = new();

            updates.Add(mongoUpdate.AddToSet(x => x.PaymentOrder.Files, new KeyValueData<string, string>
            {
                Key = fileId,
                Value = fileName
            }));
            updates.Add(mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Arquivo " + fileName + " inserido."
            }));

            MongoUpdate(mongoFilter.Eq(x => x.PaymentOrder.Id, ObjectId.Parse(paymentOrderId)),
                        mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// PullFilter removes every entry in PaymentOrder.Files whose Key equals fileId, including
        /// duplicates. fileName is used only in the timeline text, not to choose what is removed.
        /// </summary>
        public void RemovePaymentOrderFile(string creatorId, string creatorName, string paymentOrderId, string fileId, string fileName)
        {
            List<UpdateDefinition<ServiceOrder>> updates = new();

            updates.Add(mongoUpdate.PullFilter(x => x.PaymentOrder.Files, y => y.Key == fileId));

            updates.Add(mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Arquivo " + fileName + " removido."
            }));

            MongoUpdate(mongoFilter.Eq(x => x.PaymentOrder.Id, ObjectId.Parse(paymentOrderId)),
                mongoUpdate.Combine(updates));
        }
        /// <summary>
        /// Works like AddPaymentOrderFile, but targets ProductionOrder.Invoices and is guarded by
        /// the production order version. A stale version adds neither the invoice nor the timeline
        /// entry.
        /// </summary>
        public void AddProductionOrderInvoice(string creatorId, string creatorName, string productionOrderId, int? version, string invoiceId, string invoiceName)
        {
            List<UpdateDefinition<ServiceOrder>> updates = new();

            updates.Add(mongoUpdate.AddToSet(x => x.ProductionOrder.Invoices, new KeyValueData<string, string>
            {
                Key = invoiceId,
                Value = invoiceName
            }));
            updates.Add(mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Nota fiscal " + invoiceName + " inserida."
            }));

            MongoUpdate(mongoFilter.And(
                mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productionOrderId)),
                mongoFilter.Eq(x => x.ProductionOrder.Version, version)),
                mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// Removes every invoice whose Key equals invoiceId. The removal and its timeline entry
        /// apply only when both the id and the version match.
        /// </summary>
        public void RemoveProductionOrderInvoice(string creatorId, string creatorName, string productionOrderId, int? version, string invoiceId, string invoiceName)
        {
            List<UpdateDefinition<ServiceOrder>> updates = new();

            updates.Add(mongoUpdate.PullFilter(x => x.ProductionOrder.Invoices, y => y.Key == invoiceId));

            updates.Add(mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Nota fiscal " + invoiceName + " removida."
            }));

            MongoUpdate(mongoFilter.And(
                mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productionOrderId)),
                mongoFilter.Eq(x => x.ProductionOrder.Version, version)),
                mongoUpdate.Combine(updates));
        }
    }
}
