/*
 * Result row for per-device, per-macro minute totals, filled by
 * ComputeTotalGroupedByDeviceAndMacro. Every property is marked BsonIgnore. DeviceName and Measure
 * are not stored but looked up through this instance's own DeviceProxy and MacroProxy on every
 * read.
 */
using MongoDB.Bson;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMacroGroupedByDeviceAndMacro
    {
        private readonly DeviceProxy deviceProxy = new DeviceProxy();
        private readonly MacroProxy macroProxy = new MacroProxy();

        [BsonIgnore]
        public ObjectId DeviceId { get; set; }

        [BsonIgnore]
        public string DeviceName
        {
            get
            {
                return deviceProxy.Get(DeviceId.ToString()).Name;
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
        public EnumMacroMeasure? Measure
        {
            get
            {
                if (GroupId == null)
                {
                    return (EnumMacroMeasure?)null;
                }

                // An empty GroupId is looked up as ObjectId.Empty's string. The result is the
                // Measure of the first macro item whose Code equals Code, or the default when none
                // matches.
                var macro = macroProxy.Get(GroupId == "" ? ObjectId.Empty.ToString() : GroupId);

                if (macro == null)
                {
                    return (EnumMacroMeasure?)null;
                }

                var macroItem = macro.Items.Where(w => w.Code == Code);

                if (macroItem == null)
                {
                    return (EnumMacroMeasure?)null;
                }

                var measure = macroItem.Select(s => s.Measure);

                if (measure == null)
                {
                    return (EnumMacroMeasure?)null;
                }

                return measure.FirstOrDefault();
            }
        }

        [BsonIgnore]
        public double TimeElapsed { get; set; }
    }
}
