/*
 * Splits a DjVu document into single-page DjVu files by running djvused twice in a temporary
 * folder. The first run counts the pages, and the second runs a script that saves every page,
 * after which each page file is read back into memory. TrySplitDjvu turns every failure into a
 * logged false and tries to delete the folder in every case. Tool resolves the executable from the
 * app setting, then the default folder, and otherwise leaves the bare name to PATH.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using NLog;
using UniversalQuery.Framework;

namespace UniversalQuery.Drawing
{
    /// <summary>
    /// Splits a multi-page DjVu into single-page files with DjVuLibre's djvused. The tools'
    /// folder comes from an app setting; empty or absent means they are found on PATH.
    /// </summary>
    public class DjvuHelper
    {
        /// <summary>
        /// Страницы разобранного файла DjVu
        /// </summary>
        public class DjvuInfo
        {
            public List<DjvuPage> Pages { get; } = new List<DjvuPage>();
        }

        /// <summary>
        /// Одна страница: самостоятельный одностраничный DjVu
        /// </summary>
        public class DjvuPage
        {
            public byte[] Buffer { get; set; }
        }

        private readonly Logger _log;
        private readonly string _settingKey;
        private readonly string _defaultFolder;

        /// <summary>
        /// Looks nothing up yet: it runs in ImageHelper's type initializer and must not throw.
        /// </summary>
        public DjvuHelper(Logger log, string settingKey, string defaultFolder)
        {
            _log = log;
            _settingKey = settingKey;
            _defaultFolder = defaultFolder;
        }

        public bool TrySplitDjvu(byte[] djvu, out DjvuInfo info)
        {
            info = null;
            var folder = FileNameHelper.GetTempPathName();
            try
            {
                Directory.CreateDirectory(folder);
                var source = Path.Combine(folder, "source.djvu");
                File.WriteAllBytes(source, djvu);

                int count;
                // The "n" command prints the page count. Output that is not a number, or a count
                // below one, throws and ends in the catch as false.
                if (!int.TryParse(Run(source, "n").Trim(), out count) || count < 1)
                    throw new InvalidDataException("No pages in DjVu");

                var script = new StringBuilder();
                // For example, three pages give three "select N; save-page-with" pairs, one per
                // page, and all of them are executed in a single run.
                for (var page = 1; page <= count; page++)
                    // djvused reads \ and " inside a quoted string as escapes.
                    script.AppendFormat("select {0}; save-page-with \"{1}\"; ", page, PagePath(folder, page).Replace("\\", "\\\\").Replace("\"", "\\\""));
                // The output of this run is not used; a non-zero exit code makes Run throw.
                Run(source, script.ToString());

                var result = new DjvuInfo();
                // The pages must be read here, before finally deletes the folder. A page file
                // missing after the run makes ReadAllBytes throw, and the method then returns
                // false.
                for (var page = 1; page <= count; page++)
                    result.Pages.Add(new DjvuPage { Buffer = File.ReadAllBytes(PagePath(folder, page)) });
                // info is set only after every page has been read, so any failure leaves it null.
                info = result;
                return true;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Failed to split DjVu");
                return false;
            }
            finally
            {
                try
                {
                    // A cleanup failure is only logged as a warning and does not change the result
                    // already chosen.
                    if (Directory.Exists(folder))
                        Directory.Delete(folder, true);
                }
                catch (Exception ex)
                {
                    _log.Warn(ex, "Failed to delete temporary folder: {0}", folder);
                }
            }
        }

        private static string PagePath(string folder, int page)
        {
            return Path.Combine(folder, string.Format("page{0}.djvu", page));
        }

        private string Run(string source, string script)
        {
            var start = new ProcessStartInfo(Tool("djvused"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // ArgumentList quotes each argument itself, so a path with spaces and the whole script
            // each pass as a single argument.
            start.ArgumentList.Add(source);
            start.ArgumentList.Add("-e");
            start.ArgumentList.Add(script);
            using (var process = Process.Start(start))
            {
                // Standard error is read asynchronously while standard output is read to the end.
                // This way a process that fills either pipe cannot stall waiting for the other to
                // be drained.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(string.Format("djvused exited with {0}: {1}", process.ExitCode, error.Result));
                return output;
            }
        }

        private string Tool(string name)
        {
            // A non-empty setting wins; an empty or absent one falls back to the default folder.
            var folder = ConfigurationManager.AppSettings[_settingKey];
            if (string.IsNullOrEmpty(folder))
                folder = _defaultFolder;
            if (string.IsNullOrEmpty(folder))
                return name;
            var tool = Path.Combine(folder, name);
            // If name.exe exists in the folder, that path is used; otherwise the path without an
            // extension is returned.
            return File.Exists(tool + ".exe") ? tool + ".exe" : tool;
        }
    }
}
