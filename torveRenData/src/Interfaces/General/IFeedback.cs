/*
 * Declares storage of user feedback carrying page URL, image data, comment and browser, with
 * listing paged through the Paging criteria.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Criteria;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IFeedback
    {
        Feedback Add(string userId, string url, string imageData, string comment, string browser);
        void Delete(string feedbackId);
        Feedback Get(string feedbackId);
        List<Feedback> GetAll(Paging paging);
    }
}
