/*
 * Builds a summary for one device over a time interval. It loads the device's telemetry documents
 * whose DateTime lies within the interval, bounds included. It then flattens their parameter
 * readings into one time-ordered list, clears non-positive RPM values and splits the readings by
 * position status. Hourmeter totals come from the documents and are divided by 60, while fuel,
 * speed, RPM, spray, area, odometer and weight figures come from the readings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device;

public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
{
    /// <summary>
    /// ObjectId.Parse throws when deviceId is not a valid ObjectId string, so callers must pass a
    /// well-formed id.
    /// </summary>
    public DtoMobileApi GetDataForMobileApi(string deviceId, Interval interval, out List<DeviceMetricTelemetry> rawTelemetries)
    {
        // Sorting happens in memory after the query has been materialised with ToArray.
        var rawData = MongoSelect(
                Query.And(
                    Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)),
                    Query.And(
                        Query.GTE(PropertyName(x => x.DateTime), interval.Start),
                        Query.LTE(PropertyName(x => x.DateTime), interval.End))))
            .ToArray()
            .OrderBy(x => x.DateTime)
            .ToList();

        // The caller receives the same time-ordered list used for the totals below.
        rawTelemetries = rawData;

        // Readings from all documents are merged and ordered by their own DateTime, not by their
        // document's time.
        var parameters = rawData.SelectMany(x => x.Parameters).OrderBy(x => x.DateTime).ToArray();

        // Must run before the RPM averages so that zero or negative RPM readings become null and
        // are skipped. Because the reading objects are shared, rawTelemetries also sees the
        // cleared values.
        NormalizeParameters(parameters);

        // Readings with any other status count only in the overall figures such as AvgSpeed, Spray
        // and TotalArea.
        var parametersDisplacement = parameters.Where(p => p.Status == EnumPositionStatus.DISPLACEMENT).ToArray();
        var parametersWorked = parameters.Where(p => p.Status == EnumPositionStatus.OPERATION).ToArray();
        var parametersManeuver = parameters.Where(p => p.Status == EnumPositionStatus.MANEUVER).ToArray();
        var parametersStopped = parameters.Where(p => p.Status == EnumPositionStatus.STOPPED).ToArray();
        var parametersSyrupSupply = parameters.Where(p => p.Status == EnumPositionStatus.SYRUP_SUPPLY).ToArray();


        var hourmeterWorked = rawData.Sum(x => x.HourmeterWorked);
        var hourmeterManeuver = rawData.Sum(x => x.HourmeterManeuver);
        var hourmeterDisplacement = rawData.Sum(x => x.HourmeterDisplacement);
        var hourmeterStoppedOff = rawData.Sum(x => x.HourmeterStoppedOff);
        var hourmeterSyrupSupply = rawData.Sum(x => x.HourmeterSyrupSupply);
        var hourmeterEngineMoving = rawData.Sum(x => x.HourmeterEngineMoving);
        var hourmeterEngineStopped = rawData.Sum(x => x.HourmeterEngineStopped);
        var fuelOperation = parametersWorked.Sum(x => x.FuelConsumptionRelative);
        var fuelStopped = parametersStopped.Sum(x => x.FuelConsumptionRelative);
        var fuelDisplacement = parametersDisplacement.Sum(x => x.FuelConsumptionRelative);


        // Nullable averages give null when a status has no RPM readings, and the int? cast drops
        // the fraction, so an average of 1850.7 becomes 1850.
        var result = new DtoMobileApi
        {
            HourWorkWorked = hourmeterWorked / 60,
            HourWorkManeuver = hourmeterManeuver / 60,
            HourWorkDisplacement = hourmeterDisplacement / 60,
            HourWorkStoppedOff = hourmeterStoppedOff / 60,
            HourWorkSyrupSupply = hourmeterSyrupSupply / 60,
            HourEngineMoving = hourmeterEngineMoving / 60,
            HourEngineStopped = hourmeterEngineStopped / 60,
            HourEngineSyrupSupply = hourmeterSyrupSupply / 60,
            FuelConsumptionOperation = fuelOperation,
            FuelConsumptionStopped = fuelStopped,
            FuelConsumptionDisplacement = fuelDisplacement,
            AvgSpeed = parameters.Average(x => x.Speed),
            AvgSpeedWorked = parametersWorked.Average(x => x.Speed),
            AvgSpeedManeuver = parametersManeuver.Average(x => x.Speed),
            AvgSpeedDisplacement = parametersDisplacement.Average(x => x.Speed),
            AvgRpm = (int?)parameters.Where(x => x.Rpm is not null).Average(x => x.Rpm),
            AvgRpmWorked = (int?)parametersWorked.Average(x => x.Rpm),
            AvgRpmManeuver = (int?)parametersManeuver.Average(x => x.Rpm),
            AvgRpmDisplacement = (int?)parametersDisplacement.Average(x => x.Rpm),
            AvgRpmStopped = (int?)parametersStopped.Average(x => x.Rpm),
            AvgRpmSyrupSupply = (int?)parametersSyrupSupply.Average(x => x.Rpm),
            Spray = parameters.Sum(x => x.SprayTotalVolume),
            TotalArea = parameters.Sum(x => x.TotalArea) / 10000,
            TotalAreaOperation = parametersWorked.Sum(x => x.TotalArea) / 10000,
            TotalOdometer = parameters.Sum(x => x.OdometerRelative),
            TotalWeight = parameters.Sum(x => x.WeightTotalRelative)
        };

        // A null Spray falls back to NaN here and stays null, and a NaN total from the readings is
        // also turned into null.
        if (double.IsNaN(result.Spray ?? double.NaN))
            result.Spray = null;

        return result;
    }

    private void NormalizeParameters(DeviceMetricTelemetryParameter[] parameters)
    {
        foreach (var p in parameters)
        {
            // A null Rpm compares false and stays null, 0 becomes null and 1500 is kept.
            if (p.Rpm <= 0.0)
                p.Rpm = null;
            if (p.RpmExtractor <= 0.0)
                p.RpmExtractor = null;
        }
    }
}
