/*
 * Declares the data-access contract for service orders: creating them, starting, finishing,
 * cancelling and rescheduling them, editing single fields, linking them to production and payment
 * orders, and reading counts, lists and reports. Many mutators take an updater or creator id and
 * name pair before the target id. Several come as a pair, with a single order id form and a
 * List<string> bulk form. Production-order members also carry a nullable int version next to the
 * production order id.
 */
using System.Linq.Expressions;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;

namespace _torveRen.Data.Interfaces.General;

public interface IServiceOrder
{
    /// <summary>
    /// Returns the created ServiceOrder. The last four parameters are optional: ticketId,
    /// currentProducts and creationTimeUtc default to null, and status defaults to the enum's zero
    /// value. uninstallReason and maintenanceReason are nullable, so either may be left unset.
    /// products is a list of string key/value pairs.
    /// </summary>
    ServiceOrder Add(
        string companyId, string masterId,
        string deviceId, string deviceName, string userId, string userName,
        string creatorId, string creatorName, string installerId, string installerName,
        string assignedToId, string assignedToName, string address, EnumServiceOrderType type,
        EnumServiceOrderUninstallReason? uninstallReason, EnumServiceOrderMaintenanceReason? maintenanceReason,
        DateTime? expectedStartTime, ServiceOrderContract contract,
        List<KeyValueData<string, string>> products, string observation, string responsible,
        string? ticketId = null, EnumServiceOrderStatus status = default,
        ServiceOrderCurrentProducts? currentProducts = null, DateTime? creationTimeUtc = null);

    /// <summary>
    /// Single order form of ServiceStart. The overload below applies one start time to a list of
    /// order ids.
    /// </summary>
    void ServiceStart(string updaterId, string updaterName, string serviceOrderId, DateTime dateTime);
    void ServiceStart(string updaterId, string updaterName, List<string> serviceOrdersId, DateTime startTime);

    /// <summary>
    /// Besides the return status, it takes three exclusion inputs: a flag for the device, a flag
    /// for the ICCID and a list of accessory key/value pairs.
    /// </summary>
    void UpdateCurrentProduct(string updaterId, string updaterName, string serviceOrderId,
        EnumServiceOrderReturnStatus status,
        bool excludeDevice,
        bool excludeIccid,
        List<KeyValuePair<string, string>> excludeAccessories);

    /// <summary>
    /// Only this single order form takes the nullable int value. The bulk overload below has no
    /// value, so a value can be given only one order at a time.
    /// </summary>
    void ServiceFinish(string updaterId, string updaterName, string serviceOrderId, DateTime dateTime, int? value);
    void ServiceFinish(string updaterId, string updaterName, List<string> serviceOrdersId, DateTime endTime);

    /// <summary>
    /// Takes the used products as a list of ProductItem for one order.
    /// </summary>
    void UpdateUsedProducts(string updaterId, string updaterName, string serviceOrderId,
        List<ProductItem> listUsedProducts);

    /// <summary>
    /// Groups a list of service order ids under a new payment order. The expected payment date is
    /// optional.
    /// </summary>
    void AddPaymentOrder(string creatorId, string creatorName, List<string> ordersId, DateTime? expectedPayment);

    /// <summary>
    /// Addressed by paymentOrderId rather than a service order id. expected, paidIn and status are
    /// nullable, while paid is a plain bool.
    /// </summary>
    void UpdatePayment(string creatorId, string creatorName, string paymentOrderId, DateTime? expected, DateTime? paidIn,
        bool paid, EnumPaymentOrderStatus? status);

    /// <summary>
    /// Groups several service orders into a production order and sets installer, assignee,
    /// addresses and shipping data. Unlike the update and delete members, it takes no version.
    /// </summary>
    void AddProductionOrder(string creatorId, string creatorName, List<string> ordersId, string installerId,
        string installerName, string assignedToId, string assignedToName, DateTime? expectedStartTime, string address,
        string installerAddress, EnumShipmentType shippingType, string shippingAddress, string responsible);

    /// <summary>
    /// Full edit of a production order. productionStatus and serviceStatus are nullable, so either
    /// status may be left unset. The serial numbers are passed as a list of strings.
    /// </summary>
    void UpdateProductionOrder(string creatorId, string creatorName, string productionOrderId, int? version, string installerId,
        string installerName, string assignedToId, string assignedToName, DateTime? expectedStartTime,
        string address, string installerAddress,
        EnumShipmentType shipmentType, string shippingAddress, string shippingObservation, string responsible,
        EnumProductOrderStatus? productionStatus, EnumServiceOrderStatus? serviceStatus,
        List<string> serialNumbers);

