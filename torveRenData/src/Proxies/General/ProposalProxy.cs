/*
 * Stores customer proposals in MongoDB, each with one attached file kept in GridFS. Add uploads
 * the stream first so the new GridFS id can be written into the proposal, then inserts the
 * proposal with SUBMITTED status. Update and Close load the stored proposal with Get, change it in
 * memory and save the whole document back. Both append the new comment under a separator line
 * instead of overwriting it, so the comment field grows as a running log. The list methods filter
 * by status, and optionally by user, one page at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Driver.GridFS;
using MongoDB.Driver.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;

namespace _torveRen.Data.Proxies.General
{
    public class ProposalProxy : MongoBase<Proposal, MongoSecondary>, IProposal
    {
        public ProposalProxy() : base(true, true, true, false)
        {
        }

        #region Public Methods

        /// <summary>
        /// Insere uma nova proposta
        /// </summary>
        public Proposal Add(string userId, string email, string telephone, string name, string subject, string message, List<DeviceProposalData> products,
            string fileName, string extension, Stream stream, System.DateTime reminder, string comment)
        {
            // Upload reads from the stream's current position, so a stream that has already been
            // read would otherwise store an empty or cut-off file.
            stream.Position = 0;  //GridFS se perde se não setar isso, ao chamar o Upload
            // Lowercased so that, for example, "PDF" and "pdf" are stored the same way; a null
            // extension throws here, before anything is uploaded.
            extension = extension.ToLower();

            // The id returned by the upload links the proposal to its file, so the upload has to
            // finish before the proposal is built.
            var fileId = (ObjectId)database.GridFS.Upload(stream, fileName).Id;

            Proposal item = new()
            {
                ID_User = ObjectId.Parse(userId),
                ID_File = fileId,
                Name = name,
                Extension = extension,
                CreationTime = DateTimeUtil.UtcNow,
                Telephone = telephone,
                Email = email,
                Message = message,
                FileName = fileName,
                Status = (int)EnumProposalStatus.SUBMITTED,
                Subject = subject,
                Products = products,
                Comment = comment,
                ReminderTime = reminder
            };

            MongoAdd(item);

            return item;
        }

        /// <summary>
        /// Update a Proposal
        /// </summary>
        public void Update(string proposalId, string comment, System.DateTime reminder)
        {
            // Get throws when the id is not a valid ObjectId or matches no proposal, so nothing is
            // saved in either case.
            Proposal item = Get(proposalId);

            item.ReminderTime = reminder;
            item.UpdateTime = DateTimeUtil.UtcNow;
            // Appends rather than replaces. With "A" stored and "B" passed, the result is "A", a
            // newline, the separator, a newline, then "B"; with nothing stored, it is just "B".
            item.Comment = !string.IsNullOrEmpty(item.Comment) ? item.Comment + System.Environment.NewLine +
                "=========================" + System.Environment.NewLine + comment : comment;

            MongoSave(item);
        }

        /// <summary>
        /// Encerra uma proposta
        /// </summary>
        public void Close(string proposalId, string comment, EnumProposalStatus status)
        {
            Proposal item = Get(proposalId);
            // Status takes whatever value the caller passes, and CloseTime is stamped on every
            // call, even when the proposal was already closed.
            item.Status = status.ToInt();
            item.CloseTime = DateTimeUtil.UtcNow;
            item.Comment = !string.IsNullOrEmpty(item.Comment) ? item.Comment + System.Environment.NewLine +
                "=========================" + System.Environment.NewLine + comment : comment;

            MongoSave(item);
        }

        /// <summary>
        /// Obtém proposta
        /// </summary>
        public Proposal Get(string proposalId)
        {
            return MongoSelect(x => x.ID == ObjectId.Parse(proposalId)).First();
        }

        /// <summary>
        /// Retorna informações do arquivo guardado no mongo
        /// </summary>
        public MongoGridFSFileInfo GetGridFs(string gridfsId)
        {
            // Matches the GridFS entry whose field named after Proposal's ID property equals the
            // given id, so the value to pass is the file id kept in a proposal's ID_File.
            return database.GridFS.FindOne(Query.EQ(PropertyName<Proposal>(x => x.ID), ObjectId.Parse(gridfsId)));
        }

        /// <summary>
        /// Lista as propostas
        /// </summary>
        public List<Proposal> GetAll(EnumProposalStatus status, Paging paging)
        {
            // Sorting by CreationTime runs on what MongoSelect returns for this page, so records
            // are ordered oldest first within the page.
            return MongoSelect(x => x.Status == status.ToInt(), paging).OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Lista as propostas de um mesmo usuario
        /// </summary>
        public List<Proposal> GetAll(string userId, EnumProposalStatus status, Paging paging)
        {
            // Same as the status-only listing, with the user filter added. Ordering again applies
            // within the returned page.
            return MongoSelect(x => x.ID_User == ObjectId.Parse(userId) && x.Status == status.ToInt(), paging).OrderBy(x => x.CreationTime).ToList();
        }

        #endregion

        #region Private Methods

        internal void CreateIndexes()
        {
        }

        #endregion
    }
}
