// Stand-in for Java.IO (File) and Java.Interop of Mono.Android.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; }

        // Every file of the device is readable here; like Android, false when there is no such file.
        public bool SetReadable(bool readable) => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
    }
}

namespace Java.Interop
{
    // The Droid code only imports this namespace.
    public static class JavaObjectExtensions { }
}
