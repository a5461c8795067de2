/*
 * Writes product, file, attachment and schedule changes onto service order documents in MongoDB,
 * and counts orders per company for status and scheduling totals. The product and file writers
 * pair each change with a description or timeline entry naming the user who made it. Some go
 * through the shared Update helper; others build a filter and update definition directly for
 * MongoUpdate. The count methods combine a company and status filter with conditions on production
 * order status, the three confirmation flags and ExpectedStartTime, and pass the result to
 * MongoCount.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    public partial class ServiceOrderProxy : MongoBaseNew<ServiceOrder>, IServiceOrder
    {
        /// <summary>
        /// Replaces UsedProductsIds with the ids of the given list and uses their names in the
        /// description, e.g. items named A and B give "Produtos utilizados: A, B". An empty list
        /// stores an empty id list.
        /// </summary>
        public void UpdateUsedProducts(string updaterId, string updaterName, string serviceOrderId, List<ProductItem> listUsedProducts)
        {
            var ids = listUsedProducts.Select(x => x.Id).ToList();
            var names = listUsedProducts.Select(x => x.Name).ToList();

            Update(updaterId, updaterName, serviceOrderId, $"Produtos utilizados: {string.Join(", ", names)}", 
                mongoUpdate.Set(x => x.UsedProductsIds, ids));
        }

        public void UpdateProduct(string updaterId, string updaterName, string serviceOrderId, string name, bool selected)
        {
            // When selected, AddToSet adds a Products entry keyed by the name with an empty value,
            // so an identical entry is not added twice; when deselected, PullFilter removes every
            // entry with that key.
            Update(updaterId, updaterName, serviceOrderId, $"Produto {name} {(selected ? "adicionado" : "removido")}.",
                selected ? mongoUpdate.AddToSet(x => x.Products, new KeyValueData<string, string> { Key = name, Value = string.Empty }) : mongoUpdate.PullFilter(x => x.Products, y => y.Key == name));
        }

        public void UpdateProduct(string updaterId, string updaterName, string serviceOrderId, int code, string name, bool selected)
        {
            // This overload works by exclusion, so the condition is inverted: deselecting adds the
            // code to Contract.ExcludeProduct, and selecting pulls it back out.
            Update(updaterId, updaterName, serviceOrderId, $"Produto {name} {(selected ? "adicionado" : "removido")}.",
                !selected ? mongoUpdate.AddToSet(x => x.Contract.ExcludeProduct, code) : mongoUpdate.Pull(x => x.Contract.ExcludeProduct, code));
        }

        public void UpdateProduct(string updaterId, string updaterName, string serviceOrderId, int oldCode, string oldName, ProductItem newProduct)
        {
            // The filter must name the Products array field for the positional $ in the Set paths
            // to resolve. $ points at the first element whose Code equals oldCode, and only that
            // element's fields are overwritten. If no element has that code, the document does not
            // match and no timeline entry is written either.
            MongoUpdate(mongoFilter.And(
                    mongoFilter.Eq(x => x.Id, ObjectId.Parse(serviceOrderId)),
                    mongoFilter.Eq("Contract.Term.Solution.Solution.Products.Code", oldCode)),
                mongoUpdate.Combine(
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Id", newProduct.Id),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Code", newProduct.Code),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Name", newProduct.Name),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Value", newProduct.Value),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Ncm", newProduct.Ncm),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.AlwaysSell", newProduct.AlwaysSell),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Type", newProduct.Type),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Optional", newProduct.Optional),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.CreationTime", newProduct.CreationTime),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.IsImmobilized", newProduct.IsImmobilized),
                    mongoUpdate.AddToSet(x => x.TimeLine,
                        new ServiceOrderTimeLine
                        {
                            UserId = ObjectId.Parse(updaterId),
                            UserName = updaterName,
                            DateTime = DateTimeUtil.UtcNow,
                            Description = $"Produto '{oldName}' substituído por '{newProduct.Name}'."
                        })));
        }

        public void UpdateOsFromTermProduct(string updaterId, string updaterName, string contractId, int oldCode, string oldName, ProductItem newProduct,
            List<string> orderIds)
        {
            // Same element replacement as UpdateProduct, but the filter matches only orders in
            // orderIds that also belong to the given contract. An empty orderIds gives an $in with
            // no values, which matches no order. The description adds "pelo termo" to mark that
            // the change came from the term.
            MongoUpdate(mongoFilter.And(
                    mongoFilter.In(x => x.Id, orderIds.Select(ObjectId.Parse)),
                    mongoFilter.Eq(x => x.Contract.ContractId, ObjectId.Parse(contractId)),
                    mongoFilter.Eq("Contract.Term.Solution.Solution.Products.Code", oldCode)),
                mongoUpdate.Combine(
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Id", newProduct.Id),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Code", newProduct.Code),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Name", newProduct.Name),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Value", newProduct.Value),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Ncm", newProduct.Ncm),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.AlwaysSell", newProduct.AlwaysSell),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Type", newProduct.Type),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.Optional", newProduct.Optional),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.CreationTime", newProduct.CreationTime),
                    mongoUpdate.Set("Contract.Term.Solution.Solution.Products.$.IsImmobilized", newProduct.IsImmobilized),
                    mongoUpdate.AddToSet(x => x.TimeLine,
                        new ServiceOrderTimeLine
                        {
                            UserId = ObjectId.Parse(updaterId),
                            UserName = updaterName,
                            DateTime = DateTimeUtil.UtcNow,
                            Description = $"Produto '{oldName}' substituído por '{newProduct.Name}' pelo termo."
                        })));
        }

        public void UpdateImmobilizedProductItem(string osId, string productItemId, bool isImmobilized)
        {
            // The array filter binds p to Products elements whose _id equals productItemId. $[p]
            // therefore updates every matching element, not just the first. If none match, the
            // order is left unchanged.
            var arrayFilters = new List<ArrayFilterDefinition>();

            arrayFilters.Add(new BsonDocumentArrayFilterDefinition<BsonDocument>(new BsonDocument("p._id", ObjectId.Parse(productItemId))));

            // The And wraps a single condition, so it matches on the order id alone.
            MongoUpdate(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Id, ObjectId.Parse(osId))
                ),
                mongoUpdate.Combine(
                    mongoUpdate.Set($"Contract.Term.Solution.Solution.Products.$[p].IsImmobilized", isImmobilized)
                ),
                new UpdateOptions
                {
                    ArrayFilters = arrayFilters
                });
        }


        public void UpdateSla(string serviceOrderId, System.DateTime creationTime, System.DateTime startTime, System.DateTime endTime)
        {
            // startTime is written to both ExpectedStartTime and StartTime. Each of the four
            // values goes through DateTimeUtil.ToUtc with the Utc zone before it is stored.
            MongoUpdate(
                mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(serviceOrderId))),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.CreationTime, DateTimeUtil.ToUtc(creationTime, _torveRen.Common.Utilities.EnumTimeZone.Utc)),
                    mongoUpdate.Set(x => x.ExpectedStartTime, DateTimeUtil.ToUtc(startTime, _torveRen.Common.Utilities.EnumTimeZone.Utc)),
                    mongoUpdate.Set(x => x.StartTime, DateTimeUtil.ToUtc(startTime, _torveRen.Common.Utilities.EnumTimeZone.Utc)),
                    mongoUpdate.Set(x => x.EndTime, DateTimeUtil.ToUtc(endTime, _torveRen.Common.Utilities.EnumTimeZone.Utc))
                )
            );
        }

        public void UploadFile(string updaterId, string updaterName, string orderId, Stream stream, string fileName)
        {
            // The id is generated here so the same value can be given to the bucket upload and
            // saved as FileId on the order.
            var id = ObjectId.GenerateNewId();
            // The upload runs before the order update. If it throws, the order is not touched. The
            // bucket file name is the fixed text "service-order"; the caller's fileName is stored
            // only on the order.
            mongoBucket.UploadFromStream(id, $"service-order", stream);
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(orderId)), mongoUpdate.Combine(mongoUpdate.Set(x => x.FileId, id),
                mongoUpdate.Set(x => x.FileName, fileName),
                mongoUpdate.AddToSet(x => x.TimeLine, new ServiceOrderTimeLine
                {
                    UserId = ObjectId.Parse(updaterId),
                    UserName = updaterName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = $"Upload ordem de serviço manual."
                })));
        }

        public void UpdateAttachments(string id, List<string> attachments = null)
        {
            // Replaces the whole Attachments list. With the default null argument, the field is
            // set to null rather than emptied.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.Attachments, attachments));
        }

        public void DeleteFile(string id, string url)
        {
            // Pulls every Attachments entry equal to url. Only the reference on the order changes
            // here.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Pull(x => x.Attachments, url));
        }

        public long GetTotal(string companyId, EnumServiceOrderStatus status, bool fromInTransit = false)
        {
            // Counts orders of the company in the given status. With fromInTransit, the order's
            // ProductionOrder.Status must also be IN_TRANSIT.
            var filters = new List<FilterDefinition<ServiceOrder>>
            {
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoFilter.Eq(x => x.Status, status)
            };

            if (fromInTransit)
            {
                filters.Add(mongoFilter.Eq(x => x.ProductionOrder.Status, EnumProductOrderStatus.IN_TRANSIT));
            }
            
            return MongoCount(mongoFilter.And(filters));
        }

        public long GetTotalFromAwaitingSchedule(string companyId)
        {
            // Counts scheduled orders whose production order is not in transit. Ne also matches
            // when the status is missing. At least one confirmation flag must be something other
            // than true: false, null or absent all count. The expected start must be unset or
            // already earlier than DateTimeUtil.Now. Example: an order expected yesterday with
            // ClientConfirmed true and InstallerConfirmed false is counted.
            var filters = new List<FilterDefinition<ServiceOrder>>
            {
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoFilter.Eq(x => x.Status, EnumServiceOrderStatus.SCHEDULED),
                mongoFilter.Ne(x => x.ProductionOrder.Status, EnumProductOrderStatus.IN_TRANSIT),
                mongoFilter.Or(
                    mongoFilter.Ne(x => x.ClientConfirmed, true),
                    mongoFilter.Ne(x => x.InstallerConfirmed, true),
                    mongoFilter.Ne(x => x.InstallerConfirmed2, true)
                ),
                mongoFilter.Or(
                    mongoFilter.Eq(x => x.ExpectedStartTime, null),
                    mongoFilter.And(
                        mongoFilter.Ne(x => x.ExpectedStartTime, null),
                        mongoFilter.Lt(x => x.ExpectedStartTime, DateTimeUtil.Now)
                    )
                )
            };

            return MongoCount(mongoFilter.And(filters));
        }
        
        public long GetTotalScheduleNotConfirmed(string companyId)
        {
            // Same company, status, transit and confirmation conditions as
            // GetTotalFromAwaitingSchedule, but ExpectedStartTime must be set and not earlier than
            // now. The two counts therefore never include the same order at the same instant.
            var filters = new List<FilterDefinition<ServiceOrder>>
            {
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoFilter.Eq(x => x.Status, EnumServiceOrderStatus.SCHEDULED),
                mongoFilter.Ne(x => x.ProductionOrder.Status, EnumProductOrderStatus.IN_TRANSIT),
                mongoFilter.Ne(x => x.ExpectedStartTime, null),
                mongoFilter.Or(
                    mongoFilter.Ne(x => x.ClientConfirmed, true),
                    mongoFilter.Ne(x => x.InstallerConfirmed, true),
                    mongoFilter.Ne(x => x.InstallerConfirmed2, true)
                ),
                mongoFilter.And(
                    mongoFilter.Ne(x => x.ExpectedStartTime, null),
                    mongoFilter.Gte(x => x.ExpectedStartTime, DateTimeUtil.Now)
                )
            };

            return MongoCount(mongoFilter.And(filters));
        }
        
        public long GetTotalScheduleConfirmed(string companyId)
        {
            // Requires all three confirmation flags to be true and ExpectedStartTime to be set;
            // the negated Eq excludes null or missing values. There is no transit or time
            // condition, and because all flags are true, none of these orders falls into the two
            // not-confirmed counts.
            var filters = new List<FilterDefinition<ServiceOrder>>
            {
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoFilter.Eq(x => x.Status, EnumServiceOrderStatus.SCHEDULED),
                mongoFilter.Eq(x => x.ClientConfirmed, true),
                mongoFilter.Eq(x => x.InstallerConfirmed, true),
                mongoFilter.Eq(x => x.InstallerConfirmed2, true),
                !mongoFilter.Eq(x => x.ExpectedStartTime, null)
            };

            return MongoCount(mongoFilter.And(filters));
        }

    }
}
