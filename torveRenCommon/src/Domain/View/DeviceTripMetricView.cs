/*
 * Two read models of a device's trip totals. DeviceTripMetricView1, keyed by the device ObjectId
 * for MongoDB, keeps raw stored values and turns them into display strings, dividing distance and
 * weight by 1000 and hourmeters by milliseconds per hour before pairing them with fixed unit
 * labels. DeviceTripMetricView2 holds nullable per-activity hours, fuel, speed and RPM figures and
 * computes totals and per-area, per-distance and per-hour averages from them; every property,
 * computed ones included, is left out of Newtonsoft.Json output when null.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain.View;

public class DeviceTripMetricView1
{
    /// <summary>
    /// Hourmeter fields are divided by this, so they are read as milliseconds; 3600000 ms is one
    /// hour.
    /// </summary>
    private const double millisecondsPerHour = 3600000;

    [BsonId]
    public ObjectId DeviceId { get; set; }

    public double Odometer { get; set; }

    /// <summary>
    /// Tests the km value after rounding to one decimal, so a distance too small to show as 0.1 km
    /// reports no odometer.
    /// </summary>
    public bool HasOdometer => Calculator.Round(Odometer / 1000, 1) > 0;

    /// <summary>
    /// The 0.# pattern hides a zero decimal, so a km value of 12.0 prints as 12 and 12.3 as 12.3;
    /// the decimal separator follows the current culture.
    /// </summary>
    public string OdometerFormatted => $"{Calculator.Round(Odometer / 1000, 1):0.#}";

    public string OdometerFormattedUnit => $"Km";

    public double FuelConsumption { get; set; }

    public string FuelConsumptionFormatted => $"{FuelConsumption:0.#}";

    public string FuelConsumptionFormattedUnit => $"Litros";

    public double HourmeterEngine { get; set; }

    public string HourmeterEngineFormatted => $"{Calculator.Round(HourmeterEngine / millisecondsPerHour, 1):0.#}";

    /// <summary>
    /// Same hours as HourmeterEngineFormatted but as hours:minutes, e.g. 9000000 ms is 2.5 h and
    /// prints 2:30.
    /// </summary>
    public string HourmeterEngineFormatted2 => GetFormattedTime(HourmeterEngine / millisecondsPerHour);

    public string HourmeterEngineFormattedUnit => $"Horas";

    public double HourmeterWorked { get; set; }

    public string HourmeterWorkedFormatted => $"{Calculator.Round(HourmeterWorked / millisecondsPerHour, 1):0.#}";

    public string HourmeterWorkedFormatted2 => GetFormattedTime(HourmeterWorked / millisecondsPerHour);

    public string HourmeterWorkedFormattedUnit => $"Horas";

    public double WeightTotal { get; set; }

    public string WeightTotalFormatted => $"{Calculator.Round(WeightTotal / 1000, 1):0.#}";

    public string WeightTotalFormattedUnit => $"Toneladas";

    public double? ApplicationTotal { get; set; }

    public string ApplicationTotalFormatted
    {
        get
        {
            var v = ApplicationTotal / 1000;
            // The threshold tests ApplicationTotal, not v, and k is a literal suffix: 1500 gives
            // 1.5k, 250 gives 0.25k with up to three decimals, and a null total gives an empty
            // string.
            return ApplicationTotal >= 1000 ? $"{v:0.#k}" : $"{v:0.###k}";
        }
    }

    public string ApplicationTotalFormatted2
    {
        get
        {
            var v = ApplicationTotal / 1000;
            // 2500 gives v = 2.5 and prints 2.5; 150000 gives v = 150 and prints 150 with no
            // decimals; a null total fails the comparison and prints an empty string.
            return v < 100 ? $"{v:0.#}" : $"{v:0}";
        }
    }

    public string ApplicationTotalUnit => $"Litros";

    public double? TotalArea { get; set; }

    /// <summary>
    /// 2500 prints 2.5k and 850 prints 850; a null area fails the comparison and prints an empty
    /// string.
    /// </summary>
    public string TotalAreaFormatted => TotalArea >= 1000 ? $"{TotalArea / 1000:0.#k}" : $"{TotalArea:0.#}";

    public string TotalAreaFormatted2 => TotalArea < 100 ? $"{TotalArea:0.#}" : $"{TotalArea:0}";

    public string TotalAreaUnit => $"Hectares";

    public long MaintenanceAlerts { get; set; }

    public static string GetFormattedTime(double hours)
    {
        var time = TimeSpan.FromHours(hours);
        // TotalHours, not Hours, keeps whole days in the hour count, so 26.5 hours gives 26:30
        // rather than 2:30.
        var hoursPart = (int)time.TotalHours;
        var minutesPart = time.Minutes.ToString("D2");
        return $"{hoursPart}:{minutesPart}";
    }
}

public class DeviceTripMetricView2
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? HourWorkWorked { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? HourWorkManeuver { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? HourWorkDisplacement { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? HourWorkStoppedOff { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? HourWorkSyrupSupply { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? HourEngineMoving { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? HourEngineStopped { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? HourEngineSyrupSupply { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? FuelConsumptionOperation { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? FuelConsumptionStopped { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? FuelConsumptionDisplacement { get; set; }

    /// <summary>
    /// A null area counts as 1 and any area below 1 is raised to 1, which avoids division by zero;
    /// fuel 30 over area 0.4 gives 30, over area 15 gives 2. A null fuel total makes the average
    /// null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? AvgFuelConsumptionPerArea => TotalFuelConsumption / Math.Max(TotalArea ?? 1, 1);

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? AvgFuelConsumptionPerDistance => TotalFuelConsumption / Math.Max(TotalOdometer ?? 1, 1);

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? AvgFuelConsumptionPerHour => TotalFuelConsumption / Math.Max(TotalHourWorkInOp ?? 1, 1);

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? AvgSpeed { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? AvgSpeedWorked { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? AvgSpeedManeuver { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? AvgSpeedDisplacement { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? AvgRpm { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? AvgRpmWorked { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? AvgRpmManeuver { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? AvgRpmDisplacement { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? AvgRpmStopped { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? AvgRpmSyrupSupply { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? Spray { get; set; }

    /// <summary>
    /// Uses the same clamped divisor as AvgFuelConsumptionPerArea, so it is null whenever Spray is
    /// null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? SprayPerArea => Spray / Math.Max(TotalArea ?? 1, 1);

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? TotalHourEngine
    {
        get
        {
            // Lifted addition: if any of the three engine-hour parts is null the total is null
            // rather than a partial sum.
            var a = HourEngineMoving + HourEngineStopped;
            return a + HourEngineSyrupSupply;
        }
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? TotalHourWork => HourWorkWorked;

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? TotalHourWorkInOp
    {
        get
        {
            // Any null part makes the total null. This sum adds HourWorkSyrupSupply, and its
            // result is the divisor of AvgFuelConsumptionPerHour.
            var a = HourWorkWorked + HourWorkManeuver + HourWorkDisplacement;
            return a + HourWorkSyrupSupply;
        }
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? TotalFuelConsumption
    {
        get
        {
            // Null if any of the three fuel parts is null; this sum is the numerator of all three
            // fuel averages above.
            var a = FuelConsumptionOperation + FuelConsumptionStopped;
            return a + FuelConsumptionDisplacement;
        }
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? TotalArea { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? TotalAreaOperation { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? TotalOdometer { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? TotalWeight { get; set; }
}
