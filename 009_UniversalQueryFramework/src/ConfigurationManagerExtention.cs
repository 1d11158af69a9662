using System;

namespace UniversalQuery.Framework
{
    public static class ConfigurationManagerExtention
    {
        /// <summary>
        /// Expands %NAME% environment variables; other text stays as it is.
        /// </summary>
        public static string ExpandVariables(string value)
        {
            return Environment.ExpandEnvironmentVariables(value);
        }
    }
}
