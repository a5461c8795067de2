/*
 * Holds a list of device positions together with one DateTime, optional area and driver
 * references, and a flag for polygon areas; a plain data holder with no logic of its own.
 */
using _torveRen.Common.Abstractions;
using MongoDB.Bson;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Device
{
    public class GroupDeviceGps
    {
        public DateTime DateTime { get; set; }
        public ObjectId? AreaId { get; set; }
        public string? AreaCode { get; set; }
        public string? AreaName { get; set; }
        public ObjectId? AreaTypeId { get; set; }
        public string? AreaTypeName { get; set; }
        public ObjectId? DriverId { get; set; }
        public bool IsAreaPolygon { get; set; } // se deve calcular distancia e velocidade sample
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<IDevicePosition> ListDeviceGpsData { get; set; }
    }
}
