using System;
using System.IO;
using System.Reflection;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// Время сборки и версия сборки фреймворка, одинаковые для всех приложений пакета.
    /// </summary>
    public static class AssemblyLinker
    {
        private static Assembly Assembly => typeof(AssemblyLinker).Assembly;

        /// <summary>
        /// Reads the COFF TimeDateStamp of this assembly's file (the build is not deterministic,
        /// so it holds the link time). False when the file cannot be read.
        /// </summary>
        public static bool TryRetrieveLinkerTimestamp(out DateTime linkerDate)
        {
            linkerDate = DateTime.MinValue;
            try
            {
                var location = Assembly.Location;
                if (string.IsNullOrEmpty(location))
                    return false;
                var header = new byte[2048];
                using (var stream = File.OpenRead(location))
                    stream.ReadExactly(header, 0, Math.Min(header.Length, (int)stream.Length));
                var peOffset = BitConverter.ToInt32(header, 0x3C);
                var seconds = BitConverter.ToUInt32(header, peOffset + 8);
                linkerDate = DateTime.SpecifyKind(DateTime.UnixEpoch.AddSeconds(seconds), DateTimeKind.Utc);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetVersionBlock()
        {
            return "Версия " + Assembly.GetName().Version;
        }
    }
}
