/*
 * Carries an application's linker timestamp and its version block text.
 */
using System;

namespace UniversalQuery.LocalData.Entities.Application
{
    public sealed class AppInformation
    {
        public DateTime LinkerTimestamp { get; set; }
        public string VersionBlock { get; set; }
    }
}
