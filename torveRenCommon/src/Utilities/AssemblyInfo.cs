using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace _torveRen.Common.Utilities
{
    public class AssemblyInfo
    {
        public static List<string> GetAllClasses(string nameSpace)
        {
            Assembly asm = Assembly.GetExecutingAssembly();

            List<string> namespaceList = new List<string>();
            List<string> returnList = new List<string>();

            foreach (Type type in asm.GetTypes())
            {
                if (type.Namespace == nameSpace)
                    namespaceList.Add(type.Name);
            }
            foreach (var item in namespaceList)
            {
                returnList.Add(item);
            }
            return returnList;
        }

        public static DateTime GetLastBuildTime(Assembly assembly)
        {
            const int peHeaderOffset = 60;
            const int linkerTimestampOffset = 8;
            byte[] buffer = new byte[2048];

            using (var stream = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Read(buffer, 0, buffer.Length);
            }

            int headerPos = BitConverter.ToInt32(buffer, peHeaderOffset);
            int secondsSince1970 = BitConverter.ToInt32(buffer, headerPos + linkerTimestampOffset);
            var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            return DateTimeUtil.ToLocal(dt.AddSeconds(secondsSince1970), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        }
    }
}
