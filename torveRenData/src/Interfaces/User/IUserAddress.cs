/*
 * Declares address access for users, keyed either by userId plus an EnumAddressType or by the
 * address's own id, with positions passed as PointData.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserAddress
    {
        UserAddress Get(string userId, Common.Enumerator.EnumAddressType addressType);
        List<UserAddress> GetAll();
        List<UserAddress> GetAll(string userId);
        List<UserAddress> GetAll(List<string> usersId, Common.Enumerator.EnumAddressType addressType);
        /// <summary>
        /// Save and Add have identical parameter lists, so only the method name differs at the call
        /// site.
        /// </summary>
        void Save(string userId, string street, string city, string state, string postcode, string county, string country, Common.Enumerator.EnumAddressType addressType, _torveRen.Common.Data.General.PointData point);
        void Update(string addressId, Common.Data.General.PointData point);
        void Add(string userId, string street, string city, string state, string postcode, string county, string country, Common.Enumerator.EnumAddressType addressType, Common.Data.General.PointData point);
        void Delete(string id);
    }
}
