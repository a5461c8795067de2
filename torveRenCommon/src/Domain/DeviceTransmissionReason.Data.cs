/*
 * Describes one transmission reason as optional integer codes, one per device family, plus a
 * description and an optional TransmissionReason event.
 */
using static _torveRen.Common.Enumerator.Telemetry;

namespace _torveRen.Common.Domain;

public static partial class DeviceTransmissionReason
{
    public class DeviceTransmissionReasonData
    {
        /// <summary>
        /// Null leaves that device family without a code.
        /// </summary>
        public int? Suntech { get; set; }
        public int? Maxtrack { get; set; }
        public int? NewTec { get; set; }
        public int? Rst { get; set; }
        public int? Evt { get; set; }
        public int? Vmais { get; set; }
        public int? Teltonika { get; set; }

        public string? Description { get; set; }
        public TransmissionReason? Event { get; set; }
    }
}
