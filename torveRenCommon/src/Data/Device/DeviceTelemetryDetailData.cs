/*
 * Describes one telemetry field to display, identified by the member name that MemberExtractor
 * takes from a lambda over DeviceMessageNew.TelemetryData, together with a display name, a prefix
 * and an ignition flag.
 */
using System;
using System.Linq.Expressions;
using _torveRen.Common.Domain;
using _torveRen.Common.Linq;

namespace _torveRen.Common.Data.Device
{
    public class DeviceTelemetryDetailData
    {
        public DeviceTelemetryDetailData(Expression<Func<DeviceMessageNew.TelemetryData, object>> parameter) 
        {
            Parameter = MemberExtractor.GetMemberName(parameter);
        }

        public string Parameter { get; }
        public string Name { get; set; }
        public string Prefix { get; set; }
        public bool DoNotIncludeIgnitionOff { get; set; }
    }
}
