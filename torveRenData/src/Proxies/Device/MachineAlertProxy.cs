/*
 * Stores machine alerts in MongoDB and tracks their delivery state. Create and CreateCustom insert
 * alerts with both notification flags false. The WhatsApp and app senders read them through the
 * NotNotified queries and flip the flags with UpdateWhatsAppNotified or MarkAllWhatsAppNotified.
 * IsWebAppOnly = true keeps an alert out of both queues, while IsInvalid keeps it out of the
 * WhatsApp queue only. AlertQuotaHasBeenReached sums the per-alert WhatsApp send counters for the
 * current UTC month and, when the quota is hit, writes a marker alert that makes later checks in
 * the same month return true at once.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class MachineAlertProxy : MongoBaseNew<MachineAlert>, IMachineAlert
    {
        public MachineAlertProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(MachineAlert machineAlert)
        {
            MongoInsert(machineAlert);
        }

        /// <summary>
        /// Always returns true; the Id is left unset for the insert to fill, and custom reason,
        /// details and IsWebAppOnly stay empty, so the alert enters both notification queues.
        /// </summary>
        public bool Create(EnumAlertTypes alertType, DateTime startDateTime, DateTime endDateTime, string deviceId, List<string> messagesId, int reachedValue, int configuredMaxValue, int? configuredMinValue)
        {
            var result = new MachineAlert()
            {
                AlertType = alertType,
                StartDateTime = startDateTime,
                EndDateTime = endDateTime,
                DeviceId = deviceId,
                UsedMessagesIds = messagesId,
                FlagAppNotified = false,
                FlagWhatsAppNotified = false,
                ConfiguredMaxValue = configuredMaxValue,
                ConfiguredMinValue = configuredMinValue,
                ReachedValue = reachedValue
            };

            MongoInsert(result);

            return true;
        }

        /// <summary>
        /// Cria um MachineAlert customizado (AlertType >= 100).
        /// </summary>
        public bool CreateCustom(
            EnumAlertTypes alertType,
            DateTime startDateTime,
            DateTime endDateTime,
            string deviceId,
            List<string> messagesId,
            string customAlertReason,
            string customAlertDetails,
            bool? isWebAppOnly = null)
        {
            // Only types numbered 100 or above need reason and details; below that, null or blank
            // values are stored as given.
            if (((int)alertType) >= 100)
            {
                if (string.IsNullOrWhiteSpace(customAlertReason) || string.IsNullOrWhiteSpace(customAlertDetails))
                {
                    throw new ArgumentException("AlertType >= 100 exige motivo e detalhes personalizados.");
                }
            }

            var result = new MachineAlert()
            {
                AlertType = alertType,
                StartDateTime = startDateTime,
                EndDateTime = endDateTime,
                DeviceId = deviceId,
                UsedMessagesIds = messagesId,
                FlagAppNotified = false,
                FlagWhatsAppNotified = false,
                CustomAlertReason = customAlertReason,
                CustomAlertDetails = customAlertDetails,
                IsWebAppOnly = isWebAppOnly
            };

            MongoInsert(result);

            return true;
        }

        /// <summary>
        /// Verifica se já existe um alerta personalizado para a mesma máquina/tipo/janela temporal.
        /// </summary>
        public bool ExistsCustom(EnumAlertTypes alertType, DateTime startDateTime, DateTime endDateTime, string deviceId, bool? isWebAppOnly = null)
        {
            // A null or blank device id returns false without querying.
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return false;
            }

            // Times are compared for exact equality, so an alert whose window differs by a single
            // second is not treated as a duplicate.
            var filter = mongoFilter.And(
                mongoFilter.Eq(x => x.AlertType, alertType),
                mongoFilter.Eq(x => x.StartDateTime, startDateTime),
                mongoFilter.Eq(x => x.EndDateTime, endDateTime),
                mongoFilter.Eq(x => x.DeviceId, deviceId)
            );
            // With null the IsWebAppOnly field is ignored; with false, documents holding null or
            // lacking the field do not match, because Eq(false) only matches a stored false.
            if (isWebAppOnly.HasValue)
                filter = mongoFilter.And(filter, mongoFilter.Eq(x => x.IsWebAppOnly, isWebAppOnly.Value));

            return MongoFirstOrDefault(filter) != null;
        }

        public void Delete(string id)
        {
            // new ObjectId throws on a string that is not 24 hex characters.
            MongoDelete(mongoFilter.Eq(x => x.Id, new ObjectId(id)));
        }

        public MachineAlert GetById(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, new ObjectId(id)));
        }

        public void DeleteByDeviceIdAndInterval(string deviceId, Interval interval)
        {
            // Only alerts lying wholly inside the interval are deleted: for 10:00–11:00, an alert
            // 10:05–10:20 goes, but one 09:50–10:10 stays because its start is before
            // interval.Start.
            var filter = mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, deviceId),
                mongoFilter.Gte(x => x.StartDateTime, interval.Start),
                mongoFilter.Lte(x => x.EndDateTime, interval.End)
            );
            MongoDelete(filter);
        }

        public List<MachineAlert> GetAll()
        {
            // Reads the whole collection with no filter.
            var result = MongoList(mongoFilter.Empty);
           
            return result.ToList();
        }

        public List<MachineAlert> GetAllWhatsAppNotNotified()
        {
            // Ne(true) also matches documents where the field is null or absent, so alerts that
            // never had IsInvalid or IsWebAppOnly set are included.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.FlagWhatsAppNotified, false), 
                    mongoFilter.Ne(x => x.IsInvalid, true),
                    mongoFilter.Ne(x => x.IsWebAppOnly, true)
                    )
                );
        }

        public List<MachineAlert> GetAllAppNotNotified()
        {
            // Unlike the WhatsApp queue, alerts marked invalid are still returned here.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.FlagAppNotified, false),
                    mongoFilter.Ne(x => x.IsWebAppOnly, true)
                    )
                );
        }

        public List<MachineAlert> GetAllByDeviceId(string deviceId)
        {
            return MongoList(mongoFilter.Eq(x => x.DeviceId, deviceId));
        }

        public List<MachineAlert> GetAllByDeviceId(string deviceId, Interval interval)
        {
            var filter = mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, deviceId),
                mongoFilter.Gte(x => x.StartDateTime, interval.Start),
                mongoFilter.Lte(x => x.EndDateTime, interval.End)
            );
            return MongoList(filter);
        }

        public List<MachineAlert> GetAllByDevicesId(List<string> devicesId, Interval interval)
        {
            // An empty devicesId list matches no alerts.
            var filter = mongoFilter.And(
                    mongoFilter.In(x => x.DeviceId, devicesId),
                    mongoFilter.Gte(x => x.StartDateTime, interval.Start),
                    mongoFilter.Lte(x => x.EndDateTime, interval.End)
                );

            return MongoList(filter);
        }

        public DateTime? GetLastTimeBefore(string deviceId, DateTime before)
        {
            // Picks the alert with the latest EndDateTime strictly before the given time; returns
            // null when the device has none.
            var alert = MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, deviceId),
                    mongoFilter.Lt(x => x.EndDateTime, before)),
                mongoSort.Descending(x => x.EndDateTime)
            );
            return alert?.EndDateTime;
        }

        public void MarkAsInvalidAlert(string id)
        {
            var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));

            var update = mongoUpdate.Set(x => x.IsInvalid, true);
            MongoUpdate(filter, update);
        }

        public void UpdateWhatsAppNotified(string id)
        {
            var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));

            // $inc fails on a field holding null, so a null counter is first set to 0; Eq with
            // BsonNull also matches a missing field, which likewise gets 0.
            var update = mongoUpdate.Set(x => x.WhatsAppNotificationCount, 0);
            MongoUpdate(mongoFilter.And(filter, mongoFilter.Eq("WhatsAppNotificationCount", MongoDB.Bson.BsonNull.Value)), update);

            // Runs after the reset so each call adds exactly one: a null counter becomes 0 then 1,
            // and a second call makes it 2. This counter is what AlertQuotaHasBeenReached sums.
            var updateInc = mongoUpdate.Set(x => x.FlagWhatsAppNotified, true).Inc(x => x.WhatsAppNotificationCount, 1);
            MongoUpdate(filter, updateInc);
        }

        public void MarkAllWhatsAppNotified()
        {
            // Uses the same filter as GetAllWhatsAppNotNotified but leaves
            // WhatsAppNotificationCount unchanged, so alerts flagged this way count as 0 in the
            // monthly quota while their counter is null.
            var filter = mongoFilter.And(
                mongoFilter.Eq(x => x.FlagWhatsAppNotified, false),
                mongoFilter.Ne(x => x.IsInvalid, true),
                mongoFilter.Ne(x => x.IsWebAppOnly, true)
            );

            var update = mongoUpdate.Set(x => x.FlagWhatsAppNotified, true);
            MongoUpdate(filter, update);
        }

        public void MarkAsRead(List<string> ids, string userId, DateTime readDateTime)
        {
            // Null or empty input returns before any id is parsed.
            if (ids == null || ids.Count == 0)
            {
                return;
            }

            var objectIds = ids.Select(id => ObjectId.Parse(id)).ToList();

            // Only unread alerts match, so the first reader and read time are kept and repeated
            // calls for the same ids change nothing.
            var filter = mongoFilter.And(
                mongoFilter.In(x => x.Id, objectIds),
                mongoFilter.Eq(x => x.ReadByUserId, null)
            );

            var update = mongoUpdate
                .Set(x => x.ReadByUserId, ObjectId.Parse(userId))
                .Set(x => x.ReadDateTime, readDateTime);

            MongoUpdate(filter, update);
        }

        /// Verifica se a cota mensal de alertas de uma máquina foi atingida.
        /// Soma <c>WhatsAppNotificationCount</c> (que é incrementado a cada envio)
        /// dos MachineAlerts com FlagWhatsAppNotified = true do mês corrente.
        /// Se atingiu, cria também um MachineAlert marcador (AlertType = 101) guardando o motivo.
        /// Retorna true se a cota foi atingida (alerta não deve ser criado).
        public bool AlertQuotaHasBeenReached(string deviceId, int monthlyQuota)
        {
            var now = DateTime.UtcNow;
            // Midnight on the first day of the current UTC month; for example the 17th at 15:00
            // gives the 1st at 00:00 of the same month.
            var startOfMonth = new DateTime(now.Year, now.Month, 1);

            // Looks for a quota marker started this month; this method writes that marker itself
            // with StartDateTime = now.
            var filterAlertQuota = mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, deviceId),
                mongoFilter.Eq(x => x.AlertType, EnumAlertTypes.MonthlyQuotaReached),
                mongoFilter.Gte(x => x.StartDateTime, startOfMonth),
                mongoFilter.Lte(x => x.StartDateTime, now)
            );

            // Se temos o alerta de cota o mesmo não pode ser gerado novamente.
            if (MongoCount(filterAlertQuota) > 0)
            {
                return true;
            }

            // Gathers this month's alerts for the device that are already flagged as sent on
            // WhatsApp.
            var wppProjection = MongoAggregate(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, deviceId),
                mongoFilter.Gte(x => x.StartDateTime, startOfMonth),
                mongoFilter.Lte(x => x.StartDateTime, now),
                mongoFilter.Eq(x => x.FlagWhatsAppNotified, true)
            ));

            // A null counter counts as 0. With a quota of 10, counters 4, 3 and null sum to 7 and
            // the method returns false; 4, 3 and 3 sum to 10 and the marker is written.
            var totalSent = wppProjection.ToEnumerable().Sum(x => x.WhatsAppNotificationCount ?? 0);

            if (totalSent >= monthlyQuota)
            {
                // Cria um MachineAlert marcador para registrar o motivo no painel.
                var reason = $"Limite mensal de alertas atingido.";
                var details = $"Cada máquina possui um limite mensal de {monthlyQuota} alertas. " +
                              $"Dependendo da configuração, um mesmo alerta pode ser enviado a múltiplos contatos — " +
                              $"todos são contabilizados na cota.";

                // Reason and details are non-empty, so CreateCustom's validation holds;
                // IsWebAppOnly stays null, so the marker itself also appears in the WhatsApp and
                // app queues.
                CreateCustom(
                    EnumAlertTypes.MonthlyQuotaReached,
                    now,
                    now.AddMinutes(1),
                    deviceId,
                    new List<string>() { ObjectId.Empty.ToString() },
                    reason,
                    details);

                return true;
            }


            // Below quota and no marker this month, so the caller may go on to create the alert.
            return false;
        }
    }
}
