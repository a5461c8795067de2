/*
 * Keeps a single debug document per device that holds a copy of that device's latest message.
 * UpdateFile looks up the existing document, builds a new one with ParseDeviceMessage, gives it
 * the stored Id when there is one, and upserts it by DeviceId. The device's first message
 * therefore creates the document, and each later message overwrites it in place.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Camada de dados da mensagem de dispositivo
    /// </summary>
    public class DeviceMessageDebugProxy : MongoBaseNew<DeviceMessageDebug>, IDeviceMessageDebug
    {
        public DeviceMessageDebug GetByDeviceID(string deviceId)
        {
            // Gives the first debug document for the device, or null if it has none. A malformed
            // id throws in ObjectId.Parse.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
        }

        /// <summary>
        /// Atualiza o arquivo de debug de mensagens de um dispositivo
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="deviceMessage">Device Message</param>
        /// <returns></returns>
        public DeviceMessageDebug UpdateFile(string deviceId, DeviceMessage deviceMessage)
        {
            // A null device id or message returns null and never touches the database.
            if (deviceId == null || deviceMessage == null)
                return null;

            // The stored document is read first only so that its Id can be reused.
            var dbDebugMessage = GetByDeviceID(deviceId);

            var deviceDebugMessage = ParseDeviceMessage(deviceMessage);
            // ParseDeviceMessage always generates a new Id. MongoDB does not let a replace change
            // _id, so the stored Id is copied over before replacing an existing document.
            if (dbDebugMessage != null) deviceDebugMessage.Id = dbDebugMessage.Id;
            if (deviceDebugMessage != null)
                if (MongoReplace(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), 
                                        deviceDebugMessage, new ReplaceOptions { IsUpsert = true }))
                    return deviceDebugMessage;
            // Reached when MongoReplace reports failure.
            return null;
        }

        public DeviceMessageDebug ParseDeviceMessage(DeviceMessage deviceMessage)
        {
            // Assigns the fields from the device message, gives the result a fresh ObjectId and
            // stamps LastUpdateDateTime with the current UTC time.
            var debugMessage = new DeviceMessageDebug
            {
                AccelerometerSamples = deviceMessage.AccelerometerSamples,
                Area = deviceMessage.Area,
                CanOne = deviceMessage.CanOne,
                CanTwo = deviceMessage.CanTwo,
                Id = ObjectId.GenerateNewId(),
                DeviceId = deviceMessage.DeviceId,
                Driver = deviceMessage.Driver,
                EventDetail = deviceMessage.EventDetail,
                Events = deviceMessage.Events,
                Flag = deviceMessage.Flag,
                Gps = deviceMessage.Gps,
                Info = deviceMessage.Info,
                LastUpdateDateTime = DateTimeUtil.UtcNow,
                Location = deviceMessage.Location,
                Macro = deviceMessage.Macro,
                Network = deviceMessage.Network,
                Passenger = deviceMessage.Passenger,
                PositionDateTime = deviceMessage.PositionDateTime,
                ReconstructionsSamples = deviceMessage.ReconstructionsSamples,
                SequenceNumber = deviceMessage.SequenceNumber,
                Telemetry = deviceMessage.Telemetry

            };

            return debugMessage;
        }

        /// <summary>
        /// Construtor base
        /// </summary>
        public DeviceMessageDebugProxy() : base(true, true, true, true, false)
        {
        }
    }
}
