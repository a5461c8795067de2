/*
 * Declares storage operations for Crop records, including attaching a CropArea to an existing crop
 * and listing crops per user.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ICrop
    {
        void Insert(Crop crop);
        void Update(Crop crop);
        void AddArea(string cultureId, CropArea area);
        void Delete(string id);
        List<Crop> GetAll(string userId);
        Crop Get(string id);
    }
}
