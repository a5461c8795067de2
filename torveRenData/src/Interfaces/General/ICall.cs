/*
 * Declares the contract for call records. It adds one with an entry flag, line, number and start
 * and end times, and lists a user's calls through Paging.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Criteria;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ICall
    {
        Call Add(string userId, bool isEntry, string line, string number, DateTime startTime, DateTime endTime);
        List<Call> GetAll(string userId, Paging paging);
    }
}
