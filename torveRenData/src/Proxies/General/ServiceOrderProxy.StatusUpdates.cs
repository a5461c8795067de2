/*
 * Writes status, assignment, device, reason and address changes to service order documents in
 * MongoDB. Most changes are combined update definitions applied by MongoUpdate to one id or to an
 * id list. Most user-facing changes also append a timeline entry with the acting user and the
 * current UTC time, either inline or through the private Update helpers. The methods that change
 * an existing order's status first run the SLA-pause step, which opens a pause start or closes it
 * into a SlaStop interval, and then write the status as a separate write. Unproductive instead
 * inserts a modified copy of an existing order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Proxies.General
{
    public partial class ServiceOrderProxy : MongoBaseNew<ServiceOrder>, IServiceOrder
    {
        /// <summary>
        /// Applies one assignment and scheduling snapshot to every order in ordersId in a single
        /// bulk update. The installer, assignee and creator ids are parsed while the field list is
        /// built, so a malformed id throws FormatException before either the SLA write or the field
        /// write happens.
        /// </summary>
        public void Update(string creatorId, string creatorName, List<string> ordersId, string installerId, string installerName, string assignedToId, string assignedToName, DateTime? expectedStartTime, string address, string installerAddress, EnumServiceOrderStatus status, string responsible)
        {
            // A missing expectedStartTime sets ExpectedStartTime to null, clearing any stored
            // start, while a present one is converted with ToUtc. The timeline text formats the
            // unconverted value, and a null start renders as an empty string inside the quotes.
            var field = new List<UpdateDefinition<ServiceOrder>>
            {
                mongoUpdate.Set(x => x.Status, status),
                mongoUpdate.Set(x => x.InstallerId, ObjectId.Parse(installerId)),
                mongoUpdate.Set(x => x.InstallerName, installerName),
                mongoUpdate.Set(x => x.AssignedToId, ObjectId.Parse(assignedToId)),
                mongoUpdate.Set(x => x.AssignedToName, assignedToName),
                mongoUpdate.Set(x => x.ExpectedStartTime, expectedStartTime.HasValue ? expectedStartTime!.Value.ToUtc() : null),
                mongoUpdate.Set(x => x.Address, address),
                mongoUpdate.Set(x => x.InstallerAddress, installerAddress),
                mongoUpdate.Set(x => x.ResponsibleObservation, responsible),
                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Atualização: instalador '{installerName}', endereço '{address}', inicio '{expectedStartTime:dd/MM/yyyy HH:mm}', status '{status}', colaborador responsável '{assignedToName}'."
                })
            };

            // This is a separate write from the field update below, so the two are not applied
            // atomically.
            UpdateSlaStopList(ordersId, status);

            MongoUpdate(mongoFilter.In(x => x.Id, ordersId.Select(ObjectId.Parse)), mongoUpdate.Combine(field));
        }

        /// <summary>
        /// Filters by DeviceId rather than by order id, so it targets the orders linked to that
        /// device. No timeline entry is recorded.
        /// </summary>
        public void UpdateDeviceName(string deviceId, string deviceName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine([
                    mongoUpdate.Set(x => x.DeviceName, deviceName)
                ])
            );
        }

        /// <summary>
        /// Sets DiagnosticReview on a single order by id without adding a timeline entry.
        /// </summary>
        public void UpdateDiagnosticReview(string Id, bool flag)
        {
            MongoUpdate(
               mongoFilter.Eq(x => x.Id, ObjectId.Parse(Id)),
               mongoUpdate.Combine([
                    mongoUpdate.Set(x => x.DiagnosticReview, flag)
               ])
            );
        }

        /// <summary>
        /// Replaces the whole CurrentProducts subdocument with one Set, so stored fields that are
        /// absent from currentProducts are not kept.
        /// </summary>
        public void UpdateCurrentProducts(string orderId, ServiceOrderCurrentProducts currentProducts)
        {
            MongoUpdate(
               mongoFilter.Eq(x => x.Id, ObjectId.Parse(orderId)),
               mongoUpdate.Combine([
                    mongoUpdate.Set(x => x.CurrentProducts, currentProducts)
               ])
            );
        }

        /// <summary>
        /// Bulk status update with an optional rescheduling reason. A null reason clears
        /// ExpectedStartTimeUpdateReasons and leaves reasonMessage empty. For example, CANCELLED
        /// with no reason yields the description "Status atualizado 'CANCELLED' .".
        /// </summary>
        public void Update(string creatorId, string creatorName, List<string> ordersId, EnumServiceOrderStatus status, EnumServiceOrderReschedulingReasons? reason)
        {
            var reasonMessage = reason.HasValue ? $"Motivo: {reason.GetDescription()}" : string.Empty;
            // Both branches set the status, the reason and the timeline entry in the same way.
            // Only CANCELLED also stamps ReviewStockDate with the current UTC time.
            var field = status == EnumServiceOrderStatus.CANCELLED
              ? new List<UpdateDefinition<ServiceOrder>> {
                mongoUpdate.Set(x => x.Status, status),
                mongoUpdate.Set(x => x.ReviewStockDate, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.ExpectedStartTimeUpdateReasons, reason),
                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Status atualizado '{status}' {reasonMessage}."
                })
               }
           : new List<UpdateDefinition<ServiceOrder>>
           {
                mongoUpdate.Set(x => x.Status, status),
                mongoUpdate.Set(x => x.ExpectedStartTimeUpdateReasons, reason),
                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Status atualizado '{status}' {reasonMessage}."
                })
           };

            UpdateSlaStopList(ordersId, status);

            MongoUpdate(mongoFilter.In(x => x.Id, ordersId.Select(ObjectId.Parse)), mongoUpdate.Combine(field));
        }

        /// <summary>
        /// StartSlaStop holds an order's open pause start and SlaStops its closed pause intervals.
        /// The per-order interval writes come before the bulk write at the end. Their start values
        /// come from the orders loaded up front, so unsetting StartSlaStop afterwards loses
        /// nothing.
        /// </summary>
        public void UpdateSlaStopList(List<string> serviceOrderIds, EnumServiceOrderStatus status)
        {
            // Loaded once before any write. The loop below reads StartSlaStop from these in-memory
            // copies, not from the database.
            var orders = GetAllByOrderIds(serviceOrderIds);
            var updates = new List<UpdateDefinition<ServiceOrder>>();

            // Entering SlaStop or Suspended starts the pause clock at the current time; an order
            // already paused keeps its earlier open start.
            if (status == EnumServiceOrderStatus.WITHOUT_PREDICTION || status == EnumServiceOrderStatus.WITHOUT_PREDICTION)
            {
                updates.Add(mongoUpdate.Min(x => x.StartSlaStop, DateTimeUtil.UtcNow));
            }
            else
            {
                // For a non-pause status, the open start is cleared on every listed order. On
                // orders that were never paused, this Unset changes nothing.
                updates.Add(mongoUpdate.Unset(x => x.StartSlaStop));

                // Each order that was paused gets one SlaStop interval closing its pause at the
                // current time. Each interval is written to its own order only.
                foreach (var serviceOrder in orders.Where(w => w.StartSlaStop.HasValue).ToList())
                {
                    // For example, an order paused at 10:00 and moved to another status at 12:30
                    // gets SlaStop {Start 10:00, End 12:30}. End is read on each iteration, so
                    // intervals closed in one call can differ slightly.
                    MongoUpdate(mongoFilter.Eq(x => x.Id, serviceOrder.Id), mongoUpdate.AddToSet(x => x.SlaStops, new ServiceOrder.SlaStop { Start = serviceOrder.StartSlaStop!.Value, End = DateTimeUtil.UtcNow }));
                }
            }

            // One bulk write covering every listed id, issued after all per-order interval writes.
            MongoUpdate(mongoFilter.In(x => x.Id, serviceOrderIds.Select(ObjectId.Parse)), mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// Uses the same pause logic as UpdateSlaStopList but selects orders by production order id
        /// and version instead of an id list. A null status compares unequal to the pause value, so
        /// it takes the closing branch.
        /// </summary>
        public void UpdateSlaStopListByProductOrderId(string productOrderId, int? version, EnumServiceOrderStatus? status)
        {
            var orders = GetAllByProductOrder(productOrderId, version);
            var updates = new List<UpdateDefinition<ServiceOrder>>();

            if (status == EnumServiceOrderStatus.WITHOUT_PREDICTION || status == EnumServiceOrderStatus.WITHOUT_PREDICTION)
            {
                updates.Add(mongoUpdate.Min(x => x.StartSlaStop, DateTimeUtil.UtcNow));
            }
            else
            {
                updates.Add(mongoUpdate.Unset(x => x.StartSlaStop));

                foreach (var serviceOrder in orders.Where(w => w.StartSlaStop.HasValue).ToList())
                {
                    MongoUpdate(mongoFilter.Eq(x => x.Id, serviceOrder.Id), mongoUpdate.AddToSet(x => x.SlaStops, new ServiceOrder.SlaStop { Start = serviceOrder.StartSlaStop!.Value, End = DateTimeUtil.UtcNow }));
                }
            }

            // The version goes into the filter as given, so it must equal the stored
            // ProductionOrder.Version. A null version is compared as null.
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(productOrderId)), mongoFilter.Eq(x => x.ProductionOrder.Version, version)), mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// Appends one timeline entry to the caller's field updates and applies everything to a
        /// single order in one write, so the change and its timeline record land together.
        /// </summary>
        private void Update(string updaterId, string updaterName, string serviceOrderId, string timelineDescription, params UpdateDefinition<ServiceOrder>[] fields)
        {
            // ToList copies the params array into a new list, so the Add below does not touch the
            // caller's array.
            var temp = fields.ToList();

            temp.Add(mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
            {
                UserId = ObjectId.Parse(updaterId),
                UserName = updaterName,
                DateTime = DateTimeUtil.UtcNow,
                Description = timelineDescription
            }));

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(serviceOrderId)), mongoUpdate.Combine(temp));
        }

        /// <summary>
        /// Links a device to one order by order id. Unlike the reason updates, it records no
        /// timeline entry.
        /// </summary>
        public void UpdateDevice(string serviceOrderId, string deviceId, string deviceName)
        {
            var field = new List<UpdateDefinition<ServiceOrder>>
            {
                mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Set(x => x.DeviceName, deviceName)
            };

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(serviceOrderId)), mongoUpdate.Combine(field));
        }

        /// <summary>
        /// Stores creationTime exactly as passed, with no ToUtc conversion.
        /// </summary>
        public void UpdateCreationTime(string serviceOrderId, DateTime creationTime)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(serviceOrderId)),
                mongoUpdate.Set(x => x.CreationTime, creationTime)
            );
        }

        /// <summary>
        /// List variant of the helper: the same timeline entry is added to every order matched by
        /// the id list.
        /// </summary>
        private void Update(string updaterId, string updaterName, List<string> serviceOrdersId, string timelineDescription, params UpdateDefinition<ServiceOrder>[] fields)
        {
            var temp = fields.ToList();

            temp.Add(mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
            {
                UserId = ObjectId.Parse(updaterId),
                UserName = updaterName,
                DateTime = DateTimeUtil.UtcNow,
                Description = timelineDescription
            }));

            MongoUpdate(mongoFilter.In(x => x.Id, serviceOrdersId.Select(ObjectId.Parse)), mongoUpdate.Combine(temp));
        }

        /// <summary>
        /// The timeline text uses the enum's description via GetDescription, whereas
        /// UpdateUninstallReason below interpolates the enum value itself.
        /// </summary>
        public void UpdateMaintenanceReason(string updaterId, string updaterName, string serviceOrderId, EnumServiceOrderMaintenanceReason? maintenanceReason) => Update(updaterId, updaterName, serviceOrderId,
            $"Motivo de manutenção atualizado - \"{maintenanceReason.GetDescription()}\"", mongoUpdate.Set(x => x.MaintenanceReason, maintenanceReason));

        public void UpdateUninstallReason(string updaterId, string updaterName, string serviceOrderId, EnumServiceOrderUninstallReason? uninstallReason) => Update(updaterId, updaterName, serviceOrderId,
            $"Motivo de desinstalação atualizado '{uninstallReason}'", mongoUpdate.Set(x => x.UninstallReason, uninstallReason));

        /// <summary>
        /// Wraps the single id in a list so the shared SLA step runs before the status and timeline
        /// write.
        /// </summary>
        public void UpdateStatus(string updaterId, string updaterName, string serviceOrderId, EnumServiceOrderStatus status)
        {
            List<UpdateDefinition<ServiceOrder>> field = [
                mongoUpdate.Set(x => x.Status, status),
            ];

            UpdateSlaStopList([serviceOrderId], status);

            Update(updaterId, updaterName, serviceOrderId, $"Status atualizado '{status}'", [.. field]);
        }

        public void Cancel(string updaterId, string updaterName, string serviceOrderId)
        {
            // Loads the order first because the target status depends on its current status.
            var serviceOrder = Get(serviceOrderId);
            var status = EnumServiceOrderStatus.CANCELLED;

            // An order still in NEW_REQUEST goes to READY_TO_UNINSTALL instead of CANCELLED. In
            // either case DoCancel is set to true, and the SLA step receives the resulting status.
            if (serviceOrder.Status == EnumServiceOrderStatus.NEW_REQUEST || serviceOrder.Status == EnumServiceOrderStatus.NEW_REQUEST)
            {
                status = EnumServiceOrderStatus.READY_TO_UNINSTALL;
            }

            UpdateSlaStopList([serviceOrderId], status);

            Update(updaterId, updaterName, serviceOrderId, "Cancelado.", mongoUpdate.Set(x => x.Status, status), mongoUpdate.Set(x => x.DoCancel, true));
        }

        /// <summary>
        /// Leaves the source order untouched and inserts a copy of it marked unproductive and
        /// finished, stamped with the current UTC end time.
        /// </summary>
        public void Unproductive(string updaterId, string updaterName, string serviceOrderId)
        {
            var serviceOrder = Get(serviceOrderId);

            // A fresh id makes MongoInsert create a new document rather than target the source
            // order's id.
            serviceOrder.Id = ObjectId.GenerateNewId();
            serviceOrder.Unproductive = true;
            serviceOrder.Status = EnumServiceOrderStatus.FINISH;
            serviceOrder.EndTime = DateTimeUtil.UtcNow;
            // The copy drops its production order link. Every other loaded field, including the
            // existing timeline, carries over.
            serviceOrder.ProductionOrder = null!;

            // Appends to the copied timeline list, so the new document holds the source history
            // plus this entry.
            serviceOrder.TimeLine.Add(new ServiceOrderTimeLine
            {
                UserId = ObjectId.Parse(updaterId),
                UserName = updaterName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Serviço improdutivo."
            });

            MongoInsert(serviceOrder);
        }

        /// <summary>
        /// masterId is parsed and stored as MasterId, while the timeline shows the order number
        /// that is passed separately.
        /// </summary>
        public void UpdateMaster(string updaterId, string updaterName, string serviceOrderId, string masterId, string masterServiceOrderNumber) => Update(updaterId, updaterName, serviceOrderId,
            $"Vinculada com ordem nº '{masterServiceOrderNumber}'", mongoUpdate.Set(x => x.MasterId, ObjectId.Parse(masterId)));

        /// <summary>
        /// Only Address changes. InstallerAddress is left as is.
        /// </summary>
        public void UpdateAddress(string updaterId, string updaterName, string serviceOrderId, string address) => Update(updaterId, updaterName, serviceOrderId,
          $"Endereço atualizado '{address}'", mongoUpdate.Set(x => x.Address, address));
    }
}
