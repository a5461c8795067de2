using _torveRen.Common.Data.General;
using _torveRen.Common.Data;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver.Linq;
using MongoDB.Driver;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System;


namespace _torveRen.Data.Proxies.General
{
    public partial class ServiceOrderProxy : MongoBaseNew<ServiceOrder>, IServiceOrder
    {
        #region Constructor

        public ServiceOrderProxy()
            : base(true, false, true, true, false)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new service order to the system.
        /// </summary>
        /// <param name="companyId">The ID of the company.</param>
        /// <param name="masterId">The ID of the master.</param>
        /// <param name="deviceId">The ID of the device.</param>
        /// <param name="deviceName">The name of the device.</param>
        /// <param name="userId">The ID of the user.</param>
        /// <param name="userName">The name of the user.</param>
        /// <param name="creatorId">The ID of the creator.</param>
        /// <param name="creatorName">The name of the creator.</param>
        /// <param name="installerId">The ID of the installer.</param>
        /// <param name="installerName">The name of the installer.</param>
        /// <param name="assignedToId">The ID of the person assigned to the order.</param>
        /// <param name="assignedToName">The name of the person assigned to the order.</param>
        /// <param name="address">The address for the service order.</param>
        /// <param name="type">The type of service order.</param>
        /// <param name="uninstallReason">The reason for uninstalling, if applicable.</param>
        /// <param name="maintenanceReason">The reason for maintenance, if applicable.</param>
        /// <param name="expectedStartTime">The expected start time of the order.</param>
        /// <param name="contract">The contract associated with the order.</param>
        /// <param name="products">The list of products associated with the order.</param>
        /// <param name="observation">Observations related to the order.</param>
        /// <param name="responsible">The person responsible for the order.</param>
        /// <param name="ticketId">The ID of the ticket associated with the order.</param>
        /// <param name="status">The initial status of the order.</param>
        /// <param name="currentProducts">The current products associated with the order.</param>
        /// <param name="creationTimeUtc">The creation time of the order in UTC.</param>
        /// <returns>The newly created service order.</returns>
        public ServiceOrder Add(string companyId, string masterId, string deviceId, string deviceName, string userId, string userName,
            string creatorId, string creatorName, string installerId, string installerName, string assignedToId, string assignedToName,
            string address, EnumServiceOrderType type, EnumServiceOrderUninstallReason? uninstallReason, EnumServiceOrderMaintenanceReason? maintenanceReason,
            DateTime? expectedStartTime, ServiceOrderContract contract, List<KeyValueData<string, string>> products, string observation, string responsible,
            string? ticketId = null, EnumServiceOrderStatus status = EnumServiceOrderStatus.NEW_REQUEST, ServiceOrderCurrentProducts? currentProducts = null,
            DateTime? creationTimeUtc = null)
        {
            // The id is built from creationTimeUtc when it is given, so CreationTime below (read
            // back from the id) follows that time, kept to whole seconds.
            ObjectId _objectId = creationTimeUtc.HasValue ? ObjectId.GenerateNewId((DateTime)creationTimeUtc) : ObjectId.GenerateNewId();

            //Incrementa na ordem de serviço no ano atual
            int number = 1;
            // Year is the two-digit year of DateTimeUtil.Now (2025 gives 25). It never comes from
            // creationTimeUtc, so a backdated order still gets a number in the current year's
            // sequence.
            int year = Int32.Parse(DateTimeUtil.Now.ToString("yy"));
            // The number is the highest one stored for this year plus one. The first order of a
            // year gets 1, e.g. last 41/25 gives 42/25.
            var lastEntered = GetLastEntered(year);
            if (lastEntered != null)
            {
                number = lastEntered.Number + 1;
            }

            var obj = new ServiceOrder
            {
                Id = _objectId,
                CompanyId = ObjectId.Parse(companyId),
                MasterId = String.IsNullOrEmpty(masterId) ? null : ObjectId.Parse(masterId),
                UserId = ObjectId.Parse(userId),
                InstallerId = String.IsNullOrEmpty(installerId) ? null : ObjectId.Parse(installerId),
                InstallerName = installerName,
                AssignedToId = String.IsNullOrEmpty(assignedToId) ? null : ObjectId.Parse(assignedToId),
                AssignedToName = assignedToName,
                UserName = userName,
                CreatorId = ObjectId.Parse(creatorId),
                CreatorName = creatorName,
                DeviceId = ObjectId.Parse(deviceId),
                DeviceName = deviceName,
                Year = year,
                Number = number,
                Type = type,
                UninstallReason = uninstallReason,
                MaintenanceReason = maintenanceReason,
                Status = status,
                ExpectedStartTime = expectedStartTime.HasValue ? expectedStartTime.Value.ToUtc() : null,
                Address = address,
                Observation = observation,
                Checklist = new List<KeyValueData<string, string>>(),
                Contract = contract,
                Products = products,
                ResponsibleObservation = responsible,
                CurrentProducts = currentProducts,
                TicketId = String.IsNullOrEmpty(ticketId) ? null : ObjectId.Parse(ticketId),
                CreationTime = _objectId.CreationTime,
                TimeLine = new List<ServiceOrderTimeLine>
                {
                    new ServiceOrderTimeLine
                    {
                        // The first timeline entry is credited to the creator, not to userId, and
                        // its time is the current UTC time even when creationTimeUtc is given.
                        UserId = ObjectId.Parse(creatorId),
                        UserName = creatorName,
                        DateTime = DateTimeUtil.UtcNow,
                        Description = "Ordem de serviço criada."
                    }
                }
            };

            // The number was read before this insert, so it is only as unique as the read and the
            // insert are ordered.
            MongoInsert(obj);
            return obj;
        }

