using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Linq;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Ultima posicão valida de um dispositivo.
    /// </summary>
    public class DeviceGpsSingle : DeviceGps
    {
        /// <summary>
        /// DeviceGpsSingle will be erased daily and its _id will have a new date each daily reset
        /// We need to relate the position with its DeviceData
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId? ID_DeviceGps { get; set; }

        #region Dependent Objects
        /// <summary>
        /// Hides the inherited DriverName with new storage, so here the name is persisted while on
        /// DeviceGps it is ignored; which one is read depends on the static type.
        /// </summary>
        [BsonIgnoreIfNull]
        public string DriverName { get; set; }

        /// <summary>
        /// Omitted from storage while null.
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceAreaTypeStatus AreaTypeStatus { get; set; }

        /// <summary>
        /// LiveLeadTime algorithm is now a DeviceGps instance method- This object will backup the latest value for client simplicity
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceSummaryLeadTime LiveLeadTime { get; set; }

        /// <summary>
        /// Keep Location will store last position when vehicle is stopped and engine running
        /// so we can have a valid position even when we disabled keep positions in DeviceGps collection
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public LocationNew KeepLocation { get; set; }

        /// <summary>
        /// Fill Map Route Name to show in new Mapping
        /// </summary>
        [BsonIgnoreIfNull]
        public string MapRouteName { get; set; }

        /// <summary>
        /// Indicates if a device is in firmware update
        /// </summary>
        [BsonIgnoreIfNull]
        public bool InFirmwareUpdate { get; set; }

        /// <summary>
        /// The time from tempeture
        /// </summary>
        [BsonIgnoreIfNull]
        public DateTime? DateTemperature { get; set; }

        #endregion






    }

}
