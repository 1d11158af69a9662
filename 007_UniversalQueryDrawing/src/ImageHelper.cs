using System.Drawing.Imaging;
using System;
using System.Linq;
using NLog;

namespace UniversalQuery.Drawing
{
    public static class ImageHelper
    {
        static readonly Logger Log = LogManager.GetCurrentClassLogger();
        public static readonly DjvuHelper DjvuLib = new DjvuHelper(Log, "DjvuPath", null);

        public static bool IsDjvu(byte[] a)
        {
            // Arrays shorter than 11 bytes are never DjVu, even though only the first seven bytes
            // are compared; a null array throws.
            return a.Length > 10 && a[0] == 'A' && a[1] == 'T' && a[2] == '&' && a[3] == 'T' && a[4] == 'F' && a[5] == 'O' && a[6] == 'R';
        }

        public static DjvuType KindOfDjvu(byte[] a)
        {
            if (!IsDjvu(a))
                return DjvuType.NotSupported;

            // IsDjvu only guarantees 11 bytes, so the length is checked again before reading bytes
            // 12 to 19.
            if (a.Length > 19 && a[12] == 'D' && a[13] == 'J' && a[14] == 'V' && a[15] == 'U' && a[16] == 'I' && a[17] == 'N' && a[18] == 'F' && a[19] == 'O')
                return DjvuType.Single;

            if (a.Length > 19 && a[12] == 'D' && a[13] == 'J' && a[14] == 'V' && a[15] == 'M' && a[16] == 'D' && a[17] == 'I' && a[18] == 'R' && a[19] == 'M')
                return DjvuType.MultiPage;

            return DjvuType.NotSupported;
        }

        public static bool IsJpegImage(byte[] a)
        {
            return a.Length > 10 && a[0] == 255 && a[1] == 216 && a[2] == 255;
        }

        public static string FileType(byte[] buffer)
        {
            if (IsDjvu(buffer))
                return "djvu";

            var bm = System.Text.Encoding.ASCII.GetBytes("BM");
            var gif = System.Text.Encoding.ASCII.GetBytes("GIF");
            var png = new byte[] { 137, 80, 78, 71 };     
            var tif1 = new byte[] { 73, 73, 42 };       
            var tif2 = new byte[] { 77, 77, 0, 42 };        
            var jpg1 = new byte[] { 255, 216, 255, 224 };
            var jpg2 = new byte[] { 255, 216, 255, 225 };

            // Take yields fewer bytes from a short buffer, so a too-short or empty buffer fails
            // every check and returns "bin".
            if (bm.SequenceEqual(buffer.Take(bm.Length)))
                return "bmp";

            if (gif.SequenceEqual(buffer.Take(gif.Length)))
                return "gif";

            if (png.SequenceEqual(buffer.Take(png.Length)))
                return "png";

            if (tif1.SequenceEqual(buffer.Take(tif1.Length)))
                return "tiff";

            if (tif2.SequenceEqual(buffer.Take(tif2.Length)))
                return "tiff";

            // Unlike IsJpegImage, the fourth byte must also be 224 or 225.
            if (jpg1.SequenceEqual(buffer.Take(jpg1.Length)))
                return "jpg";

            if (jpg2.SequenceEqual(buffer.Take(jpg2.Length)))
                return "jpg";

            return "bin";
        }
    }
}
