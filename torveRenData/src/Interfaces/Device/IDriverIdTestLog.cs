/*
 * Declares persistence for test-log entries keyed by serial number. Calls create an entry, attach
 * or update device parameters, confirm a test result with a success flag, and close entries that
 * are still open.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDriverIdTestLog
    {
        DriverIdTestLog Add(int productId, uint number, string batch, string serialNumber);

        DriverIdTestLog AddNewDeviceParameters(string deviceSerialNumber, string serialNumber, string firmwareVersion);

        DriverIdTestLog UpdateDeviceParameters(string id, string deviceID, string serialNumber, string firmwareVersion);

        DriverIdTestLog ConfirmTest(string serialNumber, string testResult, bool testSucess);

        DriverIdTestLog Get(string serialNumber);

        /// <summary>
        /// GetLastOpened and CloseAllOpened both work on a serial number's open entries.
        /// CloseAllOpened reports its outcome as a bool.
        /// </summary>
        DriverIdTestLog GetLastOpened(string serialNumber);

        /// <summary>
        /// GetByID takes a MongoDB ObjectId rather than a string id.
        /// </summary>
        DriverIdTestLog GetByID(ObjectId _ID);

        bool CloseAllOpened(string serialNumber);
    }
}
