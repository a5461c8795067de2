/*
 * Keeps one latest-state document per device in a MongoDB collection, found by DeviceId, and
 * offers reads and partial updates of it. The writers Save, Update and Merge first read the stored
 * document with Get or GetOrAdd. They then copy stored odometer, hourmeter and notation values
 * (and, in Update, the heading) into the incoming message wherever it carries none, and combine a
 * list of $set definitions into one update that is skipped when the message's PositionDateTime is
 * older than the stored one. PersistLatestTelemetrySnapshot serializes the message to BSON and
 * uses the private Build helpers to make similar choices inside one aggregation-pipeline update,
 * comparing against the document as it is when the update runs. The fill-in steps and the sensor
 * time stamps change the caller's message objects in place, and the remaining methods set single
 * fields or small groups of fields.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Filtering and update building come from the base class through mongoFilter, mongoUpdate and
    /// the Mongo* calls. Every write filters on DeviceId except UpdateLocation, which filters on
    /// the record's own Id. Get takes the first match, so one record per DeviceId is what the
    /// readers here work with.
    /// </summary>
    public class DeviceMessageNewSingleProxy : MongoBaseNew<DeviceMessageNewSingle>, IDeviceMessageNewSingle
    {
        /// <summary>
        /// Static, so all instances in the process share one lock. Only GetOrAdd takes it, which
        /// keeps two concurrent GetOrAdd calls for the same device from both creating a record. It
        /// does not cover other processes, and Get, Save and the other writers run without it.
        /// </summary>
        private static readonly object lockGetOrAdd = new();

        /// <summary>
        /// Construtor
        /// </summary>
        public DeviceMessageNewSingleProxy() : base(false, true, true, true, false) { }

        /// <summary>
        /// Método que retorno da última mensagem persistida
        /// </summary>
        /// <param name="deviceId">Objeto Id do equipamento</param>
        /// <returns>Retorno da última mensagem persistida</returns>
        public DeviceMessageNewSingle Get(string deviceId)
        {
            // ObjectId.Parse throws for a string that is not a valid ObjectId, before any query is
            // sent. A null result means the device has no record yet, and both GetOrAdd and Save
            // branch on that null.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
        }

        /// <summary>
        /// Método que retorno da última mensagem persistida
        /// </summary>
        /// <param name="deviceId">Objeto Id do equipamento</param>
        /// <returns>Retorno da última mensagem persistida</returns>
        public DeviceMessageNewSingle GetOrAdd(string deviceId)
        {
            // The read and the create both happen under the shared lock. A second caller in this
            // process for the same device waits, then reads the record the first caller wrote, so
            // it does not create one of its own.
            lock (lockGetOrAdd)
            {
                var messageNewSingle = Get(deviceId);

                if (messageNewSingle == null)
                {
                    // A fresh record gets empty Telemetry, Gps, Info, Flag and Network.Gsm objects
                    // rather than nulls. Merge can then read pDevice.Telemetry without a null
                    // check, and the dotted Sets in the status Merge write into sub-documents that
                    // already exist.
                    messageNewSingle = new DeviceMessageNewSingle
                    {
                        Id = ObjectId.GenerateNewId(),
                        DeviceId = ObjectId.Parse(deviceId),
                        Telemetry = new DeviceMessageNew.TelemetryData(),
                        Gps = new DeviceMessageNew.GpsData(),
                        Info = new DeviceMessageNew.InfoData(),
                        Flag = new DeviceMessageNew.FlagData(),
                        Network = new DeviceMessageNew.NetworkData { Gsm = new DeviceMessageNew.NetworkData.GsmData() },
                    };
                    // Upsert on DeviceId inserts the record when none matches, and the Id
                    // generated above becomes its key. The in-memory object is what the method
                    // returns; the record is not read back after the write.
                    MongoReplace(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), messageNewSingle, new ReplaceOptions { IsUpsert = true });
                };

                return messageNewSingle;
            }
        }

        /// <summary>
        /// Método que retorno da última mensagem persistida
        /// </summary>
        /// <param name="devicesId">Objeto Id do equipamento</param>
        /// <returns>Retorno da última mensagem persistida</returns>
        public List<DeviceMessageNewSingle> GetList(List<string> devicesId)
        {
            // Each string is parsed with ObjectId.Parse, so one malformed id makes the whole call
            // throw. Ids with no record are simply absent from the result, and a duplicated id
            // does not duplicate a record.
            return MongoList(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
        }

        /// <summary>
        /// Método que retorno da última mensagem persistida
        /// </summary>
        /// <returns>Retorno da última mensagem persistida</returns>
        public List<DeviceMessageNewSingle> GetAllWithoutLocation()
        {
            // In a MongoDB query, equality with null matches records whose Location is null and
            // also records that have no Location field at all.
            return MongoList(mongoFilter.Eq(x => x.Location, null));
        }

        /// <summary>
        /// Método que retorna todos os registros com Live LeadTime
        /// </summary>
        /// <returns>Retorno da lista de mensagens persistida</returns>
        public List<DeviceMessageNewSingle> GetAllWithLiveLeadTime()
        {
            // Exists(true) runs on the server and also matches a LiveLeadTime stored as null. The
            // LeadTimeId test runs in memory afterwards, so records with a null or empty
            // LeadTimeId are loaded and then dropped here.
            return MongoList(mongoFilter.Exists(x => x.LiveLeadTime, true)).Where(x => !string.IsNullOrEmpty(x.LiveLeadTime?.LeadTimeId)).ToList();
        }

        /// <summary>
        /// Método que atualiza a digital 
        /// </summary>
        /// <param name="deviceId">Objeto Id do equipamento</param>
        /// <param name="deviceShortId">Objeto Dígitos do equipamento</param>
        public void UpdateShortId(string deviceId, uint deviceShortId)
        {
            // Only DeviceShortId changes. The rest of the record stays as stored.
            MongoUpdate(
            mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
            mongoUpdate.
                Set(x => x.DeviceShortId, deviceShortId)
            );
        }

        /// <summary>
        /// Método que persiste a última mensagem do equipamento
        /// </summary>
        /// <param name="message">Objeto da mensagem do aparelho</param>
        /// <param name="deviceShortId">Objeto Dígitos do equipamento</param>
        /// <param name="processControl">Determina se processa as informações de controle</param>
        /// <param name="driverNameOnIgnitionOff">Determina se processa o motorista quando a ignição está desligada</param>
        public void Save(DeviceMessageNew message, uint deviceShortId, bool processControl = false, bool driverNameOnIgnitionOff = false)
        {
            // The stored record is read first, so that values the message lacks can be filled from
            // it and so that the time check at the end can compare against it. pDevice is null for
            // a device that has no record.
            var pDevice = Get(message.DeviceId.ToString());
            // Unlike Update and Merge, this list is built before the telemetry fill-ins below.
            // Those fill-ins change properties of the existing message.Telemetry object rather
            // than assign a new one.
            var update = new List<UpdateDefinition<DeviceMessageNewSingle>>
            {
                mongoUpdate.Set(x => x.DeviceMessageId, message.Id),
                mongoUpdate.Set(x => x.DeviceId, message.DeviceId),
                mongoUpdate.Set(x => x.DeviceShortId, deviceShortId),
                mongoUpdate.Set(x => x.SequenceNumber, message.SequenceNumber),
                mongoUpdate.Set(x => x.TransmissionReason, message.TransmissionReason),
                mongoUpdate.Set(x => x.Event, message.Event),
                mongoUpdate.Set(x => x.Info, message.Info),
                mongoUpdate.Set(x => x.Flag, message.Flag),
                mongoUpdate.Set(x => x.Gps, message.Gps),
                mongoUpdate.Set(x => x.Telemetry, message.Telemetry),
                mongoUpdate.Set(x => x.EventDetail, message.EventDetail),
                mongoUpdate.Set(x => x.Network, message.Network),
                mongoUpdate.Set(x => x.Passenger, message.Passenger),
                mongoUpdate.Set(x => x.Location, message.Location),
                mongoUpdate.Set(x => x.Reconstructions, message.Reconstructions),
                mongoUpdate.Set(x => x.PositionDateTime, message.PositionDateTime),
            };

            // An odometer of null or 0 counts as not reported and takes the stored value. For
            // example, incoming 0 with stored 48210 gives 48210. With no stored record it becomes
            // null.
            if (message.Telemetry.Odometer == null || message.Telemetry.Odometer == 0)
                message.Telemetry.Odometer = pDevice?.Telemetry.Odometer;

            // Chooses HourmeterUpdateDateTime. When both hourmeter sources are null, the stored
            // time is kept. Otherwise, with a stored value of 100, an incoming 105 stamps the
            // message's PositionDateTime, an incoming 100 keeps the stored time, and an incoming
            // 90 leaves the message's own value. Lifted comparisons are false when either side is
            // null, except ==, which is true when both sides are null. message.Telemetry and
            // message.Gps must be non-null here.
            if (message.Telemetry.EngineHourmeter == null && message.Gps.Hourmeter == null)
            {
                message.Telemetry.HourmeterUpdateDateTime = pDevice?.Telemetry.HourmeterUpdateDateTime;
            }
            else if (message.Telemetry.EngineHourmeter > pDevice?.Telemetry.EngineHourmeter)
            {
                message.Telemetry.HourmeterUpdateDateTime = message.PositionDateTime;
            }
            else if (message.Telemetry.EngineHourmeter == pDevice?.Telemetry.EngineHourmeter)
            {
                message.Telemetry.HourmeterUpdateDateTime = pDevice?.Telemetry.HourmeterUpdateDateTime;
            }

            // A message without an engine hourmeter takes the stored hourmeter and its time,
            // overriding whatever the chain above chose. For example, a message that has only
            // Gps.Hourmeter still ends up with the stored EngineHourmeter.
            if (message.Telemetry.EngineHourmeter == null)
            {
                message.Telemetry.EngineHourmeter = pDevice?.Telemetry.EngineHourmeter;
                message.Telemetry.HourmeterUpdateDateTime = pDevice?.Telemetry.HourmeterUpdateDateTime;
            }

            // A notation that is null or has an empty Name is replaced by the stored one, so this
            // step never clears the stored notation. A named notation in the message is kept as
            // is.
            if (message.Telemetry.Notation == null || string.IsNullOrEmpty(message.Telemetry.Notation?.Name))
                message.Telemetry.Notation = pDevice?.Telemetry.Notation;

            // Area is considered only when processControl is set. It is skipped when both sides
            // carry an Area with the same Id, which keeps the stored object. Otherwise the
            // message's Area replaces the stored one, even when the message's Area is null.
            if (processControl)
            {
                if (message?.Area == null || pDevice?.Area == null || message.Area?.Id != pDevice.Area?.Id)
                {
                    update.Add(mongoUpdate.Set(x => x.Area, message.Area));
                }
            }

            // Ignition and Moving must both be true, and a null flag counts as false.
            var driverOn = message.Flag.Ignition.GetValueOrDefault() && message.Flag.Moving.GetValueOrDefault();
            var driverMessageNot = message.Driver != null;

            // With driverNameOnIgnitionOff, Driver is written only while ignition is on and the
            // vehicle is moving, even if the message's Driver is null. Without that flag, Driver
            // is written when the message has one, or when the vehicle is not both ignition-on and
            // moving; in that second case a null is written and the stored driver is cleared. A
            // moving vehicle whose message has no driver keeps the stored one.
            if (driverNameOnIgnitionOff && driverOn)
            {
                update.Add(mongoUpdate.Set(x => x.Driver, message.Driver));
            }
            else if (!driverNameOnIgnitionOff)
            {
                if (driverMessageNot || !driverOn)
                    update.Add(mongoUpdate.Set(x => x.Driver, message.Driver));
            }

            // Each sensor is stamped with the message's position time, which changes the caller's
            // objects. A null or empty list writes nothing, so the stored sensors remain.
            if (message.Sensors?.Count > 0)
            {
                foreach (var s in message.Sensors)
                {
                    s.UpdateDateTime = message.PositionDateTime;
                }
                update.Add(mongoUpdate.Set(x => x.Sensors, message.Sensors));
            }

            // EventIgnitonTime changes only on ignition-on or ignition-off transmissions. Any
            // other reason leaves it as stored.
            if (message.TransmissionReason == TransmissionReason.IGNITION_ON || message.TransmissionReason == TransmissionReason.IGNITION_OFF)
            {
                update.Add(mongoUpdate.Set(x => x.EventIgnitonTime, message.PositionDateTime));
            }

            // The write happens when there is no record, or when the message is not older than the
            // stored one; equal times are written. Upsert creates the record for a device's first
            // message. The comparison uses the record read at the start of the method, not the
            // record as it is at write time.
            if (pDevice == null || message.PositionDateTime >= pDevice.PositionDateTime)
            {
                MongoUpdateOne(
                    mongoFilter.
                    Eq(x => x.DeviceId, message.DeviceId),
                    mongoUpdate.
                    Combine(update),
                    new UpdateOptions { IsUpsert = true });
            }
        }

        /// <summary>
        /// Método que atualiza a última mensagem do equipamento preservando os valores já persistidos
        /// quando a mensagem recebida não os informa
        /// </summary>
        /// <param name="message">Objeto da mensagem do aparelho</param>
        /// <param name="deviceShortId">Objeto Dígitos do equipamento</param>
        /// <param name="processControl">Determina se processa as informações de controle</param>
        public void Update(DeviceMessageNew message, uint deviceShortId, bool processControl = false)
        {
            // Runs the same fill-in steps as Save, with two differences: the hourmeter chain has
            // no case for both hourmeter sources being null, and a missing heading is filled as
            // well. Here the fill-ins happen before the update list is built.
            var pDevice = Get(message.DeviceId.ToString());

            if (message.Telemetry.Odometer == null || message.Telemetry.Odometer == 0)
                message.Telemetry.Odometer = pDevice?.Telemetry.Odometer;

            // With a stored value of 100, an incoming 105 takes PositionDateTime, an incoming 100
            // takes the stored time, and an incoming 90 keeps the message's own value. A null on
            // either side makes > false.
            if (message.Telemetry.EngineHourmeter > pDevice?.Telemetry.EngineHourmeter)
            {
                message.Telemetry.HourmeterUpdateDateTime = message.PositionDateTime;
            }
            else if (message.Telemetry.EngineHourmeter == pDevice?.Telemetry.EngineHourmeter)
            {
                message.Telemetry.HourmeterUpdateDateTime = pDevice?.Telemetry.HourmeterUpdateDateTime;
            }

            // A null hourmeter takes the stored hourmeter and its time. This also settles the case
            // where both sides were null and == matched above.
            if (message.Telemetry.EngineHourmeter == null)
            {
                message.Telemetry.EngineHourmeter = pDevice?.Telemetry.EngineHourmeter;
                message.Telemetry.HourmeterUpdateDateTime = pDevice?.Telemetry.HourmeterUpdateDateTime;
            }

            if (message.Telemetry.Notation == null || string.IsNullOrEmpty(message.Telemetry.Notation?.Name))
                message.Telemetry.Notation = pDevice?.Telemetry.Notation;

            // A heading of null or 0 counts as not reported and takes the stored heading; for
            // example, 0 with a stored 270 becomes 270. pDevice?.Gps? avoids a throw when there is
            // no record or no stored Gps, and a message without Gps skips this step.
            if (message.Gps != null && (message.Gps.Heading == null || message.Gps.Heading == 0))
                message.Gps.Heading = pDevice?.Gps?.Heading;

            // Built after the fill-ins, so the Telemetry and Gps objects placed in the Sets
            // already hold the filled-in values.
            var update = new List<UpdateDefinition<DeviceMessageNewSingle>>
            {
                mongoUpdate.Set(x => x.DeviceMessageId, message.Id),
                mongoUpdate.Set(x => x.DeviceId, message.DeviceId),
                mongoUpdate.Set(x => x.DeviceShortId, deviceShortId),
                mongoUpdate.Set(x => x.SequenceNumber, message.SequenceNumber),
                mongoUpdate.Set(x => x.TransmissionReason, message.TransmissionReason),
                mongoUpdate.Set(x => x.Event, message.Event),
                mongoUpdate.Set(x => x.Info, message.Info),
                mongoUpdate.Set(x => x.Flag, message.Flag),
                mongoUpdate.Set(x => x.Gps, message.Gps),
                mongoUpdate.Set(x => x.Telemetry, message.Telemetry),
                mongoUpdate.Set(x => x.EventDetail, message.EventDetail),
                mongoUpdate.Set(x => x.Network, message.Network),
                mongoUpdate.Set(x => x.Passenger, message.Passenger),
                mongoUpdate.Set(x => x.Location, message.Location),
                mongoUpdate.Set(x => x.Reconstructions, message.Reconstructions),
                mongoUpdate.Set(x => x.PositionDateTime, message.PositionDateTime),
            };

            if (processControl)
            {
                // Same Area rule as Save: Area is considered only with processControl, and it is
                // skipped when both Ids match.
                if (message?.Area == null || pDevice?.Area == null || message.Area?.Id != pDevice.Area?.Id)
                {
                    update.Add(mongoUpdate.Set(x => x.Area, message.Area));
                }
            }

            // Unlike Save, this method never clears Driver. A message without a driver leaves the
            // stored one.
            if (message.Driver != null)
            {
                update.Add(mongoUpdate.Set(x => x.Driver, message.Driver));
            }

            // Sensors are stamped and written only when present, as in Save. Unlike Save, Update
            // does not set EventIgnitonTime.
            if (message.Sensors?.Count > 0)
            {
                foreach (var s in message.Sensors)
                {
                    s.UpdateDateTime = message.PositionDateTime;
                }
                update.Add(mongoUpdate.Set(x => x.Sensors, message.Sensors));
            }

            // Same time check as Save: equal times are written, and an older message drops the
            // whole update.
            if (pDevice == null || message.PositionDateTime >= pDevice.PositionDateTime)
            {
                MongoUpdateOne(
                    mongoFilter.
                    Eq(x => x.DeviceId, message.DeviceId),
                    mongoUpdate.
                    Combine(update),
                    new UpdateOptions { IsUpsert = true });
            }
        }

        /// <summary>
        /// Atualiza o snapshot mais recente da partição quando a mensagem recebida é mais nova
        /// que os campos já persistidos, evitando sobrescrever o último telemetry com pacote atrasado.
        /// </summary>
        public void PersistLatestTelemetrySnapshot(DeviceMessageNew message)
        {
            // All checks run before any serialization or database call, so a rejected message
            // changes nothing.
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            // The filter and the upsert both key on DeviceId, so a message without a device id is
            // rejected.
            if (message.DeviceId == ObjectId.Empty)
                throw new ArgumentException("DeviceId must be informed.", nameof(message));

            // A message missing either part is rejected with ArgumentException. The code below
            // reads message.Telemetry.Notation without a null check.
            if (message.Telemetry == null || message.Gps == null)
                throw new ArgumentException("Telemetry and Gps must be informed.", nameof(message));

            // Sensors are stamped with the position time before serialization, so the stamped
            // times end up in the BSON. A null list is treated as empty.
            foreach (var sensor in message.Sensors ?? Enumerable.Empty<DeviceMessageNew.SensorData>())
            {
                sensor.UpdateDateTime = message.PositionDateTime;
            }

            // The Build helpers look up elements by C# property name, and the message's own Id as
            // _id. This relies on the serialized element names matching those names; a name that
            // does not match reads as null through GetValue.
            var serializedMessage = message.ToBsonDocument();
            // Built once and used by the snapshot stage. It decides on the server whether the
            // message counts as newer than the stored record.
            var shouldUpdateSnapshot = BuildSnapshotUpdateCondition(serializedMessage);
            // Stage order matters. The reference stage compares against the document the snapshot
            // stage left, so when the snapshot was applied it sees the new PositionDateTime and
            // SequenceNumber.
            var pipeline = new List<BsonDocument>
            {
                BuildSnapshotStage(serializedMessage, shouldUpdateSnapshot),
                BuildDeviceMessageReferenceStage(serializedMessage),
            };

            // The message's notation is written only by its own stage, because the snapshot stage
            // keeps the stored notation. That stage is added only when the notation has a
            // RegistrationTime and a non-blank Name. It runs whatever the snapshot condition
            // decided, so a late message can still update the notation.
            if (message.Telemetry.Notation is { RegistrationTime: not null } notation && !string.IsNullOrWhiteSpace(notation.Name))
            {
                pipeline.Add(BuildNotationStage(notation));
            }

            // The raw BsonDocument stages are passed as they are, so their field names are not
            // checked against the class.
            var pipelineDefinition = PipelineDefinition<DeviceMessageNewSingle, DeviceMessageNewSingle>.Create(pipeline.ToArray());

            // One pipeline update with upsert. On upsert, MongoDB runs the pipeline over a
            // document that holds only the filter's DeviceId, so PositionDateTime is missing and
            // the snapshot is applied. All newer-than checks happen inside this single update
            // rather than against an earlier read.
            MongoUpdateOne(
                mongoFilter.Eq(x => x.DeviceId, message.DeviceId),
                mongoUpdate.Pipeline(pipelineDefinition),
                new UpdateOptions { IsUpsert = true }
            );
        }

        /// <summary>
        /// Replaces the document with itself merged with the snapshot fields when the condition
        /// holds, and with itself unchanged otherwise. $mergeObjects works on top-level fields, and
        /// later values win. Fields the snapshot does not list, such as LiveLeadTime, MapRouteName,
        /// EventIgnitonTime or InFirmwareUpdate, keep their stored values. Any listed field, even
        /// one holding null, replaces the stored value.
        /// </summary>
        private static BsonDocument BuildSnapshotStage(
            BsonDocument serializedMessage,
            BsonDocument shouldUpdateSnapshot)
        {
            var snapshotFields = BuildSnapshotFields(serializedMessage);

            return new BsonDocument
            {
                {
                    "$replaceWith",
                    new BsonDocument
                    {
                        {
                            "$cond",
                            new BsonArray
                            {
                                shouldUpdateSnapshot,
                                new BsonDocument
                                {
                                    {
                                        "$mergeObjects",
                                        new BsonArray
                                        {
                                            "$$ROOT",
                                            snapshotFields,
                                        }
                                    },
                                },
                                "$$ROOT",
                            }
                        },
                    }
                },
            };
        }

        /// <summary>
        /// Collects the fields the snapshot writes. DeviceId comes straight from the message. Gps
        /// and Telemetry go through helpers that keep stored values for readings the message does
        /// not report. The fields in the loop are copied from the message as literals.
        /// </summary>
        private static BsonDocument BuildSnapshotFields(BsonDocument serializedMessage)
        {
            var snapshotFields = new BsonDocument
            {
                { "DeviceId", Literal(GetValue(serializedMessage, nameof(DeviceMessageNewSingle.DeviceId))) },
                { "Gps", BuildGpsValue(serializedMessage) },
                { "Telemetry", BuildTelemetryValue(serializedMessage) },
            };

            // Unlike Save, Area is always written here, and DeviceShortId comes from the message's
            // own serialized fields rather than from a parameter. DeviceMessageId is not listed
            // because the next stage sets it.
            foreach (var field in new[]
            {
                nameof(DeviceMessageNewSingle.DeviceShortId),
                nameof(DeviceMessageNewSingle.SequenceNumber),
                nameof(DeviceMessageNewSingle.TransmissionReason),
                nameof(DeviceMessageNewSingle.Event),
                nameof(DeviceMessageNewSingle.Info),
                nameof(DeviceMessageNewSingle.Flag),
                nameof(DeviceMessageNewSingle.EventDetail),
                nameof(DeviceMessageNewSingle.Network),
                nameof(DeviceMessageNewSingle.Passenger),
                nameof(DeviceMessageNewSingle.Location),
                nameof(DeviceMessageNewSingle.Reconstructions),
                nameof(DeviceMessageNewSingle.PositionDateTime),
                nameof(DeviceMessageNewSingle.Area),
            })
            {
                // GetValue combined with Literal means a missing or null source field writes null.
                // For example, a message without Location clears the stored Location.
                snapshotFields.Add(field, Literal(GetValue(serializedMessage, field)));
            }

            // Driver is written only when the message carries one, so, as in Update, an absent
            // driver never clears the stored driver.
            if (serializedMessage.TryGetValue(nameof(DeviceMessageNewSingle.Driver), out var driver) && !driver.IsBsonNull)
            {
                snapshotFields.Add(nameof(DeviceMessageNewSingle.Driver), Literal(driver));
            }

            // Sensors are written only as a non-empty array. A null or empty list keeps the stored
            // sensors.
            if (serializedMessage.TryGetValue(nameof(DeviceMessageNewSingle.Sensors), out var sensors) && sensors.IsBsonArray && sensors.AsBsonArray.Count > 0)
            {
                snapshotFields.Add(nameof(DeviceMessageNewSingle.Sensors), Literal(sensors));
            }

            return snapshotFields;
        }

        /// <summary>
        /// Sets DeviceMessageId to the message's _id when the document, after the snapshot stage,
        /// holds the message's PositionDateTime and SequenceNumber; otherwise the stored id stays.
        /// For example, with a stored time T1 and seq 5, a message at T2 &gt; T1 with seq 6 is
        /// applied, both values match, and the id moves. A late message at T0 leaves the document
        /// at T1, so the id stays.
        /// </summary>
        private static BsonDocument BuildDeviceMessageReferenceStage(BsonDocument serializedMessage)
        {
            var positionDateTime = GetValue(serializedMessage, nameof(DeviceMessageNewSingle.PositionDateTime));
            var sequenceNumber = GetValue(serializedMessage, nameof(DeviceMessageNewSingle.SequenceNumber));
            // A resend with the same time and sequence fails the snapshot condition but still
            // matches here, so its _id becomes the DeviceMessageId.
            var isMessageSnapshot = new BsonDocument
            {
                {
                    "$and",
                    new BsonArray
                    {
                        new BsonDocument
                        {
                            {
                                "$eq",
                                new BsonArray
                                {
                                    Literal(positionDateTime),
                                    "$" + nameof(DeviceMessageNewSingle.PositionDateTime),
                                }
                            },
                        },
                        new BsonDocument
                        {
                            {
                                "$eq",
                                new BsonArray
                                {
                                    Literal(sequenceNumber),
                                    "$" + nameof(DeviceMessageNewSingle.SequenceNumber),
                                }
                            },
                        },
                    }
                },
            };

            // This stage touches only DeviceMessageId.
            return new BsonDocument
            {
                {
                    "$set",
                    new BsonDocument
                    {
                        {
                            nameof(DeviceMessageNewSingle.DeviceMessageId),
                            new BsonDocument
                            {
                                {
                                    "$cond",
                                    new BsonArray
                                    {
                                        isMessageSnapshot,
                                        Literal(GetValue(serializedMessage, "_id")),
                                        "$" + nameof(DeviceMessageNewSingle.DeviceMessageId),
                                    }
                                },
                            }
                        },
                    }
                },
            };
        }

        /// <summary>
        /// Returns the message's Gps with Heading replaced by the stored $Gps.Heading when the
        /// message's heading is null or 0, which is the same rule Update applies in C#. For
        /// example, heading 0 with a stored 270 writes 270, while heading 90 writes 90. A Gps that
        /// did not serialize to a document is passed through as a literal.
        /// </summary>
        private static BsonValue BuildGpsValue(BsonDocument serializedMessage)
        {
            var gps = GetValue(serializedMessage, nameof(DeviceMessageNewSingle.Gps));

            if (!gps.IsBsonDocument)
                return Literal(gps);

            // A Gps document without a Heading element reads as null and so takes the stored
            // heading.
            var heading = GetValue(gps.AsBsonDocument, nameof(DeviceMessageNew.GpsData.Heading));
            var shouldPreserveCurrentHeading = new BsonDocument
            {
                {
                    "$or",
                    new BsonArray
                    {
                        new BsonDocument
                        {
                            {
                                "$eq",
                                new BsonArray
                                {
                                    Literal(heading),
                                    BsonNull.Value,
                                }
                            },
                        },
                        new BsonDocument
                        {
                            {
                                "$eq",
                                new BsonArray
                                {
                                    Literal(heading),
                                    0,
                                }
                            },
                        },
                    }
                },
            };

            return new BsonDocument
            {
                {
                    "$mergeObjects",
                    new BsonArray
                    {
                        Literal(gps),
                        new BsonDocument
                        {
                            {
                                nameof(DeviceMessageNew.GpsData.Heading),
                                new BsonDocument
                                {
                                    {
                                        "$cond",
                                        new BsonArray
                                        {
                                            shouldPreserveCurrentHeading,
                                            "$" + nameof(DeviceMessageNewSingle.Gps) + "." + nameof(DeviceMessageNew.GpsData.Heading),
                                            Literal(heading),
                                        }
                                    },
                                }
                            },
                        },
                    }
                },
            };
        }

        /// <summary>
        /// Returns the message's Telemetry with four fields overridden. The snapshot stage replaces
        /// the stored Telemetry as a whole, so every other Telemetry subfield takes the message's
        /// value.
        /// </summary>
        private static BsonValue BuildTelemetryValue(BsonDocument serializedMessage)
        {
            var telemetry = GetValue(serializedMessage, nameof(DeviceMessageNewSingle.Telemetry));

            if (!telemetry.IsBsonDocument)
                return Literal(telemetry);

            var telemetryDocument = telemetry.AsBsonDocument;
            var odometer = GetValue(telemetryDocument, nameof(DeviceMessageNew.TelemetryData.Odometer));
            var engineHourmeter = GetValue(telemetryDocument, nameof(DeviceMessageNew.TelemetryData.EngineHourmeter));
            var hourmeterUpdateDateTime = GetValue(telemetryDocument, nameof(DeviceMessageNew.TelemetryData.HourmeterUpdateDateTime));
            // An odometer of null or 0 keeps the stored $Telemetry.Odometer, matching the C# rule
            // in Save. For example, an incoming 0 with a stored 48210 writes 48210.
            var shouldPreserveCurrentOdometer = new BsonDocument
            {
                {
                    "$or",
                    new BsonArray
                    {
                        new BsonDocument
                        {
                            {
                                "$eq",
                                new BsonArray
                                {
                                    Literal(odometer),
                                    BsonNull.Value,
                                }
                            },
                        },
                        new BsonDocument
                        {
                            {
                                "$eq",
                                new BsonArray
                                {
                                    Literal(odometer),
                                    0,
                                }
                            },
                        },
                    }
                },
            };

            // A null EngineHourmeter keeps the stored one. Notation is always taken from the
            // stored record, or is null when the record has none; the message's notation reaches
            // the record only through BuildNotationStage.
            var telemetryOverrides = new BsonDocument
            {
                {
                    nameof(DeviceMessageNew.TelemetryData.Odometer),
                    new BsonDocument
                    {
                        {
                            "$cond",
                            new BsonArray
                            {
                                shouldPreserveCurrentOdometer,
                                "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNew.TelemetryData.Odometer),
                                Literal(odometer),
                            }
                        },
                    }
                },
                {
                    nameof(DeviceMessageNew.TelemetryData.EngineHourmeter),
                    new BsonDocument
                    {
                        {
                            "$cond",
                            new BsonArray
                            {
                                new BsonDocument
                                {
                                    {
                                        "$eq",
                                        new BsonArray
                                        {
                                            Literal(engineHourmeter),
                                            BsonNull.Value,
                                        }
                                    },
                                },
                                "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNew.TelemetryData.EngineHourmeter),
                                Literal(engineHourmeter),
                            }
                        },
                    }
                },
                {
                    nameof(DeviceMessageNew.TelemetryData.HourmeterUpdateDateTime),
                    BuildHourmeterUpdateDateTimeValue(
                        engineHourmeter,
                        hourmeterUpdateDateTime,
                        GetValue(serializedMessage, nameof(DeviceMessageNewSingle.PositionDateTime)))
                },
                {
                    nameof(DeviceMessageNew.TelemetryData.Notation),
                    new BsonDocument
                    {
                        {
                            "$ifNull",
                            new BsonArray
                            {
                                "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNew.TelemetryData.Notation),
                                BsonNull.Value,
                            }
                        },
                    }
                },
            };

            // Later operands win in $mergeObjects, so these overrides take precedence over the
            // message's own values.
            return new BsonDocument
            {
                {
                    "$mergeObjects",
                    new BsonArray
                    {
                        Literal(telemetry),
                        telemetryOverrides,
                    }
                },
            };
        }

        /// <summary>
        /// Server-side form of the C# hourmeter chain, checked in order. An incoming null keeps the
        /// stored time. A stored non-null hourmeter that the incoming one exceeds gives the
        /// message's PositionDateTime. Equal values keep the stored time. Anything else, such as a
        /// smaller reading or no stored hourmeter, uses the message's own HourmeterUpdateDateTime.
        /// For example, with a stored 100, an incoming 105 gives PositionDateTime, 100 gives the
        /// stored time, and 90 gives the message's value.
        /// </summary>
        private static BsonValue BuildHourmeterUpdateDateTimeValue(BsonValue engineHourmeter, BsonValue hourmeterUpdateDateTime, BsonValue positionDateTime)
        {
            // These field paths resolve against the stored document when the stage runs.
            var currentHourmeterField = "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNew.TelemetryData.EngineHourmeter);
            var currentHourmeterUpdatedAtField = "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNew.TelemetryData.HourmeterUpdateDateTime);

            // The $ne guard on the stored value is needed because null sorts below numbers in BSON
            // order, so without it any reading would count as greater than a null stored
            // hourmeter. With the guard, that case falls to the default, just as the lifted C#
            // comparison does.
            return new BsonDocument
            {
                {
                    "$switch",
                    new BsonDocument
                    {
                        {
                            "branches",
                            new BsonArray
                            {
                                new BsonDocument
                                {
                                    {
                                        "case",
                                        new BsonDocument
                                        {
                                            {
                                                "$eq",
                                                new BsonArray
                                                {
                                                    Literal(engineHourmeter),
                                                    BsonNull.Value,
                                                }
                                            },
                                        }
                                    },
                                    { "then", currentHourmeterUpdatedAtField },
                                },
                                new BsonDocument
                                {
                                    {
                                        "case",
                                        new BsonDocument
                                        {
                                            {
                                                "$and",
                                                new BsonArray
                                                {
                                                    new BsonDocument
                                                    {
                                                        {
                                                            "$ne",
                                                            new BsonArray
                                                            {
                                                                currentHourmeterField,
                                                                BsonNull.Value,
                                                            }
                                                        },
                                                    },
                                                    new BsonDocument
                                                    {
                                                        {
                                                            "$gt",
                                                            new BsonArray
                                                            {
                                                                Literal(engineHourmeter),
                                                                currentHourmeterField,
                                                            }
                                                        },
                                                    },
                                                }
                                            },
                                        }
                                    },
                                    { "then", Literal(positionDateTime) },
                                },
                                new BsonDocument
                                {
                                    {
                                        "case",
                                        new BsonDocument
                                        {
                                            {
                                                "$eq",
                                                new BsonArray
                                                {
                                                    Literal(engineHourmeter),
                                                    currentHourmeterField,
                                                }
                                            },
                                        }
                                    },
                                    { "then", currentHourmeterUpdatedAtField },
                                },
                            }
                        },
                        { "default", Literal(hourmeterUpdateDateTime) },
                    }
                },
            };
        }

        /// <summary>
        /// Sets Telemetry.Notation to the message's notation when the stored one has no
        /// RegistrationTime (missing or null) or an older one; otherwise the stored notation stays.
        /// For example, with a stored registration time R, an incoming notation later than R
        /// replaces it, while one at or before R does not. This stage runs after the snapshot
        /// stage, which has already put the stored notation back in place.
        /// </summary>
        private static BsonDocument BuildNotationStage(Notation notation)
        {
            // The indexer below reads the serialized RegistrationTime element by property name and
            // throws if no element has that name. The caller has already checked that
            // RegistrationTime is not null.
            var notationDocument = notation.ToBsonDocument();

            return new BsonDocument
            {
                {
                    "$set",
                    new BsonDocument
                    {
                        {
                            nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNewSingle.Telemetry.Notation),
                            new BsonDocument
                            {
                                {
                                    "$cond",
                                    new BsonArray
                                    {
                                        new BsonDocument
                                        {
                                            {
                                                "$or",
                                                new BsonArray
                                                {
                                                    new BsonDocument
                                                    {
                                                        {
                                                            "$eq",
                                                            new BsonArray
                                                            {
                                                                new BsonDocument
                                                                {
                                                                    {
                                                                        "$type",
                                                                        "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNewSingle.Telemetry.Notation) + "." + nameof(Notation.RegistrationTime)
                                                                    }
                                                                },
                                                                "missing",
                                                            }
                                                        },
                                                    },
                                                    new BsonDocument
                                                    {
                                                        {
                                                            "$eq",
                                                            new BsonArray
                                                            {
                                                                "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNewSingle.Telemetry.Notation) + "." + nameof(Notation.RegistrationTime),
                                                                BsonNull.Value,
                                                            }
                                                        },
                                                    },
                                                    new BsonDocument
                                                    {
                                                        {
                                                            "$gt",
                                                            new BsonArray
                                                            {
                                                                Literal(notationDocument[nameof(Notation.RegistrationTime)]),
                                                                "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNewSingle.Telemetry.Notation) + "." + nameof(Notation.RegistrationTime),
                                                            }
                                                        },
                                                    },
                                                }
                                            },
                                        },
                                        Literal(notationDocument),
                                        "$" + nameof(DeviceMessageNewSingle.Telemetry) + "." + nameof(DeviceMessageNewSingle.Telemetry.Notation),
                                    }
                                },
                            }
                        },
                    }
                },
            };
        }

        /// <summary>
        /// True when the record has no PositionDateTime (as on an upsert), when the message is
        /// later, or when the times are equal and the stored SequenceNumber is missing or
        /// different. For example, with a stored time T and seq 7, a message at T with seq 7 counts
        /// as a duplicate and is skipped, T with seq 8 is applied, and anything before T is
        /// skipped. Unlike the &gt;= test in Save, an equal time with the same sequence does not
        /// rewrite the record.
        /// </summary>
        private static BsonDocument BuildSnapshotUpdateCondition(BsonDocument serializedMessage)
        {
            var positionDateTime = GetValue(serializedMessage, nameof(DeviceMessageNewSingle.PositionDateTime));
            var sequenceNumber = GetValue(serializedMessage, nameof(DeviceMessageNewSingle.SequenceNumber));
            // These field paths evaluate against the stored document. $type returns the string
            // "missing" for an absent field, which is what the first check and the inner sequence
            // check compare with.
            var currentPositionDateTime = "$" + nameof(DeviceMessageNewSingle.PositionDateTime);
            var currentSequenceNumber = "$" + nameof(DeviceMessageNewSingle.SequenceNumber);

            return new BsonDocument
            {
                {
                    "$or",
                    new BsonArray
                    {
                        new BsonDocument
                        {
                            {
                                "$eq",
                                new BsonArray
                                {
                                    new BsonDocument { { "$type", currentPositionDateTime } },
                                    "missing",
                                }
                            },
                        },
                        new BsonDocument
                        {
                            {
                                "$gt",
                                new BsonArray
                                {
                                    Literal(positionDateTime),
                                    currentPositionDateTime,
                                }
                            },
                        },
                        new BsonDocument
                        {
                            {
                                "$and",
                                new BsonArray
                                {
                                    new BsonDocument
                                    {
                                        {
                                            "$eq",
                                            new BsonArray
                                            {
                                                Literal(positionDateTime),
                                                currentPositionDateTime,
                                            }
                                        },
                                    },
                                    new BsonDocument
                                    {
                                        {
                                            "$or",
                                            new BsonArray
                                            {
                                                new BsonDocument
                                                {
                                                    {
                                                        "$eq",
                                                        new BsonArray
                                                        {
                                                            new BsonDocument { { "$type", currentSequenceNumber } },
                                                            "missing",
                                                        }
                                                    },
                                                },
                                                new BsonDocument
                                                {
                                                    {
                                                        "$ne",
                                                        new BsonArray
                                                        {
                                                            Literal(sequenceNumber),
                                                            currentSequenceNumber,
                                                        }
                                                    },
                                                },
                                            }
                                        },
                                    },
                                }
                            },
                        },
                    }
                },
            };
        }

        /// <summary>
        /// An absent element comes back as BsonNull, so every helper above treats a missing field
        /// and an explicit null alike.
        /// </summary>
        private static BsonValue GetValue(BsonDocument document, string field)
        {
            return document.TryGetValue(field, out var value)
                ? value
                : BsonNull.Value;
        }

        /// <summary>
        /// Wraps a value in $literal so the server takes it as data rather than as an expression;
        /// for example, a string starting with $ is not read as a field path. DeepClone gives each
        /// use its own copy, so a value placed in several stages does not share one instance.
        /// </summary>
        private static BsonDocument Literal(BsonValue value)
        {
            return new BsonDocument
            {
                { "$literal", value.DeepClone() },
            };
        }

        /// <summary>
        /// DEPRECATED -> Método que atualiza notation no último registro
        /// </summary>
        /// <param name="deviceId">ObjectId do equipamento</param>
        /// <param name="notation">Notation</param>
        public void UpdateNotation(string deviceId, Notation notation)
        {
            // Writes the notation without the RegistrationTime comparison that BuildNotationStage
            // makes. And and Combine each wrap a single item, so this is one filter and one Set.
            MongoUpdate(
                mongoFilter.And
                (
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId))
                ),
                mongoUpdate.Combine
                (
                    mongoUpdate.Set(x => x.Telemetry.Notation, notation)
                )
            );
        }

        /// <summary>
        /// Método que processa o merge do ultimo envio do aparelho com a ultima mensagem já persistida 
        /// </summary>
        /// <param name="message">Objeto da mensagem do aparelho</param>
        /// <param name="deviceShortId">Objeto Digito do equipamento (DeviceShortId)</param>
        public void Merge(DeviceMessageNew message, uint deviceShortId)
        {
            // GetOrAdd never returns null, so the stored values below are read without null
            // checks. For a new device they come from the empty record GetOrAdd has just created.
            var pDevice = GetOrAdd(message.DeviceId.ToString());

            // Same odometer rule as Save and Update: null or 0 takes the stored value.
            if (message.Telemetry.Odometer == null || message.Telemetry.Odometer == 0)
                message.Telemetry.Odometer = pDevice.Telemetry.Odometer;

            // The null case is tested first here, so a message without an hourmeter always takes
            // the stored hourmeter and its time. With a stored 100, an incoming 105 takes
            // PositionDateTime, 100 takes the stored time, and 90 keeps the message's own value. A
            // null stored hourmeter makes both comparisons false.
            if (message.Telemetry.EngineHourmeter == null)
            {
                message.Telemetry.EngineHourmeter = pDevice.Telemetry.EngineHourmeter;
                message.Telemetry.HourmeterUpdateDateTime = pDevice.Telemetry.HourmeterUpdateDateTime;
            }
            else if (message.Telemetry.EngineHourmeter > pDevice.Telemetry.EngineHourmeter)
            {
                message.Telemetry.HourmeterUpdateDateTime = message.PositionDateTime;
            }
            else if (message.Telemetry.EngineHourmeter == pDevice.Telemetry.EngineHourmeter)
            {
                message.Telemetry.HourmeterUpdateDateTime = pDevice.Telemetry.HourmeterUpdateDateTime;
            }

            // Same notation fallback as Save: a null notation or an empty Name takes the stored
            // notation.
            if (message.Telemetry.Notation == null || string.IsNullOrEmpty(message.Telemetry.Notation?.Name))
                message.Telemetry.Notation = pDevice?.Telemetry.Notation;

            // Unlike Save, PositionDateTime is not in this base list. It is added below only when
            // the message is newer, and late packets are not written at all.
            var update = new List<UpdateDefinition<DeviceMessageNewSingle>>
            {
                mongoUpdate.Set(x => x.DeviceMessageId, message.Id),
                mongoUpdate.Set(x => x.DeviceId, message.DeviceId),
                mongoUpdate.Set(x => x.DeviceShortId, deviceShortId),
                mongoUpdate.Set(x => x.SequenceNumber, message.SequenceNumber),
                mongoUpdate.Set(x => x.TransmissionReason, message.TransmissionReason),
                mongoUpdate.Set(x => x.Event, message.Event),
                mongoUpdate.Set(x => x.Info, message.Info),
                mongoUpdate.Set(x => x.Flag, message.Flag),
                mongoUpdate.Set(x => x.Gps, message.Gps),
                mongoUpdate.Set(x => x.Telemetry, message.Telemetry),
                mongoUpdate.Set(x => x.EventDetail, message.EventDetail),
                mongoUpdate.Set(x => x.Network, message.Network),
                mongoUpdate.Set(x => x.Passenger, message.Passenger),
                mongoUpdate.Set(x => x.Location, message.Location),
                mongoUpdate.Set(x => x.Reconstructions, message.Reconstructions),
            };

            // Sensors are handled as in Save: stamped with the position time and written only when
            // present.
            if (message.Sensors?.Count > 0)
            {
                foreach (var s in message.Sensors)
                {
                    s.UpdateDateTime = message.PositionDateTime;
                }

                update.Add(mongoUpdate.Set(x => x.Sensors, message.Sensors));
            }

            // As in Save, EventIgnitonTime changes only on ignition-on or ignition-off
            // transmissions.
            if (message.TransmissionReason == TransmissionReason.IGNITION_ON || message.TransmissionReason == TransmissionReason.IGNITION_OFF)
            {
                update.Add(mongoUpdate.Set(x => x.EventIgnitonTime, message.PositionDateTime));
            }

            // A late packet does not move PositionDateTime backwards, and its other fields are
            // not written either.
            if (message.PositionDateTime > pDevice.PositionDateTime)
            {
                // Equal times are not added here, but the update below still runs for them,
                // leaving PositionDateTime as it is.
                update.Add(mongoUpdate.Set(x => x.PositionDateTime, message.PositionDateTime));
            }

            // There is no processControl flag here. Area is written whenever the Ids differ,
            // including when either side is null; for example, a stored Area A with a message that
            // has no Area sets Area to null. When both are null, nothing is written.
            if (message.Area?.Id != pDevice.Area?.Id)
            {
                update.Add(mongoUpdate.Set(x => x.Area, message.Area));
            }

            // The base list is never empty, so this runs unless the packet is older than the
            // stored position time. The two Sets below repeat ones already in the list.
            if (update.Count > 0 && message.PositionDateTime >= pDevice.PositionDateTime)
            {
                update.Add(mongoUpdate.Set(x => x.DeviceShortId, deviceShortId));
                update.Add(mongoUpdate.Set(x => x.DeviceMessageId, message.Id));

                // GetOrAdd has already created the record, so this updates an existing document
                // found by DeviceId.
                MongoUpdateOne(
                    mongoFilter.Eq(x => x.DeviceId, message.DeviceId),
                    mongoUpdate.Combine(update)
                );
            }
        }

        /// <summary>
        /// Método que processa o merge do ultimo envio do aparelho com a ultima mensagem já persistida 
        /// </summary>
        /// <param name="deviceId">ObjectId do dispositvo</param>
        /// <param name="status">Mensagem de status</param>
        /// <param name="deviceShortId">Número curto do dispositivo</param>
        public void Merge(string deviceId, BelbeVikStatus status, uint deviceShortId)
        {
            // GetOrAdd creates the record if needed. A status at or before the stored
            // PositionDateTime is dropped, so, unlike the message Merge, equal times are not
            // applied.
            if (GetOrAdd(deviceId).PositionDateTime >= status.DateTime) return;

            // Ignition needs the status ignition flag and Rpm above 0, and Moving also needs Speed
            // above 0. For example, ignition true, Rpm 800 and Speed 0 give Ignition true and
            // Moving false. Battery goes to both Info.Battery and Telemetry.BatteryVoltage, and
            // any network other than EnumNetwork.WIFI is recorded as GSM. The dotted paths write
            // into the sub-documents that GetOrAdd creates for a new record.
            var update = new List<UpdateDefinition<DeviceMessageNewSingle>>
            {
                mongoUpdate.Set(x => x.PositionDateTime, status.DateTime),
                mongoUpdate.Set(x => x.Gps.Speed, status.Speed),
                mongoUpdate.Set(x => x.Info.Battery, status.Battery),
                mongoUpdate.Set(x => x.Telemetry.BatteryVoltage, status.Battery),
                mongoUpdate.Set(x => x.Telemetry.Rpm, (int)status.Rpm),
                mongoUpdate.Set(x => x.Flag.Moving, status.Igntion && status.Rpm > 0 && status.Speed > 0),
                mongoUpdate.Set(x => x.Flag.Ignition, status.Igntion && status.Rpm > 0),
                mongoUpdate.Set(x => x.Network.Source, status.Network == EnumNetwork.WIFI ? Network.WIFI : Network.GSM),
                mongoUpdate.Set(x => x.Network.Gsm.Rssi, (int)status.Rssi),
            };

            // Each coordinate is written only when present, to both Gps and Telemetry. A status
            // without a latitude or longitude keeps the stored value for that coordinate.
            if (status.Latitude != null)
            {
                update.Add(mongoUpdate.Set(x => x.Gps.Latitude, (double)status.Latitude));
                update.Add(mongoUpdate.Set(x => x.Telemetry.Latitude, (double)status.Latitude));
            }

            if (status.Longitude != null)
            {
                update.Add(mongoUpdate.Set(x => x.Gps.Longitude, (double)status.Longitude));
                update.Add(mongoUpdate.Set(x => x.Telemetry.Longitude, (double)status.Longitude));
            }

            // DeviceShortId is written on every status that passes the time check.
            update.Add(mongoUpdate.Set(x => x.DeviceShortId, deviceShortId));

            // Updates the record found by DeviceId. DeviceMessageId, SequenceNumber and the other
            // message fields are not in the list, so they stay as stored.
            MongoUpdateOne(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(update)
            );
        }

        /// <summary>
        /// Atualiza somente os campos de Live LeadTime.
        /// </summary>
        /// <param name="devicesId">Lista de IDs de dispositivo</param>
        /// <param name="liveLeadTime">Objeto DeviceSummaryLeadTime com informações de Live LeadTime.</param>
        public void UpdateLiveLeadTime(List<string> devicesId, DeviceSummaryLeadTime liveLeadTime)
        {
            // Every device whose id is in the list is updated.
            MongoUpdate(
                mongoFilter.In(x => x.DeviceId, devicesId.Select(x => ObjectId.Parse(x))),
                mongoUpdate.
                    Set(x => x.LiveLeadTime, liveLeadTime)
            );
        }

        /// <summary>
        /// Atualiza somente os campos de rota leadtime. Serve para buscar tempo de trajeto
        /// de telemetrias salvas deste device dentro de um raio de uma rota.
        /// </summary>
        /// <param name="deviceId">ID de device que sera atualizado</param>
        /// <param name="context">Algo para saber qual fluxo atualizar a rota do device, necessario para saber quando
        /// estamos dentro de um raio de uma rota, ou estamos fora de uma rota passada anteriormente. ex: Entregue com nota,
        /// Retorno com nota para o cd.</param>
        public void UpdateLeadTimeRoute(string deviceId, string context)
        {
            // Stores context in MapRouteName exactly as given. Nothing else on the record changes.
            MongoUpdateOne(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.
                    Set(x => x.MapRouteName, context)
            );
        }

        /// <summary>
        /// Atualiza somente o campo de localizacao.
        /// </summary>
        /// <param name="id">ObjectId do registro.</param>
        /// <param name="location">Objeto LocationNew com informações de localizacao inserir no mongo.</param>
        public void UpdateLocation(string id, LocationNew location)
        {
            // Filters on the record's own Id, not on DeviceId, so id must be a record id, such as
            // the Id of an entry returned by GetAllWithoutLocation.
            MongoUpdateOne(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.
                    Set(x => x.Location, location)
            );
        }

        /// <summary>
        /// Sets InFirmwareUpdate on the device's record. The id arrives as an ObjectId, so no
        /// parsing or parse failure happens here.
        /// </summary>
        public void UpdateInFirmwareUpdate(ObjectId deviceId, bool inFirmwareUpdate)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.DeviceId, deviceId),
                mongoUpdate.Set(x => x.InFirmwareUpdate, inFirmwareUpdate)
            );
        }

        /// <summary>
        /// Atualiza Area e ClimateData do telemetry/área em um único update.
        /// </summary>
        public void UpdateAreaAndClimate(
            string deviceId,
            DeviceMessageNew.AreaData area,
            DeviceMessageNew.ClimateData climate)
        {
            // Null arguments are written as null, which clears the stored Area or Climate.
            // UpdateAreaClimateNotationIfNeeded skips null arguments instead.
            MongoUpdate(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Area, area),
                    mongoUpdate.Set(x => x.Telemetry.Climate, climate)
                )
            );
        }

        /// <summary>
        /// Atualiza Area, ClimateData e/ou Notation na DeviceMessageNewSingle.
        /// Parâmetros nulos são ignorados (campo não é atualizado no Mongo).
        /// </summary>
        public void UpdateAreaClimateNotationIfNeeded(
            string deviceId,
            DeviceMessageNew.AreaData newArea,
            DeviceMessageNew.ClimateData newClimate,
            Notation newNotation)
        {
            // Only non-null arguments add a Set. A given notation replaces the stored one without
            // any RegistrationTime comparison.
            var updates = new List<UpdateDefinition<DeviceMessageNewSingle>>();

            if (newArea != null)
            {
                updates.Add(mongoUpdate.Set(x => x.Area, newArea));
            }

            if (newClimate != null)
            {
                updates.Add(mongoUpdate.Set(x => x.Telemetry.Climate, newClimate));
            }

            if (newNotation != null)
            {
                updates.Add(mongoUpdate.Set(x => x.Telemetry.Notation, newNotation));
            }

            // When all three arguments are null, nothing is sent to the database.
            if (updates.Count == 0)
            {
                return;
            }

            MongoUpdate(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(updates)
            );
        }
    }
}
