using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using _torveRen.Data.Framework.Context;
using MongoDB.Driver.Linq;
using System.Linq.Expressions;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using MongoDB.Driver;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{    
    /// <summary>
    /// Macros relacionados ao dispositivos.
    /// </summary>
    public class DeviceMacroProxy : MongoBaseNew<_torveRen.Common.Domain.DeviceMacro>, IDeviceMacro
    {
        public DeviceMacroProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Inclui macros de execução dos dispositivos.
        /// </summary>
        /// <param name="macros">Lista de macros</param>
        /// <returns>Sem retorno de dados</returns>
        public void Insert(List<_torveRen.Common.Domain.DeviceMacro> macros) {
            // An empty or null batch returns early, so the driver is never handed an empty insert
            // list.
            if (macros == null || macros.Count == 0)
            {
                return;
            }

            MongoInsert(macros);
        }

        /// <summary>
        /// Atualiza macro de execução do device.
        /// </summary>
        /// <param name="item">Macro de execução de device</param>
        /// <returns>Sem retorno de dados</returns>
        public void Update(_torveRen.Common.Domain.DeviceMacro item)
        {
            // Removes any stored document with the same id, then inserts the item in its place.
            MongoDelete(mongoFilter.Eq(x => x.Id, item.Id));
            MongoInsert(item);
        }

        /// <summary>
        /// Apaga todos os macros de execução do device.
        /// </summary>
        /// <param name="deviceId">Id do device para encontrar os registros que serão apagados</param>
        /// <param name="date">Data para ser encontrada</param>
        /// <returns>Sem retorno de dados</returns>
        public void Delete(string deviceId, DateTime date)
        {
            // The day is rebuilt from date's year, month and day, dropping its time and Kind, then
            // bounded from 00:00:00 to 23:59:59. Events in the last second, such as 23:59:59.500,
            // fall outside the upper bound.
            MongoDelete(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Gte(x => x.DateTime, DateTimeUtil.ToUtc(new DateTime(date.Year, date.Month, date.Day), EnumTimeZone.Utc)),
                mongoFilter.Lte(x => x.DateTime, DateTimeUtil.ToUtc(new DateTime(date.Year, date.Month, date.Day, 23, 59, 59), EnumTimeZone.Utc))));
        }

        /// <summary>
        /// Apaga todos os macros de execução do device.
        /// </summary>
        /// <param name="deviceId">Id do device para encontrar os registros que serão apagados</param>
        /// <param name="start">Inico da data para ser encontrada</param>
        /// <param name="end">Fim da data para ser encontrada</param>
        /// <returns>Sem retorno de dados</returns>
        public void Delete(string deviceId, DateTime start, DateTime end)
        {
            // Both bounds are inclusive, so events exactly at start or at end are deleted too.
            MongoDelete(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Gte(x => x.DateTime, DateTimeUtil.ToUtc(start, EnumTimeZone.Utc)),
                mongoFilter.Lte(x => x.DateTime, DateTimeUtil.ToUtc(end, EnumTimeZone.Utc))));
        }

        /// <summary>
        /// Apaga todos os macros de execução do device.
        /// </summary>
        /// <param name="deviceId">Id do device para encontrar os registros que serão apagados</param>
        /// <returns>Sem retorno de dados</returns>
        public void Delete(string deviceId)
        {
            // With no date filter this removes every macro event of the device.
            MongoDelete(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId))));
        }

        /// <summary>
        /// Recupera registro da execução do macro pelo ID.
        /// </summary>
        /// <param name="id">ID de execução do device</param>
        /// <returns>Retorna dados da execução do device</returns>
        public _torveRen.Common.Domain.DeviceMacro Get(string id)
        {
            // Lookup is by the Id member, unlike the licence proxy which filters on _id.
            return MongoSingle(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), false);
        }

        /// <summary>
        /// Recupera lista de registros sobre o macro de execução.
        /// </summary>
        /// <param name="deviceId">ID de device para encontrar</param>
        /// <param name="interval">Intervalo de data ini/fim</param>
        /// <returns>Retorna uma lista de execução de device</returns>
        public List<_torveRen.Common.Domain.DeviceMacro> GetAll(
          string deviceId, Interval interval)
        {
            var list = new List<_torveRen.Common.Domain.DeviceMacro>();
            // Interval bounds go to the query as given, with no UTC conversion, unlike Delete;
            // alerts are excluded, so only non-alert events are returned.
            list = MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.And(
                    mongoFilter.Gte(x => x.DateTime, interval.Start),
                    mongoFilter.Lte(x => x.DateTime, interval.End)),
                    mongoFilter.Eq(x => x.IsAlert, false))).ToList();

            // Sorting by DateTime here gives callers chronological order, which the start, end and
            // elapsed-time steps rely on.
            return list.OrderBy(x => x.DateTime).ToList();
        }

        /// <summary>
        /// Recupera lista de registros sobre o macro de execução.
        /// </summary>
        /// <param name="deviceList">IDs de device para encontrar</param>
        /// <param name="interval">Intervalo de data ini/fim</param>
        /// <returns>Retorna uma lista de execução do macro</returns>
        public List<_torveRen.Common.Domain.DeviceMacro> GetAll(
          List<string> deviceList, Interval interval)
        {
            var list = new List<_torveRen.Common.Domain.DeviceMacro>();
            // The field is named by string, so renaming DeviceId on the domain type would not
            // update this filter.
            list = MongoList(mongoFilter.And(
                mongoFilter.In("DeviceId", deviceList.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                mongoFilter.And(
                    mongoFilter.Gte(x => x.DateTime, interval.Start),
                    mongoFilter.Lte(x => x.DateTime, interval.End)),
                    mongoFilter.Eq(x => x.IsAlert, false))).ToList();

            return list.OrderBy(x => x.DateTime).ToList();
        }

        /// <summary>
        /// Recupera lista de registros sobre o macro de execução de um grupo de macros.
        /// </summary>
        /// <param name="deviceList">IDs de device para encontrar</param>
        /// <param name="interval">Intervalo de data ini/fim</param>
        /// <param name="groupName">Nome do grupo de macros</param>
        /// <returns>Retorna uma lista de execução do macro</returns>
        public List<_torveRen.Common.Domain.DeviceMacro> GetAll(
          List<string> deviceList, Interval interval, string groupName)
        {
            var list = MongoList(mongoFilter.And(
                mongoFilter.In("DeviceId", deviceList.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                mongoFilter.And(
                    mongoFilter.Gte(x => x.DateTime, interval.Start),
                    mongoFilter.Lte(x => x.DateTime, interval.End)),
                    mongoFilter.Eq(x => x.GroupName, groupName),
                    mongoFilter.Eq(x => x.IsAlert, false))).ToList();

            return list.OrderBy(x => x.DateTime).ToList();
        }

        /// <summary>
        /// Recupera execução do(s) dispositivo(s) informado(s) pelo ID ordenados pela data
        /// da execução.
        /// </summary>
        /// <param name="deviceIdList">IDs dos dispositivos</param>
        /// <param name="interval">Range de datas</param>
        /// <returns>Retorna a execução da macro</returns>
        public List<_torveRen.Common.Domain.DeviceMacro> GetAllIn(List<string> deviceIdList, Interval interval)
        {
            var macro = new List<_torveRen.Common.Domain.DeviceMacro>();
            // Events are split per device so start and end markers and elapsed times are computed
            // within one device's own timeline, never across devices.
            var macroList = GetAll(deviceIdList, interval).GroupBy(t => new {t.DeviceId})
                            .Select(y => new
                            {
                                key = y.Key,
                                data = y.ToList()
                            }).ToList();
            foreach (var item in macroList)
            {
                var list = item.data;

                // A device with no events in the interval gets no start or end marker and is left
                // out of the result.
                if (list.Count != 0)
                {
                    // The start marker is pushed before the end time is set and elapsed time
                    // computed, so the first interval is measured from interval.Start.
                    list = DeviceMacroExtension.PushStartItem(list, item.key.DeviceId.ToString(), interval.Start);
                    list = DeviceMacroExtension.SetEndTimeItem(list, item.key.DeviceId.ToString(), interval.End);

                    // Elapsed time needs the markers already in place; computing it earlier would
                    // miss the first and last stretches.
                    list = DeviceMacroExtension.ComputeElapsedTime(list, null, out _);
                    list = DeviceMacroExtension.FillDeviceName(list);
                    list = DeviceMacroExtension.ClearMacroNameInvalidChar(list);

                    // Each device's list is sorted on its own, so the combined result is ordered
                    // by device group first, then by time within each group.
                    macro.AddRange(list.OrderBy(x => x.DateTime));
                }
            }

            return macro;
        }

        /// <summary>
        /// Recupera execução do dispositivo informado pelo ID ordenados pela data
        /// da execução.
        /// </summary>
        /// <param name="deviceId">IDs do dispositivos</param>
        /// <param name="interval">Range de datas</param>
        /// <returns>Retorna a execução da macro com código de inválido inserido (Nome do macro)) </returns>
        public List<_torveRen.Common.Domain.DeviceMacro> GetAllIn(string deviceId, Interval interval)
        {
            // Unlike the list overload, markers are added even when no events were found for the
            // device.
            var macros = GetAll(deviceId, interval);
            macros = DeviceMacroExtension.PushStartItem(macros, deviceId, interval.Start);
            macros = DeviceMacroExtension.SetEndTimeItem(macros, deviceId, interval.End);
            macros = DeviceMacroExtension.ComputeElapsedTime(macros, null, out _);
            macros = DeviceMacroExtension.FillDeviceName(macros);

            return DeviceMacroExtension.ClearMacroNameInvalidChar(macros);
        }

        /// <summary>
        /// Recupara visão geral da macro e suas execuções da macro.
        /// </summary>
        /// <param name="devicesId">IDs de v dispositivo para encontrar</param>
        /// <param name="interval">Intervalo de datas</param>
        /// <returns>Retorna visão geral com dispositivo e suas macros</returns>
        public List<DeviceMacroItems> GetAllOverview(List<string> devicesId, Interval interval)
        {
            // Same conditions as GetAll: devices in the list, inclusive date bounds, alerts
            // excluded.
            var match = mongoFilter.And(
                mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)) & mongoFilter.Gte(x => x.DateTime, interval.Start) & mongoFilter.Lte(x => x.DateTime, interval.End) & mongoFilter.Eq(x => x.IsAlert, false));

            // Groups by DeviceId, so _id in each result is the device id and macros holds the
            // pushed fields in stored order, not sorted by date.
            var projection = new BsonDocument
            {
                {"$group",
                    new BsonDocument
                    {
                        {"_id", "$DeviceId"},
                        {"macros", new BsonDocument
                            {
                                {"$push", new BsonDocument
                                    {
                                        {"GroupId", "$GroupId"},
                                        {"GroupName", "$GroupName"},
                                        {"Code", "$Code"},
                                        {"Name", "$Name"},
                                        {"DateTime", "$DateTime"}
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // The aggregate output is round-tripped through JSON to deserialize into
            // DeviceMacroItems.
            var result = BsonSerializer.Deserialize<List<DeviceMacroItems>>(
                MongoAggregate(match).Group(projection["$group"].AsBsonDocument).ToList().ToJson());
        // Entries with no Name are dropped after grouping, so a device whose every entry lacks a
        // name stays in the result with an empty Macros list.
        foreach (var dmi in result)
            dmi.Macros.RemoveAll(x => x.Name == null);
            return result;
        }

        /// <summary>
        /// Recupera o evento de macro do dispositivo anterior a data passada por parâmetro
        /// </summary>
        ///
        /// <param name="deviceId">Identificação do dispositivo associado aos eventos de macro</param>
        /// <param name="before">Data e hora inicial no formato UTC para pesquisa de eventos de macro a partir dela</param>
        ///
        /// <returns>Retorna DeviceMacro</returns>
        public _torveRen.Common.Domain.DeviceMacro GetPrior(string deviceId, DateTime before)
        {
            // Only UTC values are accepted; a Local or Unspecified DateTime throws rather than
            // being converted.
            if (before.Kind != DateTimeKind.Utc)
                throw new Exception("The startTime DateTime (" + before.ToString() + ") is not in UTC format");

            // Strictly earlier than before, newest first, so an event exactly at before is not
            // returned; null when none exists.
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Lt(x => x.DateTime, before),
                    mongoFilter.Eq(x => x.IsAlert, false)),
                mongoSort.Descending(x => x.DateTime),
                false,
                true);
        }

        /// <summary>
        /// Recupera o evento de macro do dispositivo posterior a data passada por parâmetro
        /// </summary>
        ///
        /// <param name="deviceId">Identificação do dispositivo associado aos eventos de macro</param>
        /// <param name="after">Data e hora inicial no formato UTC para pesquisa de eventos de macro a partir dela</param>
        ///
        /// <returns>Retorna DeviceMacro</returns>
        public _torveRen.Common.Domain.DeviceMacro GetNext(string deviceId, DateTime after)
        {
            if (after.Kind != DateTimeKind.Utc)
                throw new Exception("The startTime DateTime (" + after.ToString() + ") is not in UTC format");

            // Strictly later than after, oldest first, giving the nearest following non-alert
            // event or null.
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Gt(x => x.DateTime, after),
                    mongoFilter.Eq(x => x.IsAlert, false)),
                mongoSort.Ascending(x => x.DateTime),
                false,
                true);
        }

        internal void CreateIndexes()
        {
        }
    }
}
