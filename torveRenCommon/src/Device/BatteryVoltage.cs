/*
 * Infers ignition and engine state from battery voltage: readings below 15 V are judged against a
 * car threshold of 13.2 V, higher ones against a truck or bus threshold of 26.6 V. IsEngineRunning
 * uses the voltage test only when ignition and speed do not already settle the answer.
 */
namespace _torveRen.Common.Device;

public static class BatteryVoltage
{
    private const double CAR_ENGINE_RUNNING_VOLTAGE_REF = 13.2;
    private const double TRUCK_BUS_ENGINE_RUNNING_VOLTAGE_REF = 26.6;

    private enum VehicleType
    {
        CAR,
        TRUCK_BUS
    }

    public static bool IsIgnitionOnByVoltage(double voltage)
    {
        return GetVehicleType(voltage) == VehicleType.CAR ?
            voltage >= CAR_ENGINE_RUNNING_VOLTAGE_REF :
            voltage >= TRUCK_BUS_ENGINE_RUNNING_VOLTAGE_REF;
    }

    public static bool IsEngineRunning(double voltage, double speed, bool ignitionOn)
    {
        bool isCar = GetVehicleType(voltage) == VehicleType.CAR;

        if (ignitionOn && speed > 1) return true;
        if (ignitionOn == false && speed < 1) return false;

        return isCar
            ? voltage >= CAR_ENGINE_RUNNING_VOLTAGE_REF
            : voltage >= TRUCK_BUS_ENGINE_RUNNING_VOLTAGE_REF;
    }

    /// <summary>
    /// voltage / 12 &lt; 1.25 is the same as voltage &lt; 15, so 14.4 V gives 1.2 and counts as a
    /// car, while 27 V gives 2.25 and counts as a truck or bus.
    /// </summary>
    private static VehicleType GetVehicleType(double voltage) => (voltage / 12) < 1.25 ? VehicleType.CAR : VehicleType.TRUCK_BUS;
}
