/*
 * Declares operations on named driver groups owned by a user: creating and renaming groups, adding
 * or removing a driver, deleting a group, and checking membership or whether a name is taken.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface IDriverGroup
{
	DriverGroup Get(string groupId);
	List<DriverGroup> GetAll(string userId);
	List<DriverGroup> GetAllByDriverId(string driverId);
	void Delete(string groupId);
	void DeleteDriver(string groupId, string driverId);
	bool DoesDriverBelongToAnyGroup(string userId, string driverId);
	bool IsGroup(string userId, string name);

	DriverGroup Add(string userId, string name);

	void Update(string groupId, string name);

	void AddDriver(string groupId, string driverId);
	/// <summary>
	/// DeleteFromAnyGroup has a driver-only form and a form that also takes userId.
	/// </summary>
	void DeleteFromAnyGroup(string driverId);
	void DeleteFromAnyGroup(string driverId, string userId);
}
