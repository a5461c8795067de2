/*
 * Maintains UserCrud records in MongoDB with soft deletion. Add marks a record active, Delete only
 * clears Ativo, and GetAll returns active records alone, while Get by id still finds inactive
 * ones.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using System;

namespace _torveRen.Data.Proxies.User
{
    public class UserCrudProxy : MongoBaseNew<UserCrud>, IUserCrud
    {
        public UserCrudProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(string name, int idade, decimal altura, DateTime dataNascimento)
        {
            var newUser = new UserCrud
            {
                Name = name,
                Idade = idade,
                Altura = altura,
                DataNascimento = dataNascimento,
                Ativo = true
            };

            MongoInsert(newUser);
        }

        public System.Collections.Generic.List<UserCrud> GetAll()
        {
            var list = MongoList(mongoFilter.Eq(x => x.Ativo, true));
            return list;
        }

        public UserCrud Get(string userCrudId)
        {
            // There is no Ativo filter here, so a soft-deleted record is still returned.
            var entity = MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(userCrudId)));
            return entity;
        }

        /// <summary>
        /// Ativo is left untouched, so editing a deleted record does not make it active again.
        /// </summary>
        public void Update(string userCrudId, string name, int idade, decimal altura, DateTime dataNascimento)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(userCrudId)),
                mongoUpdate.Combine(
                                    mongoUpdate.Set(x => x.Name, name),
                                    mongoUpdate.Set(x => x.Idade, idade),
                                    mongoUpdate.Set(x => x.Altura, altura),
                                    mongoUpdate.Set(x => x.DataNascimento, dataNascimento)));
        }

        public void Delete(string userCrudId)
        {
            // Deletion is logical: the document stays in the collection with Ativo set to false,
            // and GetAll stops listing it.
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(userCrudId)),
                mongoUpdate.Set(x => x.Ativo, false));
        }
    }
}
