/*
 * Holds a replaceable static logger factory that returns null until reassigned.
 */
using NLog;
using System;
using System.Data.SqlTypes;
using UniversalQuery.Framework.CustomAttribytes;
using System.Runtime.CompilerServices;

namespace UniversalQuery.Framework
{
    public class QueryEnvironment
    {
        public static Func<Logger> GetLog = () => null;
    }
}
