// Stand-in for Android.OS of Mono.Android.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}
