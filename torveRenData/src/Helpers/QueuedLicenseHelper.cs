/*
 * Creates queued renewal licenses for a list of devices and gives each a key number not already
 * taken. Keys are generated for all licenses, checked against stored licenses through a lookup
 * callback, and regenerated only for those that collide, until a round finds none.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;

namespace _torveRen.Data.Helpers
{
    public static class QueuedLicenseHelper
    {
        public static List<TcuLicensing> NewCreate(
            string creatorUserId,
            string ownerCompanyId,
            int duration,
            List<(string DeviceId, bool IsPoc, string Imei)> devices)
        {
            // Both ids and every Imei must parse; ObjectId.Parse or long.Parse throws otherwise
            // and no licenses are returned.
            ObjectId creator = ObjectId.Parse(creatorUserId);
            ObjectId owner = ObjectId.Parse(ownerCompanyId);
            return devices.Select(device => new TcuLicensing
            {
                Imei = long.Parse(device.Imei),
                DeviceId = ObjectId.Parse(device.DeviceId),
                CreationDateTime = DateTimeUtil.UtcNow,
                Creator = creator,
                Ownership = owner,
                Duration = duration,
                Status = EnumTcuLicensingStatus.QUEUED,
                IsRenovation = true,
                IsPoc = device.IsPoc
            }).ToList();
        }

        public static void NewAssignUniqueKeys(
            List<TcuLicensing> licenses,
            Func<string> generate,
            Func<List<string>, List<TcuLicensing>> lookup)
        {
            List<TcuLicensing> pending = licenses.ToList();
            // reserved lasts across rounds, so no key is handed out twice within this batch,
            // including keys that already collided.
            HashSet<string> reserved = new HashSet<string>();
            while (pending.Count > 0)
            {
                NewAssignPendingKeys(pending, reserved, generate);
                // Example: three licenses get keys k1, k2, k3; if lookup returns a license with
                // k2, only the second license is regenerated next round.
                HashSet<string> collisions = new HashSet<string>(
                    lookup(pending.Select(license => license.KeyNumber).ToList())
                        .Select(license => license.KeyNumber));
                pending = pending.Where(license => collisions.Contains(license.KeyNumber)).ToList();
            }
        }

        private static void NewAssignPendingKeys(
            IEnumerable<TcuLicensing> pending, HashSet<string> reserved, Func<string> generate)
        {
            foreach (TcuLicensing license in pending)
            {
                string key;
                // generate is called until it yields a key not yet reserved.
                do
                {
                    key = generate();
                }
                while (!reserved.Add(key));
                license.KeyNumber = key;
            }
        }
    }
}
