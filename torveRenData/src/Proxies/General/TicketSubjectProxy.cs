/*
 * Creates and lists ticket subjects, each bound to a ticket type by its ObjectId, through the
 * Mongo base class. Add checks both labels, builds the document and inserts it. GetAll reads back
 * the visible subjects of one type, ordered by the Portuguese label.
 */
using System.Linq;
using System.Collections.Generic;

using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;

using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.General
{
    public class TicketSubjectProxy : MongoBase<TicketSubject, MongoSecondary>, ITicketSubject
    {
        public TicketSubjectProxy() : base(true, true, true) { }

        public TicketSubject Add(string typeId, string valuePt, string valueEn)
        {
            // Both labels are checked before typeId is parsed, so a rejected label is reported
            // ahead of any ObjectId.Parse failure.
            Asserter.Check(valuePt, 1, 500);
            Asserter.Check(valueEn, 1, 500);

            var data = new TicketSubject()
            {
                ID_TicketType = ObjectId.Parse(typeId),
                ValueEN = valueEn,
                ValuePT = valuePt
            };

            MongoAdd(data);

            return data;
        }

        public List<TicketSubject> GetAll(string typeId)
        {
            // A subject counts as visible when Hidden is missing or false, so documents that never
            // had the flag still appear. A typeId that is not a valid ObjectId throws here.
            return MongoSelect(Query.And(Query.EQ(PropertyName(x => x.ID_TicketType), ObjectId.Parse(typeId)), Query.Or(Query.NotExists(PropertyName(x => x.Hidden)), Query.EQ(PropertyName(x => x.Hidden), false))))
                .OrderBy(x => x.ValuePT)
                .ToList();
        }
    }
}
