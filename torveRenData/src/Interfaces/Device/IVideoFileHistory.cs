/*
 * Declares the contract for per-device lists of video file names. The lists are read whole, for
 * one date, or over an Interval, and written through Insert, Update or InsertOrUpdate.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IVideoFileHistory
    {
        VideoFileHistory Get(string deviceId);
        List<string> GetFilesByDate(string deviceId, System.DateTime date);
        List<string> GetFileHistoryByPeriod(string deviceId, Interval interval);
        void Insert(VideoFileHistory videoFileHistory);
        void Update(string deviceId, List<string> fileHistory);
        /// <summary>
        /// Takes the same device id and file list as Update.
        /// </summary>
        void InsertOrUpdate(string deviceId, List<string> fileHistory);
    }

}
