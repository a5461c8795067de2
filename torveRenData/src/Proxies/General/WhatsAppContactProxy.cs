/*
 * Stores and edits WhatsApp contact documents in MongoDB through helpers inherited from
 * MongoBaseNew. Each method builds a filter with mongoFilter and, for writes, an update with
 * mongoUpdate. It then passes them to MongoInsert, MongoList, MongoFirstOrDefault, MongoUpdate or
 * MongoDelete. Each bool-returning writer first looks up the matching document and returns false
 * when none exists, while the void writers update without that check. A four-digit code from
 * GenerateRandomNumericString is stored on pre-registration and on a phone change, and
 * ValidateContact compares it with a caller's code. IsLastMessageProcessed is set false when an
 * incoming message is recorded and true by the send-recording and several settings writers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    /// <summary>
    /// Proxy for the user whats app subscription entity.
    /// </summary>
    public class WhatsAppContactProxy : MongoBaseNew<WhatsAppContact>, IWhatsAppContact
    {

        #region Implement interface [IWhatsAppContact]

        /// <summary>
        /// Inserts a new USER-type contact with one phone number taken from user.Telephone, which
        /// also becomes LastCommunicatedPhoneNumber. ReceiveReportToday starts equal to
        /// receiveReportMessages and periodicity starts DAILY. The contact starts unvalidated, with
        /// a fresh four-digit code and CodeWasSent false. companyLabel is stored as CompanyName,
        /// the field GetContactManufacturer matches on. actionId must be a valid ObjectId string,
        /// because new ObjectId throws on malformed input while the object is still being built.
        /// </summary>
        public void SavePreRegistration(Common.Domain.User user, string companyLabel, bool receiveReportMessages, bool receiveMaintenanceMessages, bool receiveAlertsMessages, string actionId)
        {
            var phoneNumbers = new List<PhoneNumber>
            {
                new PhoneNumber
                {
                    // Each phone entry carries its own generated Id, independent of the contact
                    // document's Id.
                    Id = ObjectId.GenerateNewId(),
                    Number = user.Telephone
                }
            };
            var contact = new WhatsAppContact
            {
                UserId = user.ID,
                UserName = user.Name,
                CompanyName = companyLabel,
                PhoneNumbers = phoneNumbers,
                ReceiveReportMessages = receiveReportMessages,
                ReceiveReportToday = receiveReportMessages,
                ReceiveMaintenanceMessages = receiveMaintenanceMessages,
                ReceiveAlertsMessages = receiveAlertsMessages,
                IsLastMessageProcessed = false,
                ReportPeriodicity = EnumReportPeriodicity.DAILY,
                Type = EnumTypeWhatsAppContact.USER,
                LastCommunicatedPhoneNumber = phoneNumbers[0].Number,
                IsContactValidated = false,
                CodeToValidate = GenerateRandomNumericString(4),
                CodeWasSent = false,
                EditedByUserId = new ObjectId(actionId)
            };

            // The insert runs only after every field, including the parsed EditedByUserId, has
            // been built without error.
            MongoInsert(contact);
        }

        /// <summary>
        /// Delete a WhatsApp Contact by id.
        /// </summary>
        /// <param name="id"></param>
        public void Delete(string id)
        {
            // ObjectId.Parse throws on a malformed id, so callers must pass a valid 24-hex-digit
            // string.
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(id));

            // The existence check makes deleting a missing id a silent no-op; the same filter is
            // reused for the delete itself.
            if (MongoFirstOrDefault(filter) != null)
            {
                MongoDelete(filter);
            }
        }

        /// <summary>
        /// Retrieves all the WhatsApp Contacts Data.
        /// </summary>
        public List<WhatsAppContact> GetAll()
        {
            // The empty filter matches every document, so the whole collection is materialized
            // into one in-memory list.
            return MongoList(mongoFilter.Empty).ToList();
        }


        /// <summary>
        /// Retrieves all the WhatsApp Contacts that receive report messages.
        /// </summary>
        public List<WhatsAppContact> GetAllReceiveReport()
        {
            // MongoDB's $ne also matches documents that have no Type field, so only contacts
            // explicitly typed NOTCLIENT are left out.
            var filter = mongoFilter.And(
                mongoFilter.Eq(m => m.ReceiveReportMessages, true),
                mongoFilter.Ne(m => m.Type, EnumTypeWhatsAppContact.NOTCLIENT)
            );

            return MongoList(filter).ToList();
        }

        /// <summary>
        /// Retrieves all the WhatsApp Contacts that receive maintenance or alert messages.
        /// </summary>
        public List<WhatsAppContact> GetAllReceiveFlags()
        {
            // Any one of the three flags qualifies, so report subscribers are returned too, not
            // only maintenance or alert subscribers; NOTCLIENT contacts are excluded as in
            // GetAllReceiveReport.
            var filter = mongoFilter.And(
                mongoFilter.Or(
                    mongoFilter.Eq(m => m.ReceiveReportMessages, true),
                    mongoFilter.Eq(m => m.ReceiveMaintenanceMessages, true),
                    mongoFilter.Eq(m => m.ReceiveAlertsMessages, true)
                ),
                 mongoFilter.Ne(m => m.Type, EnumTypeWhatsAppContact.NOTCLIENT)
            );

            return MongoList(filter).ToList();
        }

        /// <summary>
        /// Get a WhatsApp Contact by Id.
        /// </summary>
        public WhatsAppContact Get(string id)
        {

            // Null, empty, and the string form of ObjectId.Empty all return null without a query;
            // any other malformed id still reaches ObjectId.Parse and throws.
            if (string.IsNullOrEmpty(id) || id == ObjectId.Empty.ToString()) return null;

            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(id));

            return MongoFirstOrDefault(filter);
        }

        /// <summary>
        /// Get a list of WhatsApp Contact by Device Id.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public List<WhatsAppContact> GetByDeviceId(string deviceId)
        {
            // An empty deviceId yields null, while a valid one with no matches yields an empty
            // list, so callers must handle both results.
            if (string.IsNullOrEmpty(deviceId))
            {
                return null;
            }

            // AnyEq matches when any element of the DevicesIds array equals deviceId; the Ne
            // clause additionally excludes documents whose DevicesIds is null.
            FilterDefinition<WhatsAppContact> filter = mongoFilter.And(
                mongoFilter.Ne(contact => contact.DevicesIds, null),
                mongoFilter.AnyEq(contact => contact.DevicesIds, deviceId));

            return MongoList(filter).ToList();
        }

        /// <summary>
        /// Get a WhatsApp Contact by phone number.
        /// </summary>
        public WhatsAppContact GetByPhoneNumber(string phoneNumber)
        {

            if (string.IsNullOrEmpty(phoneNumber)) return null;

            // A 13-character number has the character at index 4 removed before matching, e.g.
            // "1234567890123" becomes "123467890123"; numbers of any other length are matched
            // exactly as given.
            if (phoneNumber.Length == 13) phoneNumber = phoneNumber.Remove(4, 1);

            // ElemMatch returns the first contact that has any PhoneNumbers entry whose Number
            // equals the normalized string exactly.
            var filter = mongoFilter.ElemMatch(m => m.PhoneNumbers, p => p.Number == phoneNumber);

            return MongoFirstOrDefault(filter);
        }

        /// <summary>
        /// Get contact by user.
        /// </summary>
        public WhatsAppContact GetByUser(string userId)
        {

            if (string.IsNullOrEmpty(userId)) return null;

            // Only null or empty returns null early; a malformed non-empty id makes new ObjectId
            // throw.
            var filter = mongoFilter.Eq(m => m.UserId, new ObjectId(userId));

            return MongoFirstOrDefault(filter);
        }

        /// <summary>
        /// Update user info. If no phone is informed the last existing contact for the user is deleted (used to remove whatsapp subscriptions).
        /// </summary>
        public bool UpdateUserDetails(string userId, string phoneNumber, string userName, 
            bool receiveReportMessages, bool receiveMaintenanceMessages, bool receiveAlertMessages, string actionId)
        {
            // Lookup is by UserId, not contact Id. The found document supplies the contact Id for
            // deletion and the stored number for comparison, and the same filter drives the
            // update.
            var filter = mongoFilter.Eq(m => m.UserId, ObjectId.Parse(userId));

            var userContact = MongoFirstOrDefault(filter);
            if (userContact == null) return false;

            // An empty phone number deletes the contact through Delete, which re-checks existence,
            // and still reports success.
            if (string.IsNullOrEmpty(phoneNumber)) // delete contact
            {
                Delete(userContact.Id.ToString());
                return true;
            }

            // The stored phone list is replaced wholesale by a one-entry list with a fresh entry
            // Id, so earlier numbers are discarded even when the number is unchanged.
            var phoneNumbers = new List<PhoneNumber>
            {
                new PhoneNumber
                {
                    Id = ObjectId.GenerateNewId(),
                    Number = phoneNumber
                }
            };

            var updateDefinitions = new List<UpdateDefinition<WhatsAppContact>>
            {
                mongoUpdate.Set(m => m.LastCommunicatedPhoneNumber, phoneNumber),
                mongoUpdate.Set(m => m.UserName, userName),
                mongoUpdate.Set(m => m.ReceiveReportMessages, receiveReportMessages),
                mongoUpdate.Set(m => m.ReceiveMaintenanceMessages, receiveMaintenanceMessages),
                mongoUpdate.Set(m => m.ReceiveAlertsMessages, receiveAlertMessages),
                mongoUpdate.Set(m => m.PhoneNumbers, phoneNumbers),
                mongoUpdate.Set(m => m.EditedByUserId, new ObjectId(actionId))
            };

            // Only the first stored number is compared, so the contact must hold at least one
            // entry. When it differs, the contact returns to the unvalidated state with a new code
            // and CodeWasSent false. For example, changing from number A to number B requires a
            // new code to be sent and validated.
            if (userContact.PhoneNumbers[0].Number != phoneNumber)
            {
                var codeToValidate = GenerateRandomNumericString(4);
                updateDefinitions.Add(mongoUpdate.Set(m => m.IsContactValidated, false));
                updateDefinitions.Add(mongoUpdate.Set(m => m.CodeWasSent, false));
                updateDefinitions.Add(mongoUpdate.Set(m => m.IsLastMessageProcessed, false));
                updateDefinitions.Add(mongoUpdate.Set(m => m.CodeToValidate, codeToValidate));
            }
            // Combine merges all the Set operations into one update definition, so every field
            // changes in a single MongoUpdate call.
            var updateDef = mongoUpdate.Combine(updateDefinitions);
            MongoUpdate(filter, updateDef);

            

            return true;
        }

        /// <summary>
        /// Update user info and flags. If no phone is informed the last existing contact for the user is deleted (used to remove whatsapp subscriptions).
        /// </summary>
        public bool UpdateUserInfoAndFlags(string userId, string phoneNumber, string userName,
            bool receiveReportMessages, bool receiveMaintenanceMessages, bool receiveAlertMessages, bool receiveReportToday,
            bool isLastMessageProcessed, string actionId)
        {
            // Follows the same flow as UpdateUserDetails, but the caller also sets
            // ReceiveReportToday and IsLastMessageProcessed directly.
            var filter = mongoFilter.Eq(m => m.UserId, ObjectId.Parse(userId));

            var userContact = MongoFirstOrDefault(filter);
            if (userContact == null) return false;

            if (string.IsNullOrEmpty(phoneNumber)) // delete contact
            {
                Delete(userContact.Id.ToString());
                return true;
            }

            var phoneNumbers = new List<PhoneNumber>
            {
                new PhoneNumber
                {
                    Id = ObjectId.GenerateNewId(),
                    Number = phoneNumber
                }
            };

            var updateDefinitions = new List<UpdateDefinition<WhatsAppContact>>
            {
                mongoUpdate.Set(m => m.LastCommunicatedPhoneNumber, phoneNumber),
                mongoUpdate.Set(m => m.UserName, userName),
                mongoUpdate.Set(m => m.ReceiveReportMessages, receiveReportMessages),
                mongoUpdate.Set(m => m.ReceiveMaintenanceMessages, receiveMaintenanceMessages),
                mongoUpdate.Set(m => m.ReceiveAlertsMessages, receiveAlertMessages),
                mongoUpdate.Set(m => m.PhoneNumbers, phoneNumbers),
                mongoUpdate.Set(m => m.ReceiveReportToday, receiveReportToday),
                mongoUpdate.Set(m => m.IsLastMessageProcessed, isLastMessageProcessed),
                mongoUpdate.Set(m => m.EditedByUserId, new ObjectId(actionId))
            };

            // Phone-change detection mirrors UpdateUserDetails, comparing only the first stored
            // number and adding the same validation reset entries.
            if (userContact.PhoneNumbers[0].Number != phoneNumber)
            {
                var codeToValidate = GenerateRandomNumericString(4);
                updateDefinitions.Add(mongoUpdate.Set(m => m.IsContactValidated, false));
                updateDefinitions.Add(mongoUpdate.Set(m => m.CodeWasSent, false));
                updateDefinitions.Add(mongoUpdate.Set(m => m.IsLastMessageProcessed, false));
                updateDefinitions.Add(mongoUpdate.Set(m => m.CodeToValidate, codeToValidate));
            }
            var updateDef = mongoUpdate.Combine(updateDefinitions);
            MongoUpdate(filter, updateDef);



            return true;
        }

        /// <summary>
        /// ResetCodasWasSend.
        /// </summary>
        public bool ResetCodasWasSend(string userId)
        {
            // Clears CodeWasSent and IsLastMessageProcessed but keeps CodeToValidate, so the code
            // already stored stays the one ValidateContact checks.
            var filter = mongoFilter.Eq(m => m.UserId, ObjectId.Parse(userId));

            var userContact = MongoFirstOrDefault(filter);
            if (userContact == null) return false;

            var updateDefinitions = new List<UpdateDefinition<WhatsAppContact>>
            {
                mongoUpdate.Set(m => m.CodeWasSent, false),
                mongoUpdate.Set(m => m.IsLastMessageProcessed, false)
            };

            var updateDef = mongoUpdate.Combine(updateDefinitions);
            MongoUpdate(filter, updateDef);

            return true;
        }

        /// <summary>
        /// Update a WhatsApp Contact receive and periodicity.
        /// </summary>
        public bool Update(string contactId, bool receiveReportMessages, bool receiveReportToday, EnumReportPeriodicity reportPeriodicity)
        {
            // Found by contact Id; besides the report settings, this also marks the last message
            // processed.
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var subscription = MongoFirstOrDefault(filter);
            if (subscription == null) return false;

            var updateDef = mongoUpdate.Combine(
                            mongoUpdate.Set(m => m.ReceiveReportMessages, receiveReportMessages),
                            mongoUpdate.Set(m => m.ReceiveReportToday, receiveReportToday),
                            mongoUpdate.Set(m => m.IsLastMessageProcessed, true),
                            mongoUpdate.Set(m => m.ReportPeriodicity, reportPeriodicity)
                            );
            MongoUpdate(filter, updateDef);

            return true;
        }

        /// <summary>
        /// Stores only the given error and leaves the receive flags unchanged, unlike
        /// DisableWhatsAppNotificationsForContact, which also switches them off.
        /// </summary>
        public bool UpdateMessageError(string contactId, ErrorWhatsApp error)
        {
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var subscription = MongoFirstOrDefault(filter);
            if (subscription == null) return false;

            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(m => m.MessageError, error)
            );
            MongoUpdate(filter, updateDef);

            return true;
        }

        /// <summary>
        /// Update a WhatsApp Contact receive Maintenance Messages.
        /// </summary>
        public bool UpdateReceiveMaintenanceMessages(string contactId, bool receiveMaintenanceMessages)
        {
            // The flag change and marking the last message processed are sent together in one
            // update.
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var subscription = MongoFirstOrDefault(filter);
            if (subscription == null) return false;

            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(m => m.ReceiveMaintenanceMessages, receiveMaintenanceMessages),
                            mongoUpdate.Set(m => m.IsLastMessageProcessed, true)
            );
            MongoUpdate(filter, updateDef);

            return true;
        }

        /// <summary>
        /// Update a WhatsApp Contact receive Alert Messages.
        /// </summary>
        public bool UpdateReceiveAlertMessages(string contactId, bool receiveAlertMessages)
        {
            // The same pattern as UpdateReceiveMaintenanceMessages, applied to the alerts flag.
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var subscription = MongoFirstOrDefault(filter);
            if (subscription == null) return false;

            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(m => m.ReceiveAlertsMessages, receiveAlertMessages),
                            mongoUpdate.Set(m => m.IsLastMessageProcessed, true)
            );
            MongoUpdate(filter, updateDef);

            return true;
        }

        /// <summary>
        /// Update a WhatsApp Contact last message sent.
        /// </summary>
        public void UpdateLastReportSent(string contactId, EnumLastSentType lastSentType)
        {
            // Stamps both LastReportSentDate and LastSentDate with the current UTC time, whereas
            // UpdateLastSent touches only LastSentDate. No existence check is made before the
            // update.
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(m => m.LastSentType, lastSentType),
                mongoUpdate.Set(m => m.LastReportSentDate, DateTimeUtil.UtcNow),
                mongoUpdate.Set(m => m.LastSentDate, DateTimeUtil.UtcNow),
                mongoUpdate.Set(m => m.IsLastMessageProcessed, true)
                );
            MongoUpdate(filter, updateDef);
        }

        /// <summary>
        /// Update a WhatsApp Contact CodeWasSent.
        /// </summary>
        public void UpdateCodeWasSent(string contactId)
        {
            // Records that the verification code was sent by setting LastSentType to CODE_WAS_SENT
            // and CodeWasSent to true; ResetCodasWasSend or a phone change sets CodeWasSent back
            // to false.
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(m => m.LastSentType, EnumLastSentType.CODE_WAS_SENT),
                mongoUpdate.Set(m => m.LastReportSentDate, DateTimeUtil.UtcNow),
                mongoUpdate.Set(m => m.LastSentDate, DateTimeUtil.UtcNow),
                mongoUpdate.Set(m => m.CodeWasSent, true),
                mongoUpdate.Set(m => m.IsLastMessageProcessed, true)
            );
            MongoUpdate(filter, updateDef);
        }

        /// <summary>
        /// Update a WhatsApp Contact receive and Report Today.
        /// </summary>
        public void Update(string contactId, bool receiveReportMessages, bool receiveReportToday)
        {
            // Void counterpart of the periodicity-setting Update: it leaves ReportPeriodicity
            // alone and skips the existence check.
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var updateDef = mongoUpdate.Combine(
                            mongoUpdate.Set(m => m.ReceiveReportMessages, receiveReportMessages),
                            mongoUpdate.Set(m => m.ReceiveReportToday, receiveReportToday),
                            mongoUpdate.Set(m => m.IsLastMessageProcessed, true)
                            );

            MongoUpdate(filter, updateDef);
        }

        /// <summary>
        /// Records a report request by setting LastReportRequestDate alongside LastSentDate, both
        /// from DateTimeUtil.UtcNow, and marks the last message processed.
        /// </summary>
        public void UpdateLastReportRequest(string contactId, EnumLastSentType lastSentType)
        {
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var updateDef = mongoUpdate.Combine(
                            mongoUpdate.Set(m => m.LastSentType, lastSentType),
                            mongoUpdate.Set(m => m.IsLastMessageProcessed, true),
                            mongoUpdate.Set(m => m.LastSentDate, DateTimeUtil.UtcNow),
                            mongoUpdate.Set(m => m.LastReportRequestDate, DateTimeUtil.UtcNow)
            );

            MongoUpdate(filter, updateDef);
        }

        /// <summary>
        /// Records an incoming message with the caller-supplied timestamp and the phone it came
        /// from, and sets IsLastMessageProcessed false; the send-recording writers set it back to
        /// true.
        /// </summary>
        public void Update(string contactId, string lastMessageReceived, DateTime lastMessageReceivedDate, string phoneNumber)
        {
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(m => m.LastMessageReceived, lastMessageReceived),
                mongoUpdate.Set(m => m.LastCommunicatedPhoneNumber, phoneNumber),
                mongoUpdate.Set(m => m.IsLastMessageProcessed, false),
                mongoUpdate.Set(m => m.LastMessageReceivedDate, lastMessageReceivedDate)
            );

            MongoUpdate(filter, updateDef);
        }

        /// <summary>
        /// Update a WhatsApp Contact last message sent.
        /// </summary>
        public void UpdateLastSent(string contactId, EnumLastSentType lastSentType)
        {
            // Like UpdateLastReportSent, but leaves LastReportSentDate untouched, so only report
            // sends advance that date.
            var filter = mongoFilter.Eq(m => m.Id, ObjectId.Parse(contactId));

            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(m => m.LastSentType, lastSentType),
                mongoUpdate.Set(m => m.LastSentDate, DateTimeUtil.UtcNow),
                mongoUpdate.Set(m => m.IsLastMessageProcessed, true)
                );
            MongoUpdate(filter, updateDef);
        }

        /// <summary>
        /// Update user Devices Ids. Used for devices notify.
        /// </summary>
        public bool UpdateUserDevicesIds(string userId, List<string> devicesIds)
        {
            // The given list replaces DevicesIds entirely; passing null stores null, which
            // GetByDeviceId's Ne clause then excludes.
            var filter = mongoFilter.Eq(m => m.UserId, ObjectId.Parse(userId));

            var userContact = MongoFirstOrDefault(filter);
            if (userContact == null) return false;

            var updateDef = mongoUpdate.Combine(mongoUpdate.Set(m => m.DevicesIds, devicesIds));
            MongoUpdate(filter, updateDef);

            return true;
        }

        /// <summary>
        /// Succeeds only when a contact exists for the user and its stored code equals code
        /// exactly, e.g. a stored "0472" matches "0472" but not "472". On success the contact type
        /// is replaced by type and the contact is marked validated. CodeWasSent is not consulted.
        /// </summary>
        public bool ValidateContact(string userId, string code, EnumTypeWhatsAppContact type)
        {
            var filter = mongoFilter.Eq(m => m.UserId, ObjectId.Parse(userId));

            var userContact = MongoFirstOrDefault(filter);
            if (userContact == null || userContact.CodeToValidate != code) return false;

            var updateDef = mongoUpdate.Combine(mongoUpdate.Set(x => x.Type, type), mongoUpdate.Set(x => x.IsContactValidated, true));
            MongoUpdate(filter, updateDef);

            return true;
        }

        #endregion

        /// <summary>
        /// Builds a string of length digits, each picked uniformly from 0-9 by
        /// RandomNumberGenerator.GetInt32(10). Leading zeros are kept because the result is a
        /// string, so length 4 gives 10,000 possible codes from "0000" to "9999".
        /// </summary>
        static string GenerateRandomNumericString(int length)
        {
            var chars = "0123456789";
            var stringChars = new char[length];

            for (int i = 0; i < stringChars.Length; i++)
            {
                stringChars[i] = chars[RandomNumberGenerator.GetInt32(chars.Length)];
            }

            return new string(stringChars);
        }

        public bool DisableWhatsAppNotificationsForContact(string contactId, ErrorWhatsApp error)
        {
            // Unlike the other id-based methods here, a malformed id returns false through
            // TryParse instead of throwing.
            if (!ObjectId.TryParse(contactId, out var contactObjectId))
            {
                return false; 
            }

            var filter = mongoFilter.Eq(m => m.Id, contactObjectId);

            var contact = MongoFirstOrDefault(filter);
            if (contact == null)
            {
                return false; 
            }

            // Switches off all four receive flags, stores the error and sets LastSentType to
            // ReportDisabled. It removes the three last-message fields from the document with
            // Unset rather than setting them to null.
            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(m => m.MessageError, error),
                mongoUpdate.Set(m => m.ReceiveReportMessages, false),
                mongoUpdate.Set(m => m.ReceiveMaintenanceMessages, false),
                mongoUpdate.Set(m => m.ReceiveAlertsMessages, false),
                mongoUpdate.Set(m => m.ReceiveReportToday, false),
                mongoUpdate.Set(m => m.IsLastMessageProcessed, false),
                mongoUpdate.Set(m => m.LastSentType, EnumLastSentType.ReportDisabled),
                mongoUpdate.Unset(x => x.LastReportRequestDate),
                mongoUpdate.Unset(x => x.LastMessageReceived),
                mongoUpdate.Unset(x => x.LastMessageReceivedDate)
            );

            MongoUpdate(filter, updateDef);

            return true;
        }

        /// <summary>
        /// Finds the first contact whose CompanyName equals companyLabel and whose Type is
        /// MANUFACTURER; an empty label returns null without a query.
        /// </summary>
        public WhatsAppContact GetContactManufacturer(string companyLabel)
        {
            if (string.IsNullOrEmpty(companyLabel))
            {
                return null;
            }

            var filter = mongoFilter.And(
                mongoFilter.Eq(x=> x.CompanyName, companyLabel),
                mongoFilter.Eq(x => x.Type, EnumTypeWhatsAppContact.MANUFACTURER)
            );

            var result = MongoFirstOrDefault(filter);

            return result;
        }

        /// <summary>
        /// Changes only Type and leaves IsContactValidated as it is, unlike ValidateContact, which
        /// sets both.
        /// </summary>
        public bool UpdateContactType(string userId, EnumTypeWhatsAppContact type)
        {
            var filter = mongoFilter.Eq(m => m.UserId, ObjectId.Parse(userId));

            var userContact = MongoFirstOrDefault(filter);
            if (userContact == null) return false;


            var updateDef = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Type, type)
            );
            MongoUpdate(filter, updateDef);

            return true;
        }

    }
    }
