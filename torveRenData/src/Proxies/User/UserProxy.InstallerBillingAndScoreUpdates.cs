/*
 * Writes partial changes to a single user document in MongoDB, or to several for classification,
 * and then brings the user cache in line with what was written. Each method builds an ID filter
 * from the parsed userId and an update definition, either one Set or several joined by Combine. It
 * passes both to MongoUpdate and then blocks until the UserCache call finishes. Most methods
 * reload the user through Get after the write and cache that copy. Others read the user first,
 * change a copy in memory, write the changed subdocument and cache that same copy. The long Update
 * overload also clears the device group cache.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using _torveRen.Common.Text;
using _torveRen.Common.Data.General;
using _torveRen.Data.Caching;
using System.Linq;

namespace _torveRen.Data.Proxies.User
{
    /// <summary>
    /// Proxy para manipulações em banco relacionadas a collection User
    /// Implementa Interface IUser
    /// </summary>         
    public partial class UserProxy : MongoBaseNew<Common.Domain.User>, IUser
    {

        /// <summary>
        /// Retorna o usuário atualizado
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="name">Nome</param>        
        /// <param name="email">E-mail</param>
        /// <param name="mobilePhone">Celular</param>
        /// <param name="dateOfBirth">Data de nascimento</param>
        /// <param name="paymentDay">Data do pagamento aceita inteiros entre 1 e 31, isto é, dias do mês</param>
        public Common.Domain.User Update(string companyId,
                                         string userId,
                                         string name,
                                         string tradeName,
                                         string fantasyName,
                                         string contactName,
                                         string email,
                                         string mobilePhone,
                                         DateTime? dateOfBirth,
                                         int paymentDay,
                                         EnumUserStatus? status,
                                         string document2,
                                         DateTime lastCheck,
                                         string observation,
                                         List<string> emailsCarbonCopy,
                                         bool billByBranch,
                                         bool hasBeenSentToProtest,
                                         bool doNotSendInvoiceCharging,
                                         EnumBank bank,
                                         bool isBillSentByCarnet,
                                         bool oneBillPerBranch,
                                         string cfop,
                                         bool isPayingDebt,
                                         EnumBillPaymentType paymentMethod,
                                         int maxTimeToPay,
                                         int numberWorkingDaysBeforeBillDueDate,
                                         bool hasBeenSentToRegistry,
                                         bool enableProtestInformation,
                                         EnumBusinessType businessType,
                                         bool isRegistryInOffice,
                                         bool taxSameCity,
                                         EnumUserTax taxType,
                                         bool onTest,
                                         int? potencialFleetTotal,
                                         string updateUserId,
                                         string updateUserName,
                                         string? countryId = null,
                                         string? uf = null,
                                         string? cityCode = null)
        {
            // Runs before any read or write, so the name check happens before the document is
            // touched.
            Asserter.Check(name, 1, 100);

            // The stored user is needed because Status, ActivationTime and BlockingTime depend on
            // it. A null status keeps the stored Status and BlockingTime. ACTIVE stamps
            // ActivationTime with the current UTC time only when none was recorded. BLOCKED keeps
            // an existing BlockingTime or stamps now. Any other status clears BlockingTime to
            // null. Example: a user with BlockingTime set and status ACTIVE ends with BlockingTime
            // null, and ActivationTime is kept if already set.
            var userObject = Get(userId);

            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            var updateParent = mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.CompanyId, ObjectId.Parse(companyId)),
                    mongoUpdate.Set(x => x.CountryId, countryId == null ? ObjectId.Empty : ObjectId.Parse(countryId)),
                    mongoUpdate.Set(x => x.Name, name),
                    mongoUpdate.Set(x => x.Email, email.ToLower().Trim()),
                    mongoUpdate.Set(x => x.DateOfBirth, dateOfBirth == null ? null : DateTimeUtil.ToUtc(((DateTime)dateOfBirth).Date)),
                    mongoUpdate.Set(x => x.PaymentDay, paymentDay),
                    mongoUpdate.Set(x => x.Document2, Text.OnlyNumbersAnLetters(document2, "").ToLower()),
                    mongoUpdate.Set(x => x.Status, status == null ? userObject.Status : ((EnumUserStatus)status).ToInt()),
                    mongoUpdate.Set(x => x.ActivationTime, status == EnumUserStatus.ACTIVE && userObject.ActivationTime == null ? DateTimeUtil.UtcNow : userObject.ActivationTime),
                    mongoUpdate.Set(x => x.BlockingTime, status == EnumUserStatus.BLOCKED ? (userObject.BlockingTime ?? DateTimeUtil.UtcNow) : (status == null ? userObject.BlockingTime : null)),
                    mongoUpdate.Set(x => x.TradeName, tradeName),
                    mongoUpdate.Set(x => x.FantasyName, fantasyName),
                    mongoUpdate.Set(x => x.ContactName, contactName),
                    mongoUpdate.Set(x => x.Observation, observation),
                    mongoUpdate.Set(x => x.EmailsCarbonCopy, emailsCarbonCopy),
                    mongoUpdate.Set(x => x.BillByBranch, billByBranch),
                    mongoUpdate.Set(x => x.HasBeenSentToProtest, hasBeenSentToProtest),
                    mongoUpdate.Set(x => x.IsBillSentByCarnet, isBillSentByCarnet),
                    mongoUpdate.Set(x => x.DoNotSendInvoiceCharging, doNotSendInvoiceCharging),
                    mongoUpdate.Set(x => x.BankBill, bank.ToInt()),
                    mongoUpdate.Set(x => x.Cfop, cfop),
                    mongoUpdate.Set(x => x.OneBillPerBranch, oneBillPerBranch),
                    mongoUpdate.Set(x => x.IsPayingDebt, isPayingDebt),
                    mongoUpdate.Set(x => x.PaymentType, paymentMethod.ToInt()),
                    mongoUpdate.Set(x => x.MaxDaysToPayBill, maxTimeToPay),
                    mongoUpdate.Set(x => x.NumberWorkingDaysBeforeBillDueDate, numberWorkingDaysBeforeBillDueDate),
                    mongoUpdate.Set(x => x.HasBeenSentToRegistry, hasBeenSentToRegistry),
                    mongoUpdate.Set(x => x.DoNotIncludeProtestInformation, !enableProtestInformation),
                    mongoUpdate.Set(x => x.BusinessType, businessType),
                    mongoUpdate.Set(x => x.IsRegistryInOffice, isRegistryInOffice),
                    mongoUpdate.Set(x => x.OnTest, onTest),
                    mongoUpdate.Set(x => x.RefreshLogin, true),
                    mongoUpdate.Set(x => x.PotencialFleetTotal, potencialFleetTotal),
                    mongoUpdate.Set(x => x.TaxSetting.SameCity, taxSameCity),
                    mongoUpdate.Set(x => x.TaxSetting.Tax, taxType),
                    mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                    mongoUpdate.Set(x => x.Telephone, mobilePhone),
                    mongoUpdate.Set(x => x.Uf, uf),
                    mongoUpdate.Set(x => x.CityCode, cityCode),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                );

            // The write must come before the reload below, or the returned user and the cache
            // would show the old values.
            MongoUpdate(filterParent, updateParent);

            // The user is read again instead of patching the earlier copy, so the result and the
            // cache match the stored document for all of the fields set above.
            userObject = Get(userId);

            // Task.Run(...).Wait() makes this synchronous method wait until the cache refresh
            // completes. A failure there surfaces as an AggregateException after the database
            // write has already happened.
            Task.Run(async () => await UserCache.Update(userObject)).Wait();
            // Device groups are removed from the cache on each call that reaches this line,
            // whatever fields changed.
            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();

            return userObject;
        }


        /// <summary>
        /// Atualiza um usuário
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="email">Email</param>
        /// <param name="document">Cpf / Cnpj do usuário</param>
        public void Update(string userId, string email, string document)
        {
            // The loaded copy is patched with the same normalization used in the update below.
            // That copy goes to the cache without a second read, so both expressions must stay
            // identical or the cache and the database will differ.
            var userObject = Get(userId);
            userObject.Email = email.ToLower().Trim();
            userObject.Document = Text.OnlyNumbersAnLetters(document, "").ToLower();

            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            var updateParent = mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Email, email.ToLower().Trim()),
                    mongoUpdate.Set(x => x.Document, Text.OnlyNumbersAnLetters(document, "").ToLower())
                );

            // Only Email and Document are written; every other stored field is left as it was.
            MongoUpdate(filterParent, updateParent);
            Task.Run(async () => await UserCache.Update(userObject)).Wait();
        }

        /// <summary>
        /// Atualiza as configurações de instalador
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="setting">Configurações</param>
        public void UpdateInstallerSetting(string userId, InstallerSetting setting)
        {
            // The whole InstallerSetting subdocument is replaced, so fields absent from setting
            // are not kept. UpdateInstallerRating and UpdateInstallerAddress change a single
            // nested field instead.
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            var updateParent = mongoUpdate.Set(x => x.InstallerSetting, setting);

            MongoUpdate(filterParent, updateParent);
            // The user is reloaded after the write, so the cache gets the stored state rather than
            // the argument.
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// Atualiza os dados de faturamento da empresa
        /// </summary>
        /// <param name="userId">Id do usuário</param>
        /// <param name="recipients">Destinatários</param>
        public void UpdateBilling(string userId, List<Recipient> recipients)
        {
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The Billing list is replaced as a whole; an empty list stores an empty list and null
            // stores null.
            var updateParent = mongoUpdate.Set(x => x.Billing, recipients);

            MongoUpdate(filterParent, updateParent);
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }


        /// <summary>
        /// Atualiza ordem dos gráficos do dashboard 
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="dashBoardGraphicsOrder">Ordem dos gráficos</param> 
        public void UpdateDashBoardGraphicsOrder(string userId, List<DashBoardGraphics> dashBoardGraphicsOrder)
        {
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The stored order is exactly the list given, with no merge with the previous order.
            var updateParent = mongoUpdate.Set(x => x.DashBoardGraphicsOrder, dashBoardGraphicsOrder);

            MongoUpdate(filterParent, updateParent);
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// Atualiza o status de cobrança de um usuário
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="status">Status</param>         
        public void UpdateBillStatus(string userId, EnumUserBillStatus status)
        {
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The status is stored as its integer value through ToInt, like Status in the long
            // Update overload.
            var updateParent = mongoUpdate.Set(x => x.BillStatus, status.ToInt());

            MongoUpdate(filterParent, updateParent);
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// Atualiza o rating de um instalador
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="rating">rating</param>  
        public void UpdateInstallerRating(string userId, int rating)
        {
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // A dotted path sets only Rating inside InstallerSetting and leaves its other fields
            // untouched.
            var updateParent = mongoUpdate.Set(x => x.InstallerSetting.Rating, rating);

            MongoUpdate(filterParent, updateParent);
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// Atualiza o endereço de um instalador
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="address">endereço</param>  
        public void UpdateInstallerAddress(string userId, AddressData address)
        {
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // Only the Address field inside InstallerSetting is set; rating, bank and service stay
            // as stored.
            var updateParent = mongoUpdate.Set(x => x.InstallerSetting.Address, address);

            MongoUpdate(filterParent, updateParent);
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// Atualiza os dados de serviço e banco do instalador
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="bank">Banco</param>
        /// <param name="service">Serviço</param>
        public void UpdateInstallerService(string userId, InstallerBank bank, InstallerService service)
        {
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // BankOld is cleared while Bank and Service are set, all in one update. The
            // (string)null cast gives the generic Set a field type, since a bare null cannot be
            // inferred.
            var updateParent = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.InstallerSetting.BankOld, (string)null),
                mongoUpdate.Set(x => x.InstallerSetting.Bank, bank),
                mongoUpdate.Set(x => x.InstallerSetting.Service, service)
                );

            MongoUpdate(filterParent, updateParent);
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// Atualiza os dados de tipo de usuário
        /// </summary>
        /// <param name="usersId">Ids</param>
        /// <param name="classification">Enum</param>
        public void UpdateClassification(List<string> usersId, EnumUserClassification classification)
        {
            // Each id is parsed with ObjectId.Parse, so a malformed id raises a FormatException.
            // An empty list gives an In filter that matches no document.
            var filterParent = mongoFilter.In(x => x.ID, usersId.Select(ObjectId.Parse));
            // Every matched user receives the same classification value.
            var updateParent = mongoUpdate.Set(x => x.Classification, classification);

            MongoUpdate(filterParent, updateParent);

            // Cache entries for all given ids are removed instead of refreshed, which avoids one
            // Get per user after a bulk change.
            Task.Run(async () => await UserCache.RemoveMultipleUsers(usersId)).Wait();
        }

        /// <summary>
        /// Atualiza as informações de faturamento da empresa
        /// </summary>
        /// <param name="userId">Id do usuário</param>
        /// <param name="description">Informação</param>
        public void UpdateBillingInformation(string userId, string description)
        {
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The description is stored as given, with no trimming or validation.
            var updateParent = mongoUpdate.Set(x => x.BillingInformation, description);

            MongoUpdate(filterParent, updateParent);
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// Atualiza as configurações referentes ao alerta de notificações para um usuário desktop
        /// </summary>
        /// <param name="userId">Id do Usuário</param>
        /// <param name="allowedAlerts">Alertas permitidos</param>
        public Common.Domain.User UpdateNotificationSettingAlerts(string userId, HashSet<EnumEventLogType> allowedAlerts)
        {
            // The user is read first because the whole NotificationSetting subdocument is written
            // back below. Loading it keeps the colors and event scoring while only AllowedAlerts
            // changes.
            var userObject = Get(userId);
            // When no setting exists, one is created with an empty alert set. The next line
            // replaces that set with allowedAlerts anyway.
            if (userObject.NotificationSetting == null)
                userObject.NotificationSetting = new NotificationSetting { AllowedAlerts = new HashSet<EnumEventLogType>() };
            userObject.NotificationSetting.AllowedAlerts = allowedAlerts;

            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The full NotificationSetting is written, not just AllowedAlerts, so this copy must
            // carry all of its other fields.
            var updateParent = mongoUpdate.Set(x => x.NotificationSetting, userObject.NotificationSetting);

            MongoUpdate(filterParent, updateParent);
            // The in-memory copy is cached and returned without reading the user again after the
            // write.
            Task.Run(async () => await UserCache.Update(userObject)).Wait();
            return userObject;
        }

        /// <summary>
        /// Atualiza o nível do semáforo para um usuário desktop
        /// </summary>
        /// <param name="userId">Id do Usuário</param>
        /// <param name="objectAlertColor">O alerta de cor</param>
        /// <param name="color">Cor</param>
        /// <param name="eventType">Tipo de evento</param>
        public Common.Domain.User UpdateNotificationSettingColors(string userId, AlertColor objectAlertColor, string color, int eventType)
        {
            var userObject = Get(userId);
            // Missing settings and a missing color list are created here, so the later list access
            // has a list to work on.
            userObject.NotificationSetting ??= new NotificationSetting();
            userObject.NotificationSetting.AlertsColor ??= new List<AlertColor>();
            // A non-null objectAlertColor only picks this branch; its own fields are never read.
            // It requires an entry whose EventType cast to int equals eventType to exist already,
            // and only that first match has its Color replaced. Example: eventType 3 with color
            // "#f00" changes the Color of the first entry whose EventType value is 3.
            if (objectAlertColor != null)
            {
                int index = userObject.NotificationSetting.AlertsColor.IndexOf(userObject.NotificationSetting.AlertsColor.FirstOrDefault(x => (int)x.EventType == eventType));
                userObject.NotificationSetting.AlertsColor[index].Color = color;
            }
            else
            {
                // A null objectAlertColor appends a new entry. Nothing checks for an existing
                // entry with the same event type, so repeated calls add more entries.
                objectAlertColor = new AlertColor()
                {
                    Color = color,
                    EventType = (EnumEventLogType)eventType
                };
                userObject.NotificationSetting.AlertsColor.Add(objectAlertColor);
            }
            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The complete NotificationSetting is written back, so AllowedAlerts and EventScoring
            // from the loaded user are kept.
            var updateParent = mongoUpdate.Set(x => x.NotificationSetting, userObject.NotificationSetting);

            MongoUpdate(filterParent, updateParent);
            // The cache receives the in-memory copy with the changed color list, and the same copy
            // is returned.
            Task.Run(async () => await UserCache.Update(userObject)).Wait();
            return userObject;
        }

        /// <summary>
        /// Atualiza o peso da pontuação de eventos
        /// </summary>
        public void UpdateScoreWeight(string userId,
                                      double minimumDistance,
                                      double? trafficFine,
                                      double? speed,
                                      double? speedInVia,
                                      double? harshAcceleration,
                                      double? criticalAcceleration,
                                      double? harshBraking,
                                      double? criticalBraking,
                                      double? sharpCurve,
                                      double? criticalCurve,
                                      double? maxDirectionTime,
                                      double? idling)
        { 
            // A new ScoreWeightData is built from all arguments and replaces the stored one as a
            // whole. A null argument stores null for that weight rather than keeping its previous
            // value. MinimumDistance is the only weight that cannot be null.
            var scoreWeightData = new Common.Domain.User.ScoreWeightData()
            {
                MinimumDistance = minimumDistance,
                TrafficFine = trafficFine,
                Speed = speed,
                SpeedInVia = speedInVia,
                HarshAcceleration = harshAcceleration,
                CriticalAcceleration = criticalAcceleration,
                HarshBraking = harshBraking,
                CriticalBraking = criticalBraking,
                SharpCurve = sharpCurve,
                CriticalCurve = criticalCurve,
                MaxDirectionTime = maxDirectionTime,
                Idling = idling
            };

            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The entire ScoreWeight subdocument is replaced in one Set.
            var updateParent = mongoUpdate.Set(x => x.ScoreWeight, scoreWeightData);

            MongoUpdate(filterParent, updateParent);
            // The user is reloaded after the write, so the cache reflects the stored weights.
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// Atualiza as pontuações de cada evento que será alertado também como o tempo que será atribuído para consideração de excedente de velocidade ocorrida
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="eventsScoring">Pontuações</param>
        /// <param name="secondsToConsiderSpeedExceeded">Segundos</param>
        public void UpdateEventPunctuation(string userId, List<EventScoring> eventsScoring, int secondsToConsiderSpeedExceeded)
        {
            // The stored NotificationSetting is loaded and patched so AllowedAlerts and
            // AlertsColor survive. Only EventScoring and SecondsToConsiderSpeedExceeded change
            // before the whole subdocument is written back.
            var userObject = Get(userId);
            // An absent setting gets an empty alert set, so a user who had no notification
            // settings ends up with no allowed alerts.
            if (userObject.NotificationSetting == null)
                userObject.NotificationSetting = new NotificationSetting { AllowedAlerts = new HashSet<EnumEventLogType>() };
            // The scoring list is stored exactly as given, with no merge with earlier entries.
            userObject.NotificationSetting.EventScoring = eventsScoring;
            userObject.NotificationSetting.SecondsToConsiderSpeedExceeded = secondsToConsiderSpeedExceeded;

            var filterParent = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The complete NotificationSetting is written back, so this copy must carry all of its
            // other fields.
            var updateParent = mongoUpdate.Set(x => x.NotificationSetting, userObject.NotificationSetting);

            MongoUpdate(filterParent, updateParent);
            // The patched copy goes to the cache without a second read, and nothing is returned to
            // the caller.
            Task.Run(async () => await UserCache.Update(userObject)).Wait();
        }
    }
}
