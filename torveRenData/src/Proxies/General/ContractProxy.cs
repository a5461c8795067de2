using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Interfaces.General;
using _torveRen.Common.Text;
using System.Linq;
using System.IO;
using System;

namespace _torveRen.Data.Proxies.General
{
    public class ContractProxy : MongoBaseNew<Contract>, IContract
    {
        public ContractProxy() : base(true, false, true)
        {
        }

        #region save methods
        public void Add(string companyId, string userId, string userName, string creatorId, string creatorName, string content, EnumContractType type, string branchId, string branchName)
        {
            var number = 1;
            // Contract numbers restart each year. Year is the two-digit current year, so 2025
            // gives 25 and the first contract that year gets Number 1.
            var year = int.Parse(DateTimeUtil.Now.ToString("yy"));

            // The next number is the highest Number already stored for this year plus one: with 7
            // as the highest, the new contract gets 8.
            var lastContract = GetLastEntered(year);
            if (lastContract != null)
            {
                number = lastContract.Number + 1;
            }

            var contract = new Contract()
            {
                CompanyId = ObjectId.Parse(companyId),
                UserId = ObjectId.Parse(userId),
                UserName = userName,
                CreatorId = ObjectId.Parse(creatorId),
                CreatorName = creatorName,
                UpdaterId = ObjectId.Parse(creatorId),
                UpdaterName = creatorName,
                BranchId = string.IsNullOrEmpty(branchId) ? null : ObjectId.Parse(branchId),
                BranchName = branchName,
                Year = year,
                Number = number,
                CreationTime = DateTimeUtil.UtcNow,
                Type = type,
                Content = content,
                Status = EnumContractStatus.AWAITING_SIGNATURE,
                TimeLine = new List<ContractTimeLine>() {
                    new ContractTimeLine() {
                        UserId = ObjectId.Parse(userId),
                        UserName = userName,
                        DateTime = DateTimeUtil.UtcNow,
                        Description = "Contrato criado."
                    }
                }
            };

            MongoInsert(contract);
        }

