// Stand-in for Android.Content of Mono.Android.
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
    }
}
