using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Driver.GridFS;

namespace _torveRen.Data.Proxies.User
{
    /// <summary>
    /// Proxy para arquivos de usuários.
    /// </summary>
    public class UserFileProxy : MongoBase<UserFile, MongoPrimary>, IUserFile
    {
        public UserFileProxy() : base(true, true, true, false)
        {
        }

        /// <summary>
        /// Cria arquivo do usuário.
        /// </summary>
        /// <param name="userId">Identificador do usuário.</param>
        /// <param name="name">Nome do arquivo.</param>        
        /// <param name="extension">Extensão do arquivo.</param>
        /// <param name="size">Tamanho(Byte) do arquivo.</param>
        /// /// <param name="position">Localização(Lat/Lng)) do arquivo.</param>
        /// <param name="stream">Arquivo.</param>
        /// <param name="type">Tipo de arquivo.</param>
        /// <param name="annotation">Anotação.</param>
        /// <param name="invoiceNumber">invoice (Nota Fiscal).</param>
        /// <param name="nakedText">Texto sem formatação.</param>
        /// <returns>UserFile.</returns>
        public UserFile Add(
            string userId,
            string name,
            string extension,
            int size,
            Stream stream,
            EnumFileType type,
            LatLngData position = null,
            string annotation = null,
            string invoiceNumber = null,
            string nakedText = null)
        {
            // Rewinds the stream so the upload starts at byte 0 even if the caller already read
            // it, for example to compute size. The stream must therefore be seekable.
            stream.Position = 0;

            // The extension is always stored in lower case, so any lookup by extension has to use
            // lower case too.
            extension = extension.ToLower();

            // The id is generated here rather than by GridFS so the same value can be put in
            // ID_File before the metadata document exists.
            var gridFsId = ObjectId.GenerateNewId();

            // The content is uploaded before the metadata is inserted. If the upload throws, no
            // UserFile is written. If MongoAdd fails afterwards, the GridFS file stays behind with
            // nothing pointing to it.
            database.GridFS.Upload(stream, name, new MongoGridFSCreateOptions
            {
                Id = gridFsId
            });

            // Size is stored exactly as the caller passes it and is never checked against the
            // stream length.
            var userFile = new UserFile
            {
                ID_User = ObjectId.Parse(userId),
                ID_File = gridFsId,
                Name = name,
                Extension = extension,
                Size = size,
                CreationTime = DateTimeUtil.UtcNow,
                Type = EnumExtention.ToInt(type),
                Annotation = annotation,
                Position = position,
                NakedText = nakedText,
                InvoiceNumber = invoiceNumber
            };

            MongoAdd(userFile);

            return userFile;
        }

        /// <summary>
        /// Atualiza dados de um arquivo.
        /// </summary>
        /// <param name="fileId">Identificador do arquivo.</param>
        /// <param name="fileName">Nome do arquivo</param>
        /// <param name="position">Localização Lat/Lng do arquivo.</param>
        /// <param name="annotation">Anotação do arquivo.</param>
        public void Update(string fileId, string fileName, LatLngData position = null, string annotation = "")
        {
            // Get returns null for an unknown id, so the assignments below throw in that case.
            var file = Get(fileId);

            file.Name = fileName;
            // Every field is overwritten. Calling without annotation or position clears them, with
            // annotation becoming "" and position becoming null.
            file.Annotation = annotation;
            file.Position = position;

            MongoSave(file);
        }

        /// <summary>
        /// Atualiza o stream do arquivo em bytes.
        /// </summary>
        /// <param name="gridfsId">Identificador do arquivo no gridfs.</param>
        /// <param name="buffer">Array de bytes.</param>
        public void UpdateStream(string gridfsId, byte[] buffer)
        {
            // FindOneById returns null when no GridFS file has this id, and OpenWrite then throws.
            // The UserFile metadata, including Size, is not touched here.
            using (var mongoFile = database.GridFS.FindOneById(ObjectId.Parse(gridfsId)).OpenWrite())
            {
                mongoFile.Write(buffer, 0, buffer.Length);
                mongoFile.SetLength(buffer.Length);
            }
        }

