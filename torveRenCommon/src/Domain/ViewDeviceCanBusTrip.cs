/*
 * Flat trip record with the vehicle plate, using non-nullable numbers where DeviceCanBusTrip uses
 * nullable ones and long counters where it uses int. Nothing is marked BsonIgnoreIfNull or
 * BsonRequired, so an element missing from the source document leaves its property at 0 or null
 * instead of failing. Id maps to _id through the driver's naming convention.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class ViewDeviceCanBusTrip
    {
        public ObjectId Id { get; set; }

        public ObjectId DeviceId { get; set; }

        [Description("Placa do veículo")]
        public string Plate { get; set; }

        public ObjectId? DriverId { get; set; }

        public double StartOdometer { get; set; }

        public double EndOdometer { get; set; }

        public double TotalOdometer { get; set; }

        public double StartConsumption { get; set; }

        public double EndConsumption { get; set; }

        public double TotalConsumption { get; set; }

        public double IdlingConsumption { get; set; }

        public double EngineOn { get; set; }

        public double EngineOnMoving { get; set; }

        public double IdlingTime { get; set; }

        public double IdlingTimeOverTolerance { get; set; }

        /// <summary>
        /// Holds CO2 emission under the element name TotalOfCo2Emission, not the CO2Emission name
        /// used by DeviceCanBusTrip.
        /// </summary>
        public double TotalOfCo2Emission { get; set; }

        public long TotalSpeedExceed { get; set; }

        public long TotalAbruptAcceleration { get; set; }

        public long TotalAbruptDeceleration { get; set; }

        public long TotalAbruptCurve { get; set; }

        public long TotalOfLowFuelLevel { get; set; }

        public long TotalOfMaxFuelLevelDrop { get; set; }

        public long TotalOfLowAdBlueLvl { get; set; }

        public long TotalOfEngineOffToleranceAfterStop { get; set; }

        public long TotalOfKickdown { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Derived from CreationTime on each access and not stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get
            {
                return this.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }
    }
}
