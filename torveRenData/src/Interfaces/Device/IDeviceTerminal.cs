/*
 * Declares the contract for a per-device command log. Each entry is keyed by a device id and a
 * numeric CommandId and carries requisition text, an answer, a requisition status and an answer
 * status, both EnumTerminalStatus, and a Queued flag. Writers add or insert an entry, then mark it
 * sent, answered or updated by the same device id and CommandId pair, so that pair is how later
 * calls find the entry. Readers fetch the first, last or all entries for a device, filtered by
 * time, by either status or by the queued flag.
 */
namespace _torveRen.Data.Interfaces.Device
{
    using MongoDB.Bson;
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Enumerator;
    using global::_torveRen.Common.Utilities;

    public interface IDeviceTerminal
    {

        void Insert(DeviceTerminal TerminalData);
        void Add(string DeviceId, string UserId, string UserName, int CommandId, string RequisitionText, bool Queued, bool CabinAlertEnabled = false);
        /// <summary>
        /// AddHeir takes an existing entry plus a new CommandId, requisition text and queued flag,
        /// so a new entry can be built from an earlier one.
        /// </summary>
        void AddHeir(DeviceTerminal CommandToBeHeirded, int CommandId, string RequisitionText, bool Queued);
        void Sent(string DeviceId, int CommandId);
        void Answered(string DeviceId, int CommandId, System.DateTime AnswerDateTime, string AnswerText);
        void UpdateAnswer(string DeviceId, int CommandId, EnumTerminalStatus RequisitionStatus, System.DateTime AnswerDateTime, string Answer, EnumTerminalStatus AnswerStatus);
        void UpdateStatus(string DeviceId, int CommandId, EnumTerminalStatus RequisitionStatus, EnumTerminalStatus AnswerStatus);

        DeviceTerminal Get(string terminalId);
        DeviceTerminal GetFirst(string DeviceId);
        /// <summary>
        /// The three GetLast variants share one signature, each taking a device id and a before
        /// cutoff time.
        /// </summary>
        DeviceTerminal GetLast(string DeviceId, System.DateTime before);
        DeviceTerminal GetLastByRequisitionTime(string DeviceId, System.DateTime before);
        DeviceTerminal GetLastByAnswerTime(string DeviceId, System.DateTime before);
        DeviceTerminal GetByCommandId(string DeviceId, int CommandId);
        List<DeviceTerminal> GetAll(string DeviceId);
        List<DeviceTerminal> GetAllBetween(string DeviceId, Interval interval);

        DeviceTerminal GetFirstByRequisitionStatus(string DeviceId, EnumTerminalStatus RequisitionStatus);
        DeviceTerminal GetLastByRequisitionStatus(string DeviceId, EnumTerminalStatus RequisitionStatus);
        List<DeviceTerminal> GetAllByRequisitionStatus(string DeviceId, EnumTerminalStatus RequisitionStatus);

        DeviceTerminal GetFirstByAnswerStatus(string DeviceId, EnumTerminalStatus AnswerStatus);
        DeviceTerminal GetLastByAnswerStatus(string DeviceId, EnumTerminalStatus AnswerStatus);
        List<DeviceTerminal> GetAllByAnswerStatus(string DeviceId, EnumTerminalStatus AnswerStatus);


        DeviceTerminal GetFirstByQueuedFlag(string DeviceId, bool Queued);
        DeviceTerminal GetLastByQueuedFlag(string DeviceId, bool Queued);
        List<DeviceTerminal> GetAllByQueuedFlag(string DeviceId, bool Queued);

        /// <summary>
        /// Delete takes MongoDB ObjectId values, while DeleteAllByDevice and DeleteByDevice work
        /// from the device id, the latter limited to an Interval.
        /// </summary>
        void Delete(List<ObjectId> terminalId);

        void DeleteAllByDevice(string DeviceId);

        /// <summary>
        /// Remove os comandos do dipositivo por um intervalo.
        /// </summary>
        void DeleteByDevice(string DeviceId, Interval interval);
    }
}
