/*
 * Swaps TCU licenses between two devices stored in MongoDB. Execute validates the ids and IMEIs.
 * Exchange checks each device against its IMEI, reads the preferred license for each IMEI, moves
 * each license to the other device, then recomputes each device's active flag and its
 * TcuManagement record. It returns both devices, or null when the input is rejected. Writes run
 * one after another, so an exception from RequireMatch stops the sequence after any writes already
 * made.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Helpers.Licensing
{
    public static class TcuLicenseSwapHelper
    {
        public static Device[] Execute(IMongoDatabase database, string oldId, string oldImei, string newId, string newImei)
        {
            // An id or IMEI that does not parse makes the method return null rather than throw.
            if (!ObjectId.TryParse(oldId, out var oldObjectId) || !ObjectId.TryParse(newId, out var newObjectId) ||
                !long.TryParse(oldImei, out var oldTcu) || !long.TryParse(newImei, out var newTcu))
            {
                return null;
            }
            // The same device or the same IMEI on both sides returns null, since a swap with
            // itself would change nothing.
            return oldObjectId == newObjectId || oldTcu == newTcu ? null : Exchange(database, oldObjectId, oldTcu, newObjectId, newTcu);
        }

        private static Device[] Exchange(IMongoDatabase database, ObjectId oldId, long oldImei, ObjectId newId, long newImei)
        {
            var devices = database.GetCollection<Device>(typeof(Device).Name);
            var oldDevice = devices.Find(Builders<Device>.Filter.Eq(x => x.ID, oldId)).FirstOrDefault();
            var newDevice = devices.Find(Builders<Device>.Filter.Eq(x => x.ID, newId)).FirstOrDefault();
            // Each device must exist and its SerialNumber must parse to the given IMEI; for
            // example, SerialNumber "00123" parses to 123 and matches IMEI "123".
            if (!MatchesDevice(oldDevice, oldImei) || !MatchesDevice(newDevice, newImei))
            {
                return null;
            }
            var licenses = database.GetCollection<TcuLicensing>(typeof(TcuLicensing).Name);
            var oldLicense = ReadLicense(licenses, oldImei);
            var newLicense = ReadLicense(licenses, newImei);
            // The swap goes ahead when at least one side is active; an inactive license on the
            // other side is still moved, and a missing one is skipped by Transfer.
            if (!TcuLicenseSelectionHelper.IsActive(oldLicense) && !TcuLicenseSelectionHelper.IsActive(newLicense))
            {
                return null;
            }
            // Both licenses were read before either move, so the second Transfer moves the new
            // device's original license, not the one just transferred.
            Transfer(licenses, oldLicense, newDevice, newImei);
            Transfer(licenses, newLicense, oldDevice, oldImei);
            // The flag tells whether this device receives a license, which decides whether
            // InstallationDateTime is stamped.
            UpdateDeviceState(database, oldDevice, oldImei, newLicense != null);
            UpdateDeviceState(database, newDevice, newImei, oldLicense != null);
            return new[] { oldDevice, newDevice };
        }

        private static bool MatchesDevice(Device device, long imei)
        {
            return device != null && long.TryParse(device.SerialNumber, out var actual) && actual == imei;
        }

        private static TcuLicensing ReadLicense(IMongoCollection<TcuLicensing> licenses, long imei)
        {
            return TcuLicenseSelectionHelper.Select(licenses.Find(Builders<TcuLicensing>.Filter.Eq(x => x.Imei, imei)).ToList());
        }

        private static void Transfer(IMongoCollection<TcuLicensing> licenses, TcuLicensing license, Device target, long imei)
        {
            if (license == null)
            {
                return;
            }
            // The filter repeats the Imei, DeviceId and Status that were read, so a record changed
            // in the meantime matches nothing and RequireMatch throws.
            var filter = Builders<TcuLicensing>.Filter.Eq(x => x.Id, license.Id) &
                         Builders<TcuLicensing>.Filter.Eq(x => x.Imei, license.Imei) &
                         Builders<TcuLicensing>.Filter.Eq(x => x.DeviceId, license.DeviceId) &
                         Builders<TcuLicensing>.Filter.Eq(x => x.Status, license.Status);
            var update = Builders<TcuLicensing>.Update.Combine(
                Builders<TcuLicensing>.Update.Set(x => x.DeviceId, target.ID), Builders<TcuLicensing>.Update.Set(x => x.Imei, imei),
                Builders<TcuLicensing>.Update.Set(x => x.Iccid, target.ICCID ?? string.Empty),
                (target.ID_User ?? ObjectId.Empty) != ObjectId.Empty ? Builders<TcuLicensing>.Update.Set(x => x.UserId, target.ID_User) : Builders<TcuLicensing>.Update.Unset(x => x.UserId));
            RequireMatch(licenses.UpdateOne(filter, update));
        }

        private static void UpdateDeviceState(IMongoDatabase database, Device device, long imei, bool receivedLicense)
        {
            // The license is read again after the transfers, so the flag and LastLicenseKey
            // reflect what is stored now.
            var license = ReadLicense(database.GetCollection<TcuLicensing>(typeof(TcuLicensing).Name), imei);
            device.IsWithAnActiveLicense = TcuLicenseSelectionHelper.IsActive(license);
            RequireMatch(database.GetCollection<Device>(typeof(Device).Name).UpdateOne(
                Builders<Device>.Filter.Eq(x => x.ID, device.ID),
                Builders<Device>.Update.Set(x => x.IsWithAnActiveLicense, device.IsWithAnActiveLicense)));
            var update = Builders<TcuManagement>.Update.Combine(
                Builders<TcuManagement>.Update.Set(x => x.DeviceId, device.ID),
                Builders<TcuManagement>.Update.Set(x => x.Status, device.IsWithAnActiveLicense ? EnumTcuManagementStatus.ACTIVATED : EnumTcuManagementStatus.INSTALLED),
                license == null
                    ? Builders<TcuManagement>.Update.Unset(x => x.LastLicenseKey)
                    : Builders<TcuManagement>.Update.Set(x => x.LastLicenseKey, license.KeyNumber));
            if (receivedLicense)
            {
                update = update.Set(x => x.InstallationDateTime, DateTime.UtcNow);
            }
            // The TcuManagement record is found by IMEI and must match exactly one document.
            RequireMatch(database.GetCollection<TcuManagement>(typeof(TcuManagement).Name)
                .UpdateOne(Builders<TcuManagement>.Filter.Eq(x => x.Imei, imei), update));
        }

        private static void RequireMatch(UpdateResult result)
        {
            // An unacknowledged write, or a match count of zero or more than one, throws
            // InvalidOperationException.
            if (!result.IsAcknowledged || result.MatchedCount != 1)
            {
                throw new InvalidOperationException("Os dados dos equipamentos ou das licenças foram alterados. Recarregue e tente novamente.");
            }
        }
    }
}
