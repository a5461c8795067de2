/*
 * Groups a list of GPS records under one timestamp and the area, area type and driver they belong
 * to, as a plain settable data holder.
 */
using MongoDB.Bson;
using _torveRen.Common.Data.Device;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Device
{
    public class GroupDeviceGpsNew
    {
        public DateTime DateTime { get; set; }
        /// <summary>
        /// The ids here are nullable, so a group can have no area, area type or driver id.
        /// </summary>
        public ObjectId? AreaId { get; set; }
        public string AreaCode { get; set; }
        public string AreaName { get; set; }
        public ObjectId? AreaTypeId { get; set; }
        public string AreaTypeName { get; set; }
        public ObjectId? DriverId { get; set; }
        public bool IsAreaPolygon { get; set; }
        /// <summary>
        /// The list is not created here and is null until assigned.
        /// </summary>
        public List<DeviceGpsData> ListDeviceGpsData { get; set; }
    }
}
