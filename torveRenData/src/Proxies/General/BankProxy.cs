using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    /// <summary>
    /// Proxy para armazenar informações de bancos
    /// </summary>
    public class BankProxy : MongoBaseNew<Bank>, IBank
    {
        #region Construtores

        public BankProxy() : base(true)
        {
        }

        #endregion

        /// <summary>
        /// Metodo para salvar as informações de bancos.
        /// </summary>
        /// <param name="bank">Banco a atualizar</param>
        /// <param name="bulkNumber">Minutos de ocupação do número de massa</param>
        /// <param name="numberOfSends">Total de Envios do Número de Massa</param>
        /// <param name="lastSendingTime">Ultima vez que foi enviado</param>
        public void Save(EnumBank bank, int bulkNumber, int numberOfSends, DateTime lastSendingTime)
        {
            // The full date and time passed in is kept, converted to UTC. For example, a send at
            // 15:40 is stored as 15:40 of that day, before the UTC conversion.
            lastSendingTime = DateTimeUtil.ToUtc(lastSendingTime);
            
            // Upsert with a filter on Type keeps one document per bank: the first Save creates it
            // and later calls overwrite it. The Set on Type is what gives an inserted document its
            // bank. The three counters are replaced, not incremented, so callers must pass the
            // running totals.
            MongoUpdate(mongoFilter.Eq(x => x.Type, bank),
                             mongoUpdate.Combine(
                                                 mongoUpdate.Set(x => x.Type,            bank),
                                                 mongoUpdate.Set(x => x.BulkNumber,      bulkNumber),
                                                 mongoUpdate.Set(x => x.NumberOfSends,   numberOfSends),
                                                 mongoUpdate.Set(x => x.LastSendingTime, lastSendingTime)), 
                        new UpdateOptions { IsUpsert = true});
        }

        /// <summary>
        /// Metodo para buscar informações de necessárias
        /// para a robo encaminhar para o aplicativo
        /// </summary>
        /// <param name="bank">Banco a atualizar</param>
        /// <returns></returns>
        public Bank Get(EnumBank bank)
        {
            // Returns null for a bank that has never been saved.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Type, bank));
        }

        #region Indexes

        internal void CreateIndexes()
        {
            var keys = mongoIndexKeys.Ascending(x => x.Type);
            // The unique index makes a second document for the same bank fail to insert, which
            // backs the one-per-bank rule relied on by Save and Get.
            MongoIndex(keys, new CreateIndexOptions { Unique = true });
        }

        #endregion
    }
}
