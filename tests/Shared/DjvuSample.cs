/*
 * Builds DjVu test data with external command-line tools. Bundle writes one plain-text PBM image
 * per page, encodes each with cjb2 through Run, joins the pages with djvm, and returns the
 * bundle's bytes. Run blocks until the tool exits and turns a nonzero exit code into an
 * IOException.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests.Shared
{
    /// <summary>
    /// Makes a bundled multi-page DjVu with DjVuLibre's cjb2 and djvm: page i is 8 pixels wide and i + 2 high.
    /// </summary>
    internal static class DjvuSample
    {
        public static void Run(string tool, params string[] args)
        {
            // ArgumentList passes each argument as a whole, so paths containing spaces need no
            // quoting.
            var start = new ProcessStartInfo(tool) { UseShellExecute = false };
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            using (var process = Process.Start(start))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new IOException(tool + " exited with " + process.ExitCode);
            }
        }

        public static byte[] Bundle(string folder, int count)
        {
            Directory.CreateDirectory(folder);
            var pages = new string[count];
            for (var i = 0; i < count; i++)
            {
                var pbm = Path.Combine(folder, i + ".pbm");
                // "P1" is the plain PBM header, followed by width 8, height i + 2, and i + 2 rows
                // of alternating pixels. Page 0 is therefore 8 by 2.
                File.WriteAllText(pbm, "P1\n8 " + (i + 2) + "\n" + string.Concat(Enumerable.Repeat("1 0 1 0 1 0 1 0\n", i + 2)));
                pages[i] = Path.Combine(folder, i + ".djvu");
                Run("cjb2", pbm, pages[i]);
            }
            var bundle = Path.Combine(folder, "all.djvu");
            // "-c" makes djvm create the bundle from the page files listed after it, in page
            // order.
            Run("djvm", new[] { "-c", bundle }.Concat(pages).ToArray());
            return File.ReadAllBytes(bundle);
        }
    }
}