    /// <summary>
    /// Short overload that sets only a non-nullable production status for the given production
    /// order and version.
    /// </summary>
    void UpdateProductionOrder(string creatorId, string creatorName, string productionOrderId, int? version, EnumProductOrderStatus productionStatus);
    void DeleteProductionOrder(string creatorId, string creatorName, string productionOrderId, int? version);
    /// <summary>
    /// The invoice add and remove members use the same id, version, invoiceId and invoiceName
    /// shape.
    /// </summary>
    void AddProductionOrderInvoice(string creatorId, string creatorName, string productionOrderId, int? version, string invoiceId, string invoiceName);
    void RemoveProductionOrderInvoice(string creatorId, string creatorName, string productionOrderId, int? version, string invoiceId, string invoiceName);
    /// <summary>
    /// Payment-order files are keyed by fileId and fileName and carry no version, unlike the
    /// production-order members.
    /// </summary>
    void AddPaymentOrderFile(string creatorId, string creatorName, string paymentOrderId, string fileId, string fileName);

    void RemovePaymentOrderFile(string creatorId, string creatorName, string paymentOrderId, string fileId,
        string fileName);

    /// <summary>
    /// Keyed by deviceId rather than an order id, and takes no updater pair.
    /// </summary>
    void UpdateDeviceName(string deviceId, string deviceName);

    /// <summary>
    /// Takes only an id and a flag. UpdateDiagnosticReviewReasons further down also takes the
    /// updater pair and a reasons list, and returns a bool.
    /// </summary>
    void UpdateDiagnosticReview(string Id, bool flag);

    /// <summary>
    /// Bulk edit: one set of installer, assignee, start time, addresses, status and responsible
    /// values goes to every id in ordersId.
    /// </summary>
    void Update(string creatorId, string creatorName, List<string> ordersId, string installerId, string installerName,
        string assignedToId, string assignedToName, DateTime? expectedStartTime, string address, string installerAddress,
        EnumServiceOrderStatus status, string responsible);

    /// <summary>
    /// Takes the file content as a Stream together with a file name, for one order.
    /// </summary>
    void UploadFile(string updaterId, string updaterName, string orderId, Stream stream, string fileName);
    /// <summary>
    /// attachments defaults to null when the caller passes no list. Note that the key parameter is
    /// named deviceId.
    /// </summary>
    void UpdateAttachments(string deviceId, List<string> attachments = null);
    /// <summary>
    /// Identifies the file by an id and a url. GetFile further down reads bytes by an fsId instead.
    /// </summary>
    void DeleteFile(string id, string url);

    void UpdateAddress(string updaterId, string updaterName, string serviceOrderId, string address);
    void UpdateInstallerAddress(string updaterId, string updaterName, string serviceOrderId, string address);

    /// <summary>
    /// Sets the creation time directly, with no updater pair.
    /// </summary>
    void UpdateCreationTime(string serviceOrderId, DateTime creationTime);

    void UpdateObservation(string updaterId, string updaterName, string serviceOrderId, string observation);

    void UpdateResponsibleObservation(string updaterId, string updaterName, string serviceOrderId,
        string observation);

    /// <summary>
    /// Client and installer confirmations are set separately. UpdateInstallerConfirmation2 has the
    /// same signature as UpdateInstallerConfirmation but is a distinct member, so callers must pick
    /// the right one.
    /// </summary>
    void UpdateClientConfirmation(string updaterId, string updaterName, string serviceOrderId, bool confirmed);
    void UpdateInstallerConfirmation(string updaterId, string updaterName, string serviceOrderId, bool confirmed);
    void UpdateInstallerConfirmation2(string updaterId, string updaterName, string serviceOrderId, bool confirmed);
    void UpdateLocation(string updaterId, string updaterName, string serviceOrderId, ServiceOrderLocation location);
    void UpdateSpot(string updaterId, string updaterName, string serviceOrderId, string spot);

    /// <summary>
    /// Five expense kinds follow: service, toll, displacement, food and accommodation. Each has an
    /// int value setter and a separate paidByClient flag setter.
    /// </summary>
    void UpdateExpenseService(string updaterId, string updaterName, string serviceOrderId, int value);

