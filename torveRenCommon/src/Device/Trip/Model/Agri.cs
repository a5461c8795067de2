/*
 * Computes agricultural working metrics for a set of trip segments. For each start/end index pair
 * under the Working state, it slices out the matching messages, derives an effective implement
 * width and an outlier-filtered application rate, and adds the segment's area and applied volume
 * to running totals. Segments of other states are walked but add nothing. GetArea turns average
 * speed and elapsed time into hectares. The totals live in one Metrics object created on the first
 * working segment, and the result also carries an average ultrasonic distance over all messages.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Enumerator;
using System;
using System.Collections.Generic;
using System.Linq;

using static _torveRen.Common.Device.Trip.Compute;

namespace _torveRen.Common.Device.Trip.Model;

internal class Agri
{
    internal static AgriData Run(Dictionary<TripState, List<int>> indexes, List<DeviceMessageNew> messages, Domain.Device device)
    {
        Compute.Index _index = new();
        Metrics _metrics = null;

        // Each list holds flat pairs of inclusive start and end positions into messages, consumed
        // two at a time.
        foreach (KeyValuePair<TripState, List<int>> item in indexes)
        {
            if (item.Value.Count != 0)
            {
                List<int> _values = new(item.Value);

                while (_values.Count > 0)
                {
                    _index.startIndex = _values[0];
                    _index.endIndex = _values[1];

                    // The count is end minus start plus one, so both endpoints are included; for
                    // start 4 and end 9 this takes six messages.
                    _index.packs = [.. messages.GetRange(_index.startIndex, (_index.endIndex - _index.startIndex + 1))];

                    if (item.Key is TripState.Working)
                    {
                        _metrics ??= new();

                        _metrics.averageApplicationRate ??= 0;
                        _metrics.area ??= 0;
                        _metrics.applicationTotalVolume ??= 0;

                        var implementLenth = device.ImplementLength;

                        // Harvester subtypes keep the configured length. For other devices with
                        // both a length and a line count, the width is scaled by the share of
                        // active sections over the segment: length 10, 8 lines, 20 packs and 80
                        // true section flags give 10 × 80 / (8 × 20) = 5.
                        if (device.SubType is not EnumFipeSubType.COLHEDORA_GRAOS and not EnumFipeSubType.COLHEDORA_CANA && implementLenth.HasValue)
                        {
                            if (device.NumberOfLines.HasValue)
                            {
                                implementLenth = (implementLenth * int.Parse(_index.packs.Where(x => x.Telemetry.Sections is not null).SelectMany(x => x.Telemetry.Sections).Where(i => i).Count().ToString())) / (device.NumberOfLines * _index.packs.Count);
                            }
                        }

                        // Plantadeiras
                        if (device.SubType is EnumFipeSubType.PLANTADEIRA && device.Manufacturer == EnumManufacturer.GALILEO.ToInt())
                        {
                            // Population standard deviation of seed rate; packs further than one
                            // deviation from the mean are dropped before averaging. For example,
                            // rates 10, 10, 10, 30 give mean 15 and deviation about 8.66, so 30 is
                            // dropped and the average is 10.
                            double mean = _index.packs.Average(x => x.Telemetry.SeedRate.GetValueOrDefault());
                            double sumOfSquaredDeviations = _index.packs.Sum(x => Math.Pow(x.Telemetry.SeedRate.GetValueOrDefault() - mean, 2));
                            double standardDeviation = Math.Sqrt((sumOfSquaredDeviations) / _index.packs.Count);

                            var filteredData = _index.packs.Where(x => Math.Abs(x.Telemetry.SeedRate.GetValueOrDefault() - mean) <= standardDeviation);
                            _metrics.averageApplicationRate = filteredData.Average(x => x.Telemetry.SeedRate.GetValueOrDefault());
                        }
                        else
                        {
                            double mean = _index.packs.Average(x => x.Telemetry.ActualApplicationRate.GetValueOrDefault());
                            double sumOfSquaredDeviations = _index.packs.Sum(x => Math.Pow(x.Telemetry.ActualApplicationRate.GetValueOrDefault() - mean, 2));
                            double standardDeviation = Math.Sqrt((sumOfSquaredDeviations) / _index.packs.Count);

                            var filteredData = _index.packs.Where(x => Math.Abs(x.Telemetry.ActualApplicationRate.GetValueOrDefault() - mean) <= standardDeviation);
                            // Falls back to 0 when no pack survives the one-deviation filter.
                            _metrics.averageApplicationRate = filteredData.Count() > 0 ? filteredData.Average(x => x.Telemetry.ActualApplicationRate.GetValueOrDefault()) : 0;
                        }

                        // Devices without an implement length use a width of 2.5.
                        implementLenth ??= 2.5;

                        double area = GetArea(_index.packs, implementLenth.Value);

                        _metrics.area += area;
                        // This segment's volume is the rate set just above times this segment's
                        // area.
                        double cpf = _metrics.averageApplicationRate.GetValueOrDefault() * area;
                        _metrics.applicationTotalVolume += cpf;
                    }

                    _values.RemoveRange(0, 2);
                }
            }
        }

        // Null means no Working segment was found.
        if (_metrics == null)
        {
            return null;
        }

        // The ultrasonic average skips null and non-positive readings; with none left, the
        // nullable average is null.
        return new()
        {
            ApplicationVolume = _metrics.applicationTotalVolume,
            AverageApplicationRate = _metrics.averageApplicationRate,
            WorkingArea = _metrics.area,
            AverageUltrassonicDistance = messages.Where(x => x.Telemetry.UltrassonicDistance is not null and > 0).Select(x => x.Telemetry.UltrassonicDistance).Average()
        };
    }

    //Calcula a area trabalhada de acordo com as informções da pack
    private static double GetArea(IReadOnlyList<DeviceMessageNew> packs, double implementLength)
    {
        // Only packs with positive speed count toward both the average speed and the time span.
        var speeds = packs.Where(x => x.Telemetry.Speed is not null and > 0);

        if (speeds.Count() > 0)
        {
            double? speedAverageInMetersPerSecond = speeds.Average(x => x.Telemetry.Speed) / 3.6;
            // The span runs from the first to the last moving pack, so stopped time before or
            // after is excluded while pauses in between are counted.
            double timeSpanInSeconds = (speeds.Last().PositionDateTime - speeds.First().PositionDateTime).TotalSeconds;

            if (speedAverageInMetersPerSecond > 0 && timeSpanInSeconds > 0)
            {
                // Width × speed in m/s × seconds gives square meters, and dividing by 10,000 gives
                // hectares: 2.5 m at 36 km/h (10 m/s) over 60 s is 1,500 m², or 0.15 ha.
                var totalArea = ((implementLength * speedAverageInMetersPerSecond) * timeSpanInSeconds) / 10000;
                return totalArea.Value;
            }
        }

        // Returns 0 when no pack moved or the span is zero.
        return 0;
    }
}
