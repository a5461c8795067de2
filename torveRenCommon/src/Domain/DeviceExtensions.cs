/*
 * Derives license state for devices from their LicenseHistory, whose last entry counts as the
 * current license. IsActive compares a license's expiration with today's date, and GetStatus and
 * IsLicenseActive build on it. CalculateLicenseStatus also compares the license with the
 * expiration the tracer reported at login to build a Portuguese status text.
 */
using _torveRen.Common.Enumerator;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public static class DeviceLicenseExtensions
    {
        public static bool IsActive(this DeviceLicense dl)
        {
            // A null license or a null expiration makes the lifted comparison false. An expiration
            // at or after midnight today counts as active.
            return dl?.ExpirationDateTime >= System.DateTime.Today;
        }

        public static EnumLicenseStatus GetStatus(this DeviceLicense dl, Device device)
        {
            // The activation flag is checked first, so a device in activation reports
            // IN_ACTIVATION even with no license; the device itself must not be null.
            if (device.LicenseInActivationProcess)
                return EnumLicenseStatus.IN_ACTIVATION;
            if (dl == null)
                return EnumLicenseStatus.INACTIVE;
            if (!dl.IsActive())
                return EnumLicenseStatus.EXPIRED;
            return EnumLicenseStatus.ACTIVE;
        }
    }

    public static class DeviceExtensions
    {
        public static DeviceLicense GetCurrentLicense(this Device d)
        {
            if (d == null)
                return null;
            var licenseHistory = d.LicenseHistory;
            if (licenseHistory == null)
                return null;
            // An empty history also yields null.
            return licenseHistory.LastOrDefault();
        }

        public static string CalculateLicenseStatus(this Device d, BelbeVikTracerLatest latest)
        {
            var login = latest?.Login?.Data;
            var license = d.GetCurrentLicense();
            // More than one entry with an expiration marks the device as reactivated.
            var licenseHistoryCount = d.LicenseHistory?.Where(dl => dl.ExpirationDateTime.HasValue).Count() ?? 0;

            string licenseStatus;
            // When any piece is missing, the text depends only on IsActive, which returns false
            // for a null license and so gives "Licença Inativa".
            if (login?.ExpDateAsDateTime == null || license == null || license.ExpiredLicense || license.ExpirationDateTime == null)
                licenseStatus = (license.IsActive() ? "Licença Ativa | Tracer Desatualizado" : "Licença Inativa");
            else
                licenseStatus = login.ExpDateAsDateTime < license.ExpirationDateTime ? "Licença Ativa | Tracer Desatualizado" : "Licença Ativa | Tracer Sincronizado";

            if (licenseHistoryCount > 1)
                return licenseStatus + " | Reativação";

            return licenseStatus;
        }

        public static bool HasAnyLicense(this Device d)
        {
            return d?.LicenseHistory?.Count > 0;
        }

        public static bool HasAnyRequestedLicense(this Device d)
        {
            var licenseHistory = d.LicenseHistory;
            if (licenseHistory == null)
                return false;
            // A request is any entry whose RequesterId is not ObjectId.Empty; unlike
            // HasAnyLicense, a null device throws here.
            return licenseHistory.Any(c => c.RequesterId != MongoDB.Bson.ObjectId.Empty);
        }

        public static bool IsLicenseActive(this Device d)
        {
            if (d == null)
                return false;
            var license = d.GetCurrentLicense();
            // A device with no license history counts as active, while a null device does not.
            if (license == null)
                return true;
            return license.IsActive();
        }
        public static bool IsAgriculturalDevice(this Device device)
        {
            return Device.IsAgriculturalDevice(device);
        }

        public static string AsString(this EnumDeviceSprayPressureUnit value)
        {
            // Lower-cases the member name using the current culture's rules.
            return value.ToString().ToLower();
        }
    }
}
