/*
 * Stores and queries device error-code records in a MongoDB collection through helpers inherited
 * from MongoBaseNew. Insert builds a record from string ids and passes it to MongoInsert. Each
 * query builds a filter with the inherited mongoFilter builder and hands it to MongoList for many
 * results or MongoFirstOrDefault for one. Every id string goes through ObjectId.Parse, which
 * throws FormatException on a malformed id before any query or insert runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceErrorCodeProxy : MongoBaseNew<DeviceErrorCode>, IDeviceErrorCode
    {
        #region [ CONSTRUCTOR ]

        public DeviceErrorCodeProxy()
            : base(true, true, true, true, false)
        {
        }

        #endregion [ CONSTRUCTOR ]

        #region [ INSERT ]

        public void Insert(string deviceId, string deviceGpsId, int? hourmeter, DeviceErrorCodeDm1 dm1, DateTime occurrenceTime)
        {
            // The Id is not set here, so the new record's Id is left to the base class or the
            // driver.
            DeviceErrorCode _deviceErrorCode = new DeviceErrorCode()
            {
                DeviceId = ObjectId.Parse(deviceId),
                DeviceGpsId = ObjectId.Parse(deviceGpsId),
                Hourmeter = hourmeter,
                Dm1 = dm1,
                OccurrenceTime = occurrenceTime,
            };

            MongoInsert(_deviceErrorCode);
        }

        #endregion [ INSERT ]

        #region [ GET ]

        public DeviceErrorCode GetById(string id)
        {
            // An id that is not valid ObjectId text throws here rather than returning no record.
            FilterDefinition<DeviceErrorCode> _filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));

            return MongoFirstOrDefault(_filter);
        }

        /// <summary>
        /// Retorna lista de códigos de erros para serem utilizados em uma exibição em mapa
        /// </summary>
        /// <param name="interval">Intervalo de tempo para a busca dos códigos de erros</param>
        public List<DeviceErrorCode> GetAll(Interval interval)
        {
            // Both bounds are inclusive, so an error whose OccurrenceTime equals interval.Start or
            // interval.End is returned.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Gte(x => x.OccurrenceTime, interval.Start),
                    mongoFilter.Lte(x => x.OccurrenceTime, interval.End)
                )
            );
        }

        /// <summary>
        /// Retorna lista de códigos de erros para serem utilizados em uma exibição em mapa
        /// </summary>
        /// <param name="devicesId">Lista de identificadores de dispositivos</param>
        /// <param name="interval">Intervalo de tempo para a busca dos códigos de erros</param>
        public List<DeviceErrorCode> GetAll(List<string> devicesId, Interval interval)
        {
            // If devicesId is empty, the $in has no values and MongoDB matches no document, so the
            // result is empty rather than all devices.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                    mongoFilter.Gte(x => x.OccurrenceTime, interval.Start),
                    mongoFilter.Lte(x => x.OccurrenceTime, interval.End)
                )
            );
        }

        public List<DeviceErrorCode> GetAllWithRedStopOn(Interval interval)
        {
            // The Exists check and the RedLampOn equality together keep only records that have DM1
            // data with the red lamp flag set to true, inside the inclusive time range.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Exists(x => x.Dm1, true),
                    mongoFilter.Eq(x => x.Dm1.RedLampOn, true),
                    mongoFilter.Gte(x => x.OccurrenceTime, interval.Start),
                    mongoFilter.Lte(x => x.OccurrenceTime, interval.End)
                )
            );
        }
              
        public DeviceErrorCode GetLastForCharacteristics(string deviceId, int fmi, int spn, int source)
        {
            List<FilterDefinition<DeviceErrorCode>> _filters = new()
            {
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Exists(x => x.Dm1, true),
                mongoFilter.Eq(x => x.Dm1.Fmi, fmi),
                mongoFilter.Eq(x => x.Dm1.Spn, spn)
            };

            // A source of 0 skips the source filter. For example, source 0 matches an error with
            // the given FMI and SPN from any source, while source 3 matches only source 3.
            if (source != 0)
            {
                _filters.Add(mongoFilter.Eq(x => x.Dm1.Source, source));
            }

            FilterDefinition<DeviceErrorCode> _filter = mongoFilter.And(_filters);

            // Sorting newest first makes the first match the latest occurrence of that FMI/SPN
            // pair for the device.
            SortDefinition<DeviceErrorCode> _sort = mongoSort.Descending(x => x.OccurrenceTime);

            return MongoFirstOrDefault(_filter, _sort, false, true);
        }

        #endregion [ GET ]
    }
}
