/*
 * Holds the settings of a risk monitoring program: whether it is enabled, who is responsible,
 * which event-log alert types it watches, and a description. EventsString joins the alert names
 * for display and falls back to a fixed message when there are none. Users, Devices and
 * IsMonitoring are not persisted and exist only in memory.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Domain
{
    public class RiskManagementProgram
    {
        [BsonRequired]
        public bool Enabled { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Responsibles { get; set; }

        [BsonIgnoreIfNull]
        public List<MonitoringAlerts> Alerts { get; set; }

        [BsonRequired]
        public string Description { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public string EventsString
        {
            get
            {
                return Alerts?.Count > 0 ? string.Join(", ", Alerts.Select(x => x.Name)) : "Nenhum alerta encontrado";
            }
        }

        /// <summary>
        /// These are never written to or read from MongoDB, so they are null on every freshly
        /// loaded document until code fills them.
        /// </summary>
        [BsonIgnore]
        public List<User> Users { get; set; }

        [BsonIgnore]
        public List<Device> Devices { get; set; }

        [BsonIgnore]
        public bool IsMonitoring { get; set; }
    }

    public class MonitoringAlerts
    {
        public EnumEventLogType Type { get; set; }
        public string Name { get; set; }
    }
}
