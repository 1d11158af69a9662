/*
 * Logs the property values of a parameter object as one text block at a chosen level, Debug by
 * default. Each value that isn't a simple primitive is rendered as JSON, and each value is capped
 * in length so large inputs keep the entry bounded. LogWatchDog only forwards its arguments to the
 * LogWatchDog constructor.
 */
using System;
using System.Diagnostics;
using System.Dynamic;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using NLog;

namespace UniversalQuery.Framework
{
    public static class LoggerExtention
    {
        public static LogWatchDog LogWatchDog(this Logger log, dynamic paramObject, LogLevel logLevel = null, double totalMilliseconds = 20000)
        {
            return new LogWatchDog(log, paramObject, logLevel, totalMilliseconds);
        }

        public static void LogParameters(this Logger log, dynamic paramObject, LogLevel logLevel = null, int index = 1)
        {
            if (logLevel == null) logLevel = LogLevel.Debug;

            var sb = new StringBuilder();
            sb.AppendLine("StackTrace:");
            sb.AppendLine("\tLog params:");
            // An ExpandoObject's members are read as dictionary entries, because reflection on its
            // type would not list the members added to it at run time.
            if (paramObject is ExpandoObject)
            {
                foreach (var kv in paramObject as System.Collections.Generic.IDictionary<string, object>)
                {
                    var key = kv.Key;
                    var value = kv.Value;
                    AppendPropertyInfo(sb, key, value);

                    // The check runs after each append, so the block can pass 65536 characters by
                    // up to one entry before "..." marks the cut.
                    if (sb.Length > 65536)
                    {
                        sb.AppendLine("...");
                        break;
                    }
                }
            }
            else
            {
                foreach (PropertyInfo p in paramObject.GetType().GetProperties())
                {
                    var name = p.Name;
                    object obj = p.GetValue(paramObject, null);
                    AppendPropertyInfo(sb, name, obj);

                    if (sb.Length > 65536)
                    {
                        sb.AppendLine("...");
                        break;
                    }
                }
            }

            log.Log(logLevel, sb);
        }

        private static void AppendPropertyInfo(StringBuilder sb, string name, object obj)
        {
            string str;
            if (obj is string || obj is bool || obj is long || obj is int || obj is short || obj is byte || obj is float || obj is double)
            {
                str = obj.ToString();
            }
            else if (obj is byte[])
            {
                var bytes = (byte[])obj;
                // A byte array longer than 4096 bytes is cut to its first 4096 bytes before
                // serialization, and its last three bytes are set to the '.' byte value.
                if (bytes.Length > 4096)
                {
                    var arr = new byte[4096];
                    Array.Copy(bytes, arr, 4096);
                    arr[4095] = arr[4094] = arr[4093] = (byte)'.';
                    bytes = arr;
                }

                str = JsonConvert.SerializeObject(bytes);
            }
            else
            {
                str = JsonConvert.SerializeObject(obj);
            }

            // A rendered value longer than 4096 characters keeps its first 4093 characters plus
            // "...", so it ends exactly 4096 characters long.
            if (str.Length > 4096)
            {
                str = str.Substring(0, 4093) + "...";
            }

            var typeName = obj == null ? "null" : obj.GetType().ToString();
            sb.AppendLine(string.Format("\t\t{0} as {1} = {2}", name, typeName, str));
        }
    }
}
