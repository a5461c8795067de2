/*
 * Stores brand entries, each holding a list of models, and clears the shared brand cache after
 * each write so that later reads reload the stored data. GetAll reads every stored brand and sorts
 * it by name in memory.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace _torveRen.Data.Proxies.Device
{
    public class FipeProxy : MongoBaseNew<Fipe>, IFipe
    {
        public FipeProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(string name, List<FipeModel> models, EnumFipeType type)
        {
            // Brands added here get a generated FipeId and a key derived from the name, and are
            // flagged with NotFipe.
            Fipe newFipe = new Fipe
            {
                FipeId = (int)Generator.UniqueNumber(6),
                FipeKey = Text.GetTag(name),
                Name = name,
                Models = models,
                NotFipe = true,
                Type = type.ToInt(),
                CreationTime = DateTimeUtil.UtcNow
            };

            MongoInsert(newFipe);

            // The call blocks until the cache is cleared, so callers never read the old brand list
            // right after Add returns. A failure in RemoveAllFipe surfaces here as an
            // AggregateException.
            Task.Run(async () =>
            {
                await FipeCache.RemoveAllFipe();
            }).Wait();
        }

        public void AddModel(string fipeId, string model)
        {
            // The filter compares Id with the raw string, unlike the ObjectId.Parse used in the
            // other proxies.
            MongoUpdate(mongoFilter.Eq(x => x.Id, fipeId),
                        mongoUpdate.AddToSet(x => x.Models, new FipeModel
                        {
                            FipeId = (int)Generator.UniqueNumber(6),
                            FipeKey = Text.GetTag(model),
                            Name = model
                        }));

            Task.Run(async () =>
            {
                await FipeCache.RemoveAllFipe();
            }).Wait();
        }

        public List<Fipe> GetAll()
        {
            // Sorting happens after the whole collection is loaded.
            return MongoList(mongoFilter.Empty).OrderBy(x => x.Name).ToList();
        }
    }
}
