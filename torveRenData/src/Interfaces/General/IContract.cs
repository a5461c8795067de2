/*
 * Declares the data-access contract for contracts and their terms. It covers creating and editing
 * a contract, adding terms and reratifications, and uploading contract and term files as streams.
 * It also covers accepting or rejecting signatures, archiving and activating, and linking bills,
 * service orders and products. Contracts are queried by id, user, company, status or year, and
 * files are read as bytes. Term-level calls identify a term by contract id plus a long termCode,
 * and most mutators also take the acting user's id and name.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;
using System.IO;

namespace _torveRen.Data.Interfaces.General
{
    public interface IContract
    {
        void Add(string companyId, string userId, string userName, string creatorId, string creatorName, string content, EnumContractType type, string branchId, string branchName);
        void Update(string updaterId, string updaterName, string contractId, string content);
        /// <summary>
        /// installment is a list of dates, while paymentDay and the reinstallation, uninstall and
        /// maintenance values are ints.
        /// </summary>
        void AddTerm(string contractId, string creatorId, string creatorName, string observation, System.DateTime termDate,
            EnumContractTermType type, EnumContractTermBillType billType, List<string> billingEmails, List<System.DateTime> installment, int paymentDay, ContractTermSolution solution, List<ContractTermVehicle> vehicles, int reinstallationValue, int uninstallValue, int maintenanceValue);
        /// <summary>
        /// includeNotExpired is a flag passed along with the new values; validity is an int.
        /// </summary>
        void AddReratification(string contractId, string creatorId, string creatorName, System.DateTime date,
            int installationValue, int uninstallValue, int maintenanceValue, int monthlyValue, int validity, bool includeNotExpired, string observation);
        /// <summary>
        /// Takes the file as a Stream; GetFile returns bytes for an fs id string.
        /// </summary>
        void UploadContract(string updaterId, string updaterName, string contractId, Stream stream);
        void UploadTerm(string updaterId, string updaterName, string contractId, long termCode, Stream stream);
        /// <summary>
        /// Unlike the two reject calls, acceptance takes the resulting EnumContractStatus from the
        /// caller.
        /// </summary>
        void AcceptTermSignature(string updaterId, string updaterName, string contractId, long termCode, EnumContractStatus status);
        void RejectContractSignature(string updaterId, string updaterName, string contractId, long termCode);
        void RejectTermSignature(string updaterId, string updaterName, string contractId, long termCode);
        void ArchiveContract(string updaterId, string updaterName, string contractId);
        void ActivateTerm(string updaterId, string updaterName, string contractId, long termCode);
        void UpdateComplementName(string updaterId, string updaterName, string contractId, long termCode, string complementName);
        void ArchiveTerm(string updaterId, string updaterName, string contractId, long termCode);
        void UpdateBill(string updaterId, string updaterName, string contractId, long termCode, List<string> billsId);
        /// <summary>
        /// Passes order ids, vehicles and a new status in one call.
        /// </summary>
        void UpdateServiceOrder(string updaterId, string updaterName, string contractId, long termCode, List<string> ordersId, List<ContractTermVehicle> vehicles, EnumContractStatus status);
        long GetTotalTerms(string companyId, EnumContractStatus status);
        Contract Get(string contractId);
        void RemoveFileId(string contractId);
        /// <summary>
        /// Takes a year as an int and returns a single contract.
        /// </summary>
        Contract GetLastEntered(int year);
        List<Contract> GetAll(string userId);
        List<Contract> GetAllTerms(string companyId, EnumContractStatus status);
        byte[] GetFile(string fsId);
        /// <summary>
        /// Identifies the product by its old name and product item id and takes the replacement as
        /// a ProductItem.
        /// </summary>
        void UpdateProduct(string updaterId, string updaterName, string contractId, string oldName, ProductItem newProduct, long termCode, string productItemId);
        void UpdateImmobilizedProductItem(string contractId, long termCode, string productItemId, bool isImmobilized);
        /// <summary>
        /// Identifies the term by an int termNumber, while the other term calls use a long
        /// termCode.
        /// </summary>
        void DeleteTermOfContract(string contractId, int termNumber);
    }
}
