/*
 * Identifies a buffer's format by comparing its leading bytes with fixed signatures. IsDjvu gates
 * both KindOfDjvu and FileType, and KindOfDjvu then reads the chunk name at offsets 12 to 19 to
 * tell single-page from multi-page files. FileType returns a short lowercase extension, or "bin"
 * when nothing matches.
 */
using System.Drawing.Imaging;
using System;
using System.Linq;
using NLog;

namespace UniversalQuery.Drawing
{
    public static class ImageHelper
    {
        static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static initializers run in textual order, so Log must stay declared above this line or a
        /// null logger is passed.
        /// </summary>
        public static readonly DjvuHelper DjvuLib = new DjvuHelper(Log, "DjvuPath", null);

        public static bool IsDjvu(byte[] buffer)
        {
            // Requires more than 10 bytes though only offsets 0 to 6 are read; a null buffer
            // throws here and in every caller.
            return buffer.Length > 10 && buffer[0] == 'A' && buffer[1] == 'T' && buffer[2] == '&' && buffer[3] == 'T' && buffer[4] == 'F' && buffer[5] == 'O' && buffer[6] == 'R';
        }

        public static DjvuType KindOfDjvu(byte[] buffer)
        {
            if (!IsDjvu(buffer))
                return DjvuType.NotSupported;

            // IsDjvu guarantees only 11 bytes, so this separate length check keeps index 19 in
            // range.
            if (buffer.Length > 19 && buffer[12] == 'D' && buffer[13] == 'J' && buffer[14] == 'V' && buffer[15] == 'U' && buffer[16] == 'I' && buffer[17] == 'N' && buffer[18] == 'F' && buffer[19] == 'O')
                return DjvuType.Single;

            if (buffer.Length > 19 && buffer[12] == 'D' && buffer[13] == 'J' && buffer[14] == 'V' && buffer[15] == 'M' && buffer[16] == 'D' && buffer[17] == 'I' && buffer[18] == 'R' && buffer[19] == 'M')
                return DjvuType.MultiPage;

            return DjvuType.NotSupported;
        }

        public static bool IsJpegImage(byte[] buffer)
        {
            // Checks three bytes where FileType checks four, so some buffers pass here yet get
            // "bin" there.
            return buffer.Length > 10 && buffer[0] == 255 && buffer[1] == 216 && buffer[2] == 255;
        }

        public static string FileType(byte[] buffer)
        {
            if (IsDjvu(buffer))
                return "djvu";

            var bm = System.Text.Encoding.ASCII.GetBytes("BM");
            var gif = System.Text.Encoding.ASCII.GetBytes("GIF");
            var png = new byte[] { 137, 80, 78, 71 };     
            var tiffLittleEndian = new byte[] { 73, 73, 42 };       
            var tiffBigEndian = new byte[] { 77, 77, 0, 42 };        
            var jpegJfif = new byte[] { 255, 216, 255, 224 };
            var jpegExif = new byte[] { 255, 216, 255, 225 };

            // Take yields fewer bytes on a short buffer, so SequenceEqual is false instead of
            // throwing: a two-byte buffer "BM" still gives "bmp", an empty one gives "bin".
            if (bm.SequenceEqual(buffer.Take(bm.Length)))
                return "bmp";

            if (gif.SequenceEqual(buffer.Take(gif.Length)))
                return "gif";

            if (png.SequenceEqual(buffer.Take(png.Length)))
                return "png";

            if (tiffLittleEndian.SequenceEqual(buffer.Take(tiffLittleEndian.Length)))
                return "tiff";

            if (tiffBigEndian.SequenceEqual(buffer.Take(tiffBigEndian.Length)))
                return "tiff";

            if (jpegJfif.SequenceEqual(buffer.Take(jpegJfif.Length)))
                return "jpg";

            if (jpegExif.SequenceEqual(buffer.Take(jpegExif.Length)))
                return "jpg";

            return "bin";
        }
    }
}