        /// <summary>
        /// Every order in ordersId gets the same payment order, with the same id and number. With
        /// an empty list the number is still computed, but no document is changed.
        /// </summary>
        public void AddPaymentOrder(string creatorId, string creatorName, List<String> ordersId, DateTime? expectedPayment)
        {
            //Incrementa na ordem de pagamento no ano atual
            int number = 1;
            int year = Int32.Parse(DateTimeUtil.Now.ToString("yy"));
            var lastEntered = GetLastEnteredPaymentOrder(year);
            if (lastEntered != null)
            {
                // The payment sequence is per year and separate from the service order sequence:
                // it continues from the PaymentOrder of the latest order found for that year.
                number = lastEntered.PaymentOrder.Number + 1;
            }

            var id = ObjectId.GenerateNewId();

            var obj = new ServiceOrderPayment
            {
                Id = id,
                Status = EnumPaymentOrderStatus.OPENED,
                Year = year,
                Number = number,
                ExpectedPayment = expectedPayment.HasValue ? expectedPayment.Value.ToUtc() : null
            };

            // Set replaces any payment order the matched orders already had. Each timeline entry
            // carries its own timestamp, so AddToSet appends it rather than dropping it as a
            // duplicate.
            var allUpdates = new List<UpdateDefinition<ServiceOrder>>
            {
                mongoUpdate.Set(x => x.PaymentOrder, obj),
                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Ordem de pagamento nº" + obj.NumberFormatted + " criada."
                })
            };

            // One update to sort them all
            var updates = mongoUpdate.Combine(allUpdates);

