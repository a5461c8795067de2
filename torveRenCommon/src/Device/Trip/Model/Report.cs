/*
 * Builds a trip's telemetry report from its messages. Run first nulls out-of-range readings on the
 * messages' telemetry objects. It then gathers the messages inside Working ranges using the index
 * pairs. Whole-trip readings get min/max/avg or counter summaries, while odometer, speed, rpm,
 * cutting and application readings use only the working messages. Any exception is logged and an
 * empty ReportData is returned.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Log;

namespace _torveRen.Common.Device.Trip.Model;

internal class Report
{
    /// <summary>
    /// Each entry in indexes holds a flat list of alternating start and end positions into
    /// messages, both inclusive; for example [3, 7, 10, 12] stands for messages 3–7 and 10–12.
    /// </summary>
    internal static ReportData Run(Dictionary<Compute.TripState,List<int>> indexes,  List<DeviceMessageNew> messages)
    {
        try
        {
            var index = new Compute.Index();
            
            var workinPackets = new List<DeviceMessageNew>();

            // Readings are cleared on the telemetry objects themselves, so the messages passed in
            // keep the nulled values after Run returns.
            foreach (var message in messages)
            {
                var t = message.Telemetry;

                // The is pattern is false for null, so a missing telemetry block or reading is
                // left alone; bounds are exclusive, e.g. 15 and 130 are kept while 14 and 131 are
                // cleared.
                if (t?.EngineCoolantTemperature is < 15 or > 130)
                    t.EngineCoolantTemperature = null;

                if (t?.HydraulicOilTemperature is < 15 or > 130)
                    t.HydraulicOilTemperature = null;

                if (t?.PumpBoxTemperature is < 15 or > 130)
                    t.PumpBoxTemperature = null;

                if (t?.EngineFuelRate is < 0 or > 250)
                    t.EngineFuelRate = null;

                if (t?.EngineLoad is < 0 or > 150)
                    t.EngineLoad = null;

                if (t?.EngineHourmeter is < 0.0 or > 100000.0)
                    t.EngineHourmeter = null;

                if (t?.ElevatorHourmeter is < 0.0 or > 100000.0)
                    t.ElevatorHourmeter = null;

                if (t?.Speed is < 0.0 or > 50.0)
                    t.Speed = null;

                // Rpm readings below 200, including zero, are treated as missing and do not become
                // the working minimum.
                if (t?.PrimeExaustRpm is < 200 or > 2000)
                    t.PrimeExaustRpm = null;

                if (t?.CuttingPressure is < 0.0 or > 34473795.0)
                    t.CuttingPressure = null;

                if (t?.CuttingHeight is < 0.0 or > 50.0)
                    t.CuttingHeight = null;

                if (t?.PlatformElevationPercent is < 0.0 or > 50.0)
                    t.PlatformElevationPercent = null;

                if (t?.ActualApplicationRate is < 0.0 or > 500.0)
                    t.ActualApplicationRate = null;

                if (t?.Odometer is < 0.0 or > 100000.0)
                    t.Odometer = null;
            }
            
            // Ranges for every state are sliced, but only Working ranges are added to
            // workinPackets.
            foreach( var item in indexes)
            {
                if(item.Value.Count == 0) continue;
                
                // The copy is consumed pair by pair below, so the caller's list stays intact.
                List<int> indexesClone = item.Value.ToList();
                
                while ( indexesClone.Count > 0)
                {
                    index.startIndex = indexesClone[0];
                    index.endIndex = indexesClone[1];
                    // GetRange takes a count, hence end - start + 1 for the inclusive end; e.g.
                    // start 3 and end 7 give five messages.
                    index.packs =
                        messages.GetRange( index.startIndex, index.endIndex - index.startIndex + 1);

                    if (item.Key == Compute.TripState.Working)
                        workinPackets.AddRange(index.packs);
                    
                    // Dropping the handled pair moves the next start and end to positions 0 and 1.
                    indexesClone.RemoveRange(0, 2);

                }
            }

            // CuttingHeight falls back to PlatformElevationPercent for each message without a
            // height reading, and rpm is widened to double to use the double summary.
            var reportData = new ReportData
            {
                EngineCoolantTemperature = ToStatisticalSummary(
                    messages
                        .Select(x => x.Telemetry?.EngineCoolantTemperature)),
                HydraulicOilTemperature = ToStatisticalSummary(
                    messages
                        .Select(x => x.Telemetry?.HydraulicOilTemperature)),
                PumpBoxTemperature = ToStatisticalSummary(
                    messages.Select(x => x.Telemetry?.PumpBoxTemperature)),                
                EngineFuelRate = ToStatisticalSummary(
                    messages
                        .Select(x => x.Telemetry?.EngineFuelRate)),                
                EngineLoad = ToStatisticalSummary(
                    messages
                        .Select(x => x.Telemetry?.EngineLoad)),                
                EngineHourmeter = ToHourOrMovementSummary(
                    messages
                        .Select(x => x.Telemetry?.EngineHourmeter)),                
                ElevatorHourmeter =  ToHourOrMovementSummary(
                    messages
                        .Select(x => x.Telemetry?.ElevatorHourmeter)),

                WorkingState = new WorkingStateData
                {
                    Odometer =  ToHourOrMovementSummary(
                        workinPackets
                            .Select(x => x.Telemetry?.Odometer)), 
                    
                    Speed = ToStatisticalSummary(
                        workinPackets
                            .Select(x => x.Telemetry?.Speed)),                
                    
                    PrimeExaustRpm = ToStatisticalSummary(
                        workinPackets
                            .Select(x => x.Telemetry?.PrimeExaustRpm)
                            .Select(x => x.HasValue ? (double)x.Value : (double?)null)),                
                    
                    CuttingPressure = ToStatisticalSummary(
                        workinPackets
                            .Select(x => x.Telemetry?.CuttingPressure)),                
                    
                    CuttingHeight = ToStatisticalSummary(
                        workinPackets
                            .Select(x => x.Telemetry?.CuttingHeight ?? x.Telemetry?.PlatformElevationPercent)),                
                    
                    ActualApplicationRate = ToStatisticalSummary(
                        workinPackets
                            .Select(x => x.Telemetry?.ActualApplicationRate)),
                    
                    ReverseModeCounter = CountReverseTransitions(workinPackets)
                }

            };

      
            return reportData;
        
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            // Callers get a fresh ReportData instead of the exception.
            return new ReportData();
        }
        
        
    }
    
    /// <summary>
    /// Values are widened to double so Avg is not truncated; e.g. [null, 4, 6] gives min 4, max 6,
    /// avg 5, and a sequence with no values gives null.
    /// </summary>
    private static StatisticalSummary ToStatisticalSummary(IEnumerable<int?> values)
    {
        var validValues = values
            .Where(v => v.HasValue)
            .Select(v => (double)v.Value)
            .ToList();

        return validValues.Count > 0 
            ? new StatisticalSummary
            {
                Min = validValues.Min(),
                Max = validValues.Max(),
                Avg = validValues.Average()
            } 
            : null;
    }
    
    /// <summary>
    /// Same as the integer overload, for readings that are already double.
    /// </summary>
    private static StatisticalSummary ToStatisticalSummary(IEnumerable<double?> values)
    {
        var validValues = values
            .Where(v => v.HasValue)
            .Select(v => v.Value)
            .ToList();

        return validValues.Count > 0 
            ? new StatisticalSummary
            {
                Min = validValues.Min(),
                Max = validValues.Max(),
                Avg = validValues.Average()
            } 
            : null;
    }
    
    /// <summary>
    /// Summarises a counter that should climb slowly, such as an hourmeter or odometer. Nulls and
    /// duplicates are removed, keeping first-seen order. The walk accepts a value only if it is not
    /// below the last accepted one and at most 1.0 above it. For example 100, 100.5, 250, 101.2
    /// accepts 100, 100.5 and 101.2, giving a delta of 1.2. Fewer than three accepted values give
    /// null.
    /// </summary>
    private static HourOrMovementSummary ToHourOrMovementSummary(IEnumerable<double?> values)
    {
        var acceptableValues = new List<double>();

        var validValues = values
            .Where(v => v.HasValue)
            .Select(v => v.Value)
            .Distinct()
            .ToList();

        if (validValues.Count >= 2)
        {
            acceptableValues.Add(validValues[0]);

            for (var i = 1; i < validValues.Count; i++)
            {
                var last = acceptableValues.Last();
                var current = validValues[i];

                // A larger jump is skipped, but later values are still compared with the last
                // accepted one, so the chain can resume.
                if (current >= last && current - last <= 1.0)
                {
                    acceptableValues.Add(current);
                }
            }
        }

        
        
        return acceptableValues.Count > 2
            ? new HourOrMovementSummary
            {
                Start = acceptableValues.First(),
                End = acceptableValues.Last(),
                Delta = acceptableValues.Last() - acceptableValues.First()
            }
            : null;
    }
    
    /// <summary>
    /// Counts entries into reverse: a positive ReverseDriveDegree counts once when not already in
    /// reverse, and only a reading of exactly 0 re-arms counting; nulls are skipped without
    /// resetting. E.g. 0, 5, 3, null, 0, 2 counts 2.
    /// </summary>
    private static int? CountReverseTransitions(List<DeviceMessageNew> messages)
    {
        bool inReverse = false;
        int transitions = 0;

        foreach (var onlyPacket in messages)
        {
            var value = onlyPacket.Telemetry?.ReverseDriveDegree;

            if (value == null)
                continue;

            if (!inReverse && value > 0)
            {
                
                transitions++;
                inReverse = true;
            }
            else if (value == 0)
            {
                inReverse = false;
            }
        }

        // Zero transitions give null rather than 0.
        return transitions > 0 ? transitions : null;
    }
}
