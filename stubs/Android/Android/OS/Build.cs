// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.OS.Build, the stand-in device's Android version.
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The stand-in device runs Android 11.
            /// </summary>
            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.R; }
            }
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        R = 30
    }
}
