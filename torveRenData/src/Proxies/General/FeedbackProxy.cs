/*
 * Records user feedback (page url, image data, comment and browser) and reads or removes it by id,
 * using the query-builder Mongo base on the secondary connection type. Add builds the entity with
 * the parsed user id and the current UTC time, stores it and returns it. GetAll returns one page
 * of all feedback, oldest first.
 */
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using _torveRen.Common.Domain;
using MongoDB.Bson;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Utilities;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.General
{
    public class FeedbackProxy : MongoBase<Feedback, MongoSecondary>, IFeedback
    {
        public FeedbackProxy() : base(true, true, true, false)
        {
        }

        public Feedback Add(string userId, string url, string imageData, string comment, string browser)
        {
            // ObjectId.Parse throws on a malformed userId, so nothing is stored in that case.
            Feedback _Feedback = new Feedback
            {
                ID_User = ObjectId.Parse(userId),
                Url = url,
                ImageData = imageData,
                Comment = comment,
                Browser = browser,
                CreationTime = _torveRen.Common.Utilities.DateTimeUtil.UtcNow
            };

            MongoAdd(_Feedback);
            return _Feedback;
        }

        public void Delete(string feedbackId)
        {
            MongoDelete(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(feedbackId)));
        }

        public Feedback Get(string feedbackId)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(feedbackId)), true);
        }
        
        public List<Feedback> GetAll(Paging paging)
        {
            // The ascending sort on CreationTime puts the oldest feedback first, and the paging
            // applies to that order.
            return MongoSelect(paging, new Sorting<Feedback>(x => x.CreationTime, EnumSortOrder.ASC)).ToList();
        }

        internal void CreateIndexes()
        {
        }
    }
}
