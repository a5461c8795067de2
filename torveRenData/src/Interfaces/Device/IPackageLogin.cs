/*
 * Defines how PackageLogin records are added and read back by a numeric imei, either the last one
 * or all of them within an Interval.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IPackageLogin
    {
        void Add(PackageLogin packageLogin);
        /// <summary>
        /// Here the imei is a long, not a string as in the Monitriip interfaces.
        /// </summary>
        PackageLogin GetLast(long imei);
        List<PackageLogin> GetAll(long imei, Interval interval);
    }
}
