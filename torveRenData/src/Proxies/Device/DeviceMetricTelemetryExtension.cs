/*
 * Copies context from telemetry records onto their parameters, and fills device and area names on
 * summary rows by looking them up through the device and geofence proxies. Both methods change the
 * items in place and return the same list so calls can be chained. For names, the rows are walked
 * in id order and the last fetched name is reused while the id repeats, so each distinct id costs
 * one lookup per run of equal ids.
 */
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device;

public static class DeviceMetricTelemetryExtension
{
    public static List<Common.Domain.DeviceMetricTelemetry> SendSomeDataToParameters(this List<Common.Domain.DeviceMetricTelemetry> list)
    {
        foreach (Common.Domain.DeviceMetricTelemetry item in list)
        {
            // Items without parameters are skipped.
            if (item.Parameters is not null)
            {
                foreach (Common.Domain.DeviceMetricTelemetryParameter param in item.Parameters)
                {
                    param.AreaId = item.AreaId;
                    param.AreaName = item.AreaName;
                    // Without weather, the parameters' weather fields keep whatever they already
                    // held.
                    if (item.Weather is not null)
                    {
                        param.WeatherHumidity = item.Weather.Humidity;
                        param.WeatherTemperature = item.Weather.Temperature;
                        param.WeatherWind = item.Weather.WindVelocity;
                    }

                }
            }
        }

        return list;
    }


    public static List<DeviceMetricTelemetryResumeByKeys> SetDeviceAreaName(this List<DeviceMetricTelemetryResumeByKeys> list)
    {
        var deviceProxy = new DeviceProxy();

        var idDispOld = "";
        var nameDispo = "";
        // Sorting groups equal device ids. For example, ids A, A, B lead to two Get calls, not
        // three.
        foreach (var item in list.OrderBy(x => x.Group.DeviceId))
        {
            if (idDispOld != item.Group.DeviceId.ToString())
            {
                nameDispo = deviceProxy.Get(item.Group.DeviceId.ToString()).Name;
                idDispOld = item.Group.DeviceId.ToString();
            }
            item.DeviceName = nameDispo;
        }

        var geoFenceProxy = new GeoFenceProxy();
        var oldApreaID = "";
        // Fallback name for rows that have no area id.
        var apreaName = "Área não cadastrada";
        foreach (var item in list.OrderBy(x => x.Group.AreaId))
        {
            if (oldApreaID != item.Group.AreaId.ToString())
            {
                // A missing area id takes the fallback name without calling the geofence proxy.
                apreaName = item.Group.AreaId.HasValue ? geoFenceProxy.Get(item.Group.AreaId.ToString()).Name : "Área não cadastrada";
                oldApreaID = item.Group.AreaId.ToString();
            }
            item.AreaName = apreaName;
        }

        return list;
    }


}
