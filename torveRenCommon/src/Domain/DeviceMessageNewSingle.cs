/*
 * Extends a device message with the live single-device view. The source message id, lead-time
 * summary, route name, ignition event time and firmware-update state are stored, while display
 * values are computed on read. A connection-loss check compares the current UTC clock with
 * PositionDateTime and the ignition flag. The three marker image paths depend first on that check,
 * then on ignition and heading.
 */
using _torveRen.Common.Maps;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;



namespace _torveRen.Common.Domain
{
    [BsonIgnoreExtraElements]
    public sealed class DeviceMessageNewSingle: DeviceMessageNew
    {
        [BsonRequired]
        public ObjectId DeviceMessageId { get; set; }

        [BsonIgnoreIfNull]
        public DeviceSummaryLeadTime LiveLeadTime { get; set; }

        [BsonIgnoreIfNull]
        public string MapRouteName { get; set; }

        /// <summary>
        /// Returns a fixed placeholder text when Location is null or its address is empty.
        /// </summary>
        [BsonIgnore]
        public string FullAddress => string.IsNullOrEmpty(Location?.FullAddress) ? "Carregando..." : Location.FullAddress;

        [BsonIgnore]
        public string MaintenancePendingMessage { get; set; }

        [BsonIgnore]
        public bool ConnectionLostSendLiveAlert { get; set; } = false;

        [BsonIgnore]
        public bool HasLostConnection
        {
            get
            {
                TimeSpan timeToAbsent;
                // Age of the last fix. A PositionDateTime in the future gives a negative span,
                // which never counts as lost.
                timeToAbsent = DateTimeUtil.UtcNow.Subtract(PositionDateTime);
                // Ignition on: lost after 10 minutes without a fix, e.g. a last fix 15 minutes ago
                // returns true and one 5 minutes ago falls through to false.
                if (Flag?.Ignition is true && timeToAbsent.TotalMinutes >= 10)
                    return true;
                // Ignition off: lost only after 120 minutes. A null Flag or null ignition reaches
                // the final false, so an unknown state is never shown as lost.
                if (Flag?.Ignition is false)
                    return timeToAbsent.TotalMinutes >= 120;

                return false;
            }
        }

        [BsonIgnore]
        public string ImageSmall
        {
            get
            {
                // Connection loss takes priority over ignition colour: yellow first, then green
                // for ignition on, red for anything else.
                if (HasLostConnection)
                    return "/static/images/circle/yellow/small/normal.png";

                if (Flag?.Ignition is true)
                    return "/static/images/circle/green/small/normal.png";

                return "/static/images/circle/red/small/normal.png";
            }
        }

        [BsonIgnore]
        public string ImageMedium
        {
            get
            {
                if (HasLostConnection)
                    return "/static/images/circle/yellow/medium/normal.png";

                // The heading picks a direction name used as the file name. A null heading is
                // treated as 0, and a null name becomes normal.
                string angle = Point.NorthAngleName(Gps.Heading ?? 0) ?? "normal";

                if (Flag?.Ignition is true)
                    return $"/static/images/circle/green/medium/{angle}.png";

                return $"/static/images/circle/red/medium/{angle}.png";
            }
        }

        [BsonIgnore]
        public string ImageLarge
        {
            get
            {
                if (HasLostConnection)
                    return "/static/images/circle/yellow/large/normal.png";

                // Same rules as ImageMedium, only the size folder differs.
                string angle = Point.NorthAngleName(Gps.Heading ?? 0) ?? "normal";

                if (Flag?.Ignition is true)
                    return $"/static/images/circle/green/large/{angle}.png";

                return $"/static/images/circle/red/large/{angle}.png";
            }
        }

        [BsonIgnoreIfNull]
        public DateTime? EventIgnitonTime { get; set; }

        /// <summary>
        /// Elapsed time from the ignition event to the fix. The hh format drops whole days, so 25
        /// hours 30 minutes prints 01:30:00; with no event time the result is empty.
        /// </summary>
        [BsonIgnore]
        public string TotalIgnitionFormatted => EventIgnitonTime.HasValue ? (PositionDateTime - EventIgnitonTime.Value).ToString(@"hh\:mm\:ss") : string.Empty;

        [BsonIgnoreIfNull]
        public bool InFirmwareUpdate { get; set; }

    }
}
