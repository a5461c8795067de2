/*
 * Declares user file storage on MongoDB GridFS. Add takes a Stream plus metadata and returns the
 * UserFile, Get, Update and Delete use the file id, and Exists checks by name.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Criteria;
using MongoDB.Driver.GridFS;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserFile
    {
        _torveRen.Common.Domain.UserFile Add(
            string userId, 
            string name, 
            string extension, 
            int size, 
            Stream stream, 
            _torveRen.Common.Enumerator.EnumFileType type, 
            _torveRen.Common.Data.General.LatLngData position = null, 
            string annotation = null, 
            string invoiceNumber = null, 
            string nakedText = null);
        
        void Delete(string fileId);
        
        void Update(string fileId, string fileName, _torveRen.Common.Data.General.LatLngData position = null, string annotation = null);

        /// <summary>
        /// Takes a gridfsId, not the fileId used by Update and Delete, and the new content as one
        /// whole byte array.
        /// </summary>
        void UpdateStream(string gridfsId, byte[] buffer);
        
        _torveRen.Common.Domain.UserFile Get(string fileId);
        
        bool Exists(string name);

        MongoGridFSFileInfo GetGridFs(string gridfsId);

        /// <summary>
        /// GetAll either pages and sorts one user's files or fetches files by a list of invoice
        /// ids.
        /// </summary>
        List<_torveRen.Common.Domain.UserFile> GetAll(string userId, Paging paging, Sorting<_torveRen.Common.Domain.UserFile> sorting);
        List<_torveRen.Common.Domain.UserFile> GetAll(List<string> invoicesId);

        List<_torveRen.Common.Domain.UserFile> Search(string query);
    }
}
