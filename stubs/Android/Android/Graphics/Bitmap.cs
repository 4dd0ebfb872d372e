// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Graphics.Bitmap and BitmapFactory, reading
// a PNG's size from its header.
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Reads the size of a PNG drawable from its IHDR header. With InJustDecodeBounds only the
        /// options are filled in and null is returned; an unknown id or a file that is not a PNG
        /// gives -1 sizes and null, as on a device.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            var size = _ReadPngSize(res?.GetPath(id));
            if (opts != null)
            {
                opts.OutWidth = size?.Item1 ?? -1;
                opts.OutHeight = size?.Item2 ?? -1;
            }

            if (size == null || (opts != null && opts.InJustDecodeBounds))
            {
                return null;
            }

            return new Bitmap(size.Item1, size.Item2);
        }

        private static Tuple<int, int> _ReadPngSize(string path)
        {
            if (path == null || !File.Exists(path))
            {
                return null;
            }

            var header = new byte[24];
            using (var stream = File.OpenRead(path))
            {
                if (stream.Read(header, 0, header.Length) < header.Length)
                {
                    return null;
                }
            }

            // PNG signature, then the IHDR chunk: width and height are big-endian at bytes 16 and 20.
            if (header[0] != 0x89 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G'
                || header[12] != 'I' || header[13] != 'H' || header[14] != 'D' || header[15] != 'R')
            {
                return null;
            }

            return Tuple.Create(_BigEndian(header, 16), _BigEndian(header, 20));
        }

        private static int _BigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }
        }
    }
}
