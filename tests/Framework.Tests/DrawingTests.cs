/*
 * Tests file-type detection from leading bytes and the splitting of a multi-page DjVu into single
 * pages. Bytes pads an ASCII header with zeros to 24 bytes. The split test builds a three-page
 * bundle with DjvuSample and points TMPDIR, only for the split call, at a folder whose name holds
 * a backslash and a quote. It then checks each page with the djvused tool, which must be on the
 * path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using NLog;
using UniversalQuery.Drawing;
using Tests.Shared;
using UniversalQuery.Framework;
using Xunit;

namespace Framework.Tests
{
    public class ImageHelperTests
    {
        /// <summary>
        /// length must be at least the header length; otherwise the padding array gets a negative
        /// size and its construction throws.
        /// </summary>
        private static byte[] Bytes(string head, int length = 24)
        {
            var bytes = Encoding.ASCII.GetBytes(head);
            return bytes.Concat(new byte[length - bytes.Length]).ToArray();
        }

        [Fact]
        public void KindsAreToldFromTheirBytes()
        {
            // Four zero bytes sit between AT&TFORM and the form type, and the form type decides
            // the kind: DJVU single, DJVM multi-page, DJVI not supported.
            var single = Bytes("AT&TFORM\0\0\0\0DJVUINFO");
            var multi = Bytes("AT&TFORM\0\0\0\0DJVMDIRM");
            Assert.Equal(DjvuType.Single, ImageHelper.KindOfDjvu(single));
            Assert.Equal(DjvuType.MultiPage, ImageHelper.KindOfDjvu(multi));
            Assert.Equal(DjvuType.NotSupported, ImageHelper.KindOfDjvu(Bytes("AT&TFORM\0\0\0\0DJVIANTa")));
            Assert.Equal("djvu", ImageHelper.FileType(multi));
            Assert.Equal("bmp", ImageHelper.FileType(Bytes("BM")));
            Assert.Equal("gif", ImageHelper.FileType(Bytes("GIF89a")));
            Assert.Equal("png", ImageHelper.FileType(new byte[] { 137, 80, 78, 71, 13, 10 }));
            Assert.Equal("tiff", ImageHelper.FileType(new byte[] { 77, 77, 0, 42 }));
            var jpeg = new byte[] { 255, 216, 255, 225, 0, 0, 0, 0, 0, 0, 0, 0 };
            Assert.Equal("jpg", ImageHelper.FileType(jpeg));
            Assert.True(ImageHelper.IsJpegImage(jpeg));
            // Anything unrecognised, including a zip header or a single byte, is reported as bin;
            // the bare eight-byte prefix is too short to count as DjVu.
            Assert.Equal("bin", ImageHelper.FileType(Bytes("PK")));
            Assert.Equal("bin", ImageHelper.FileType(new byte[] { 255 }));
            Assert.False(ImageHelper.IsDjvu(Encoding.ASCII.GetBytes("AT&TFORM")));
        }
    }

    // The split test moves TMPDIR: the tests that read the temporary path share its collection.
    [Collection("temp path")]
    public class DjvuHelperTests
    {
        [Fact]
        public void MultiPageSplitsIntoSinglePagesInOrder()
        {
            var folder = FileNameHelper.GetTempPathName();
            var bundle = DjvuSample.Bundle(folder, 3);
            Assert.Equal(DjvuType.MultiPage, ImageHelper.KindOfDjvu(bundle));

            // A temporary folder holding a backslash, as every Windows one does.
            var temp = Environment.GetEnvironmentVariable("TMPDIR");
            Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateDirectory(Path.Combine(folder, "a\\\"b")).FullName);
            DjvuHelper.DjvuInfo info;
            try
            {
                Assert.True(ImageHelper.DjvuLib.TrySplitDjvu(bundle, out info));
            }
            finally
            {
                // TMPDIR is restored even if the split throws; restoring a null value removes the
                // variable.
                Environment.SetEnvironmentVariable("TMPDIR", temp);
            }

            Assert.Equal(3, info.Pages.Count);
            Assert.All(info.Pages, p => Assert.Equal(DjvuType.Single, ImageHelper.KindOfDjvu(p.Buffer)));
            // Page i must be 8 wide and i + 2 high (the first 2, the third 4), which shows the
            // pages come out in bundle order.
            for (var i = 0; i < 3; i++)
            {
                File.WriteAllBytes(Path.Combine(folder, "out.djvu"), info.Pages[i].Buffer);
                var size = new ProcessStartInfo("djvused") { UseShellExecute = false, RedirectStandardOutput = true };
                size.ArgumentList.Add(Path.Combine(folder, "out.djvu"));
                size.ArgumentList.Add("-e");
                size.ArgumentList.Add("size");
                using (var process = Process.Start(size))
                    Assert.Equal("width=8 height=" + (i + 2), process.StandardOutput.ReadToEnd().Trim());
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void BadInputOrMissingToolsGiveFalse()
        {
            // A truncated DjVu returns false and leaves info null.
            Assert.False(ImageHelper.DjvuLib.TrySplitDjvu(Encoding.ASCII.GetBytes("AT&TFORM broken"), out var info));
            Assert.Null(info);
            // A helper built with a missing setting and folder also returns false instead of
            // throwing.
            var unreachable = new DjvuHelper(LogManager.GetCurrentClassLogger(), "NoSuchSetting", "/no/such/folder");
            Assert.False(unreachable.TrySplitDjvu(new byte[] { 1 }, out info));
        }
    }
}
