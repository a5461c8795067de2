namespace _torveRen.Data.Interfaces.Device
{
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;

    /// <summary>
    /// Data-access contract for device replicas, which give users access to devices.
    /// </summary>
    public interface IDeviceReplication
    {

        /// <summary>
        /// Reads one replica by its id.
        /// </summary>
        DeviceReplication Get(string replicationId);

        /// <summary>
        /// Obtém a réplica do dispositivo informado
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        DeviceReplication GetByDevice(string deviceId);

        /// <summary>
        /// Obtém todas as réplicas dos dispositivos para que deviceOwner tem acesso
        /// </summary>
        /// <param name="ownerId">deviceOwnerId</param>
        /// <returns></returns>
        List<DeviceReplication> GetAll(string ownerId);

        /// <summary>
        /// Retorna os dispositivos a qual o usuário tem acesso
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        List<DeviceReplication> GetAllByUser(string userId);

        /// <summary>
        /// removeGroups is true by default, so groups are removed unless the caller passes false.
        /// </summary>
        void DeleteUser(string deviceId, string userId, bool removeGroups = true);

        /// <summary>
        /// Bulk form of the delete above, for one user across many devices.
        /// </summary>
        void DeleteUser(List<string> deviceIds, string userId, bool removeGroups = true);

        /// <summary>
        /// Verifica se o usuário tem acesso ao dispositivo
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        bool IsUserAdded(string deviceId, string userId);

        /// <summary>
        /// canSendCommands sets whether the added user may send commands to the device.
        /// </summary>
        DeviceReplication Add(string deviceId, string ownerId, string userId, bool canSendCommands);
    }

}
