/*
 * Describes one device position reading: its creation time in two forms, ignition, engine and
 * motion state, CAN bus and communication data, and coordinates.
 */
using System;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Abstractions
{
    public interface IDevicePosition
    {
        string ID { get; }
        DateTime CreationTime { get; }
        DateTime LocalCreationTime { get; }
        int Ignition { get; }
        bool? EngineRunning { get; }
        double Speed { get; }
        int Rpm { get; }
        /// <summary>
        /// Geofence, driver, point of interest, macro, device id and distance have setters, so
        /// other code can attach them after the reading exists.
        /// </summary>
        DeviceGeoFence DeviceGeoFence { get; set; }
        DeviceCanBus DeviceCanBus { get; }
        DeviceMessageCanOne DeviceMessageCanBusOne { get; }
        DeviceMessageCanTwo DeviceMessageCanBusTwo { get; }
        DeviceComm DeviceComm { get; }
        double? Altitude { get; }
        double Latitude { get; }
        double Longitude { get; }
        string DriverId { get; set; }
        DevicePointOfInterest DevicePointOfInterest { get; set; }
        DeviceMacroInput Macro { get; set; }
        string ID_Device { get; set; }
        double Distance { get; set; }
        bool? IsWorking { get; }
        bool IsMoving { get; }
        /// <summary>
        /// Latitude and Longitude have no setters, so coordinates change only through this method.
        /// </summary>
        void UpdateCoordinate(double lat, double lng);
    }
}
