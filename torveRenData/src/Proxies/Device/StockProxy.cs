/*
 * Persists and queries stock items in MongoDB, each a device or product tracked from purchase
 * through shipment, installation, uninstallation, return or discard. Reads build filter lists that
 * are combined with And. Most state changes send one combined update for a list of ids: new field
 * values plus a history entry with the acting user and a Portuguese description. Update instead
 * loads the whole document, changes its fields, builds history entries by diffing it against a
 * fresh copy in SetStockHistory, and replaces the document. Every id string goes through
 * ObjectId.Parse, so a malformed id throws before any database call.
 */
using System.Text.RegularExpressions;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

/// <summary>
/// Repository for Stock documents that implements IStock on top of MongoBaseNew, whose mongoFilter,
/// mongoUpdate, mongoSort and Mongo* helpers every method uses.
/// </summary>
public class StockProxy : MongoBaseNew<Stock>, IStock
{
    public StockProxy() : base(true, true, true, true, false)
    {
    }

    /// <summary>
    /// Lists one company's stock, optionally narrowed by status and state, oldest first by
    /// CreationDateTime. A null status or state adds no clause, so passing both as null returns
    /// every item of the company.
    /// </summary>
    public List<Stock> GetAll(string companyId, EnumStockStatus? status, EnumStockState? state)
    {
        // The company clause is always present, so the And below never gets an empty list.
        var filter = new List<FilterDefinition<Stock>>
        {
            mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId))
        };

        if (status.HasValue)
        {
            filter.Add(mongoFilter.Eq(x => x.Status, status.Value));
        }

        if (state.HasValue)
        {
            filter.Add(mongoFilter.Eq(x => x.State, state.Value));
        }

        return MongoList(mongoFilter.And(filter), mongoSort.Ascending(x => x.CreationDateTime));
    }

    /// <summary>
    /// Builds the report query as an And of the company clause plus one clause per filter that was
    /// supplied. Unlike GetAll, no sort is passed. Every list argument must be non-null because
    /// Count is read directly, while an empty list adds no clause.
    /// </summary>
    public List<Stock> GetAllReport(string companyId, EnumStockState? state, EnumStockStatus? status, string invoiceNumber, string serialNumber, EnumProductType? productType, List<string> productsId, List<string> installersId, List<string> uninstallersId, List<string> providersId, List<string> clientsId, bool? isDefective)
    {
        var filter = new List<FilterDefinition<Stock>>
        {
            mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId))
        };

        if (state.HasValue)
        {
            filter.Add(mongoFilter.Eq(x => x.State, state.Value));
        }

        if (status.HasValue)
        {
            filter.Add(mongoFilter.Eq(x => x.Status, status.Value));
        }

        if (!string.IsNullOrEmpty(invoiceNumber))
        {
            // Regex.Escape makes the invoice text match literally as a case-insensitive substring.
            // For example "ab.1" matches "XAB.12" but not "ABx1", because the dot is no longer a
            // wildcard.
            filter.Add(mongoFilter.Regex(x => x.InvoiceNumber, new BsonRegularExpression(new Regex(Regex.Escape(invoiceNumber), RegexOptions.IgnoreCase))));
        }

        if (!string.IsNullOrEmpty(serialNumber))
        {
            filter.Add(mongoFilter.Regex(x => x.SerialNumber, new BsonRegularExpression(new Regex(Regex.Escape(serialNumber), RegexOptions.IgnoreCase))));
        }

        if (productType.HasValue)
        {
            filter.Add(mongoFilter.Eq(x => x.ProductType, productType.Value));
        }

        if (productsId.Count > 0)
        {
            // Matches items whose ProductId is any of the given ids. Items with no ProductId never
            // match, so supplying this list excludes unlinked items. The same applies to the
            // installer, uninstaller, provider and client lists below.
            filter.Add(mongoFilter.In(x => x.ProductId.Value, productsId.Select(ObjectId.Parse)));
        }

        if (installersId.Count > 0)
        {
            filter.Add(mongoFilter.In(x => x.InstallerId.Value, installersId.Select(ObjectId.Parse)));
        }

        if (uninstallersId.Count > 0)
        {
            filter.Add(mongoFilter.In(x => x.UninstallerId.Value, uninstallersId.Select(ObjectId.Parse)));
        }

        if (providersId.Count > 0)
        {
            filter.Add(mongoFilter.In(x => x.ProviderId.Value, providersId.Select(ObjectId.Parse)));
        }

        if (clientsId.Count > 0)
        {
            filter.Add(mongoFilter.In(x => x.ClientId.Value, clientsId.Select(ObjectId.Parse)));
        }

        if (isDefective.HasValue)
        {
            // Only applied when a value is given, so null returns defective and non-defective
            // items alike.
            filter.Add(mongoFilter.Eq(x => x.IsDefective, isDefective.Value));
        }

        return MongoList(mongoFilter.And(filter));
    }

    /// <summary>
    /// Deletes the single document whose Id matches. No company check is made.
    /// </summary>
    public void Remove(string id)
    {
        MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
    }

    /// <summary>
    /// Looks up one item by Id. Update and SetStockHistory both rely on this returning the stored
    /// document.
    /// </summary>
    public Stock Get(string id)
    {
        return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
    }
    
    /// <summary>
    /// Creates a stock item and saves it with a one-entry history recording who added it. An empty
    /// productId or providerId stores null rather than throwing. creatorId, however, is always
    /// parsed and must be valid.
    /// </summary>
    public Stock Insert(string companyId, string creatorId, string creatorName, EnumStockStatus status, 
        EnumStockState state, string productId, string productName, string productCode, EnumProductType? productType, 
        string providerId, string providerName, string invoiceNumber, DateTime? purchaseDate, DateTime? deliveryDate, 
        int freightValue, int value, string observation, string serialNumber, List<string> attachments = null, 
        DateTime? expectedDeliveryDateTime = null)
    {
        // CreationDateTime and the first history DateTime come from two separate UtcNow reads, so
        // they may differ by a few ticks.
        var newStock = new Stock
        {
            CompanyId = ObjectId.Parse(companyId),
            Status = status,
            State = state,
            ProductId = string.IsNullOrEmpty(productId) ? null : ObjectId.Parse(productId),
            ProductName = productName,
            ProductCode = productCode,
            ProductType = productType,
            ProviderId = string.IsNullOrEmpty(providerId) ? null : ObjectId.Parse(providerId),
            ProviderName = providerName,
            InvoiceNumber = invoiceNumber,
            PurchaseDateTime = purchaseDate,
            DeliveryDateTime = deliveryDate,
            FreightValue = freightValue,
            Value = value,
            Observation = observation,
            SerialNumber = serialNumber,
            Attachments = attachments,
            CreationDateTime = DateTimeUtil.UtcNow,
            ExpectedDeliveryDateTime = expectedDeliveryDateTime,
            History = new List<StockHistory>
            {
                new()
                {
                    UserId = ObjectId.Parse(creatorId),
                    UserName = creatorName,
                    DateTime = DateTimeUtil.UtcNow,
                    Description = "Produto " + productName + " adicionado."
                }
            },
        };

        // The same instance passed to the insert is returned to the caller.
        MongoInsert(newStock);
        return newStock;
    }

    /// <summary>
    /// Marks every listed item as sent to an installer and client with a single combined update.
    /// installerId and clientId are parsed unconditionally and must be valid ids. An empty orderId
    /// stores ObjectId.Empty rather than null.
    /// </summary>
    public void SendEquipment(List<string> stockIds, string creatorId, string creatorName, EnumStockStatus status, string installerId, 
        string installerName, string clientId, string clientName, DateTime sendDateTime, 
        EnumShipmentType? shipmentType = null, string trackingCode = null, string orderId = null)
    {
        // Set replaces each field outright. A shipmentType or trackingCode left at null therefore
        // clears any value stored earlier.
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Status, status),
            mongoUpdate.Set(x => x.InstallerId, ObjectId.Parse(installerId)),
            mongoUpdate.Set(x => x.InstallerName, installerName),
            mongoUpdate.Set(x => x.ClientId, ObjectId.Parse(clientId)),
            mongoUpdate.Set(x => x.ClientName, clientName),
            mongoUpdate.Set(x => x.SendDateTime, sendDateTime),
            mongoUpdate.Set(x => x.ShipmentType, shipmentType),
            mongoUpdate.Set(x => x.TrackingCode, trackingCode),
            mongoUpdate.Set(x => x.ServiceOrderId, !string.IsNullOrEmpty(orderId) ? ObjectId.Parse(orderId) : ObjectId.Empty),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = $"Produto enviado ao destinatário: {installerName} | Tipo de envio: {shipmentType?.GetDescription() ?? string.Empty} | Cód. de Rastreio: {trackingCode}"
            })
        };

        // One update document is applied to all matching ids, so every listed item gets the same
        // values and the same history entry.
        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Sets both Status and State to RETURNED for the listed items, records the return date, and
    /// appends a history entry.
    /// </summary>
    public void ReturnEquipment(List<string> stockIds, string creatorId, string creatorName, DateTime returnDateTime)
    {
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Status, EnumStockStatus.RETURNED),
            mongoUpdate.Set(x => x.State, EnumStockState.RETURNED),
            mongoUpdate.Set(x => x.ReturnDateTime, returnDateTime),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Equipamento movido para Retornado!"
            })
        };

        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Discards the listed items with Status fixed to DISCARDED and stores the reason. The same
    /// reason text is also written into the history description.
    /// </summary>
    public void SendDiscard(List<string> stockIds, string creatorId, string creatorName, string discardReason, DateTime discardDateTime)
    {
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Status, EnumStockStatus.DISCARDED),
            mongoUpdate.Set(x => x.DiscardReason, discardReason),
            mongoUpdate.Set(x => x.DiscardDateTime, discardDateTime),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Produto descartado pelo motivo: " + discardReason
            })
        };

        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Records an uninstallation for the listed items. Status goes back to AVAILABLE and State
    /// becomes RETURNED, along with who uninstalled them, when, and whether they are defective.
    /// </summary>
    public void UninstallEquipment(List<string> stockIds, string creatorId, string creatorName, string uninstallerId,
        string uninstallerName, DateTime uninstallDateTime, bool isDefective)
    {
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Status, EnumStockStatus.AVAILABLE),
            mongoUpdate.Set(x => x.State, EnumStockState.RETURNED),
            mongoUpdate.Set(x => x.UninstallerId, ObjectId.Parse(uninstallerId)),
            mongoUpdate.Set(x => x.UninstallerName, uninstallerName),
            mongoUpdate.Set(x => x.UninstallDateTime, uninstallDateTime),
            mongoUpdate.Set(x => x.IsDefective, isDefective),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Produto desinstalado pelo técnico: " + uninstallerName + " | Na data de: " + uninstallDateTime
            })
        };

        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Sets the status on all listed items and appends the history entry exactly as the caller
    /// built it. No user or timestamp is filled in here.
    /// </summary>
    public void UpdateStatus(List<string> stockIds, EnumStockStatus status, StockHistory history)
    {
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Status, status),
            mongoUpdate.AddToSet(x => x.History, history)
        };

        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Overwrites Observation and Attachments on the listed items without adding history. Omitting
    /// attachments sets the field to null and clears any stored list.
    /// </summary>
    public void UpdateExistingProduct(List<string> stockIds, string observation, List<string> attachments = null)
    {
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Observation, observation),
            mongoUpdate.Set(x => x.Attachments, attachments)
        };

        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Replaces a whole stock document after editing its main fields. SerialNumber, attachments,
    /// links and dates not passed here keep their stored values because the loaded document is
    /// written back. If the id matches no document, currentStock is null and the first assignment
    /// throws.
    /// </summary>
    public void Update(string id, string creatorId, string creatorName, EnumStockStatus status, EnumStockState state,
        string productId, string productName, string productCode, EnumProductType? productType,
        string providerId, string providerName, string invoiceNumber, DateTime? purchaseDate, DateTime? deliveryDate,
        DateTime? expectedDeliveryDateTime, int freightValue, int value, string observation)
    {
        var currentStock = Get( id);
        currentStock.Status = status;
        currentStock.State = state;
        currentStock.ProductId = string.IsNullOrEmpty(productId) ? null : ObjectId.Parse(productId);
        currentStock.ProductName = productName;
        currentStock.ProductCode = productCode;
        currentStock.ProductType = productType;
        currentStock.ProviderId = string.IsNullOrEmpty(providerId) ? null : ObjectId.Parse(providerId);
        currentStock.ProviderName = providerName;
        currentStock.InvoiceNumber = invoiceNumber;
        currentStock.PurchaseDateTime = purchaseDate;
        currentStock.DeliveryDateTime = deliveryDate;
        currentStock.FreightValue = freightValue;
        currentStock.Value = value;
        currentStock.Observation = observation;
        currentStock.ExpectedDeliveryDateTime = expectedDeliveryDateTime;
        // Must run after all assignments above. SetStockHistory re-reads the stored document and
        // compares it with this edited object, so a field set later would not produce a history
        // entry.
        currentStock.History = SetStockHistory(creatorId, creatorName, id, currentStock);

        // Replace writes the whole object, including the history list returned by SetStockHistory,
        // in one operation.
        MongoReplace(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), currentStock);
    }

    /// <summary>
    /// Like SendDiscard, but the caller chooses the status. No reason or discard date is stored,
    /// and the history text names the product.
    /// </summary>
    public void DiscardEquipment(List<string> stockIds, string creatorId, string creatorName, EnumStockStatus status, string productName)
    {
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Status, status),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Produto " + productName + " descartado."
            })
        };

        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Sets the caller-given status on the listed items and logs a delivery confirmation naming the
    /// product and recipient.
    /// </summary>
    public void ConfirmEquipmentDelivery(List<string> stockIds, string creatorId, string creatorName, EnumStockStatus status, string productName, string carrierName)
    {
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Status, status),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = $"Recebimento do produto {productName} ao destinatário {carrierName} confirmado." 
            })
        };

        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Sets the caller-given status on the listed items and logs that the product was installed.
    /// </summary>
    public void ConfirmEquipmentInstallation(List<string> stockIds, string creatorId, string creatorName, EnumStockStatus status, string productName)
    {
        var update = new List<UpdateDefinition<Stock>>
        {
            mongoUpdate.Set(x => x.Status, status),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Produto " + productName + " instalado."
            })
        };

        MongoUpdate(mongoFilter.In(x => x.Id, stockIds.Select(ObjectId.Parse)), mongoUpdate.Combine(update));
    }

    /// <summary>
    /// Returns the items linked to a service order. Items sent without an order hold ObjectId.Empty
    /// and so never match a real order id.
    /// </summary>
    public List<Stock> GetAllByOrder(string orderId)
    {
        return MongoList(mongoFilter.Eq(x => x.ServiceOrderId, ObjectId.Parse(orderId)));
    }

    /// <summary>
    /// Relinks one item to an installer and client. Here an empty id clears the link to null
    /// instead of throwing, which differs from SendEquipment. The change is logged with a fixed
    /// description.
    /// </summary>
    public void UpdateLinkInformation(string id, string creatorId, string creatorName, string installerId, string installerName, string clientId, string clientName)
    {
        var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));

        var update = mongoUpdate.Combine(
            mongoUpdate.Set(x => x.InstallerId, string.IsNullOrEmpty(installerId) ? null : ObjectId.Parse(installerId)),
            mongoUpdate.Set(x => x.InstallerName, installerName),
            mongoUpdate.Set(x => x.ClientId, string.IsNullOrEmpty(clientId) ? null : ObjectId.Parse(clientId)),
            mongoUpdate.Set(x => x.ClientName, clientName),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Atualizado informações de vínculo"
            }));

        MongoUpdate(filter, update);
    }

    /// <summary>
    /// Sets the serial number on one item and logs it. No uniqueness check is made here;
    /// SerialNumberExists is the separate check.
    /// </summary>
    public void UpdateSerialNumber(string id, string creatorId, string creatorName, string serialNumber)
    {
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Combine(
            mongoUpdate.Set(x => x.SerialNumber, serialNumber),
            mongoUpdate.AddToSet(x => x.History, new StockHistory
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = "Número de serie " + serialNumber + " vínculado"
            })));
    }

    /// <summary>
    /// Exact, case-sensitive match across all companies, since no CompanyId clause is added. The
    /// report's serial filter, by contrast, is a case-insensitive substring match.
    /// </summary>
    public bool SerialNumberExists(string serialNumber)
    {
        return MongoCount(mongoFilter.Eq(x => x.SerialNumber, serialNumber)) > 0;
    }

    /// <summary>
    /// Builds the history list for Update. It loads the stored document again, walks every public
    /// property of Stock by reflection, and appends one entry for each tracked property whose value
    /// differs from stockUpdated. Properties not named in the switch, such as ProductName or
    /// SerialNumber, change without logging. The stored history is the list that gets extended and
    /// returned.
    /// </summary>
    public List<StockHistory> SetStockHistory(string updatedId, string updatedName, string id, Stock stockUpdated)
    {
        var stock = Get(id);
        // A document with no history gets a new list, so the result is never null.
        var result = stock.History ?? new List<StockHistory>();

        foreach (var prop in stock.GetType().GetProperties())
        {
            var propName = prop.Name;
            var propValue = prop.GetValue(stock);
            var newPropValue = prop.GetValue(stockUpdated);
            // Values are compared by their ToString text, and two nulls count as equal. DateTime
            // text drops sub-second detail, so two dates differing only in milliseconds count as
            // unchanged.
            if (newPropValue?.ToString() == propValue?.ToString()) continue;

            switch (propName)
            {
                // Case labels must match property names exactly. A renamed property would silently
                // stop producing entries.
                case "Status":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Situação alterado para " + stockUpdated.StatusName,
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                case "State":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Estado alterado para " + stockUpdated.StateName,
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                // Triggered by a change of ProductId, but the description uses the new
                // ProductName. A name-only edit with the same id logs nothing.
                case "ProductId":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Produto alterado para " + stockUpdated.ProductName,
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                case "ProviderId":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Fornecedor alterado para " + stockUpdated.ProviderName,
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                case "InvoiceNumber":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Numero da nota alterado para " + stockUpdated.InvoiceNumber,
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                // The comparison uses the stored PurchaseDateTime, while the text shows
                // LocalPurchaseDateTime as dd/MM/yyyy HH:mm, or an empty string when it is null.
                // The two date cases below follow the same pattern.
                case "PurchaseDateTime":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Data da compra alterado para " + (stockUpdated.LocalPurchaseDateTime?.ToString("dd/MM/yyyy HH:mm") ?? string.Empty),
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                case "DeliveryDateTime":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Data da entrega alterado para " + (stockUpdated.LocalDeliveryDateTime?.ToString("dd/MM/yyyy HH:mm") ?? string.Empty),
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                case "ExpectedDeliveryDateTime":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Previsão de entrega alterado para " + (stockUpdated.LocalExpectedDeliveryDateTime?.ToString("dd/MM/yyyy HH:mm") ?? string.Empty),
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                // FreightValue is compared as an int. For example, 1500 and 2000 have different
                // text, so one entry is added using FreightValueFormatted for display.
                case "FreightValue":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Frete alterado para " + stockUpdated.FreightValueFormatted,
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                case "Value":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Valor alterado para " + stockUpdated.ValueFormatted,
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
                case "Observation":
                    result.Add(new StockHistory
                    {
                        UserId = ObjectId.Parse(updatedId),
                        UserName = updatedName,
                        Description = "Observação alterado para " + stockUpdated.Observation,
                        DateTime = DateTimeUtil.UtcNow
                    });
                    break;
            }
        }

        // Contains the stored entries plus at most one new entry per changed tracked property.
        // Editing status and value together, for example, yields two new entries.
        return result;
    }
}
