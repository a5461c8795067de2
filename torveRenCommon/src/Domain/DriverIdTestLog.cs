/*
 * Logs a test batch of driver ID box units, with product id, serial number, production batch and
 * device count on the parent record, and one DriverIdInfo per device carrying serial, firmware
 * version, result text, pass flag and test time.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;


namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Input from drivers ID box device
    /// </summary>
    public class DriverIdTestLog
    {
        [BsonId, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID                      { get; set; }

        /// <summary>
        /// Derived from ID on each read and never stored.
        /// </summary>
        [BsonIgnore]
        public String ID_String                 => ID.ToString();

        [BsonRequired]
        public int ID_Product                   { get; set; }       //Product ID for SearchBox

        [BsonRequired]
        public String SerialNumber              { get; set; }
        [BsonRequired]
        public bool IsOpened                    { get; set; }

        [BsonRequired]
        public String ProductionBatch           { get; set; }       //Lote de Produção
        /// <summary>
        /// Kept as its own field; nothing here derives it from Devices.Count, so the two can
        /// differ.
        /// </summary>
        [BsonIgnoreIfNull]
        public UInt32 NumberOfDevices           { get; set; }

        [BsonIgnoreIfNull]
        public DateTime CreationTime            { get; set; }

        [BsonIgnoreIfNull]
        public List<DriverIdInfo> Devices       { get; set; }
    }

    public class DriverIdInfo
    {
        /// <summary>
        /// Required in storage and sent through ObjectIdConverter in JSON, like the log's own ID.
        /// </summary>
        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceID                { get; set; }

        [BsonIgnoreIfNull]
        public String SerialNumber              { get; set; }       
        [BsonIgnoreIfNull]
        public String FirmwareVersion           { get; set; }
        [BsonIgnoreIfNull]
        public String TestResult                { get; set; }
        /// <summary>
        /// A bool is never null, so this is always stored, as false when unset, separately from the
        /// TestResult text.
        /// </summary>
        [BsonIgnoreIfNull]
        public Boolean TestSucess               { get; set; }
        [BsonIgnoreIfNull]
        public DateTime TestTime                { get; set; }
    }
}
