/*
 * Keeps one diagnostic record per device in MongoDB, found by DeviceId, with a current diagnostic,
 * a history list, vehicle info and an active flag. InsertDiagnosticHistory moves the current
 * diagnostic into the history and starts a fresh one. The filtered GetAll reads every record, then
 * filters and sorts in memory.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class DeviceDiagnosticProxy : MongoBaseNew<DeviceDiagnostic>, IDeviceDiagnostic
{
    public void Insert(DeviceDiagnostic deviceDiagnostic)
    {
        base.MongoInsert(deviceDiagnostic);
    }

    public void Update(string deviceId, string userId, DeviceDiagnosticVehicleInfo deviceInfo,
        DeviceDiagnosticInfo diagnostic)
    {
        // Besides replacing the diagnostic and vehicle info, this sets IsActive back to true,
        // undoing SetDisabled.
        MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.Diagnostic, diagnostic),
                mongoUpdate.Set(x => x.DeviceInfo, deviceInfo),
                mongoUpdate.Set(x => x.IsActive, true)));
    }

    public void SetDisabled(List<string> itemsId)
    {
        // Matches on the record's own Id, not its DeviceId, so callers pass record ids; every
        // string must parse as an ObjectId.
        MongoUpdate(mongoFilter.In(x => x.Id, itemsId.Select(ObjectId.Parse)),
            mongoUpdate.Set(x => x.IsActive, false));
    }

    public void InsertDiagnosticHistory(string deviceId)
    {
        // The record is read first so the current diagnostic, stamped with today's date as
        // ProblemResolved, can be appended to the history; the whole list is then written back.
        var diagnostic = this.Get(deviceId);

        diagnostic.DiagnosticHistory ??= new List<DeviceDiagnosticInfo>();
        diagnostic.Diagnostic.ProblemResolved = DateTimeUtil.Now.Date;
        diagnostic.DiagnosticHistory.Add(diagnostic.Diagnostic);

        // The new current diagnostic starts with battery, ignition, GPS and signal marked true and
        // the CAN, RFID and LoRa checks unset.
        var diag = new DeviceDiagnosticInfo()
        {
            CreationTime = DateTimeUtil.Now.Date,
            Battery = true,
            Ignition = true,
            Gps = true,
            Signal = true,
            Can = null,
            Rfid = null,
            Lora = null
        };

        MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.DiagnosticHistory, diagnostic.DiagnosticHistory),
                mongoUpdate.Set(x => x.Diagnostic, diag)));
    }

    public DeviceDiagnostic Get(string deviceId)
    {
        return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
    }

    public List<DeviceDiagnostic> GetAll()
    {
        return MongoList(mongoFilter.Empty);
    }

    public List<DeviceDiagnostic> GetAll(List<EnumDiagnosticFilter> filter, string companyId)
    {
        var result = GetAll();

        // Keeps active records of the company that have a problem; OnTest records sort first, then
        // by ProblemFound and ComponentPriorityProblem ascending.
        result = result.Where(x => x.Diagnostic?.HasProblem == true && x.DeviceInfo.CompanyId == companyId &&
                                   x.IsActive == true).OrderByDescending(x => x.DeviceInfo.OnTest)
            .ThenBy(x => x.Diagnostic.ProblemFound).ThenBy(x => x.Diagnostic.ComponentPriorityProblem).ToList();

        // A null filter keeps them all; a non-null list keeps records sharing at least one
        // component with it, so an empty list returns nothing.
        if (filter != null)
        {
            result = result.Where(x => filter.Intersect(x.Diagnostic.ComponentsWithProblem).Any()).ToList();
        }
        return result;
    }
}
