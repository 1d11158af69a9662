/*
 * Builds paths under the system temp directory or a given directory, either from a file name the
 * caller chooses or from a fresh ShortGuid string. It only combines path strings and does not
 * create files or directories.
 */
using System.IO;

namespace UniversalQuery.Framework
{
    public static class FileNameHelper
    {
        public static string GetTempFileName()
        {
            return GetTempFileName(Path.GetTempPath());
        }

        public static string GetTempFileNameByName(string fileName)
        {
            return GetTempFileNameByName(Path.GetTempPath(), fileName);
        }

        public static string GetTempFileNameByName(string path, string fileName)
        {
            return Path.Combine(path, fileName);
        }

        public static string GetTempFileName(string path)
        {
            return Path.Combine(path, ShortGuid.NewGuid().ToString());
        }

        public static string GetTempPathName()
        {
            return Path.Combine(Path.GetTempPath(), ShortGuid.NewGuid().ToString());
        }
    }
}
