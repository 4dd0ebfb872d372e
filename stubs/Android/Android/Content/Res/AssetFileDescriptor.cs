// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Content.Res.AssetFileDescriptor for an asset file.
namespace Android.Content.Res
{
    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(string path, long length)
        {
            FileDescriptor = new Java.IO.FileDescriptor(path);
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public long StartOffset
        {
            get { return 0; }
        }

        public long Length { get; }

        public void Close()
        {
        }
    }
}