        public void Update(string updaterId, string updaterName, string contractId, string content)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set(x => x.Content, content),
                mongoUpdate.Set(x => x.UpdaterId, ObjectId.Parse(updaterId)),
                mongoUpdate.Set(x => x.UpdaterName, updaterName),
                mongoUpdate.AddToSet(x => x.TimeLine, new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Conteúdo atualizado."
                })
            }));
        }

        public void RemoveFileId(string contractId)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set(x => x.FileId, ObjectId.Empty)
            }));
        }

        public void AddReratification(string contractId, string creatorId, string creatorName, DateTime date, int installationValue, int uninstallValue, int maintenanceValue, int monthlyValue, int validity, bool includeNotExpired, string observation)
        {
            var contract = Get(contractId);

            // A contract that has never had terms may come back with a null Terms list; an empty
            // list keeps the count at zero.
            contract.Terms ??= new List<ContractTerm>();

            var term = new ContractTerm()
            {
                Code = Generator.UniqueNumber(),
                CreationTime = DateTimeUtil.ToUtc(date, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                Number = contract.Terms.Count + 1,
                Status = EnumContractStatus.AWAITING_SIGNATURE,
                BillType = EnumContractTermBillType.INSTALLMENT,
                CreatorId = ObjectId.Parse(creatorId),
                CreatorName = creatorName,
                UpdaterId = ObjectId.Parse(creatorId),
                UpdaterName = creatorName,
                ServicesOrder = new List<string>(),
                Reratification = new ContractTermReratification()
                {
                    IncludeNotExpired = includeNotExpired,
                    InstallationValue = installationValue,
                    MaintenanceValue = maintenanceValue,
                    MonthlyValue = monthlyValue,
                    UninstallValue = uninstallValue,
                    Validity = validity,
                    Observation = observation
                },
                TimeLine = new List<ContractTimeLine>() {
                    new ContractTimeLine() {
                        UserId = ObjectId.Parse(creatorId),
                        UserName = creatorName,
                        DateTime = DateTimeUtil.UtcNow,
                        Description = "Termo criado."
                    }
                }
            };

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)), mongoUpdate.AddToSet(x => x.Terms, term));
        }

        public void AddTerm(string contractId, string creatorId, string creatorName, string observation, DateTime termDate, EnumContractTermType type, EnumContractTermBillType billType, List<string> billingEmails, List<DateTime> installment, int paymentDay, ContractTermSolution solution, List<ContractTermVehicle> vehicles, int reinstallationValue, int uninstallValue, int maintenanceValue)
        {
            var contract = Get(contractId);
            // A contract that has never had terms may come back with a null Terms list; an empty
            // list keeps the count at zero.
            contract.Terms ??= new List<ContractTerm>();

            foreach (var item in vehicles)
            {
                // Plates are reduced to letters and digits and upper-cased, so "abc-1d23" is
                // stored as "ABC1D23".
                item.Plate = Text.OnlyNumbersAnLetters(item.Plate, "").ToUpper();
            }

            var term = new ContractTerm()
            {
                Code = Generator.UniqueNumber(),
                CreationTime = DateTimeUtil.ToUtc(termDate, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                Number = contract.Terms.Count + 1,
                Observation = observation,
                Status = EnumContractStatus.AWAITING_SIGNATURE,
                Type = type,
                BillType = billType,
                CreatorId = ObjectId.Parse(creatorId),
                CreatorName = creatorName,
                UpdaterId = ObjectId.Parse(creatorId),
                UpdaterName = creatorName,
                BillingEmails = billingEmails,
                Installment = installment,
                PaymentDay = paymentDay,
                ServicesOrder = new List<string>(),
                Solution = solution,
                Vehicles = vehicles,
                Rate = new ContractTermRate()
                {
                    ReinstallationValue = reinstallationValue,
                    UninstallValue = uninstallValue,
                    MaintenanceValue = maintenanceValue
                },
                TimeLine = new List<ContractTimeLine>() {
                    new ContractTimeLine() {
                        UserId = ObjectId.Parse(creatorId),
                        UserName = creatorName,
                        DateTime = DateTimeUtil.UtcNow,
                        Description = "Termo criado."
                    }
                }
            };

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)), mongoUpdate.AddToSet(x => x.Terms, term));
        }

        public void UploadContract(string updaterId, string updaterName, string contractId, Stream stream)
        {
            var fileId = ObjectId.GenerateNewId();

            // The scan is written to GridFS before the contract is updated, so the file exists by
            // the time FileId points at it.
            mongoBucket.UploadFromStream(fileId, "contract", stream);

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set(x => x.Status, EnumContractStatus.AWAITING_SIGNATURE_REVIEW),
                mongoUpdate.Set(x => x.FileId, fileId),
                mongoUpdate.Set(x => x.UpdaterId, ObjectId.Parse(updaterId)),
                mongoUpdate.Set(x => x.UpdaterName, updaterName),
                mongoUpdate.AddToSet(x => x.TimeLine, new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Upload do contrato assinado."
                })
            }));
        }

        public void UploadTerm(string updaterId, string updaterName, string contractId, long termCode, Stream stream)
        {
            var fileId = ObjectId.GenerateNewId();

            mongoBucket.UploadFromStream(fileId, "contract-term", stream);

            // The "$" positional operator updates only the first term whose Code equals termCode;
            // when no term has that code the filter matches nothing and no file reference is
            // saved.
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$.Status", EnumContractStatus.AWAITING_SIGNATURE_REVIEW),
                mongoUpdate.Set("Terms.$.FileId", fileId),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.Set("Terms.$.UploadTime", DateTimeUtil.UtcNow),
                mongoUpdate.Set("Terms.$.UploaderName", updaterName),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Upload do termo assinado."
                })
            }));
        }

        public void ArchiveContract(string updaterId, string updaterName, string contractId)
        {
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] { mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)) }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set(x => x.Status, EnumContractStatus.ARCHIVED),
                mongoUpdate.Set(x => x.UpdaterId, ObjectId.Parse(updaterId)),
                mongoUpdate.Set(x => x.UpdaterName, updaterName),
                mongoUpdate.AddToSet(x => x.TimeLine, new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Contrato Arquivado."
                })
            }));
            // "$[]" applies to every element of Terms, so archiving a contract also archives all
            // of its terms and adds one timeline entry to each. It is a separate update limited to
            // contracts that have Terms, since MongoDB rejects array updates on a missing Terms.
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] { mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)), mongoFilter.Ne(x => x.Terms, null) }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$[].Status", EnumContractStatus.ARCHIVED),
                mongoUpdate.Set("Terms.$[].UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$[].UpdaterName", updaterName),
                mongoUpdate.AddToSet("Terms.$[].TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Termo arquivado."
                })
            }));
        }

        public void ActivateTerm(string updaterId, string updaterName, string contractId, long termCode)
        {
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$.Status", EnumContractStatus.ACTIVE),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Termo ativado."
                })
            }));
        }

        public void UpdateComplementName(string updaterId, string updaterName, string contractId, long termCode, string complementName)
        {
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$.ComplementName", complementName),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Complemento: {complementName}."
                })
            }));
        }

        public void ArchiveTerm(string updaterId, string updaterName, string contractId, long termCode)
        {
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$.Status", EnumContractStatus.ARCHIVED),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Termo arquivado."
                })
            }));
        }

        public void AcceptTermSignature(string updaterId, string updaterName, string contractId, long termCode, EnumContractStatus status)
        {
            // This sets both the contract status to Ativo and the matched term to the given
            // status, so accepting a term's signature always activates the whole contract.
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set(x => x.Status, EnumContractStatus.ACTIVE),
                mongoUpdate.Set("Terms.$.Status", status),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Assinatura aceita."
                })
            }));
        }

        public void RejectContractSignature(string updaterId, string updaterName, string contractId, long termCode)
        {
            // Both the contract and the matched term go back to draft with their file references
            // cleared. The filter needs a term with termCode, so nothing changes when the contract
            // has no such term.
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set(x => x.Status, EnumContractStatus.AWAITING_SIGNATURE),
                mongoUpdate.Set(x => x.UpdaterId, ObjectId.Parse(updaterId)),
                mongoUpdate.Set(x => x.UpdaterName, updaterName),
                mongoUpdate.Set(x => x.FileId, null),
                mongoUpdate.AddToSet(x => x.TimeLine, new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Assinatura rejeitada."
                }),
                   mongoUpdate.Set("Terms.$.Status", EnumContractStatus.AWAITING_SIGNATURE),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.Set<ObjectId?>("Terms.$.FileId", null),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Assinatura rejeitada."
                })
            }));
        }

        public void RejectTermSignature(string updaterId, string updaterName, string contractId, long termCode)
        {
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$.Status", EnumContractStatus.AWAITING_SIGNATURE),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.Set<ObjectId?>("Terms.$.FileId", null),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Assinatura rejeitada."
                })
            }));
        }

        public void UpdateServiceOrder(string updaterId, string updaterName, string contractId, long termCode, List<string> ordersId, List<ContractTermVehicle> vehicles, EnumContractStatus status)
        {
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$.Status", status),
                mongoUpdate.Set("Terms.$.ServicesOrder", ordersId),
                mongoUpdate.Set("Terms.$.Vehicles", vehicles),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Ordem de serviço gerada."
                })
            }));
        }

        public void UpdateBill(string updaterId, string updaterName, string contractId, long termCode, List<string> billsId)
        {
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$.Status", EnumContractStatus.CREATE_SERVICE_ORDER),
                mongoUpdate.Set("Terms.$.BillsId", billsId),
                mongoUpdate.Set("Terms.$.UpdaterId", ObjectId.Parse(updaterId)),
                mongoUpdate.Set("Terms.$.UpdaterName", updaterName),
                mongoUpdate.AddToSet("Terms.$.TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = billsId == null || billsId.Count == 0 ? "Não gerar cobrança inicial." : "Cobrança gerada."
                })
            }));
        }

        public void UpdateProduct(string updaterId, string updaterName, string contractId, string oldName, ProductItem newProduct, long termCode, string productItemId)
        {
            var filters = new List<ArrayFilterDefinition>() {
                new BsonDocumentArrayFilterDefinition<BsonDocument>(new BsonDocument("p._id", ObjectId.Parse(productItemId))),
                new BsonDocumentArrayFilterDefinition<BsonDocument>(new BsonDocument("t.Code", termCode))
            };

            // The outer "Terms.Code" filter makes an unknown term code match no document, so the
            // update does nothing rather than touching another term.
            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p]._id", newProduct.Id),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].Code", newProduct.Code),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].Name", newProduct.Name),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].Value", newProduct.Value),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].Ncm", newProduct.Ncm),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].AlwaysSell", newProduct.AlwaysSell),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].Type", newProduct.Type),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].Optional", newProduct.Optional),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].CreationTime", newProduct.CreationTime),
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].IsImmobilized", newProduct.IsImmobilized),
                mongoUpdate.AddToSet("Terms.$[t].TimeLine", new ContractTimeLine() {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Produto '{oldName}' substituído por '{newProduct.Name}'."
                }),
            }), new UpdateOptions() { ArrayFilters = filters });
        }

        public void UpdateImmobilizedProductItem(string contractId, long termCode, string productItemId, bool isImmobilized)
        {
            var filters = new List<ArrayFilterDefinition>() {
                new BsonDocumentArrayFilterDefinition<BsonDocument>(new BsonDocument("p._id", ObjectId.Parse(productItemId))),
                new BsonDocumentArrayFilterDefinition<BsonDocument>(new BsonDocument("t.Code", termCode))
            };

            MongoUpdate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)),
                mongoFilter.Eq("Terms.Code", termCode)
            }), mongoUpdate.Combine(new UpdateDefinition<Contract>[] {
                mongoUpdate.Set("Terms.$[t].Solution.Solution.Products.$[p].IsImmobilized", isImmobilized),
            }), new UpdateOptions() { ArrayFilters = filters });
        }
        #endregion

        #region get methods
        public long GetTotalTerms(string companyId, EnumContractStatus status)
        {
            // Contracts are first narrowed to those holding at least one term in the status, then
            // unwound so each term is its own document, and matched again so only terms in that
            // status are counted.
            var result = MongoAggregate(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoFilter.Eq("Terms.Status", status)
            })).Unwind(x => x.Terms)
                .Match(mongoFilter.Eq("Terms.Status", status).RenderToBsonDocument())
                .Count().FirstOrDefault();

            // When no term matches, the Count stage returns no document, so zero is returned here.
            if (result == null)
            {
                return 0;
            }

            return result.Count;
        }

        public Contract Get(string contractId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)));
        }

        public Contract GetLastEntered(int year)
        {
            // Sorting by Number descending and taking one row returns the highest-numbered
            // contract of the year, or null when the year has none.
            return MongoList(mongoFilter.Eq(x => x.Year, year), mongoSort.Descending(x => x.Number), 0, 1, false).FirstOrDefault();
        }

        public List<Contract> GetAll(string userId)
        {
            // Sorted by year ascending and then by number descending inside each year.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoSort.Ascending(x => x.Year).Descending(x => x.Number)).ToList();
        }

        public List<Contract> GetAllTerms(string companyId, EnumContractStatus status)
        {
            var contracts = MongoList(mongoFilter.And(new FilterDefinition<Contract>[] {
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoFilter.Eq("Terms.Status", status)
            }), mongoProjection.Combine(new ProjectionDefinition<Contract>[] {
                mongoProjection.Exclude(x => x.Content)
            }));

            foreach (var contract in contracts)
            {
                // The query returns every term of a matching contract; terms in other statuses are
                // dropped here, in memory only.
                contract.Terms.RemoveAll(x => x.Status != status);
            }

            return contracts;
        }

        public byte[] GetFile(string fsId)
        {
            // The id must be a valid ObjectId string, or parsing throws before GridFS is reached.
            return mongoBucket.DownloadAsBytes(MongoDB.Bson.ObjectId.Parse(fsId));
        }
        #endregion

        #region index
        internal void CreateIndexes()
        {
        }
        #endregion

        #region adapt methods
        public void DeleteTermOfContract(string contractId, int termNumber)
        {
            // The whole Terms list is read, filtered in memory and written back, replacing the
            // stored array.
            var contract = Get(contractId);
            contract.Terms.RemoveAll(x => x.Number == termNumber);

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(contractId)), mongoUpdate.Set(x => x.Terms, contract.Terms));
        }
        #endregion
    }
}
