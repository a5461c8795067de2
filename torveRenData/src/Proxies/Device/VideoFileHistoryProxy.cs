/*
 * Keeps one document per device holding a list of video file names, and looks up files by the
 * timestamp each name starts with. A name is expected to begin with a yyyy_MM_dd_HH_mm_ss stamp
 * and to end with an underscore, a channel and an extension. GetFilesByDate narrows the list to a
 * four-minute window around a moment, then keeps the file closest to that moment for each channel.
 * GetFileHistoryByPeriod returns every file in an interval. InsertOrUpdate uses Get to decide
 * between adding the device document and replacing its list.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;


namespace _torveRen.Data.Proxies.Device
{
    public class VideoFileHistoryProxy : MongoBaseNew<VideoFileHistory>, IVideoFileHistory
    {

        public VideoFileHistory Get(string deviceId)
        {
            return this.MongoSingle(this.mongoFilter.Where(x => x.DeviceId == deviceId), false);
        }
        public List<string>? GetFilesByDate(string deviceId, DateTime date)
        {
            var videoHistory = this.MongoSingle(this.mongoFilter.Where(x => x.DeviceId == deviceId), false);
            if (videoHistory == null) return null;

            // The window runs from two minutes before date to two minutes after it, with both
            // bounds included. For a date at 10:00:00, a file stamped 09:58:00 is kept and one
            // stamped 10:02:01 is not.
            var filesWithinInterval = ExtractFilesWithinDateInterval(videoHistory.FileHistory, date.AddMinutes(-2), date.AddMinutes(2));
            if (filesWithinInterval == null) return null;

            return NearestFilesToDate(filesWithinInterval, date);
        }
        public List<string>? GetFileHistoryByPeriod(string deviceId, Interval interval)
        {
            var videoHistory = this.MongoSingle(this.mongoFilter.Where(x => x.DeviceId == deviceId), false);
            if (videoHistory == null) return null;
            // The interval ends pass through DateTimeUtil.ToLocal before being compared with the
            // zone-less stamps parsed from the names. The returned files come in no fixed order.
            var filesWithinInterval = ExtractFilesWithinDateInterval(videoHistory.FileHistory, DateTimeUtil.ToLocal(interval.Start), DateTimeUtil.ToLocal(interval.End));

            return filesWithinInterval;
        }
        private static List<string>? NearestFilesToDate(List<string> files, DateTime date)
        {
            // Files are grouped by channel, and each group is reduced to one file. The result
            // therefore holds exactly one name per channel, or is empty when no file fell in the
            // window. On equal distance Aggregate keeps the earlier candidate. Because the input
            // order comes from a ConcurrentBag, the winner of a tie can vary.
            var groupedFiles = files.GroupBy(GetChannel).ToDictionary(g => g.Key, g => g.ToList());
            Dictionary<string, string> nearestFiles = [];

            foreach (var group in groupedFiles)
            {
                string result = group.Value.Aggregate((prev, curr) =>
                {
                    DateTime prevDate = ParseDatetime(prev);
                    DateTime currDate = ParseDatetime(curr);

                    TimeSpan prevDiff = TimeSpan.FromTicks(Math.Abs((prevDate - date).Ticks));
                    TimeSpan currDiff = TimeSpan.FromTicks(Math.Abs((currDate - date).Ticks));

                    return (currDiff < prevDiff) ? curr : prev;
                });

                nearestFiles.Add(group.Key, result);
            }

            return nearestFiles.Values.ToList();
        }
        /// <summary>
        /// Rebuilds the stamp from the first six underscore-separated parts. A name whose parts do
        /// not fit the format makes ParseExact throw.
        /// </summary>
        private static DateTime ParseDatetime(string filename) => DateTime.ParseExact(string.Join("_", filename.Split('_').Take(6)), "yyyy_MM_dd_HH_mm_ss", null);
        /// <summary>
        /// Takes the text after the last underscore up to its first dot, so a name ending in _2.mp4
        /// gives channel 2.
        /// </summary>
        private static string GetChannel(string filename) => filename.Split('_').Last().Split('.').First();
        private static List<string>? ExtractFilesWithinDateInterval(List<string> files, DateTime start, DateTime end)
        {
            ConcurrentBag<string> resultFiles = [];

            // Names are checked in parallel, so matches are gathered in a ConcurrentBag. A name is
            // skipped silently if it is shorter than 19 characters or if its first 19 characters
            // do not parse as the stamp in the invariant culture.
            _ = Parallel.ForEach(files, file =>
            {
                if (file.Length < 19)
                    return;

                if (!DateTime.TryParseExact(file[..19], "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fileDateTime))
                    return;

                if (start <= fileDateTime && fileDateTime <= end)
                    resultFiles.Add(file);
            });

            return resultFiles is null ? null : [.. resultFiles];
        }

        public void Insert(VideoFileHistory videoFileHistory)
        {
            base.MongoInsert(videoFileHistory);
        }
        public void Update(string deviceId, List<string> fileHistory)
        {
            // Replaces the whole FileHistory list on documents with this DeviceId.
            this.MongoUpdate(this.mongoFilter.Eq(x => x.DeviceId, deviceId), this.mongoUpdate.Set(x => x.FileHistory, fileHistory));
        }
        public void InsertOrUpdate(string deviceId, List<string> fileHistory)
        {
            var videoFileHistory = new VideoFileHistory
            {
                DeviceId = deviceId,
                FileHistory = fileHistory
            };

            // Get decides the branch: with no stored document the new one is inserted, otherwise
            // only its FileHistory is replaced.
            if (Get(deviceId) == null)
                Insert(videoFileHistory);
            else
                Update(deviceId, fileHistory);
        }
    }
}
