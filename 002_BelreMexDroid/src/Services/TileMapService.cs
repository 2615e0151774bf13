/*
 * Decodes an image stream and returns PNG bytes scaled to a size×size square. Make uses the whole
 * image, and ClipImage uses one cell of a scale×scale grid. A stream that cannot be decoded gives
 * null.
 */
using System.IO;
using Android.Graphics;
using BelreMex.Services;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.TileMapService))]

namespace BelreMex.Droid.Services
{
    /// <summary>
    /// Cuts and scales map tiles with Android bitmaps; the result is PNG.
    /// </summary>
    public class TileMapService : ITileMap
    {
        public byte[] ClipImage(Stream src, int scale, int col, int row, int size)
        {
            using (var bitmap = BitmapFactory.DecodeStream(src))
            {
                if (bitmap == null) return null;
                // For example, a 512×512 image with scale 2 has 256×256 cells, so col 1, row 0
                // starts at (256, 0). Integer division drops any leftover pixels.
                int width = bitmap.Width / scale, height = bitmap.Height / scale;
                using (var part = Bitmap.CreateBitmap(bitmap, col * width, row * height, width, height))
                {
                    return ToPng(part, size);
                }
            }
        }

        public byte[] Make(Stream src, int size)
        {
            using (var bitmap = BitmapFactory.DecodeStream(src))
            {
                return bitmap == null ? null : ToPng(bitmap, size);
            }
        }

        static byte[] ToPng(Bitmap bitmap, int size)
        {
            using (var scaled = Bitmap.CreateScaledBitmap(bitmap, size, size, true))
            using (var stream = new MemoryStream())
            {
                // PNG is lossless, so Android ignores the quality value 100.
                scaled.Compress(Bitmap.CompressFormat.Png, 100, stream);
                return stream.ToArray();
            }
        }
    }
}
