using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    /// <summary>
    /// Proxy para acesso aos dados de relatórioa automáticos.
    /// </summary>
    public class AutomaticReportProxy : MongoBaseNew<AutomaticReport>, IAutomaticReport
    {
        #region Construtores

        public AutomaticReportProxy() : base(true)
        {
        }

        #endregion

        /// <summary>
        /// Adiciona uma nova configuração de relatório automático.
        /// </summary>
        /// <param name="userId">ID do usuário do relatório.</param>
        /// <param name="type">Tipo do relatório.</param>
        /// <param name="periodicity">Periodicidad</param>
        /// <param name="users">Usuários do relatório.</param>
        /// <param name="devices">Dispositivos do relatório.</param>
        /// <param name="emails">Email do relatório.</param>
        /// <param name="emailBody">Corpo da mensagem</param>
        /// <param name="observation">Observação digitada pelo usuario</param>
        /// <param name="events">Eventos para o relatorio de eventos</param>
        /// <param name="onlySpeedExceeded">Droplist</param>
        /// <param name="updaterId">Id da pessoa que fez a atualização</param>
        /// <param name="updaterName">Nome da pessoa que fez a atualização</param>
        public void Add(string                 userId,
                        string                 updaterId,
                        string                 updaterName,
                        List<EnumReportType>   type,
                        List<EnumReportPeriodicity> periodicity,
                        Dictionary<string, string> users,
                        List<string>           devices,
                        List<string>           emails,
                        string                 emailBody,
                        string                 observation,
                        List<EnumEventLogType> events,
                        bool                   onlySpeedExceeded = false)
        {
            // Builds a full document; LastSentTime is not set here, so a new report stays at that
            // field's default until the last-send overload of Update writes it.
            var report = new AutomaticReport
            {
                Type           = type,
                UpdateTime     = DateTimeUtil.UtcNow,
                Observation    = observation,
                Periodicity    = periodicity,
                Users          = users,
                UserId         = ObjectId.Parse(userId),
                UpdaterId      = ObjectId.Parse(updaterId),
                UpdaterName    = updaterName,
                Emails         = emails,
                EmailBody      = emailBody,
                Devices        = devices,
                OnlySpeedExceeded = onlySpeedExceeded,
                Events         = events
            };

            // The id is not set by this method, so the new report's id is never returned to the
            // caller.
            MongoInsert(report);
        }

        /// <summary>
        /// Atualiza a configuração de um relatório automático.
        /// </summary>
        /// <param name="reportId">ID do relatório automático.</param>
        /// <param name="updaterId">Id da pessoa que fez a atualização</param>
        /// <param name="updaterName">Nome da pessoa que fez a atualização</param>
        /// <param name="type">Tipo do relatório.</param>
        /// <param name="periodicity">Periodicidad</param>
        /// <param name="users">Usuários do relatório.</param>
        /// <param name="devices">Dispositivos do relatório.</param>
        /// <param name="emails">Email do relatório.</param>
        /// <param name="emailBody">Corpo da mensagem</param>
        /// <param name="observation">Observação do relatório.</param>
        /// <param name="events">Eventos para o relatorio de eventos</param>
        /// <param name="onlySpeedExceeded">Droplist</param>
        public void Update(string reportId,
                           string updaterId,
                           string updaterName,
                           List<EnumReportType> type,
                           List<EnumReportPeriodicity> periodicity,
                           Dictionary<string, string> users,
                           List<string> devices,
                           List<string> emails,
                           string emailBody,
                           string observation,
                           List<EnumEventLogType> events,
                           bool onlySpeedExceeded = false)
        {
            // Overwrites every editable field. A caller that passes null for a list or dictionary
            // stores null rather than keeping the old value. UserId and LastSentTime are left
            // untouched, so an edit never moves a report to another owner or resets its send
            // history.
            MongoUpdate(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId))
                ),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdaterId,    ObjectId.Parse(updaterId)),
                    mongoUpdate.Set(x => x.UpdaterName,  updaterName),
                    mongoUpdate.Set(x => x.Type,         type),
                    mongoUpdate.Set(x => x.Periodicity,  periodicity),
                    mongoUpdate.Set(x => x.Observation,  observation),
                    mongoUpdate.Set(x => x.Users,        users),
                    mongoUpdate.Set(x => x.EmailBody,    emailBody),
                    mongoUpdate.Set(x => x.Emails,       emails),
                    mongoUpdate.Set(x => x.Devices,      devices),
                    mongoUpdate.Set(x => x.OnlySpeedExceeded, onlySpeedExceeded),
                    mongoUpdate.Set(x => x.UpdateTime,   DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.Events,       events)
                )
            );
        }

        /// <summary>
        /// Atualiza a data de último envio.
        /// </summary>
        /// <param name="reportId">ID do relatório automático.</param>
        /// <param name="lastSentTime">Data e hora do último envio.</param>
        public void Update(string reportId, DateTime lastSentTime)
        {
            // Touches only LastSentTime, so recording a send cannot undo a settings edit made
            // meanwhile. A reportId that matches no document changes nothing.
            MongoUpdate(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId))
                ),
                mongoUpdate.Set(x => x.LastSentTime, lastSentTime)
            );
        }

        /// <summary>
        /// Deleta a configuração de um relatório automático.
        /// </summary>
        /// <param name="reportId">ID do relatório automático.</param>
        public void Delete(string reportId)
        {
            // ObjectId.Parse throws FormatException on a malformed id, as it does in every method
            // here that takes a string id.
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)));
        }

        /// <summary>
        /// Recupera a configuração de um relatório automático.
        /// </summary>
        /// <param name="reportId">ID do relatório automático.</param>
        /// <returns>Objeto de um relatório automático.</returns>
        public AutomaticReport Get(string reportId)
        {
            // Returns null when no report has this id.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)));
        }

        /// <summary>
        /// Recupera as configurações dos relatórios automáticos de um usuário.
        /// </summary>
        /// <param name="userId">ID do usuário.</param>
        /// <returns>Lista de relatórios automáticos do usuário.</returns>
        public List<AutomaticReport> GetAll(string userId)
        {
            // A user with no reports gets an empty list. The And wraps a single condition, so it
            // adds nothing to the match.
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))));
        }

        /// <summary>
        /// Recupera as configurações de todos os relatórios automáticos.
        /// </summary>
        /// <returns>Lista de relatórios automáticos.</returns>
        public List<AutomaticReport> GetAll()
        {
            // Loads every report in the collection with no paging, so memory grows with the total
            // number of reports.
            return MongoList(mongoFilter.Empty);
        }
        

        #region Indexes

        internal void CreateIndexes()
        {
            // Supports GetAll(userId), which filters only on UserId.
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId));
        }

        #endregion
    }
}
