/*
 * Maintenance setting for one device: lists of recipients and maintenances, with Value and Type
 * kept as free text.
 */
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Data.Api
{
    public class DeviceMaintenanceApi
    {
        public string Id { get; set; }
        public string DeviceId { get; set; }
        public List<string> Recipients { get; set; }
        public List<string> Maintenances { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
    }
}
