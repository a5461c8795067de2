/*
 * Declares storage of proposals. Add takes contact details, DeviceProposalData products, a
 * reminder and a file given as name, extension and Stream. GetGridFs fetches a stored file's
 * MongoGridFSFileInfo by its GridFS id.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Criteria;
using MongoDB.Driver.GridFS;
using System;
using System.Collections.Generic;
using System.IO;

namespace _torveRen.Data.Interfaces.General
{
    public interface IProposal
    {
        Proposal Add(string userId, string email, string telephone, string name, string subject, string message, List<DeviceProposalData> products, string fileName, string extension, Stream stream, DateTime reminder, string comment);
        void Update(string proposalId, string comment, DateTime reminder);
        /// <summary>
        /// Close takes the closing EnumProposalStatus and a comment; both GetAll overloads filter
        /// by status and page with Paging.
        /// </summary>
        void Close(string proposalId, string comment, EnumProposalStatus status);
        Proposal Get(string proposalId);
        MongoGridFSFileInfo GetGridFs(string gridfsId);
        List<Proposal> GetAll(EnumProposalStatus status, Paging paging);
        List<Proposal> GetAll(string userId, EnumProposalStatus status, Paging paging);
    }
}