    /// <summary>
    /// Replaces the current products object of an order, with no updater pair.
    /// </summary>
    void UpdateCurrentProducts(string orderId,
        ServiceOrderCurrentProducts currentProducts);

    void UpdateExpenseServicePaidByClient(string updaterId, string updaterName, string serviceOrderId,
        bool paidByClient);

    void UpdateExpenseToll(string updaterId, string updaterName, string serviceOrderId, int value);

    void UpdateExpenseTollPaidByClient(string updaterId, string updaterName, string serviceOrderId, bool paidByClient);

    void UpdateExpenseDisplacement(string updaterId, string updaterName, string serviceOrderId, int value);

    void UpdateExpenseDisplacementPaidByClient(string updaterId, string updaterName, string serviceOrderId,
        bool paidByClient);

    void UpdateExpenseFood(string updaterId, string updaterName, string serviceOrderId, int value);

    void UpdateExpenseFoodPaidByClient(string updaterId, string updaterName, string serviceOrderId, bool paidByClient);

    void UpdateExpenseAccommodation(string updaterId, string updaterName, string serviceOrderId, int value);

    void UpdateExpenseAccommodationPaidByClient(string updaterId, string updaterName, string serviceOrderId,
        bool paidByClient);

    void UpdateInstaller(string updaterId, string updaterName, string serviceOrderId, string installerId,
        string installerName);

    void UpdateAssignedTo(string updaterId, string updaterName, string serviceOrderId, string assignedToId,
        string assignedToName);

    /// <summary>
    /// The single order form takes a nullable time. The bulk overload below requires a time and a
    /// rescheduling reason.
    /// </summary>
    void UpdateExpectedStartTime(string updaterId, string updaterName, string serviceOrderId, DateTime? expectedStartTime);

    void UpdateExpectedStartTime(string updaterId, string updaterName, List<string> serviceOrdersId, DateTime startTime, EnumServiceOrderReschedulingReasons reason);
    /// <summary>
    /// Takes a list of order ids, like the bulk start and finish members.
    /// </summary>
    void CancelStartedTest(string updaterId, string updaterName, List<string> serviceOrdersId);

    void UpdateDevice(string serviceOrderId, string deviceId, string deviceName);

    void UpdateMaintenanceReason(string updaterId, string updaterName, string serviceOrderId,
        EnumServiceOrderMaintenanceReason? maintenanceReason);

    void UpdateUninstallReason(string updaterId, string updaterName, string serviceOrderId,
        EnumServiceOrderUninstallReason? uninstallReason);

    /// <summary>
    /// Alongside the general status setter, Cancel and Unproductive take only the updater pair and
    /// the order id.
    /// </summary>
    void UpdateStatus(string updaterId, string updaterName, string serviceOrderId, EnumServiceOrderStatus status);
    void Cancel(string updaterId, string updaterName, string serviceOrderId);
    void Unproductive(string updaterId, string updaterName, string serviceOrderId);

    /// <summary>
    /// Links an order to a master by masterId and also takes the master's number as a string.
    /// </summary>
    void UpdateMaster(string updaterId, string updaterName, string serviceOrderId, string masterId,
        string masterServiceOrderNumber);

    /// <summary>
    /// Bulk status change. The rescheduling reason is nullable here, unlike the bulk
    /// UpdateExpectedStartTime.
    /// </summary>
    void Update(string creatorId, string creatorName, List<string> ordersId, EnumServiceOrderStatus status, EnumServiceOrderReschedulingReasons? reason);
    
    /// <summary>
    /// The SLA stop list is updated either for explicit order ids or, in the overload below, for
    /// the orders of a product order and version, where status is nullable.
    /// </summary>
    void UpdateSlaStopList(List<string> serviceOrderIds, EnumServiceOrderStatus status);
    
    void UpdateSlaStopListByProductOrderId(string productOrderId, int? version, EnumServiceOrderStatus? status);

    /// <summary>
    /// Three UpdateProduct overloads: by name only, by code and name, or by replacing the product
    /// with oldCode and oldName with a new ProductItem.
    /// </summary>
    void UpdateProduct(string updaterId, string updaterName, string serviceOrderId, string name, bool selected);

    void UpdateProduct(string updaterId, string updaterName, string serviceOrderId, int code, string name,
        bool selected);

    void UpdateProduct(string updaterId, string updaterName, string serviceOrderId, int oldCode, string oldName,
        ProductItem newProduct);

    void UpdateReturnToProductionOrder(string updaterId, string updaterName, string serviceOrderId);

