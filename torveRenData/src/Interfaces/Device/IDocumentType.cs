namespace _torveRen.Data.Interfaces.Device
{
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;

    /// <summary>
    /// Data-access contract for the document types of each owner.
    /// </summary>
    public interface IDocumentType
    {

        /// <summary>
        /// Adiciona um tipo de documento.
        /// </summary>
        /// <param name="userId">Do usuário que receberá este documento</param>
        /// <param name="creatorId">Do usuário que criou este documento</param>
        /// <param name="documentTypeName"></param>
        /// <param name="updateUserId">Do usuário que está adicionando. Deve ser igual ao userId</param>
        /// <param name="updateUserName"></param>
        DocumentType Add(string userId, string creatorId, string documentTypeName, string updateUserId, string updateUserName);


        /// <summary>
        /// Atualiza um tipo de documento.
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="documentTypeName"></param>
        /// <param name="updateUserId">Do usuário que está adicionando. Deve ser igual ao userId</param>
        /// <param name="updateUserName"></param>
        DocumentType Update(string typeId, string documentTypeName, string updateUserId, string updateUserName);

        /// <summary>
        /// Remove um tipo de documento.
        /// </summary>
        void Delete(string typeId);

        /// <summary>
        /// Retorna um tipo de documento com os dados informados.
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        DocumentType Get(string typeId);

        /// <summary>
        /// Retorna todos os tipos de documento do usuário
        /// </summary>
        List<DocumentType> GetAll(string userId);

        /// <summary>
        /// Verifica se um tipo de documento de um usuário já existe.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        bool Exists(string userId, string name);
    }
}
