/*
 * Reads and writes service orders in MongoDB through the filter, update, projection and
 * file-bucket helpers inherited from the base class. Most writers build one combined update
 * definition, append an observation or comment when one is given, and apply it to the order
 * matched by its parsed id. Methods that change status call UpdateSlaStopList with the target
 * status before the database write. Two installer listings share one projection that leaves detail
 * fields off the returned orders.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.General
{
	public partial class ServiceOrderProxy : MongoBaseNew<ServiceOrder>, IServiceOrder
	{
        public ServiceOrder GetByTicket(string ticketId)
		{
			// Returns the first order whose TicketId matches the parsed id, or the default when
			// none matches; an id string that is not a valid ObjectId makes ObjectId.Parse throw
			// before any query runs.
			return MongoFirstOrDefault(mongoFilter.Eq(x => x.TicketId, ObjectId.Parse(ticketId)));
		}

		public byte[] GetFile(string fsId)
        {
			// Downloads the whole stored file from the GridFS bucket into one byte array, so
			// memory use grows with the file size.
			return mongoBucket.DownloadAsBytes(ObjectId.Parse(fsId));
		}

		/// <summary>
		/// Records the on-site responsible party, checklist and spot. When doFinish is true it also
		/// stamps EndTime and moves the order to FINISH; otherwise the status is left as it is.
		/// </summary>
		public void Update(string serviceOrderId, string responsibleDocument, string responsibleName, string responsibleSignature, string spot, List<KeyValueData<string, string>> checklist, ServiceOrderObservation observation, bool doFinish)
		{
			var key = mongoUpdate.Combine(
				mongoUpdate.Set(x => x.ResponsibleDocument, _torveRen.Common.Text.Text.OnlyNumbers(responsibleDocument)),
				mongoUpdate.Set(x => x.ResponsibleName, responsibleName),
				mongoUpdate.Set(x => x.ResponsibleSignature, responsibleSignature),
				mongoUpdate.Set(x => x.Checklist, checklist),
				mongoUpdate.Set(x => x.Spot, spot),
				mongoUpdate.Set(x => x.UpdateTime, DateTimeUtil.UtcNow)
			);
			if (observation != null)
			{
				// AddToSet appends the observation only if no equal element is already in the
				// array, so an identical observation is not stored twice.
				key = key.AddToSet(x => x.Observations, observation);
			}
			if (doFinish)
			{
				key = key.Set(x => x.EndTime, DateTimeUtil.UtcNow);
				key = key.Set(x => x.Status, EnumServiceOrderStatus.FINISH);
				// The SLA list is updated only when finishing, because only that branch changes
				// the status.
				UpdateSlaStopList([serviceOrderId], EnumServiceOrderStatus.FINISH);
			}
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(serviceOrderId)), key);
		}

		/// <summary>
		/// Overwrites the assignment, addresses, type, status and products in one write. Every id
		/// argument goes through ObjectId.Parse, so all four must be valid ObjectId strings, or the
		/// call throws before anything is written.
		/// </summary>
		public void Update(string serviceOrderId, string deviceId, string deviceName, string userId, string userName, string installerId, string installerName, string assignedToId, string assignedToName, string address, string installerAddress, EnumServiceOrderType type, EnumServiceOrderStatus status, bool doReturnToStock, DateTime? expectedStartTime, List<KeyValueData<string, string>> products, ServiceOrderObservation observation)
		{
			var key = mongoUpdate.Combine(
				mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceId)),
				mongoUpdate.Set(x => x.DeviceName, deviceName),
				mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
				mongoUpdate.Set(x => x.UserName, userName),
				mongoUpdate.Set(x => x.InstallerId, ObjectId.Parse(installerId)),
				mongoUpdate.Set(x => x.InstallerName, installerName),
				mongoUpdate.Set(x => x.AssignedToId, ObjectId.Parse(assignedToId)),
				mongoUpdate.Set(x => x.AssignedToName, assignedToName),
				mongoUpdate.Set(x => x.Address, address),
				mongoUpdate.Set(x => x.InstallerAddress, installerAddress),
				mongoUpdate.Set(x => x.Type, type),
				mongoUpdate.Set(x => x.Status, status),
				mongoUpdate.Set(x => x.DoReturnToStock, doReturnToStock),
				mongoUpdate.Set(x => x.ExpectedStartTime, expectedStartTime is null ? null : DateTimeUtil.ToUtc((DateTime)expectedStartTime)),
				mongoUpdate.Set(x => x.Products, products),
                mongoUpdate.Set(x => x.UpdateTime, DateTimeUtil.UtcNow)
			);
			if (observation != null)
			{
				key = key.AddToSet(x => x.Observations, observation);
			}
			// Runs for every call, even if the status passed in equals the stored one, and it runs
			// before the order document is written.
			UpdateSlaStopList([serviceOrderId], status);
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(serviceOrderId)), key);
		}

		/// <summary>
		/// Sets status and the two monetary integers together with UpdateTime, then notifies the
		/// SLA list of the new status before writing.
		/// </summary>
		public void Update(string serviceOrderId, EnumServiceOrderStatus status, int serviceValue, int commisionValue, ServiceOrderObservation observation)
		{
			var key = mongoUpdate.Combine(
				mongoUpdate.Set(x => x.Status, status),
				mongoUpdate.Set(x => x.ServiceValue, serviceValue),
				mongoUpdate.Set(x => x.CommissionValue, commisionValue),
				mongoUpdate.Set(x => x.UpdateTime, DateTimeUtil.UtcNow)
			);
			if (observation != null)
			{
				key = key.AddToSet(x => x.Observations, observation);
			}
			UpdateSlaStopList([serviceOrderId], status);
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(serviceOrderId)), key);
		}

        public List<ServiceOrder> GetAllOpened(string installerId, List<string> excludeIds)
		{
			
			// A null exclusion list is treated as empty.
			if (excludeIds == null) excludeIds = [];
			
			// Puts ObjectId.Empty in place of an empty list so that Nin always receives at least
			// one value. This adds to the caller's own list object when the caller passed an empty
			// list.
			if (excludeIds.Count == 0) excludeIds.Add(ObjectId.Empty.ToString());
			
			// Returns NEW_REQUEST orders for the installer whose device is not excluded. For
			// example, with excludeIds empty, only ObjectId.Empty is excluded, so every new
			// request of that installer is returned.
			return MongoList(
				mongoFilter.And([
					mongoFilter.Eq(x => x.InstallerId, ObjectId.Parse(installerId)),
					mongoFilter.Nin(x => x.DeviceId, excludeIds.Select(ObjectId.Parse)),
					mongoFilter.Eq(x => x.Status, EnumServiceOrderStatus.NEW_REQUEST)
				]),
				mongoProjection.Combine(
					mongoProjection.Exclude(p => p.StartTime),
					mongoProjection.Exclude(p => p.EndTime),
					mongoProjection.Exclude(p => p.EndTime),
					mongoProjection.Exclude(p => p.CommissionValue),
					mongoProjection.Exclude(p => p.ServiceValue),
					mongoProjection.Exclude(p => p.ResponsibleDocument),
					mongoProjection.Exclude(p => p.ResponsibleName),
					mongoProjection.Exclude(p => p.ResponsibleSignature),
					mongoProjection.Exclude(p => p.Observations),
					mongoProjection.Exclude(p => p.Checklist),
					mongoProjection.Exclude(p => p.Products)
				)
			);
		}

		public List<ServiceOrder> GetAll(string installerId, EnumServiceOrderStatus status)
		{
			// Same projection as GetAllOpened, but filters on the given status and has no device
			// exclusion.
			return MongoList(
				mongoFilter.And([
					mongoFilter.Eq(x => x.InstallerId, ObjectId.Parse(installerId)),
					mongoFilter.Eq(x => x.Status, status)
				]),
				mongoProjection.Combine(
					mongoProjection.Exclude(p => p.StartTime),
					mongoProjection.Exclude(p => p.EndTime),
					mongoProjection.Exclude(p => p.EndTime),
					mongoProjection.Exclude(p => p.CommissionValue),
					mongoProjection.Exclude(p => p.ServiceValue),
					mongoProjection.Exclude(p => p.ResponsibleDocument),
					mongoProjection.Exclude(p => p.ResponsibleName),
					mongoProjection.Exclude(p => p.ResponsibleSignature),
					mongoProjection.Exclude(p => p.Observations),
					mongoProjection.Exclude(p => p.Checklist),
					mongoProjection.Exclude(p => p.Products)
				)
			);
		}

		public bool CreateMaintenanceReasons(ServiceOrder order, EnumServiceOrderMaintenanceReason? maintenanceReason)
		{
			// Only maintenance orders are written; for any other type the method returns false and
			// the database is not touched.
			if (order.Type != EnumServiceOrderType.MAINTENANCE) return false;
			// A null maintenanceReason is written as null, clearing any reason stored earlier.
			return MongoUpdate(
				mongoFilter.Eq(x => x.Id, order.Id),
				mongoUpdate.Set(x => x.MaintenanceReason, maintenanceReason),
				null
			);
		}

		public List<string> SearchByServiceOrder(int year, int number)
		{
			// Returns the device id of each order matching year and number, as strings; the list
			// is empty when nothing matches.
			return MongoList(
				mongoFilter.And([
					mongoFilter.Eq(x => x.Year, year),
					mongoFilter.Eq(x => x.Number, number)
				])
			).Select(x => x.DeviceId.ToString()).ToList();
		}

		public void UpdateReturnToAwaitingSchedule(string updaterId, string updaterName, string serviceOrderId)
		{
			// Reverts the order to NEW_REQUEST, clears ProductionOrder and resets DoCancel, with a
			// fixed description passed to the shared Update overload along with the updater.
			UpdateSlaStopList([serviceOrderId], EnumServiceOrderStatus.NEW_REQUEST);
			Update(updaterId, updaterName, serviceOrderId, "Retornado para Nova Solicitação",
			[
				mongoUpdate.Set(x => x.ProductionOrder, null),
                mongoUpdate.Set(x => x.DoCancel, false),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.NEW_REQUEST)
			]);
		}

		public void UpdateReturnToScheduled(string updaterId, string updaterName, string orderId)
		{
			// Reverts to SCHEDULED by clearing the start and end times and zeroing
			// Expense.Service, so execution data from the earlier attempt is dropped.
			UpdateSlaStopList([orderId], EnumServiceOrderStatus.SCHEDULED);
			Update(updaterId, updaterName, orderId, "Retornado para Agendado",
			[
				mongoUpdate.Set(x => x.StartTime, (DateTime?)null),
				mongoUpdate.Set(x => x.EndTime, (DateTime?)null),
				mongoUpdate.Set(x => x.Expense.Service, 0),
				mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.SCHEDULED)
			]);
		}

		public void UpdateReturnToScheduledBulk(string updaterId, string updaterName, List<string> ordersId)
		{
			// Same reset as UpdateReturnToScheduled, applied to all given ids through the list
			// overload of Update.
			UpdateSlaStopList(ordersId, EnumServiceOrderStatus.SCHEDULED);
			Update(updaterId, updaterName, ordersId, "Retornado para Agendado",
			[
				mongoUpdate.Set(x => x.StartTime, (DateTime?)null),
				mongoUpdate.Set(x => x.EndTime, (DateTime?)null),
				mongoUpdate.Set(x => x.Expense.Service, 0),
				mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.SCHEDULED)
			]);
		}

		public void UpdateLinkUser(string updaterId, string updaterName, List<string> ordersId, string userId, string userName)
		{
			// Relinks the listed orders to another user; no status change, so UpdateSlaStopList is
			// not called.
			Update(updaterId, updaterName, ordersId, "Atualizado vínculo de usuário",
			[
				mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
				mongoUpdate.Set(x => x.UserName, userName)
			]);
		}

		public void AddComment(string orderId, string userId, string userName, string comment)
		{
			// The comment's CreationTime is taken in UTC at the moment of the call, which in
			// practice keeps AddToSet from treating two otherwise equal comments as duplicates.
			var data = new ServiceOrderComment()
			{
				UserId = ObjectId.Parse(userId),
				UserName = userName,
				Comment = comment,
				CreationTime = DateTimeUtil.UtcNow
			};
			MongoUpdate(
				mongoFilter.Eq(x => x.Id, ObjectId.Parse(orderId)), 
				mongoUpdate.AddToSet(x => x.Comments, data),
				null
			);
		}
	}
}
