namespace _torveRen.Data.Interfaces.Device
{
    using System;
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Enumerator;
    using global::_torveRen.Common.Utilities;

    /// <summary>
    /// Data-access contract for fleet documents and their due-date warnings.
    /// </summary>
    public interface IDocument
    {

        /// <summary>
        /// Inserts a batch of ready-made documents.
        /// </summary>
        void InsertBulk(List<Document> documents);

        /// <summary>
        /// Inserts one ready-made document.
        /// </summary>
        void Insert(Document document);

        /// <summary>
        /// Adiciona um documento.
        /// </summary>
        /// <param name="userId">Da empresa que será visivel o documento</param>
        /// <param name="creatorId">Do usuário que criou o documento</param>
        /// <param name="deviceId"></param>
        /// <param name="deviceName"></param>
        /// <param name="driverId"></param>
        /// <param name="driverName"></param>
        /// <param name="typeId"></param>
        /// <param name="documentName"></param>
        /// <param name="dueDate"></param>
        /// <param name="daysUntilDueWarning">Quantos dias antes do dueDate o sistema deve alertar sobre o documento. Se null, usa o aviso padrão do sistema.</param>
        /// <param name="updateUserId"></param>
        /// <param name="updateUserName"></param>
        /// <param name="attachments">file.path</param>
        Document Add(string userId, string creatorId, string deviceId, string deviceName, string driverId, string driverName, string typeId, string documentName, DateTime dueDate, int? daysUntilDueWarning, string updateUserId, string updateUserName, List<string> attachments);


        /// <summary>
        /// Replaces the editable fields of the document and records who updated it.
        /// </summary>
        void Update(string documentId, string deviceId, string deviceName, string driverId, string driverName, string typeId, string documentName, DateTime dueDate, int? daysUntilDueWarning, string updateUserId, string updateUserName, List<string> attachments);

        /// <summary>
        /// Atualiza status de DueWarning do documento
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="sent">Se deve ou não enviar notificação</param>
        void UpdateDocumentDueWarningSent(string documentId, bool sent);

        /// <summary>
        /// Remove um documento.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="updateUserId"></param>
        /// <param name="updateUserName"></param>
        void Delete(string documentId, string updateUserId, string updateUserName);

        /// <summary>
        /// Overload with no updating user, so nothing records who deleted it.
        /// </summary>
        void Delete(string documentId);

        /// <summary>
        /// Bulk delete that records who deleted the documents.
        /// </summary>
        void DeleteAll(List<string> documentIds, string updateUserId, string updateUserName);

        /// <summary>
        /// Retorna um documento com os dados informados.
        /// </summary>
        /// <param name="documentId"></param>
        /// <returns></returns>
        Document Get(string documentId);

        /// <summary>
        /// Retorna todos os documentos do usuário de acordo com os filtros
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="includeDeleted"></param>
        /// <returns></returns>
        List<Document> GetAll(string userId, List<string> devicesId, List<string> driversId, List<string> typesId, string documentName, Interval interval, EnumDocumentDateFilter? dateFilter = EnumDocumentDateFilter.REGISTRATION_DATE, bool includeDeleted = false, bool includeDocumentsWithWarningSent = true, bool includeOnlyDue = false);

        /// <summary>
        /// Removes one attached file, given by url, from the document.
        /// </summary>
        void DeleteFile(string id, string url);


    }

}
