// Stand-in for the Android system's part in starting the app, and no more: it creates MainActivity, runs
// OnCreate/OnStart/OnResume, prints what the screen shows (the page on top, its bound values as they change, and
// each alert, which the platform stand-in prints), and on Enter or end of input runs OnPause/OnStop/OnDestroy.
using System;
using System.ComponentModel;
using System.Linq;
using Android.OS;
using SOLRANEX.App.Droid;
using Xamarin.Forms;

var activity = new MainActivity();
activity.PerformCreate(new Bundle());
activity.PerformStart();
activity.PerformResume();

Page shown = null;
void Show(object sender, EventArgs e)
{
    var navigation = Application.Current.MainPage as NavigationPage;
    var page = (Page)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault() ?? navigation?.CurrentPage ?? Application.Current.MainPage;
    if (page == shown)
    {
        return;
    }
    if (shown?.BindingContext is INotifyPropertyChanged oldContext)
    {
        oldContext.PropertyChanged -= PrintValue;
    }
    shown = page;
    Console.WriteLine($"SCREEN: {page.GetType().Name} \"{page.Title}\"");
    if (page.BindingContext is INotifyPropertyChanged context)
    {
        context.PropertyChanged += PrintValue;
    }
}
void PrintValue(object sender, PropertyChangedEventArgs e)
{
    var value = sender.GetType().GetProperty(e.PropertyName)?.GetValue(sender);
    var text = value == null || value is string || value.GetType().IsPrimitive ? value : Newtonsoft.Json.JsonConvert.SerializeObject(value);
    Console.WriteLine($"  {e.PropertyName} = {text}");
}
if (Application.Current.MainPage is NavigationPage main)
{
    main.Pushed += Show;
    main.Popped += Show;
    main.PoppedToRoot += Show;
}
Show(null, EventArgs.Empty);

Console.WriteLine("Press Enter to leave the app.");
Console.ReadLine();
activity.PerformPause();
activity.PerformStop();
activity.PerformDestroy();