    /// <summary>
    /// Sets the provider of a production order identified by id and nullable version.
    /// </summary>
    void UpdateProductionProvider(string creatorId, string creatorName, string productionOrderId, int? version, EnumProductOrderProvider provider);
    /// <summary>
    /// Takes a single order id, while the payment-order counterpart below takes a list.
    /// </summary>
    void RemoveServiceOrderFromProductionOrder(string idOs);
    void RemoveServiceOrderFromPaymentOrder(List<string> idsList);

    /// <summary>
    /// Returns a bool, unlike most setters here. Callers can check it for the outcome of setting
    /// the review flag and its reasons.
    /// </summary>
    bool UpdateDiagnosticReviewReasons(string updaterId, string updaterName, string serviceOrderId,
        bool diagnosticReview,
        List<EnumServiceOrderFinishWarningsReasons> diagnosticReviewReasons);

    /// <summary>
    /// fromInTransit defaults to false when omitted.
    /// </summary>
    long GetTotal(string companyId, EnumServiceOrderStatus status, bool fromInTransit = false);

    // Total de serviceOrders em aberto sem confirmacao (produto, cliente ou instalador)
    long GetTotalScheduleNotConfirmed(string companyId);

    // Total de serviceOrders em aberto confirmada (produto, cliente e instalador)
    long GetTotalScheduleConfirmed(string companyId);

    long GetTotalPayment(string companyId);

    /// <summary>
    /// Looks orders up by a production order's year and number instead of its id.
    /// </summary>
    List<ServiceOrder> GetAllFromOPYearAndNumber(int productionOrderYear, int productionOrderNumber);

    List<ServiceOrder> GetAllByCompany(string companyId, EnumServiceOrderStatus status);

    /// <summary>
    /// endTime defaults to null, so callers may omit the time filter. GetAllByCreationTime requires
    /// its interval.
    /// </summary>
    List<ServiceOrder> GetAll(string companyId, List<EnumServiceOrderStatus> status,
        List<EnumServiceOrderType> type, Interval endTime = null);

    List<ServiceOrder> GetAllByCreationTime(string companyId, List<EnumServiceOrderStatus> status,
        List<EnumServiceOrderType> type, Interval interval);

    List<ServiceOrder> GetAllPayment(string companyId);
    List<ServiceOrder> GetAllByCompanyNoFilter(string companyId);
    List<ServiceOrder> GetAllReturn(string companyId, string userId, string installerId, EnumServiceOrderReturnStatus status);
    List<ServiceOrder> GetAllNewInstall(string userId);
    /// <summary>
    /// A call with a single string binds to this production order id overload. GetAll(installerId,
    /// status) further down needs a status.
    /// </summary>
    List<ServiceOrder> GetAll(string productionOrderId);
    List<ServiceOrder> GetAllPaymentOrder(string paymentOrderId);

    List<ServiceOrder> GetAll(List<string> devicesId,
        List<EnumServiceOrderStatus> status);

    /// <summary>
    /// GetAll with no arguments has no filter parameters. The Paging overload below reads the same
    /// set page by page.
    /// </summary>
    List<ServiceOrder> GetAll();
    List<ServiceOrder> GetAllByOrderIds(List<string> orderIds);
    /// <summary>
    /// The product order version is nullable here, as in the production-order members.
    /// </summary>
    List<ServiceOrder> GetAllByProductOrder(string productOrderId, int? version);

    List<ServiceOrder> GetAll(Paging paging);

    ServiceOrder Get(string orderId);

    /// <summary>
    /// Takes only a year. GetLastNotCanceled below is keyed by device id instead.
    /// </summary>
    ServiceOrder GetLastEntered(int year);
    ServiceOrder GetLastNotCanceled(string deviceId);

    List<ServiceOrder> GetByDevice(string userId, string deviceId);

    /// <summary>
    /// Finds an order by the ticket id that Add can set.
    /// </summary>
    ServiceOrder GetByTicket(string ticketId);

    byte[] GetFile(string fsId);

    /// <summary>
    /// Updates one order with the responsible person's document, name and signature, the spot, a
    /// checklist and an observation. The doFinish flag is passed as well.
    /// </summary>
    void Update(string serviceOrderId, string responsibleDocument, string responsibleName,
        string responsibleSignature, string spot, List<KeyValueData<string, string>> checklist,
        ServiceOrderObservation observation, bool doFinish);

