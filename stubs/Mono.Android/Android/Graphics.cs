// Stand-in for Android.Graphics (+ .Drawables) of Mono.Android, drawn for real on SkiaSharp (PorterDuff Multiply = Skia Modulate).
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        internal Color(int argb) { this.argb = argb; }

        public Color(byte r, byte g, byte b, byte a) { argb = a << 24 | r << 16 | g << 8 | b; }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public static Color Transparent => new Color(0);

        public static implicit operator int(Color color) => color.argb;

        internal SKColor ToSk() => new SKColor(R, G, B, A);
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap sk, bool mutable) { Sk = sk; Mutable = mutable; }

        internal SKBitmap Sk { get; }
        internal bool Mutable { get; }

        public int Width => Sk.Width;
        public int Height => Sk.Height;

        public enum Config { Argb8888 }
        public enum CompressFormat { Png }

        static SKImageInfo Info(int width, int height) => new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);

        /// <summary>Exactly width x height, aspect not kept; filter false is nearest neighbour, true bilinear.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0) throw new ArgumentException("width and height must be > 0");
            var sampling = new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest);
            return new Bitmap(src.Sk.Resize(Info(dstWidth, dstHeight), sampling), true);
        }

        /// <summary>A new, fully transparent bitmap.</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("width and height must be > 0");
            var sk = new SKBitmap(Info(width, height));
            sk.Erase(SKColors.Transparent);
            return new Bitmap(sk, true);
        }

        /// <summary>A copy of the rectangle; like Android, throws when it is not inside the source.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            if (x < 0) throw new ArgumentException("x must be >= 0");
            if (y < 0) throw new ArgumentException("y must be >= 0");
            if (width <= 0) throw new ArgumentException("width must be > 0");
            if (height <= 0) throw new ArgumentException("height must be > 0");
            if (x + width > source.Width) throw new ArgumentException("x + width must be <= bitmap.width()");
            if (y + height > source.Height) throw new ArgumentException("y + height must be <= bitmap.height()");
            // Always a new bitmap here; Android returns the source itself when it is immutable and
            // the rectangle covers all of it.
            var sk = new SKBitmap(Info(width, height));
            using (var canvas = new SKCanvas(sk))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(source.Sk, -x, -y, new SKPaint { BlendMode = SKBlendMode.Src });
            }
            return new Bitmap(sk, false);
        }

        /// <summary>
        /// Quality is passed on unchecked here; Android throws IllegalArgumentException when it
        /// lies outside 0 to 100.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream) =>
            Sk.Encode(stream, SKEncodedImageFormat.Png, quality);

        // Decoded bitmaps are immutable and ARGB_8888, as BitmapFactory's are by default.
        internal static Bitmap Decoded(SKBitmap decoded)
        {
            if (decoded == null) return null;
            var sk = new SKBitmap(Info(decoded.Width, decoded.Height));
            using (var canvas = new SKCanvas(sk))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(decoded, 0, 0, new SKPaint { BlendMode = SKBlendMode.Src });
            }
            decoded.Dispose();
            return new Bitmap(sk, false);
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeStream(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                // A null stream throws here; Android's DecodeStream returns null for it.
                stream.CopyTo(copy);
                return DecodeByteArray(copy.ToArray(), 0, (int)copy.Length);
            }
        }

        // Null when the data is not an image, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var bytes = SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length)))
            using (var codec = SKCodec.Create(bytes))
            {
                return codec == null ? null : Bitmap.Decoded(SKBitmap.Decode(codec));
            }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas sk;

        public Canvas(Bitmap bitmap)
        {
            // Throws InvalidOperationException here, where Android throws IllegalStateException
            // with this message.
            if (!bitmap.Mutable) throw new InvalidOperationException("Immutable bitmap passed to Canvas constructor");
            sk = new SKCanvas(bitmap.Sk);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) =>
            Draw(p => sk.DrawBitmap(bitmap.Sk, left, top, p), paint);

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) =>
            Draw(p => sk.DrawLine(startX, startY, stopX, stopY, p), paint);

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) =>
            Draw(p => sk.DrawRoundRect(new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom), rx, ry, p), paint);

        void Draw(Action<SKPaint> draw, Paint paint)
        {
            using (var p = paint?.ToSk() ?? new SKPaint())
            {
                draw(p);
            }
            sk.Flush();
        }

        protected override void Dispose(bool disposing) => sk.Dispose();
    }

    public class Paint : Java.Lang.Object
    {
        Style style = Style.Fill;
        PathEffect pathEffect;
        Xfermode xfermode;

        public float StrokeWidth { get; set; }
        public Color Color { get; set; } = new Color(unchecked((int)0xFF000000));
        public bool AntiAlias { get; set; }

        public enum Style { Fill, Stroke, FillAndStroke }

        public void SetStyle(Style style) => this.style = style;
        public PathEffect SetPathEffect(PathEffect effect) => pathEffect = effect;
        public Xfermode SetXfermode(Xfermode xfermode) => this.xfermode = xfermode;

        internal SKPaint ToSk() => new SKPaint
        {
            Color = Color.ToSk(),
            Style = style == Style.Stroke ? SKPaintStyle.Stroke : style == Style.FillAndStroke ? SKPaintStyle.StrokeAndFill : SKPaintStyle.Fill,
            StrokeWidth = StrokeWidth,
            IsAntialias = AntiAlias,
            PathEffect = pathEffect?.ToSk(),
            BlendMode = (xfermode as PorterDuffXfermode)?.ToSk() ?? SKBlendMode.SrcOver,
        };
    }

    public class PathEffect : Java.Lang.Object
    {
        internal virtual SKPathEffect ToSk() => null;
    }

    public class DashPathEffect : PathEffect
    {
        readonly float[] intervals;
        readonly float phase;

        public DashPathEffect(float[] intervals, float phase) { this.intervals = intervals; this.phase = phase; }

        internal override SKPathEffect ToSk() => SKPathEffect.CreateDash(intervals, phase);
    }

    public class Xfermode : Java.Lang.Object { }

    public class PorterDuffXfermode : Xfermode
    {
        readonly PorterDuff.Mode mode;

        public PorterDuffXfermode(PorterDuff.Mode mode) { this.mode = mode; }

        // Android's Multiply is Sa*Da, Sc*Dc: Skia's Modulate (Skia's Multiply keeps what lies under a transparent source).
        internal SKBlendMode ToSk() => mode switch { PorterDuff.Mode.Multiply => SKBlendMode.Modulate, _ => SKBlendMode.SrcOver };
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Multiply }
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;

        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class SurfaceTexture : Java.Lang.Object
    {
        /// <summary>
        /// Empty here; on Android this sets the default size of the image buffers the texture
        /// receives.
        /// </summary>
        public void SetDefaultBufferSize(int width, int height) { }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}
