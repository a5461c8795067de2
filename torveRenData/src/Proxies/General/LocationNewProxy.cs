/*
 * Saves reverse-geocoded address and road details per exact coordinate pair and looks up the
 * nearest stored location within a fixed radius. Place names are passed through
 * Text.CleanupMapNames on both write and read. The indexes built by CreateIndexes back the
 * exact-match upsert, the spherical near query and a 30-day expiry on CreationTime.
 */
namespace _torveRen.Data.Proxies.General;

using System;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;

using _torveRen.Setup.Configuration.Sections;

using MongoDB.Bson;
using MongoDB.Driver;

public class LocationNewProxy : MongoBaseNew<LocationNew>, ILocationNew
{
    /// <summary>
    /// Converts 300 metres into an angle in radians by dividing by the earth radius in metres, the
    /// unit a spherical near query on a legacy 2d index expects. For example, with a radius of 6371
    /// km this gives about 0.0000471.
    /// </summary>
    private readonly double maxDistanceInMeters = 300 / (GeometrySettings.EarthRadiusInKm * 1000);

    public LocationNew Save(double latitude, double longitude, string streetNumber, string street, string city, string state, string country, string postCode, string driveOn, string roadType, int? lanes, int? speed, string surface)
    {
        streetNumber = Text.CleanupMapNames(streetNumber);
        street = Text.CleanupMapNames(street);
        city = Text.CleanupMapNames(city);
        state = Text.CleanupMapNames(state);
        country = Text.CleanupMapNames(country);
        postCode = Text.CleanupMapNames(postCode);

        // The upsert is keyed on exact latitude and longitude equality, so saving the same
        // coordinates again overwrites one document instead of adding another. Each save also
        // resets CreationTime, which restarts that document's 30-day expiry.
        MongoUpdate
        (
            mongoFilter.And(mongoFilter.Eq(x => x.Latitude, latitude), mongoFilter.Eq(x => x.Longitude, longitude)),
            mongoUpdate.Combine
            (
                mongoUpdate.Set(x => x.Latitude, latitude),
                mongoUpdate.Set(x => x.Longitude, longitude),
                mongoUpdate.Set(x => x.StreetNumber, streetNumber),
                mongoUpdate.Set(x => x.Street, street),
                mongoUpdate.Set(x => x.City, city),
                mongoUpdate.Set(x => x.State, state),
                mongoUpdate.Set(x => x.Country, country),
                mongoUpdate.Set(x => x.Postcode, postCode),
                mongoUpdate.Set(x => x.CreationTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.Point, new PointData { Latitude = latitude, Longitude = longitude }),
                mongoUpdate.Set(x => x.RoadInfo, new LocationNewRoadInfo { RoadType = roadType, DriveOn = driveOn, Lanes = lanes, Speed = speed, Surface = surface })
            ),
            new UpdateOptions { IsUpsert = true }
        );

        // The returned object is built in memory and is not read back. Its ID is freshly generated
        // and never sent to the database, so it does not identify the stored document.
        return new LocationNew
        {
            ID = ObjectId.GenerateNewId(),
            State = state,
            City = city,
            Country = country,
            CreationTime = DateTimeUtil.UtcNow,
            Latitude = latitude,
            Longitude = longitude,
            Postcode = postCode,
            Point = new PointData { Latitude = latitude, Longitude = longitude },
            StreetNumber = streetNumber,
            Street = street,
            RoadInfo = new LocationNewRoadInfo { RoadType = roadType, DriveOn = driveOn, Lanes = lanes, Speed = speed, Surface = surface }
        };
    }

    public LocationNew GetNear(double latitude, double longitude)
    {
        // Returns the nearest stored Point within about 300 m, or null when nothing lies that
        // close.
        var response = MongoFirstOrDefault(mongoFilter.NearSphere(x => x.Point, latitude, longitude, maxDistanceInMeters));

        // Cleanup on read also covers State2 and State3, which Save never writes.
        if (response != null)
        {
            response.StreetNumber = Text.CleanupMapNames(response.StreetNumber);
            response.Street = Text.CleanupMapNames(response.Street);
            response.City = Text.CleanupMapNames(response.City);
            response.State = Text.CleanupMapNames(response.State);
            response.State2 = Text.CleanupMapNames(response.State2);
            response.State3 = Text.CleanupMapNames(response.State3);
            response.Country = Text.CleanupMapNames(response.Country);
            response.Postcode = Text.CleanupMapNames(response.Postcode);
        }

        return response;
    }

    internal void CreateIndexes()
    {
        // Supports the equality filter used by Save's upsert.
        MongoIndex(mongoIndexKeys.Ascending(x => x.Latitude).Ascending(x => x.Longitude));

        // The 2d index is required for the NearSphere query in GetNear.
        MongoIndex(mongoIndexKeys.Geo2D(x => x.Point));

        // A TTL index: documents are removed about 30 days after their last CreationTime.
        MongoIndex(mongoIndexKeys.Ascending(x => x.CreationTime), new CreateIndexOptions { ExpireAfter = TimeSpan.FromDays(30) });
    }
}
