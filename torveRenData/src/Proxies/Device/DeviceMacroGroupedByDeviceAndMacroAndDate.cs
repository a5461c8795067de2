/*
 * Describes one device's macro time for a single date, carrying the device, macro group, macro
 * item code and elapsed time. Every property is marked BsonIgnore, so the MongoDB serializer
 * neither stores nor reads them and the values must be set in code. DeviceName and Measure are not
 * stored at all: each read looks them up again through the proxies that every instance creates for
 * itself.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMacroGroupedByDeviceAndMacroAndDate
    {
        [BsonIgnore]
        public ObjectId DeviceId { get; set; }

        [BsonIgnore]
        public string DeviceName
        {
            get
            {
                // An empty DeviceId short-circuits to an empty name without querying; any other id
                // is looked up again on every read.
                return DeviceId != ObjectId.Empty ? deviceProxy.Get(DeviceId.ToString()).Name : "";
            }
        }

        [BsonIgnore]
        public string GroupId { get; set; }

        [BsonIgnore]
        public string GroupName { get; set; }

        [BsonIgnore]
        public int Code { get; set; }

        [BsonIgnore]
        public string Name { get; set; }

        [BsonIgnore]
        public DateTime Date { get; set; }

        [BsonIgnore]
        public EnumMacroMeasure? Measure
        {
            get
            {
                // An empty GroupId is turned into the string form of ObjectId.Empty before the
                // macro lookup.
                var macro = macroProxy.Get(GroupId == "" ? ObjectId.Empty.ToString() : GroupId);
                if (macro == null)
                    return null;

                var items = macro.Items.Where(w => w.Code == Code);
                if (items == null)
                    return null;

                var measures = items.Select(s => s.Measure);
                if (measures == null)
                    return null;

                // Gives the measure of the first macro item whose Code equals this Code.
                return measures.FirstOrDefault();            
            }
        }

        [BsonIgnore]
        public double TimeElapsed { get; set; }

        /// <summary>
        /// Each instance creates its own pair of proxies, so building many rows also builds many
        /// proxies.
        /// </summary>
        private readonly DeviceProxy deviceProxy = new DeviceProxy();
        private readonly MacroProxy macroProxy = new MacroProxy();
    }
}
