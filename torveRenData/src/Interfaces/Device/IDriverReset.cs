/*
 * Declares recording resets for a list of drivers over an Interval, removing one by device id and
 * date, and listing every stored reset.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device;

public interface IDriverReset
{
	void Add(List<string> driversId, Interval interval);
    void Remove(string deviceId, DateTime date);
	List<DriverReset> GetAll();
}
