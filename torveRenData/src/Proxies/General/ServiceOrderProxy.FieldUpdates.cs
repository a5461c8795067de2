/*
 * Gives ServiceOrderProxy one method per field or workflow step on a service order. Each method
 * builds MongoDB update definitions with the shared mongoUpdate builder and passes them to an
 * Update overload, along with the updater's id and name, the target order id or ids, and a
 * Portuguese description of the change. Most methods set a single field. The workflow steps
 * (return to production, cancelling a started test, start and finish) write several fields
 * together and first call UpdateSlaStopList with the status being entered. Times are passed
 * through DateTimeUtil.ToUtc with the E_SOUTH_AMERICA_STANDARD_TIME zone before storage, while the
 * description text keeps the caller's unconverted value.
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

namespace _torveRen.Data.Proxies.General
{
    public partial class ServiceOrderProxy : MongoBaseNew<ServiceOrder>, IServiceOrder
    {
        /// <summary>
        /// Stores the address text exactly as given, including null or empty; the description
        /// quotes it, so an empty address reads ''.
        /// </summary>
        public void UpdateInstallerAddress(string updaterId, string updaterName, string serviceOrderId, string address)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Endereço do técnico atualizado '{address}'",
                mongoUpdate.Set(x => x.InstallerAddress, address));
        }

        /// <summary>
        /// Replaces the whole Observation text rather than appending to it, and the full new text
        /// is also embedded in the description.
        /// </summary>
        public void UpdateObservation(string updaterId, string updaterName, string serviceOrderId, string observation)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Observação atualizada '{observation}'",
                mongoUpdate.Set(x => x.Observation, observation));
        }

        /// <summary>
        /// Follows the UpdateObservation pattern but writes ResponsibleObservation, a separate
        /// field, so the two notes never overwrite each other.
        /// </summary>
        public void UpdateResponsibleObservation(string updaterId, string updaterName, string serviceOrderId, string observation)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Observação do responsável atualizada '{observation}'",
                mongoUpdate.Set(x => x.ResponsibleObservation, observation));
        }

        /// <summary>
        /// Stores the bool directly; the flag only chooses which of two fixed phrases appears in
        /// the description.
        /// </summary>
        public void UpdateClientConfirmation(string updaterId, string updaterName, string serviceOrderId, bool confirmed)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Confirmação do cliente atualizada '{(confirmed ? "confirmado" : "não cofirmado")}'",
                mongoUpdate.Set(x => x.ClientConfirmed, confirmed));
        }

        public void UpdateInstallerConfirmation(string updaterId, string updaterName, string serviceOrderId, bool confirmed)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Confirmação do instalador atualizada '{(confirmed ? "confirmado" : "não cofirmado")}'",
                mongoUpdate.Set(x => x.InstallerConfirmed, confirmed));
        }

        /// <summary>
        /// InstallerConfirmed2 is a field separate from InstallerConfirmed, so setting one leaves
        /// the other untouched; the workflow methods further down write all three confirmation
        /// flags at once.
        /// </summary>
        public void UpdateInstallerConfirmation2(string updaterId, string updaterName, string serviceOrderId, bool confirmed)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Confirmação 2 do instalador atualizada '{(confirmed ? "confirmado" : "não cofirmado")}'",
                mongoUpdate.Set(x => x.InstallerConfirmed2, confirmed));
        }

        /// <summary>
        /// Replaces the whole Location subdocument with the given object; the description carries
        /// no details of the new location.
        /// </summary>
        public void UpdateLocation(string updaterId, string updaterName, string serviceOrderId, ServiceOrderLocation location)
        {
            Update(updaterId, updaterName, serviceOrderId, "Localização do serviço atualizada",
                mongoUpdate.Set(x => x.Location, location));
        }

        /// <summary>
        /// Spot is free text, stored as given and quoted in the description.
        /// </summary>
        public void UpdateSpot(string updaterId, string updaterName, string serviceOrderId, string spot)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Local do equipamento atualizado '{spot}'",
                mongoUpdate.Set(x => x.Spot, spot));
        }

        /// <summary>
        /// Expense amounts are ints. Because the dotted path is Expense.Service, MongoDB creates
        /// the Expense subdocument if the order has none. The description formats the amount
        /// through Convert.ToMoney(value, false).
        /// </summary>
        public void UpdateExpenseService(string updaterId, string updaterName, string serviceOrderId, int value)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa do serviço '{_torveRen.Common.Utilities.Convert.ToMoney(value, false)}'",
                mongoUpdate.Set(x => x.Expense.Service, value));
        }

        /// <summary>
        /// Each expense amount has a paired PaidByClient flag set by its own method; true and false
        /// choose between the two payer phrases in the description.
        /// </summary>
        public void UpdateExpenseServicePaidByClient(string updaterId, string updaterName, string serviceOrderId, bool paidByClient)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa do serviço pago '{(paidByClient ? "pelo cliente" : "pela empresa")}'",
                mongoUpdate.Set(x => x.Expense.ServicePaidByClient, paidByClient));
        }

        /// <summary>
        /// Same pattern as UpdateExpenseService, applied to Expense.Toll; its paired flag is set by
        /// the next method.
        /// </summary>
        public void UpdateExpenseToll(string updaterId, string updaterName, string serviceOrderId, int value)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa do pedágio '{_torveRen.Common.Utilities.Convert.ToMoney(value, false)}'",
                mongoUpdate.Set(x => x.Expense.Toll, value));
        }

        public void UpdateExpenseTollPaidByClient(string updaterId, string updaterName, string serviceOrderId, bool paidByClient)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa do pedágio pago '{(paidByClient ? "pelo cliente" : "pela empresa")}'",
                mongoUpdate.Set(x => x.Expense.TollPaidByClient, paidByClient));
        }

        /// <summary>
        /// Same pattern again for Expense.Displacement; the following methods repeat it for Food
        /// and Accommodation.
        /// </summary>
        public void UpdateExpenseDisplacement(string updaterId, string updaterName, string serviceOrderId, int value)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa do deslocamento '{_torveRen.Common.Utilities.Convert.ToMoney(value, false)}'",
                mongoUpdate.Set(x => x.Expense.Displacement, value));
        }

        public void UpdateExpenseDisplacementPaidByClient(string updaterId, string updaterName, string serviceOrderId, bool paidByClient)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa do Displacement pago '{(paidByClient ? "pelo cliente" : "pela empresa")}'",
                mongoUpdate.Set(x => x.Expense.DisplacementPaidByClient, paidByClient));
        }

        public void UpdateExpenseFood(string updaterId, string updaterName, string serviceOrderId, int value)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa da refeição '{_torveRen.Common.Utilities.Convert.ToMoney(value, false)}'",
                mongoUpdate.Set(x => x.Expense.Food, value));
        }

        public void UpdateExpenseFoodPaidByClient(string updaterId, string updaterName, string serviceOrderId, bool paidByClient)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa da refeição pago '{(paidByClient ? "pelo cliente" : "pela empresa")}'",
                mongoUpdate.Set(x => x.Expense.FoodPaidByClient, paidByClient));
        }

        public void UpdateExpenseAccommodation(string updaterId, string updaterName, string serviceOrderId, int value)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa da acomodação '{_torveRen.Common.Utilities.Convert.ToMoney(value, false)}'",
                mongoUpdate.Set(x => x.Expense.Accommodation, value));
        }

        public void UpdateExpenseAccommodationPaidByClient(string updaterId, string updaterName, string serviceOrderId, bool paidByClient)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Despesa da acomodação pago '{(paidByClient ? "pelo cliente" : "pela empresa")}'",
                mongoUpdate.Set(x => x.Expense.AccommodationPaidByClient, paidByClient));
        }

        /// <summary>
        /// Changes both fields in one call. An empty or null installerId becomes null and never
        /// reaches ObjectId.Parse, which throws for any string that is not a valid ObjectId. An
        /// empty installerName is also stored as null, so passing both empty unassigns the
        /// technician and the description shows ''.
        /// </summary>
        public void UpdateInstaller(string updaterId, string updaterName, string serviceOrderId, string installerId, string installerName)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Técnico atualizado '{installerName}'",
                mongoUpdate.Set(x => x.InstallerId, string.IsNullOrEmpty(installerId) ? null : ObjectId.Parse(installerId)),
                mongoUpdate.Set(x => x.InstallerName, !string.IsNullOrEmpty(installerName) ? installerName : null));
        }

        /// <summary>
        /// Applies the same null and parse rules as UpdateInstaller, to AssignedToId and
        /// AssignedToName.
        /// </summary>
        public void UpdateAssignedTo(string updaterId, string updaterName, string serviceOrderId, string assignedToId, string assignedToName)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Colaborador responsável atualizado '{assignedToName}'",
                mongoUpdate.Set(x => x.AssignedToId, string.IsNullOrEmpty(assignedToId) ? null : ObjectId.Parse(assignedToId)),
                mongoUpdate.Set(x => x.AssignedToName, !string.IsNullOrEmpty(assignedToName) ? assignedToName : null));
        }

        /// <summary>
        /// Sends one order back to production. All three confirmation flags become false,
        /// ExpectedStartTime is set to null (the field stays, holding null) and Status becomes
        /// IN_PRODUCTION. ProductionOrder.Status receives the enum cast of -1, and
        /// ProductionOrder.Version is incremented by 1, which MongoDB's $inc starts from 0 if the
        /// field is absent.
        /// </summary>
        public void UpdateReturnToProductionOrder(string updaterId, string updaterName, string serviceOrderId)
        {
            // UpdateSlaStopList runs before the status write, while the stored order still holds
            // its previous status; the single id is wrapped in a list because that method takes a
            // list.
            UpdateSlaStopList(new List<string> { serviceOrderId }, EnumServiceOrderStatus.IN_PRODUCTION);
            Update(updaterId, updaterName, serviceOrderId, $"Retornado para ordem de produção",
                mongoUpdate.Set(x => x.ClientConfirmed, false),
                mongoUpdate.Set(x => x.InstallerConfirmed, false),
                mongoUpdate.Set(x => x.InstallerConfirmed2, false),
                mongoUpdate.Set(x => x.ExpectedStartTime, null),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.IN_PRODUCTION),
                mongoUpdate.Set(x => x.ProductionOrder.Status, (EnumProductOrderStatus)(-1)),
                mongoUpdate.Inc(x => x.ProductionOrder.Version, 1));
        }

        /// <summary>
        /// A null input stores null and leaves empty quotes in the description. Otherwise the
        /// description shows the local value as dd/MM/yyyy HH:mm, and the stored value is that time
        /// passed through ToUtc.
        /// </summary>
        public void UpdateExpectedStartTime(string updaterId, string updaterName, string serviceOrderId, DateTime? expectedStartTime)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Data prevista atualizada '{(expectedStartTime.HasValue ? expectedStartTime.Value.ToString("dd/MM/yyyy HH:mm") : "")}'",
                mongoUpdate.Set(x => x.ExpectedStartTime, expectedStartTime.HasValue ? DateTimeUtil.ToUtc(expectedStartTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : null));
        }

        /// <summary>
        /// Bulk overload that applies one start time and one rescheduling reason to every listed
        /// order. Unlike the single-order overload it requires a time and also stores
        /// ExpectedStartTimeUpdateReasons, with the reason's GetDescription() text appended to the
        /// description.
        /// </summary>
        public void UpdateExpectedStartTime(string updaterId, string updaterName, List<string> serviceOrdersId, DateTime startTime, EnumServiceOrderReschedulingReasons reason)
        {
            Update(updaterId, updaterName, serviceOrdersId, $"Data prevista atualizada {startTime:dd/MM/yyyy HH:mm}: {reason.GetDescription()}",
                mongoUpdate.Set(x => x.ExpectedStartTime, DateTimeUtil.ToUtc(startTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)),
                mongoUpdate.Set(x => x.ExpectedStartTimeUpdateReasons, reason));
        }

        /// <summary>
        /// Reverses ServiceStart for the listed orders. Unset removes StartTime and EndTime from
        /// the documents instead of storing null, Status returns to SCHEDULED, and all three
        /// confirmation flags are set to true, the opposite of UpdateReturnToProductionOrder.
        /// </summary>
        public void CancelStartedTest(string updaterId, string updaterName, List<string> serviceOrdersId)
        {
            UpdateSlaStopList(serviceOrdersId, EnumServiceOrderStatus.SCHEDULED);
            Update(updaterId, updaterName, serviceOrdersId, $"Retornado para agendado",
                mongoUpdate.Unset(x => x.StartTime),
                mongoUpdate.Unset(x => x.EndTime),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.SCHEDULED),
                mongoUpdate.Set(x => x.ClientConfirmed, true),
                mongoUpdate.Set(x => x.InstallerConfirmed, true),
                mongoUpdate.Set(x => x.InstallerConfirmed2, true));
        }

        /// <summary>
        /// Writes the same instant to ExpectedStartTime, StartTime and EndTime, converting the
        /// input three times with identical arguments; Status is not touched.
        /// </summary>
        public void UpdateTime(string updaterId, string updaterName, string serviceOrderId, DateTime time)
        {
            Update(updaterId, updaterName, serviceOrderId, $"Data atualizada '{time:dd/MM/yyyy HH:mm}'",
                mongoUpdate.Set(x => x.ExpectedStartTime, DateTimeUtil.ToUtc(time, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)),
                mongoUpdate.Set(x => x.StartTime, DateTimeUtil.ToUtc(time, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)),
                mongoUpdate.Set(x => x.EndTime, DateTimeUtil.ToUtc(time, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)));
        }

        /// <summary>
        /// Collects updates in a list because which fields change depends on the flags.
        /// </summary>
        public void UpdateCurrentProduct(string updaterId, string updaterName, string serviceOrderId, EnumServiceOrderReturnStatus status, bool excludeDevice, bool excludeIccid, List<KeyValuePair<string, string>> excludeAccessories)
        {
            List<UpdateDefinition<ServiceOrder>> updates = new List<UpdateDefinition<ServiceOrder>>();
            // Status is always written, even when every exclusion flag is false.
            updates.Add(mongoUpdate.Set(x => x.CurrentProducts.Status, status));
            if (excludeDevice)
            {
                // Removing the device clears DeviceName and SerialNumber together.
                updates.Add(mongoUpdate.Set(x => x.CurrentProducts.DeviceName, null));
                updates.Add(mongoUpdate.Set(x => x.CurrentProducts.SerialNumber, null));
            }
            if (excludeIccid)
            {
                updates.Add(mongoUpdate.Set(x => x.CurrentProducts.Iccid, null));
            }
            // excludeAccessories must not be null, since Count is read unconditionally; an empty
            // list adds no PullAll. PullAll removes every array element equal to any of the given
            // key-value pairs. Example: excludeDevice true, excludeIccid false and one accessory
            // produce four updates: Status, DeviceName, SerialNumber and the PullAll.
            if (excludeAccessories.Count > 0)
            {
                updates.Add(mongoUpdate.PullAll(x => x.CurrentProducts.Accessories, excludeAccessories));
            }

            // The array goes to the same Update overload the other single-order methods use, and
            // the description names the new status through EnumHelper.
            Update(updaterId, updaterName, serviceOrderId, $"Produto atual atualizado para '{EnumHelper<EnumServiceOrderReturnStatus>.ToString(status)}'",
                updates.ToArray());
        }

        /// <summary>
        /// Moves one order to TEST_STARTED with the converted start time, after calling
        /// UpdateSlaStopList for that status; EndTime is left as it is.
        /// </summary>
        public void ServiceStart(string updaterId, string updaterName, string serviceOrderId, DateTime startTime)
        {
            UpdateSlaStopList(new List<string> { serviceOrderId }, EnumServiceOrderStatus.TEST_STARTED);
            Update(updaterId, updaterName, serviceOrderId, $"Serviço iniciado {startTime:dd/MM/yyyy HH:mm}",
                mongoUpdate.Set(x => x.StartTime, DateTimeUtil.ToUtc(startTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.TEST_STARTED));
        }

        /// <summary>
        /// List version of the same transition, applying one start time to every listed order.
        /// </summary>
        public void ServiceStart(string updaterId, string updaterName, List<string> serviceOrdersId, DateTime startTime)
        {
            UpdateSlaStopList(serviceOrdersId, EnumServiceOrderStatus.TEST_STARTED);
            Update(updaterId, updaterName, serviceOrdersId, $"Serviço iniciado {startTime:dd/MM/yyyy HH:mm}",
                mongoUpdate.Set(x => x.StartTime, DateTimeUtil.ToUtc(startTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.TEST_STARTED));
        }

        /// <summary>
        /// Finishes one order: it stores the converted EndTime and FINISH, and records the updater
        /// as tester. It also overwrites Expense.Service with value, and GetValueOrDefault turns
        /// null into 0, so an existing amount becomes 0. new ObjectId(updaterId) parses the id
        /// string and throws if it is not a valid ObjectId.
        /// </summary>
        public void ServiceFinish(string updaterId, string updaterName, string serviceOrderId, DateTime endTime, int? value)
        {
            UpdateSlaStopList(new List<string> { serviceOrderId }, EnumServiceOrderStatus.FINISH);
            Update(updaterId, updaterName, serviceOrderId, $"Serviço finalizado {endTime:dd/MM/yyyy HH:mm}",
                mongoUpdate.Set(x => x.EndTime, DateTimeUtil.ToUtc(endTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.FINISH),
                mongoUpdate.Set(x => x.Expense.Service, value.GetValueOrDefault()),
                mongoUpdate.Set(x => x.TesterId, new ObjectId(updaterId)),
                mongoUpdate.Set(x => x.TesterName, updaterName));
        }

        /// <summary>
        /// The bulk finish writes only EndTime and Status, so Expense.Service and the tester fields
        /// stay unchanged on every listed order.
        /// </summary>
        public void ServiceFinish(string updaterId, string updaterName, List<string> serviceOrdersId, DateTime endTime)
        {
            UpdateSlaStopList(serviceOrdersId, EnumServiceOrderStatus.FINISH);
            Update(updaterId, updaterName, serviceOrdersId, $"Serviço finalizado {endTime:dd/MM/yyyy HH:mm}",
                mongoUpdate.Set(x => x.EndTime, DateTimeUtil.ToUtc(endTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)),
                mongoUpdate.Set(x => x.Status, EnumServiceOrderStatus.FINISH));
        }
    }
}
