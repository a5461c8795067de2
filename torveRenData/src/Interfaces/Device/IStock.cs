/*
 * Defines storage for Stock equipment records, each with a product, provider, invoice, serial
 * number, status and state. Records are inserted one at a time. They then move through batch
 * operations by id list, such as sending to an installer or client, returning, uninstalling,
 * discarding and confirming delivery, each carrying the acting creator's id and name. Reports
 * filter on many optional fields.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IStock
    {
        List<Stock> GetAll(string companyId, EnumStockStatus? status, EnumStockState? state);
        /// <summary>
        /// Every list filter and nullable enum in this report can narrow the result. isDefective is
        /// a bool?, so null is a valid value for it.
        /// </summary>
        List<Stock> GetAllReport(string companyId, EnumStockState? state, EnumStockStatus? status, string invoiceNumber, string serialNumber, EnumProductType? productType, List<string> productsId, List<string> installersId, List<string> uninstallersId,
            List<string> providersId, List<string> clientsId, bool? isDefective);
        Stock Get(string id);
        /// <summary>
        /// freightValue and value are ints. Purchase, delivery and expected delivery dates are
        /// nullable. attachments and expectedDeliveryDateTime default to null. The call returns the
        /// created Stock.
        /// </summary>
        Stock Insert(string companyId, string creatorId, string creatorName, EnumStockStatus status, EnumStockState state, string productId, string productName, string productCode,
            EnumProductType? productType, string providerId, string providerName, string invoiceNumber, DateTime? purchaseDate, DateTime? deliveryDate, int freightValue, int value, string observation,
            string serialNumber, List<string> attachments = null, DateTime? expectedDeliveryDateTime = null);
        /// <summary>
        /// Applies to a list of stock ids at once. shipmentType, trackingCode and orderId are
        /// optional and default to null.
        /// </summary>
        void SendEquipment(List<string> stockIds, string creatorId, string creatorName, EnumStockStatus status, string installerId, string installerName, string clientId, string clientName, DateTime sendDateTime, EnumShipmentType? shipmentType = null, string trackingCode = null, string? orderId = null);
        void ReturnEquipment(List<string> stockIds, string creatorId, string creatorName, DateTime returnDateTime);
        /// <summary>
        /// Records the uninstaller and a non-nullable isDefective flag. GetAllReport can filter on
        /// the same flag.
        /// </summary>
        void UninstallEquipment(List<string> stockIds, string creatorId, string creatorName, string uninstallerId, string uninstallerName,  DateTime uninstallDateTime, bool isDefective);
        void SendDiscard(List<string> stockIds, string creatorId, string creatorName,  string discardReason, DateTime discardDateTime);

        /// <summary>
        /// Takes a prebuilt StockHistory together with the new status for all the listed ids.
        /// </summary>
        void UpdateStatus(List<string> stockIds, EnumStockStatus status, StockHistory history);
        /// <summary>
        /// attachments defaults to null, so a caller can change only the observation.
        /// </summary>
        void UpdateExistingProduct(List<string> stockIds, string observation, List<string> attachments = null);

        /// <summary>
        /// Unlike Insert, this takes no serial number or attachments. UpdateSerialNumber sets the
        /// serial number separately.
        /// </summary>
        void Update(string id, string creatorId, string creatorName, EnumStockStatus status, EnumStockState state, string productId, string productName, string productCode,
            EnumProductType? productType, string providerId, string providerName, string invoiceNumber, DateTime? purchaseDate, DateTime? deliveryDate,
            DateTime? expectedDeliveryDateTime, int freightValue, int value, string observation);
        
        void DiscardEquipment(List<string> stockIds, string creatorId, string creatorName, EnumStockStatus status, string productName);
        void ConfirmEquipmentDelivery(List<string> stockIds, string creatorId, string creatorName, EnumStockStatus status, string productName, string carrierName);
        List<Stock> GetAllByOrder(string orderId);
        void UpdateLinkInformation(string id, string creatorId, string creatorName, string installerId, string installerName, string clientId, string clientName);
        void UpdateSerialNumber(string id, string creatorId, string creatorName, string serialNumber);
        /// <summary>
        /// Takes only a serial number string and returns a bool, with no company or record id.
        /// </summary>
        bool SerialNumberExists(string serialNumber);
    }
}
