// Stand-in for the Openize.Heic.Decoder API: only the members that HeicTools calls. The decoding
// itself is handed on to Magick.NET, which reads HEIC files.
using ImageMagick;
using System.IO;

namespace Openize.Heic.Decoder
{
    /// <summary>
    /// Byte layouts that a decoded frame can be returned in.
    /// </summary>
    public enum PixelFormat
    {
        /// <summary>
        /// Four bytes a pixel in the order blue, green, red, alpha, row by row.
        /// </summary>
        Bgra32
    }

    /// <summary>
    /// A HEIC file loaded from a stream, with its primary image.
    /// </summary>
    public class HeicImage
    {
        public uint Width { get; private set; }
        public uint Height { get; private set; }
        public HeicImageFrame DefaultImage { get; private set; }

        public static HeicImage Load(Stream stream)
        {
            using (var image = new MagickImage(stream))
            using (var pixels = image.GetPixels())
            {
                return new HeicImage()
                {
                    Width = image.Width,
                    Height = image.Height,
                    DefaultImage = new HeicImageFrame(pixels.ToByteArray(PixelMapping.BGRA))
                };
            }
        }
    }

    /// <summary>
    /// The decoded pixels of one image of the file.
    /// </summary>
    public class HeicImageFrame
    {
        private readonly byte[] bgra;

        internal HeicImageFrame(byte[] bgra)
        {
            this.bgra = bgra;
        }

        /// <summary>
        /// Returns Width x Height pixels in the layout that pixelFormat names.
        /// </summary>
        public byte[] GetByteArray(PixelFormat pixelFormat)
        {
            return bgra;
        }
    }
}
