/*
 * Holds a set of yes/no capability flags for a user's devices and accessories, with no logic, so
 * every flag starts false and changes only when whoever builds the object sets it. Nothing here
 * ties related flags together, so a group flag such as DoHaveCan need not agree with its
 * sub-flags, and a maintainer must not assume it does.
 */
namespace _torveRen.Common.Data.Device
{
    public class DeviceUserAccessory
    {
        /// <summary>
        /// DoHaveAnyDevice and DoHaveAnyNoDevice are separate fields with no link between them, so
        /// both, one or neither may be true.
        /// </summary>
        public bool DoHaveAnyDevice { get; set; }
        public bool DoHaveAnyNoDevice { get; set; }
        public bool DoHaveDriverAnalisis { get; set; }
        public bool DoHaveRpm { get; set; }
        public bool DoHaveOdometer { get; set; }
        public bool DoHaveHourmeter { get; set; }
        public bool DoHaveTablet { get; set; }
        public bool DoHaveJourneyControl { get; set; }
        public bool DoHaveiButton { get; set; }
        public bool DoHaveKeyboard { get; set; }
        public bool DoHaveBlocker { get; set; }
        public bool DoHaveAntiTheft { get; set; }
        public bool DoHaveSensors { get; set; }
        public bool DoHaveTemperatureSensor { get; set; }
        public bool DoHaveDeliveryControl { get; set; }
        public bool DoHaveCan { get; set; }
        /// <summary>
        /// IsTDi and IsMachine are stored as plain flags like the others; nothing here derives them
        /// from any other field.
        /// </summary>
        public bool IsTDi { get; set; }
        public bool DoHaveMonitriip { get; set; }
        public bool IsMachine { get; set; }
        public bool DoHaveTracerDevice { get; set; }
        public bool DoHaveNoTracerDevice { get; set; }
        /// <summary>
        /// The CAN flags from here down are independent booleans; setting DoHaveCanProductivity,
        /// for example, neither sets nor clears any DoHaveCanProductivity sub-flag.
        /// </summary>
        public bool DoHaveCanFuelLevel { get; set; }
        public bool DoHaveCanFuelConsumption { get; set; }
        public bool DoHaveCanUsage { get; set; }
        public bool DoHaveCanProductivity { get; set; }
        public bool DoHaveCanProductivityWeightHarvested { get; set; }
        public bool DoHaveCanProductivityGrainLoss { get; set; }
        public bool DoHaveCanProductivityWorkingHour { get; set; }
        public bool DoHaveCanProductivityExtractorRpm { get; set; }
        public bool DoHaveCanProductivityCutPressure { get; set; }
        public bool DoHaveCanProductivitySprayPressure { get; set; }
        public bool DoHaveCanOperational { get; set; }
        public bool DoHaveCanOperationalOilPressureTemperature { get; set; }
        public bool DoHaveCanOperationalRadiatorTemperature { get; set; }
        public bool DoHaveCanOperationalDiagnosticMessage { get; set; }
        public bool DoHaveCanOperationalHydraulicTemperature { get; set; }
        public bool DoHaveCanOperationalAxes { get; set; }
        public bool DoHaveCanOperationalPedalAccelerator { get; set; }
        public bool DoHaveCanOperationalSpeedRpm { get; set; }
        public bool DoHaveADAS { get; set; }
        public bool DoHaveDMS { get; set; }
        public bool DoHaveVideo { get; set; }
        public bool DoHavePortableDevices { get; set; }
    }
}