    /// <summary>
    /// Sets status, service value and commission value as ints, plus an observation, for one order.
    /// </summary>
    void Update(string serviceOrderId, EnumServiceOrderStatus status, int serviceValue, int commisionValue,
        ServiceOrderObservation observation);

    /// <summary>
    /// Full edit of one order, including the device, user, installer, assignee, type, status,
    /// products and a doReturnToStock flag.
    /// </summary>
    void Update(string serviceOrderId, string deviceId, string deviceName, string userId, string userName,
        string installerId, string installerName, string assignedToId, string assignedToName, string address,
        string installerAddress,
        EnumServiceOrderType type, EnumServiceOrderStatus status, bool doReturnToStock,
        DateTime? expectedStartTime, List<KeyValueData<string, string>> products,
        ServiceOrderObservation observation);

    /// <summary>
    /// The trailing params array lets callers pass zero or more member-selector lambdas as exclude.
    /// With none given, the array is empty, not null.
    /// </summary>
    List<ServiceOrder> GetReport(string companyId, List<string> users,
        List<string> testers, List<string> assigners, List<string> installers,
        List<EnumServiceOrderType> types, List<EnumServiceOrderMaintenanceReason> maintenanceReasons,
        List<EnumServiceOrderUninstallReason> uninstallReasons, List<EnumServiceOrderStatus> statuses,
        EnumServiceOrderReportFilter filter,
        Interval interval,
        params Expression<Func<ServiceOrder, object>>[] exclude);

    /// <summary>
    /// Per user report. type and status are nullable, so either filter can be omitted.
    /// </summary>
    List<ServiceOrder> GetReport(string userId, Interval interval, EnumServiceOrderType? type, EnumServiceOrderStatus? status,
        EnumServiceOrderReportFilter filter);

    /// <summary>
    /// excludeIds is a list of order ids passed alongside the installer id.
    /// </summary>
    List<ServiceOrder> GetAllOpened(string installerId, List<string> excludeIds);
    List<ServiceOrder> GetAll(string installerId, EnumServiceOrderStatus status);

    /// <summary>
    /// Takes a ServiceOrder object rather than an id, and returns a bool.
    /// </summary>
    bool CreateMaintenanceReasons(ServiceOrder order, EnumServiceOrderMaintenanceReason? maintenanceReason);

    /// <summary>
    /// Replaces a product identified by oldCode and oldName with newProduct across the given order
    /// ids, with a contract id.
    /// </summary>
    void UpdateOsFromTermProduct(string updaterId, string updaterName, string contractId, int oldCode, string oldName,
        ProductItem newProduct, List<string> orderIds);

    void UpdateImmobilizedProductItem(string osId, string productItemId, bool isImmobilized);

    /// <summary>
    /// Returns a list of strings, not ServiceOrder objects, for a year and number.
    /// </summary>
    List<string> SearchByServiceOrder(int year, int number);
    
    /// <summary>
    /// Retorna a ServiceOrder para o status AwaitingSchedule. Somente para o status atual=Scheduled e desde que não esteja confirmada.
    /// </summary>
    void UpdateReturnToAwaitingSchedule(string updaterId, string updaterName, string serviceOrderId);
    
    /// <summary>
    /// Total de ServiceOrders em AwaitingSchedule (para exibir na dashboard)
    /// </summary>
    long GetTotalFromAwaitingSchedule(string companyId);

    /// <summary>
    /// Single order form. The Bulk member below takes a list of ids.
    /// </summary>
    void UpdateReturnToScheduled(string updaterId, string updaterName, string orderId);
    void UpdateReturnToScheduledBulk(string updaterId, string updaterName, List<string> ordersId);

    void UpdateLinkUser(string updaterId, string updaterName, List<string> ordersId, string userId, string userName);

    /// <summary>
    /// Takes the author as userId and userName, not as the updater pair.
    /// </summary>
    void AddComment(string orderId, string userId, string userName, string comment);
    /// <summary>
    /// Besides the assignee, it also sets a tester id and name on every listed order.
    /// </summary>
    void UpdateAssignedBulk(string updaterId, string updaterName, List<string> ordersId, string assignedToId, string assignedToName, string testerId, string testerName);

    /// <summary>
    /// Mirrors UpdateAttachments and DeleteFile for production orders. attachments defaults to
    /// null.
    /// </summary>
    void UpdateProductionOrderAttachments(string id, List<string> attachments = null);
    void DeleteProductionOrderFile(string id, string url);
}
