/*
 * Builds MongoDB filters over the device collection and returns device lists for a user or for a
 * set of companies. The main method starts from a filtered query and adds devices reached through
 * replication records. It then attaches vehicle information, places the devices into the master's
 * saved groups and splits each group by vehicle type. Most other methods build an And of equality,
 * inequality and In conditions, usually requiring active status and a non-empty owning user. Some
 * add a license flag, a manufacturer set or a company match, three sort by user id, and one groups
 * results by model.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

using MongoDB.Driver;

using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : MongoBaseNew<Common.Domain.Device>, IDevice
    {
        /// <summary>
        /// Finds the active devices of a user and company, grouped by device group and vehicle type
        /// </summary>
        /// <param name="companyId">The company id.</param>
        /// <param name="masterId">The master id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public List<Common.Domain.Device.DevicesByGroup> GetAllWithGroupsAndSubtypes(string companyId, string masterId, string userId)
        {
            // Both ids are parsed before any query runs, so a string that is not a valid ObjectId
            // throws here and nothing is read.
            var userTest = ObjectId.Parse(userId);
            var companyTest = ObjectId.Parse(companyId);

            var dinamicLayerId = "588f2e77ba57d02cc837589e";

            List<FilterDefinition<Common.Domain.Device>> filters = [];
                        
            // When the company id equals this fixed id, the company condition is left out. Only
            // the user's own devices and devices listing the user as a sub-user key are then
            // matched.
            if (companyId == dinamicLayerId)
            {
                // Exists on "SubUserdId.<userId>" matches a document whose SubUserdId subdocument
                // has a field named after the user id, whatever that field's value is.
                filters.Add(mongoFilter.Or(
                    mongoFilter.Eq(x => x.ID_User, userTest),
                    mongoFilter.Exists("SubUserdId." + userId, true)));
            }
            else
            {
                // For any other company, a device also matches when its CompanyId equals the given
                // company, so owned, company and sub-user devices are all returned.
                filters.Add(mongoFilter.Or(
                   mongoFilter.Eq(x => x.ID_User, userTest),
                   mongoFilter.Eq(x => x.CompanyId, companyTest),
                   mongoFilter.Exists("SubUserdId." + userId, true)));
            }
            
            // The status condition is ANDed with the ownership Or, so only active devices leave
            // the query.
            filters.Add(//Status Ativo
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()));

            // MongoList returns a list, so this CreationTime ordering is done in memory. Devices
            // appended later from replications go to the end and are not re-sorted.
            List<Common.Domain.Device> devices = MongoList(mongoFilter.And(filters))
                .OrderBy(x => x.CreationTime).ToList();

            // Devices de replicação
            var replications = deviceReplicationProxy.GetAllByUser(userId);

            // A replicated device is appended only when no device with the same ID is already
            // listed, so a device that is both owned and replicated appears once.
            foreach (var replication in replications)
            {
                var idDevice = replication.ID_Device;

                // Get takes a string id, hence ToString on the replication's device id. This makes
                // one lookup per replication record, and a missing or inactive device is skipped.
                var device = Get(idDevice.ToString());
                if (device != null && device.Status == EnumDeviceStatus.ACTIVE.ToInt())
                {
                    device.IsReplication = true;

                    if (!devices.Any(d => d.ID == device.ID))
                    {
                        devices.Add(device);
                    }
                }                
            }

            // Vehicle info is keyed by Id, and ToDictionary throws if two entries share an Id.
            // Devices whose VehicleInfoId is null or absent from the dictionary get no vehicle
            // info here.
            var vehicleInfo = new VehicleInfoProxy().GetAllSharedAndByCompany(companyId).ToDictionary(x => x.Id);

            foreach (var device in devices)
            {
                if (device.VehicleInfoId != null && vehicleInfo.TryGetValue(device.VehicleInfoId.Value, out var info))
                {
                    device.SetVehicleInfo(info);
                }
            }

            // Groups are loaded by master id, not user id. Each group's Devices holds string ids
            // that are compared with ID_String.
            List<DeviceGroup> deviceGroup = new DeviceGroupProxy().GetAll(masterId);

            foreach (var group in deviceGroup)
            {
                // DevicesList is reset for each group, so it holds only the matches found in this
                // call.
                group.DevicesList = new List<Common.Domain.Device>();
                               
                //Itera entre os devices do grupo
                foreach (var deviceId in group.Devices)
                {
                    // A device listed in several groups is placed only in the first one, because
                    // it is removed from devices after its first match. Devices that match no
                    // group stay in devices and are returned afterwards as an ungrouped entry.
                    var d = devices.FirstOrDefault(x => x.ID_String == deviceId);

                    //Verifica se o device está na listagem de todos os devices do usuario (devices que tenham subusuario ou compartilhados não aparecem se estiver sem licença)
                    if (d != null)
                    {
                        //Caso seja ativo, mostra no grupo
                        if (d.Status == EnumDeviceStatus.ACTIVE.ToInt())
                        {
                            // Group name and id are written onto the device itself, so every
                            // grouped device in the result carries its group.
                            d.GroupName = group.Name;
                            d.GroupId = group.ID_String;
                            group.DevicesList.Add(d);
                        }

                        //Remove o device da lista como um todo para não aparecer sem grupo
                        devices.Remove(d);
                    }
                                                            
                }

                // Each group's devices are sorted by NameFormatted. A group with no matching
                // device stays in the result with an empty list and, below, an empty Tipos.
                group.DevicesList = group.DevicesList.OrderBy(x => x.NameFormatted).ToList();
            }

            // Devices left in the list belong to no group and are returned as one ungrouped entry.
            if (devices.Any())
                deviceGroup.Add(new DeviceGroup { Name = string.Empty, DevicesList = devices });

            // formata para agrupar por tipo de veículo
            List<Common.Domain.Device.DevicesByGroup> all = new List<Common.Domain.Device.DevicesByGroup>();

            // Example: a group holding two devices of type key T and one device without vehicle
            // info gives two entries, T with two devices and "unknown" with one.
            foreach (var group in deviceGroup)
            {
                // A device lacking VehicleInfo, Type or Key falls under the literal key "unknown".
                // GroupBy keeps keys in the order they first appear in DevicesList.
                var tipos = group.DevicesList
                    .GroupBy(d => d.VehicleInfo?.Type?.Key ?? "unknown")
                    .Select(g => new Common.Domain.Device.DevicesByVehicleType
                    {
                        Tipo = g.Key,
                        Devices = g.ToList()
                    })
                    .ToList();

                // Entries follow the loaded group order. The ungrouped entry comes last, with an
                // empty-string name and its devices in CreationTime order rather than by name.
                all.Add(new Common.Domain.Device.DevicesByGroup
                {
                    NomeGrupo = group.Name,
                    Tipos = tipos
                });
            }

            return all;
        }
        
        /// <summary>
        /// Returns a user's owned or sub-user devices split by model instead of by saved group; the
        /// flags widen which statuses are accepted.
        /// </summary>
        public List<DeviceGroup> GetAllWithModels(string userId, bool doIncludeDeleted = false, bool doIncludeNoDevice = false)
        {
            List<FilterDefinition<Common.Domain.Device>> filters = [];

            // Status conditions are ORed together and then ANDed with the ownership condition.
            // With both flags false, the Or holds only the active term.
            List<FilterDefinition<Common.Domain.Device>> statusFilters = [];

            filters.Add(mongoFilter.Or(
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                mongoFilter.Exists("SubUserdId." + userId, true)));

            statusFilters.Add(//Status Ativo
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()));

            if (doIncludeDeleted)
            {
                statusFilters.Add(//Status Removido
                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.DELETED.ToInt()));
            }

            if (doIncludeNoDevice)
            {
                statusFilters.Add(//Status Nenhum Aparelho
                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.NO_DEVICE.ToInt()));
            }

            filters.Add(mongoFilter.Or(statusFilters)); //Devolve se estiver em algum dos status permitidos

            List<Common.Domain.Device> result = MongoList(mongoFilter.And(filters))
                .OrderBy(x => x.CreationTime).ToList();

            // Each model becomes a DeviceGroup built in memory, not loaded: Name is the GetModel
            // value, and Devices and DevicesList cover the same devices. Groups follow the order
            // in which models first appear in the CreationTime-sorted list.
            List<DeviceGroup> what = result
                .GroupBy(x => x.GetModel())
                .Select(x => new DeviceGroup
                {
                    DevicesList = x.ToList(),
                    Devices = x.Select(y => y.ID_String).ToList(),
                    Name = x.Key,
                    ID_User = ObjectId.Parse(userId)
                })
                .ToList();

            return what;
        }

        public List<Common.Domain.Device> GetAllImplements(string userId)
        {
            //No momento não possui o que filtrar
            List<Common.Domain.Device> devices = new List<Common.Domain.Device>();

            return devices;
        }

        /// <summary>
        /// Selects active devices that have an owning user and a Manufacturer other than NONE. They
        /// are ordered by ID_User through the sort argument, so one user's devices are adjacent.
        /// </summary>
        [Obsolete]
        public List<Common.Domain.Device> GetAllForMetricUpdate()
        {
            FilterDefinitionBuilder<Common.Domain.Device> builderDevices = Builders<Common.Domain.Device>.Filter;
            // Two Ne checks on ID_User are needed: one excludes a null or missing field, the other
            // excludes ObjectId.Empty.
            List<FilterDefinition<Common.Domain.Device>> queryDevices =
            [
                builderDevices.Ne(x => x.ID_User, null),
                builderDevices.Ne(x => x.ID_User, ObjectId.Empty),
                builderDevices.Ne(x => x.Manufacturer, (int)EnumManufacturer.NONE), // identificação indefinida não será recuperado
                              
                builderDevices.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
            ];

            SortDefinitionBuilder<Common.Domain.Device> codigo = Builders<Common.Domain.Device>.Sort;
            SortDefinition<Common.Domain.Device> sortUser = codigo.Ascending(x => x.ID_User);

            return MongoList(builderDevices.And(queryDevices), sort: sortUser);
        }

        /// <summary>
        /// Obtem os devices ativos das empresas informadas.
        /// </summary>
        /// <param name="companiesId"></param>
        /// <returns></returns>
        public List<Common.Domain.Device> GetAllActive(List<string> companiesId)
        {
            // Returns active, user-owned devices of the given companies with no license condition,
            // unlike GetAllWithActiveLicense.
            FilterDefinitionBuilder<Common.Domain.Device> builderDevices = Builders<Common.Domain.Device>.Filter;

            // In on CompanyId uses the field name as a string. Every company id is parsed, so one
            // invalid id throws, and an empty list makes an In with no values, which matches
            // nothing.
            var filters = new List<FilterDefinition<Common.Domain.Device>>
            {
                builderDevices.Ne(x => x.ID_User, null),
                builderDevices.Ne(x => x.ID_User, ObjectId.Empty),
                builderDevices.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                builderDevices.In("CompanyId", companiesId.Select(ObjectId.Parse)),
            };

            return MongoList(builderDevices.And(filters));
        }

        /// <summary>
        /// Obtem os devices ativos de uma determinada company e fabricante.
        /// </summary>
        /// <param name="companyIds"></param>
        /// <param name="manufacturers"></param>
        /// <returns>Obtem todos os resultados independende do aparelho ter licença, porém prova se o aparelho esta ativo.
        /// </returns>
        public List<Common.Domain.Device> GetAllActiveByManufacturer(List<string> companyIds, List<EnumManufacturer> manufacturers)
        {
            // Null or empty inputs return an empty list without a query.
            if (companyIds == null || !companyIds.Any() || manufacturers == null || !manufacturers.Any())
            {
                return new List<Common.Domain.Device>();
            }

            var builderDevices = Builders<Common.Domain.Device>.Filter;

            // Manufacturers are compared as integers through ToInt, matching the stored
            // Manufacturer field.
            var filters = new List<FilterDefinition<Common.Domain.Device>>
            {
                builderDevices.Ne(x => x.ID_User, null),
                builderDevices.Ne(x => x.ID_User, ObjectId.Empty),
                builderDevices.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                builderDevices.In(x => x.Manufacturer, manufacturers.Select(m => m.ToInt())),
                builderDevices.In("CompanyId", companyIds.Select(ObjectId.Parse))
            };

            return MongoList(builderDevices.And(filters));
        }

        ///<remarks>
        /// Essa função deve apenas retornar os dispositivos com licenças ativas.
        /// </remarks>
        public List<Common.Domain.Device> GetAllWithActiveLicense(List<string> companyIds)
        {
            // Null or empty company ids return an empty list without a query.
            if (companyIds == null || !companyIds.Any())
            {
                return new List<Common.Domain.Device>();
            }

            var builderDevices = Builders<Common.Domain.Device>.Filter;

            // The same conditions as GetAllActive plus IsWithAnActiveLicense equal to true, so
            // active devices without an active license are left out.
            var filters = new List<FilterDefinition<Common.Domain.Device>>
            {
                builderDevices.Ne(x => x.ID_User, null),
                builderDevices.Ne(x => x.ID_User, ObjectId.Empty),
                builderDevices.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                builderDevices.Eq(x => x.IsWithAnActiveLicense, true),
                builderDevices.In("CompanyId", companyIds.Select(ObjectId.Parse))
            };

            return MongoList(builderDevices.And(filters));
        }
        ///<remarks>
        /// Função desenvolvida para obter os dispositivos com licenças ativas de uma determinada empresa e fabricante.
        /// </remarks>
        public List<Common.Domain.Device> GetAllWithActiveLicenseByManufacturer(List<string> companyIds, List<EnumManufacturer> manufacturers)
        {
            // Any missing or empty argument returns an empty list without a query.
            if (companyIds == null || !companyIds.Any() || manufacturers == null || !manufacturers.Any())
            {
                return new List<Common.Domain.Device>();
            }

            var builderDevices = Builders<Common.Domain.Device>.Filter;

            // Combines the license condition of GetAllWithActiveLicense with the manufacturer set
            // of GetAllActiveByManufacturer; all six conditions must hold.
            var filters = new List<FilterDefinition<Common.Domain.Device>>
            {
                builderDevices.Ne(x => x.ID_User, null),
                builderDevices.Ne(x => x.ID_User, ObjectId.Empty),
                builderDevices.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                builderDevices.Eq(x => x.IsWithAnActiveLicense, true),
                builderDevices.In(x => x.Manufacturer, manufacturers.Select(m => m.ToInt())),
                builderDevices.In("CompanyId", companyIds.Select(ObjectId.Parse))
            };

            return MongoList(builderDevices.And(filters));
        }
               
        /// <summary>
        /// Returns active, user-owned devices that have no company, the empty company id or one
        /// fixed company id, ordered by ID_User.
        /// </summary>
        public List<Common.Domain.Device> GetAllFor3SatMetricsProcessor()
        {
            FilterDefinitionBuilder<Common.Domain.Device> builderDevices = Builders<Common.Domain.Device>.Filter;
            // The company Or accepts a null or missing CompanyId, ObjectId.Empty, or the parsed
            // fixed id, and ObjectId.Parse runs on each call.
            List<FilterDefinition<Common.Domain.Device>> queryDevices =
            [
                builderDevices.Ne(x => x.ID_User, null),
                builderDevices.Ne(x => x.ID_User, ObjectId.Empty),
                builderDevices.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                builderDevices.Or(
                    builderDevices.Eq(x => x.CompanyId, null),
                    builderDevices.Eq(x => x.CompanyId, ObjectId.Empty),
                    builderDevices.Eq(x => x.CompanyId, ObjectId.Parse("588f2e77ba57d02cc837589d")))
            ];

            SortDefinitionBuilder<Common.Domain.Device> sorter = Builders<Common.Domain.Device>.Sort;
            SortDefinition<Common.Domain.Device> sortUser = sorter.Ascending(x => x.ID_User);

            return MongoList(builderDevices.And(queryDevices), sort: sortUser);
        }

        /// <summary>
        /// Unlike GetAllFor3SatMetricsProcessor, this applies no status or user condition. Every
        /// device with no company, the empty company id or the fixed company id is returned,
        /// whatever its status.
        /// </summary>
        public List<Common.Domain.Device> GetAllForStock()
        {
            FilterDefinitionBuilder<Common.Domain.Device> builderDevices = Builders<Common.Domain.Device>.Filter;
            // The And wraps this single Or, so the filter matches exactly the Or's three company
            // cases.
            var devices = builderDevices.Or(
                    builderDevices.Eq(x => x.CompanyId, null),
                    builderDevices.Eq(x => x.CompanyId, ObjectId.Empty),
                    builderDevices.Eq(x => x.CompanyId, ObjectId.Parse("588f2e77ba57d02cc837589d")));

            SortDefinitionBuilder<Common.Domain.Device> sorter = Builders<Common.Domain.Device>.Sort;
            SortDefinition<Common.Domain.Device> sortUser = sorter.Ascending(x => x.ID_User);

            return MongoList(builderDevices.And(devices), sort: sortUser);
        }
    }
}