            // Apply updates to all orders in one operation
            MongoUpdate(
                mongoFilter.In(x => x.Id, ordersId.Select(ObjectId.Parse)),
                updates
            );
        }

        /// <summary>
        /// The filter is on PaymentOrder.Id, so every order sharing this payment order gets the
        /// same dates, Paid flag and timeline entry.
        /// </summary>
        public void UpdatePayment(string creatorId, string creatorName, string paymentOrderId, DateTime? expected, DateTime? paidIn, bool paid, EnumPaymentOrderStatus? status)
        {
            // A null expected or paidIn clears the stored date rather than leaving it unchanged.
            var allUpdates = new List<UpdateDefinition<ServiceOrder>>
            {
                mongoUpdate.Set(x => x.PaymentOrder.ExpectedPayment, expected.HasValue ? expected.Value.ToUtc() : null),
                mongoUpdate.Set(x => x.PaymentOrder.PaidIn, paidIn.HasValue ? paidIn.Value.ToUtc() : null),
                mongoUpdate.Set(x => x.Expense.Paid, paid),

                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Ordem de pagamento atualizado data esperada'{expected:d}' | pago em '{(paidIn.HasValue ? paidIn.Value.ToString("d") : null)}'."
                })
            };

            // Status is optional: without a value the payment status stays as it is, while the
            // dates and Paid are always written.
            if (status.HasValue)
            {
                allUpdates.Add(mongoUpdate.Set(x => x.PaymentOrder.Status, status));
            }

            UpdateDefinition<ServiceOrder> updates = mongoUpdate.Combine(allUpdates);

            MongoUpdate(mongoFilter.Eq(x => x.PaymentOrder.Id, ObjectId.Parse(paymentOrderId)), updates);
        }

        /// <summary>
        /// Adds a new production order to the existing ones and updates related orders.
        /// Increments the production order number for the current year and assigns the production details
        /// to each order in the provided list of order IDs.
        /// </summary>
        /// <param name="creatorId">The ID of the user creating the production order.</param>
        /// <param name="creatorName">The name of the user creating the production order.</param>
        /// <param name="ordersId">The list of order IDs to which the production order will be assigned.</param>
        /// <param name="installerId">The ID of the installer assigned to the order (if applicable).</param>
        /// <param name="installerName">The name of the installer assigned to the order (if applicable).</param>
        /// <param name="assignedToId">The ID of the user or entity to whom the production order is assigned (if applicable).</param>
        /// <param name="assignedToName">The name of the user or entity to whom the production order is assigned (if applicable).</param>
        /// <param name="expectedStartTime">The expected start time for the production order.</param>
        /// <param name="address">The address associated with the production order.</param>
        /// <param name="installerAddress">The address of the installer (if applicable).</param>
        /// <param name="shippingType">The type of shipment for the production order.</param>
        /// <param name="shippingAddress">The address where the production will be shipped to.</param>
        /// <param name="responsible">The person responsible for the production order.</param>
        public void AddProductionOrder(string creatorId, string creatorName, List<String> ordersId, string installerId, string installerName, string assignedToId, string assignedToName,
            DateTime? expectedStartTime, string address, string installerAddress, EnumShipmentType shippingType, string shippingAddress, string responsible)
        {
            //Incrementa a ordem de produção no ano atual
            int number = 1;
            // Production orders have their own yearly sequence, continued from the ProductionOrder
            // of the latest order found for that year.
            int year = Int32.Parse(DateTimeUtil.Now.ToString("yy"));
            var lastEntered = GetLastEnteredProductionOrder(year);
            if (lastEntered != null)
            {
                number = lastEntered.ProductionOrder.Number + 1;
            }

            var id = ObjectId.GenerateNewId();

            var obj = new ServiceOrderProduction
            {
                Id = id,
                Status = EnumProductOrderStatus.SEPARATE_PRODUCT,
                Year = year,
                Number = number,
                ShipmentType = shippingType,
                ShipmentAddress = shippingAddress
            };

            // Each order is updated on its own, one after another, not as a single operation. If
            // one step fails, the orders before it already carry the production order.
            foreach (var orderId in ordersId)
            {
                // ShipmentObservation is reset from each order before its update, so every order
                // stores its own observation inside the shared production order. The id and number
                // stay the same for all of them.
                var order = Get(orderId);
                obj.ShipmentObservation = order.Observation;

                // As in Add, an empty installerId or assignedToId leaves that id null.
                var allUpdates = new List<UpdateDefinition<ServiceOrder>>
                {
                    mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.IN_PRODUCTION),
                    mongoUpdate.Set(x => x.InstallerId, String.IsNullOrEmpty(installerId) ? null : ObjectId.Parse(installerId)),
                    mongoUpdate.Set(x => x.InstallerName, installerName),
                    mongoUpdate.Set(x => x.AssignedToId, String.IsNullOrEmpty(assignedToId) ? null : ObjectId.Parse(assignedToId)),
                    mongoUpdate.Set(x => x.AssignedToName, assignedToName),
                    mongoUpdate.Set(x => x.ExpectedStartTime, expectedStartTime.HasValue ? expectedStartTime.Value.ToUtc() : null),
                    mongoUpdate.Set(x => x.Address, address),
                    mongoUpdate.Set(x => x.InstallerAddress, installerAddress),
                    mongoUpdate.Set(x => x.ResponsibleObservation, responsible),
                    mongoUpdate.Set(x => x.ProductionOrder, obj),
                    mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                    {
                        UserId = ObjectId.Parse(creatorId),
                        UserName = creatorName,
                        DateTime = DateTimeUtil.UtcNow,
                        Description = "Ordem de produção nº" + obj.NumberFormatted + " criada."
                    })
                };

                UpdateDefinition<ServiceOrder> updates = mongoUpdate.Combine(allUpdates);

                MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(orderId)), updates);
            }

            //Atualiza os ids no slastopcontrol com nova etapa
            UpdateSlaStopList(ordersId, EnumServiceOrderStatus.IN_PRODUCTION);
        }

        /// <summary>
        /// Only orders whose production order has both this id and this version are changed. With a
        /// different version nothing is updated, and no error is raised here.
        /// </summary>
        public void UpdateProductionProvider(string creatorId, string creatorName, string productionOrderId, int? version, EnumProductOrderProvider provider)
        {
            var allUpdates = new List<UpdateDefinition<ServiceOrder>>
            {
                mongoUpdate.Set(x => x.ProductionOrder.Provider, provider),

                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Provedora atualizada '{provider}'."
                })
            };

            UpdateDefinition<ServiceOrder> updates = mongoUpdate.Combine(allUpdates);

            // A null version matches only documents whose version is null or absent.
            MongoUpdate(
                //Filter
                mongoFilter.And
                (
                    mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productionOrderId)),
                    mongoFilter.Eq(x => x.ProductionOrder.Version, version)
                ),

                //Update
                updates
            );
        }

        /// <summary>
        /// Same id-and-version filter as the provider update. Every order sharing the production
        /// order gets the new status and a timeline entry, and a version mismatch changes nothing.
        /// </summary>
        public void UpdateProductionOrder(string creatorId, string creatorName, string productionOrderId, int? version, EnumProductOrderStatus productionStatus)
        {
            var allUpdates = new List<UpdateDefinition<ServiceOrder>>
            {
                mongoUpdate.Set(x => x.ProductionOrder.Status, productionStatus),

                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Ordem de produção atualizada '{productionStatus}'."
                })
            };

            UpdateDefinition<ServiceOrder> updates = mongoUpdate.Combine(allUpdates);

            MongoUpdate(
                //Filter
                mongoFilter.And
                (
                    mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productionOrderId)),
                    mongoFilter.Eq(x => x.ProductionOrder.Version, version)
                ),

                //Update
                updates
            );
        }
        #endregion
    }
}
