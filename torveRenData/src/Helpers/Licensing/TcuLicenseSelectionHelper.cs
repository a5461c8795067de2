/*
 * Ranks license records so that one can be chosen: active ones come first, then the latest
 * expiration, activation and creation dates, then the highest Id. A missing expiration or
 * activation date counts as DateTime.MinValue, so it sorts last.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Helpers.Licensing
{
    public static class TcuLicenseSelectionHelper
    {
        public static IOrderedEnumerable<TcuLicensing> Order(IEnumerable<TcuLicensing> licenses)
        {
            return licenses
                .OrderByDescending(IsActive)
                .ThenByDescending(x => x.ExpirationDateTime ?? DateTime.MinValue)
                .ThenByDescending(x => x.ActivationDateTime ?? DateTime.MinValue)
                .ThenByDescending(x => x.CreationDateTime)
                .ThenByDescending(x => x.Id);
        }

        public static TcuLicensing Select(IEnumerable<TcuLicensing> licenses)
        {
            // Returns null when the sequence is empty, so callers must handle a device that has no
            // license.
            return Order(licenses).FirstOrDefault();
        }

        public static bool IsActive(TcuLicensing license)
        {
            // A null license counts as inactive, so the result of Select can be passed in
            // directly.
            return license != null
                && license.Status == _torveRen.Common.Enumerator.EnumTcuLicensingStatus.ACTIVE;
        }
    }
}