        /// <summary>
        /// Remove arquivo do usuário.
        /// </summary>
        /// <param name="fileId">Identificador do arquivo.</param>
        public void Delete(string fileId)
        {
            var file = Get(fileId);

            // The GridFS content is removed first, using the ID_File taken from the metadata. The
            // ID property name is used as the key field name for the GridFS query.
            database.GridFS.Delete(Query.EQ(PropertyName<UserFile>(x => x.ID), file.ID_File));

            // The metadata is deleted by its own id only after the content is gone.
            MongoDelete(Query.EQ(PropertyName<UserFile>(x => x.ID), ObjectId.Parse(fileId)));
        }

        /// <summary>
        /// Verifica se um arquivo existe pelo nome.
        /// </summary>
        /// <param name="name">Nome do arquivo.</param>
        /// <returns>Retorna true caso o arquivo exista.</returns>
        public bool Exists(string name)
        {
            // The name must match exactly and is compared across all users' files, not those of a
            // single owner.
            return MongoSingle(Query.EQ(PropertyName<UserFile>(x => x.Name), name), true) != null;
        }

        /// <summary>
        /// Obtém o arquivo do usuário.
        /// </summary>
        /// <param name="fileId">Identificador do arquivo.</param>
        /// <returns>UserFile.</returns>
        public UserFile Get(string fileId)
        {
            // FirstOrDefault gives null when no file has this id. A string that is not a valid
            // ObjectId throws in Parse.
            return MongoSelect(x => x.ID == ObjectId.Parse(fileId)).FirstOrDefault();
        }

        /// <summary>
        /// Obtém o arquivo gridfs do usuário.
        /// </summary>
        /// <param name="gridfsId">Identificador do arquivo.</param>
        /// <returns>MongoGridFSFileInfo.</returns>
        public MongoGridFSFileInfo GetGridFs(string gridfsId)
        {
            return database.GridFS.FindOne(Query.EQ(PropertyName<UserFile>(x => x.ID), ObjectId.Parse(gridfsId)));
        }

        /// <summary>
        /// Obtém todos os arquivos do usuário.
        /// </summary>
        /// <param name="userId">Identificador do usuário(Cliente/Motorista).</param>
        /// <param name="paging">Paginação.</param>
        /// <param name="sorting">Ordenação.</param>
        /// <returns>Lista de arquivos.</returns>
        public List<UserFile> GetAll(string userId, Paging paging, Sorting<UserFile> sorting)
        {
            // The paging and sorting are passed through to MongoSelect, and the query is limited
            // to this user's files.
            return MongoSelect(x => x.ID_User == ObjectId.Parse(userId), paging, sorting, false).ToList();
        }

        /// <summary>
        /// Gets all by invoices
        /// </summary>
        /// <param name="invoicesId">Invoices id list.</param>
        /// <returns>List.</returns>
        public List<UserFile> GetAll(List<string> invoicesId)
        {
            // The ids are matched against the file's own ID. An empty list matches nothing.
            // Sorting by CreationTime, oldest first, happens in memory after the query.
            return MongoSelect(Query.In(PropertyName<UserFile>(x => x.ID), invoicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))))
                .OrderBy(x => x.CreationTime)
                .ToList();
        }

        /// <summary>
        /// Search the query.
        /// </summary>
        /// <param name="query">Query.</param>
        /// <returns>List.</returns>
        public List<UserFile> Search(string query)
        {
            // The same mapped, case-insensitive pattern is applied to Name and NakedText. A file
            // matches if either field matches, and results are sorted newest first in memory.
            return MongoSelect(Query.Or(
                    Query.Matches(PropertyName<UserFile>(x => x.Name), BsonRegularExpression.Create(new Regex(Text.MapCharsForRegex(query, false), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))),
                    Query.Matches(PropertyName<UserFile>(x => x.NakedText), BsonRegularExpression.Create(new Regex(Text.MapCharsForRegex(query, false), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)))))
                .OrderByDescending(x => x.CreationTime)
                .ToList();
        }

        #region [ Indexes ]

        internal void CreateIndexes()
        {

        }

        #endregion
    }
}
