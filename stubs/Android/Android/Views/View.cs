// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Views.View and Window, holding state only.
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>
    /// A native view. Nothing is drawn; it keeps what is set on it.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; private set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public LayerType LayerType { get; private set; }

        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint)
        {
            LayerType = layerType;
        }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }
    }

    /// <summary>
    /// The activity's window: its flags and its top view.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public View DecorView { get; } = new View(null);

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }
    }

    public enum LayerType
    {
        None = 0,
        Software = 1,
        Hardware = 2
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 1024
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }
}
