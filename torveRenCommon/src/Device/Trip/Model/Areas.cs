/*
 * Splits a trip's messages into consecutive runs that share the same area id and builds one
 * AreaData per run, with distance, common, duration and agricultural metrics computed over that
 * run. Messages with no area are skipped. Work happens on the list returned by CloneList, which is
 * trimmed from the front until empty. The method returns null when no area was seen.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;

using static _torveRen.Common.Device.Trip.Compute;

namespace _torveRen.Common.Device.Trip.Model;

internal class Areas
{
    internal static List<AreaData> Run(List<DeviceMessageNew> messages, Domain.Device device, User user, double? lastTripOdometer = null)
    {
        var areas = new List<AreaData>();

        var cloneMessages = Utilities.Convert.CloneList(messages);

        while (cloneMessages.Count > 0)
        {
            if (cloneMessages[0].Area is null)
            {
                cloneMessages.RemoveAt(0);
            }
            else
            {
                var firstArea = cloneMessages.First().Area;
                
                // TakeWhile stops at the first different id, so leaving and re-entering the same
                // area produces separate entries.
                var packsArea = cloneMessages.TakeWhile(x => x.Area?.Id == firstArea.Id).ToList();

                // Indexes are taken before the following message is appended, so that boundary
                // message only extends the run's end.
                var indexes = GetTripIndexes(packsArea);
                cloneMessages.RemoveRange(0, packsArea.Count);

                if (cloneMessages.Count > 0)
                {
                    // The first message after the area is included so ExitTime reflects the moment
                    // the area was left.
                    packsArea.Add(cloneMessages.First());
                }

                AreaData areaData = new()
                {
                    Id = firstArea.Id,
                    EntranceTime = packsArea.First().PositionDateTime,
                    ExitTime = packsArea.Last().PositionDateTime,
                    Code = firstArea.Code,
                    Name = firstArea.Name,
                    Type = firstArea.Type,
                    AreaTypeId = firstArea.AreaTypeId,
                    AreaTypeName = firstArea.AreaTypeName,
                    Distance = Distance.Run(indexes, packsArea, device, lastTripOdometer),
                    Common = Common.Run(indexes, packsArea, device, user),
                    Duration = Duration.Run(indexes, packsArea, device),
                    Agri = Agri.Run(indexes, packsArea, device)
                };

                areas.Add(areaData);
            }
        }

        return areas.Count > 0 ? areas : null;
    }
}
