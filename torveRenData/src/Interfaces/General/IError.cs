/*
 * Declares storage of logged exceptions, each tagged with an EnumErrorType. The three Add
 * overloads add more context in turn: first user and IP, then controller, action and parameters.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IError
    {
        Error Add(Exception exception, EnumErrorType type);
        Error Add(Exception exception, EnumErrorType type, string userId, string ip);
        Error Add(Exception exception, EnumErrorType type, string userId, string ip, string controllerName, string actionName, List<string> parameters);
        void DeleteAll();
        void Delete(string errorId);
        Error Get(string errorId);
        long GetTotal();
        /// <summary>
        /// GetAll pages one type with skip and limit, while GetTotal takes no type filter.
        /// </summary>
        List<Error> GetAll(EnumErrorType type, int skip, int limit);
    }
}
