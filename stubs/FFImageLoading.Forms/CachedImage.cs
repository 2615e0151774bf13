// Stand-in for the Xamarin.FFImageLoading(.Forms) packages (not served here): CachedImage is a
// plain Image, and ImageService downloads an image's bytes.
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }

        // Stored only: the real one keeps the image's load from invalidating the layout.
        public static readonly BindableProperty DisableLayoutProperty =
            BindableProperty.Create(nameof(DisableLayout), typeof(bool), typeof(CachedImage), false);

        public bool DisableLayout
        {
            get { return (bool)GetValue(DisableLayoutProperty); }
            set { SetValue(DisableLayoutProperty, value); }
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        static readonly HttpClient Client = new HttpClient();

        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url) => new TaskParameter(url);

        public class TaskParameter
        {
            readonly string url;

            public TaskParameter(string url)
            {
                this.url = url;
            }

            /// <summary>
            /// Returns the downloaded bytes as they are, in whatever format the server sent and
            /// with no caching; FFImageLoading's AsPNGStreamAsync gives the decoded image
            /// re-encoded as PNG.
            /// </summary>
            public async Task<Stream> AsPNGStreamAsync()
            {
                return new MemoryStream(await Client.GetByteArrayAsync(url));
            }
        }
    }
}
