/*
 * Maps one stored GPS position document in MongoDB, with device communication data, a driver
 * reference, speed, ignition, engine and sensor readings, position and cell network codes. Members
 * marked [BsonIgnore] are neither read from nor written to the database. DriverName, Code,
 * IsMaster and TotalStopFormatted are settable for callers to fill in afterwards. The others are
 * computed on read from stored fields: local time, address, area names and carrier names looked up
 * through CellInfo.Get.
 */
using _torveRen.Common.Domain;
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Utilities;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Network;
using Newtonsoft.Json;
using System.ComponentModel;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportHistoryData
    {
        /// <summary>
        /// Stored under the document key _id, so this ObjectId identifies each position record.
        /// </summary>
        [BsonElement("_id")]
        public ObjectId GpsId { get; set; }

        public ObjectId DriverId { get; set; }

        public DeviceComm DeviceComm { get; set; }

        [BsonIgnore]
        public string DriverName { get; set; }

        [BsonIgnore]
        public bool HasDriver
        {
            get
            {
                // ObjectId.Empty means no linked driver. A driver also counts as present when the
                // device reported a non-empty IButton, so DeviceComm must be non-null whenever
                // DriverId is empty.
                if (DriverId != ObjectId.Empty)
                    return true;

                if (!string.IsNullOrEmpty(DeviceComm.IButton))
                    return true;

                return false;
            }
        }

        [BsonIgnore]
        public string Code { get; set; }

        [BsonIgnore]
        public bool IsMaster { get; set; }

        [BsonElement("Speed")]
        public double Speed { get; set; }

        [BsonElement("EngineRunning")]
        public bool EngineRunning { get; set; }

        [BsonElement("Ignition")]
        public int Ignition { get; set; }

        public bool? IsRaining { get; set; }

        [BsonElement("IsMoving")]
        public bool IsMoving { get; set; }

        [BsonElement("OverSpeed")]
        public bool OverSpeed { get; set; }

        [BsonElement("Latitude")]
        public double Latitude { get; set; }

        [BsonElement("Longitude")]
        public double Longitude { get; set; }

        [BsonElement("IsOnline")]
        public bool IsOnline { get; set; }

        [BsonElement("Odometer")]
        public double? Odometer { get; set; }

        [BsonElement("Hourmeter")]
        public int? Hourmeter { get; set; }

        [BsonElement("PowerSupply")]
        public double? PowerSupply { get; set; }

        [BsonElement("Edn2")]
        public int Edn2 { get; set; }

        [BsonElement("Edn2On")]
        public bool Edn2On
        {
            get
            {
                // True only when the stored Edn2 integer equals the integer form of
                // EnumEventType.ON; any other value reads as off.
                return Edn2 == EnumEventType.ON.ToInt();
            }
        }

        [BsonElement("Rpm")]
        public int? Rpm { get; set; }

        [BsonElement("FuelLevel")]
        [Description("VOLUME DE COMBUSTÍVEL NO TANQUE")]
        public int? FuelLevel { get; set; }

        [BsonElement("AdBlueLvl")]
        [Description("VOLUME DE COMBUSTÍVEL NO TANQUE ARLA")]
        public int? AdBlueLvl { get; set; }

        [BsonElement("CreationTime")]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get
            {
                // Converts CreationTime through DateTimeUtil.ToLocal with the South America
                // standard time zone on each read; the stored value is left unchanged.
                return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnore]
        public string TotalStopFormatted { get; set; }

        public LocationNew Location { get; set; }



        #region Points Areas

        [BsonElement("PointOfInterest")]
        [JsonIgnore]
        public DevicePointOfInterest PointOfInterest { get; set; }

        [BsonElement("GeoFence")]
        [JsonIgnore]
        public DevicePointOfInterest GeoFence { get; set; }

        #endregion


        [BsonIgnore]
        public string Address
        {
            get
            {
                // Returns an empty string rather than null when no location is attached.
                if (Location == null)
                    return string.Empty;

                return Location.FullAddress;
            }
        }

        public int? CellMcc { get; set; }
        public int? CellMnc { get; set; }

        [BsonIgnore]
        public string CellProviceName
        {
            get
            {
                // The lookup needs both codes. If either is missing, the property returns a
                // message instead of a carrier name, so a null check cannot tell a failure from a
                // result.
                if (!this.CellMcc.HasValue || !this.CellMnc.HasValue)
                    return "Mcc and Mnc not provided.";

                NetworkData data = CellInfo.Get(this.CellMcc, this.CellMnc);

                if (data == null)
                    return $"Mcc:{this.CellMcc} and Mnc:{this.CellMnc} not found.";

                // Formats as the network name followed by the country in parentheses.
                return data.NetworkName + " (" + data.Country + ")";
            }
        }

        [BsonIgnore]
        public string CellProviceSimple
        {
            get
            {
                if (!this.CellMcc.HasValue || !this.CellMnc.HasValue)
                    return "Mcc and Mnc not provided.";

                NetworkData data = CellInfo.Get(this.CellMcc, this.CellMnc);

                if (data == null)
                    return $"Mcc:{this.CellMcc} and Mnc:{this.CellMnc} not found.";

                // Lowercases the name and tests the substrings vivo, claro, tim and oi in that
                // order, returning on the first match; for example, "Claro BR" becomes "claro". A
                // name that matches none is returned unchanged, in its original case.
                var networkName = data.NetworkName.ToLower();

                if (networkName.Contains("vivo"))
                    return "Vivo";

                if (networkName.Contains("claro"))
                    return "claro";

                if (networkName.Contains("tim"))
                    return "tim";

                if (networkName.Contains("oi"))
                    return "oi";

                return data.NetworkName;
            }
        }


        [BsonIgnore]
        public string Areas
        {
            get
            {
                // Same joining rule as the other report types: point-of-interest name, then
                // geofence name, separated by a comma, empty when both are null.
                List<string> areas = new List<string>();

                if (PointOfInterest != null)
                    areas.Add(PointOfInterest.Name);

                if (GeoFence != null)
                    areas.Add(GeoFence.Name);

                return string.Join(", ", areas);
            }
        }
    }
}
