/*
 * Declares storage for WhatsApp contacts: lookup by id, device, phone number, user or company
 * label, pre-registration, and flag updates for reports, maintenance and alerts. The contacts also
 * record the last message received, the last report sent or requested, and errors. Many updates
 * return a bool, which callers can check for the outcome. The void ones, such as UpdateLastSent
 * and UpdateCodeWasSent, give no result.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.General;

public interface IWhatsAppContact
{
    List<WhatsAppContact> GetAll();
    List<WhatsAppContact> GetAllReceiveReport();
    List<WhatsAppContact> GetAllReceiveFlags();
    WhatsAppContact Get(string id);
    List<WhatsAppContact> GetByDeviceId(string deviceId);
    WhatsAppContact GetByPhoneNumber(string phoneNumber);
    WhatsAppContact GetByUser(string userId);
    /// <summary>
    /// Takes a whole User with a company label, the three receive flags and an actionId.
    /// </summary>
    void SavePreRegistration(Common.Domain.User user, string companyLabel, bool receiveReportMessages, bool receiveMaintenanceMessages, bool ReceiveAlertsMessages, string actionId);
    void Delete(string id);
    bool UpdateUserDetails(string userId, string phoneNumber, string userName, bool receiveReportMessages, bool receiveMaintenanceMessages, bool receiveAlertMessages, string actionId);
    /// <summary>
    /// Extends UpdateUserDetails with receiveReportToday and isLastMessageProcessed.
    /// </summary>
    bool UpdateUserInfoAndFlags(string userId, string phoneNumber, string userName, bool receiveReportMessages, bool receiveMaintenanceMessages, bool receiveAlertMessages, bool receiveReportToday, bool isLastMessageProcessed, string actionId);
    bool Update(string contactId, bool receiveReportMessages, bool receiveReportToday, EnumReportPeriodicity reportPeriodicity);
    /// <summary>
    /// Records an ErrorWhatsApp for a contact. DisableWhatsAppNotificationsForContact takes the
    /// same pair of arguments.
    /// </summary>
    bool UpdateMessageError(string contactId, ErrorWhatsApp error);
    bool ResetCodasWasSend(string userId);
    bool UpdateReceiveMaintenanceMessages(string contactId, bool receiveMaintenanceMessages);
    bool UpdateReceiveAlertMessages(string contactId, bool receiveAlertMessages);
    void UpdateLastReportSent(string contactId, EnumLastSentType lastSentType);
    void UpdateCodeWasSent(string contactId);
    void Update(string contactId, bool receiveReportMessages, bool receiveReportToday);
    void UpdateLastReportRequest(string contactId, EnumLastSentType lastSentType);
    void Update(string contactId, string lastMessageReceived, DateTime lastMessageReceivedDate, string phoneNumber);
    void UpdateLastSent(string contactId, EnumLastSentType lastSentType);
    bool UpdateUserDevicesIds(string userId, List<string> devicesIds);
    /// <summary>
    /// Checks a code for a user together with a contact type.
    /// </summary>
    bool ValidateContact(string userId, string code, EnumTypeWhatsAppContact type);
    bool DisableWhatsAppNotificationsForContact(string contactId, ErrorWhatsApp error);
    WhatsAppContact GetContactManufacturer(string companyLabel);
    bool UpdateContactType(string userId, EnumTypeWhatsAppContact type);
}
