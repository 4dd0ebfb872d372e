/*
 * A web view control that hands browser work to whoever subscribes to its events, and takes back
 * the results of that work. Calls to Eval, GoBack, GoForward and SetAndroidAcceleration only raise
 * events; a subscriber must act on them. Navigation progress comes in through SendNavigating and
 * SendNavigated, which set IsLoading and pass the arguments on to events and bound commands. The
 * Source and EvalRequester objects are subscribed to when assigned and unsubscribed when replaced.
 * Each is given the view's BindingContext so its own bindings resolve against it.
 */
using System;
using SOLRANEX.Forms.Data;
using SOLRANEX.Forms.Data.Web;
using Xamarin.Forms;
using EvalRequested = SOLRANEX.Forms.Data.Web.EvalRequested;
using WebNavigatedEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatedEventArgs;
using WebNavigatingEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatingEventArgs;
using WebViewSource = SOLRANEX.Forms.Data.Web.WebViewSource;
using WebViewSourceTypeConverter = SOLRANEX.Forms.Data.Web.WebViewSourceTypeConverter;

namespace SOLRANEX.Forms.Controls
{
  public class ExWebView : View, IWebViewController
  {
    /// <summary>
    /// The changing hook drops the old requester's subscription before the changed hook subscribes
    /// the new one, so only the current requester can trigger Eval.
    /// </summary>
    public static readonly BindableProperty EvalRequesterProperty =
      BindableProperty.Create("EvalRequester", typeof(EvalRequester), typeof(ExWebView), default(EvalRequester),
        BindingMode.OneWay, propertyChanged: _OnEvalRequesterPropertyChanged, propertyChanging: _OnEvalRequesterPropertyChanging);

    public static readonly BindableProperty RecievedCommandProperty =
      BindableProperty.Create("RecievedCommand", typeof(Command<JavascriptResponse>), typeof(ExWebView), default(Command<JavascriptResponse>),
        BindingMode.OneWay);

    /// <summary>
    /// GoBack and GoForward raise these; with no subscriber, those calls do nothing.
    /// </summary>
    public event EventHandler GoBackRequested;
    public event EventHandler GoForwardRequested;

    public static readonly BindableProperty NavigatedCommandProperty =
      BindableProperty.Create("NavigatedCommand", typeof(Command<WebNavigatedEventArgs>), typeof(ExWebView), default(Command<WebNavigatedEventArgs>),
        BindingMode.OneWay);

    public static readonly BindableProperty NavigatingCommandProperty =
      BindableProperty.Create("NavigatingCommand", typeof(Command<WebNavigatingEventArgs>), typeof(ExWebView), default(Command<WebNavigatingEventArgs>),
        BindingMode.OneWay);

    public event EventHandler<EvalRequested> EvalRequested;

    public event EventHandler<WebNavigatedEventArgs> Navigated;

    public event EventHandler<WebNavigatingEventArgs> Navigating;

    public static readonly BindableProperty SourceProperty =
      BindableProperty.Create("Source", typeof(WebViewSource), typeof(ExWebView), default(WebViewSource),
        BindingMode.OneWay, propertyChanged: _OnSourcePropertyChanged, propertyChanging: _OnSourcePropertyChanging);

    /// <summary>
    /// Lets markup assign Source as text, which WebViewSourceTypeConverter turns into a
    /// WebViewSource.
    /// </summary>
    [TypeConverter(typeof(WebViewSourceTypeConverter))]
    public WebViewSource Source
    {
      get { return (WebViewSource)GetValue(SourceProperty); }
      set { SetValue(SourceProperty, value); }
    }

    /// <summary>
    /// The key stays private, so only this class can write CanGoBack, through the explicit
    /// interface setter below.
    /// </summary>
    private static readonly BindablePropertyKey CanGoBackPropertyKey =
      BindableProperty.CreateReadOnly("CanGoBack", typeof(bool), typeof(ExWebView), default(bool));

    public static readonly BindableProperty CanGoBackProperty = CanGoBackPropertyKey.BindableProperty;

    /// <summary>
    /// This setter is reachable only through an IWebViewController reference, so the public
    /// CanGoBack stays read-only to normal callers.
    /// </summary>
    bool IWebViewController.CanGoBack
    {
      get { return CanGoBack; }
      set { SetValue(CanGoBackPropertyKey, value); }
    }

    public bool CanGoBack
    {
      get { return (bool)GetValue(CanGoBackProperty); }
    }

    private static readonly BindablePropertyKey CanGoForwardPropertyKey =
      BindableProperty.CreateReadOnly("CanGoForward", typeof(bool), typeof(ExWebView), default(bool));

    public static readonly BindableProperty CanGoForwardProperty = CanGoForwardPropertyKey.BindableProperty;

    bool IWebViewController.CanGoForward
    {
      get { return CanGoForward; }
      set { SetValue(CanGoForwardPropertyKey, value); }
    }

    public bool CanGoForward
    {
      get { return (bool)GetValue(CanGoForwardProperty); }
    }

    /// <summary>
    /// True from SendNavigating until SendNavigated.
    /// </summary>
    public static readonly BindableProperty IsLoadingProperty =
      BindableProperty.Create("IsLoading", typeof(bool), typeof(ExWebView), default(bool));

    public bool IsLoading
    {
      get { return (bool)GetValue(IsLoadingProperty); }
      // The setter is public, but SendNavigating and SendNavigated overwrite whatever value was
      // set here.
      set { SetValue(IsLoadingProperty, value); }
    }

    public EvalRequester EvalRequester
    {
      get { return (EvalRequester)GetValue(EvalRequesterProperty); }
      set { SetValue(EvalRequesterProperty, value); }
    }

    /// <summary>
    /// Raised by SetAndroidAcceleration with the requested on/off flag; the subscriber decides what
    /// to do with it.
    /// </summary>
    public event EventHandler<bool> SetAndroidAccelerationRequested;

    public Command<JavascriptResponse> RecievedCommand
    {
      get { return (Command<JavascriptResponse>)GetValue(RecievedCommandProperty); }
      set { SetValue(RecievedCommandProperty, value); }
    }

    public Command<WebNavigatedEventArgs> NavigatedCommand
    {
      get { return (Command<WebNavigatedEventArgs>)GetValue(NavigatedCommandProperty); }
      set { SetValue(NavigatedCommandProperty, value); }
    }

    public Command<WebNavigatingEventArgs> NavigatingCommand
    {
      get { return (Command<WebNavigatingEventArgs>)GetValue(NavigatingCommandProperty); }
      set { SetValue(NavigatingCommandProperty, value); }
    }

    /// <summary>
    /// Subscribes the new requester, so any non-empty script it sends reaches Eval. It also shares
    /// the current BindingContext with it, so bindings on the requester work before the context
    /// next changes.
    /// </summary>
    private static void _OnEvalRequesterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
      var requester = newValue as EvalRequester;
      var exWebView = (ExWebView)bindable;
      if (requester != null)
      {
        requester.RequestReceived += exWebView._RequestRecieved;
        BindableObject.SetInheritedBindingContext(requester, exWebView.BindingContext);
      }
    }

    /// <summary>
    /// Runs before the new value is stored, so the outgoing requester is unhooked and can no longer
    /// send scripts to this view.
    /// </summary>
    private static void _OnEvalRequesterPropertyChanging(BindableObject bindable, object oldValue, object newValue)
    {
      var requester = oldValue as EvalRequester;
      var exWebView = (ExWebView)bindable;
      if (requester != null)
      {
        requester.RequestReceived -= exWebView._RequestRecieved;
      }
    }

    private static void _OnSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
      var webViewSource = newValue as WebViewSource;
      var exWebView = (ExWebView)bindable;
      if (webViewSource != null)
      {
        webViewSource.SourceChanged += exWebView._OnSourceChanged;
        BindableObject.SetInheritedBindingContext(webViewSource, exWebView.BindingContext);
      }
    }

    /// <summary>
    /// Mirrors _OnEvalRequesterPropertyChanging for the outgoing source, so a replaced source can
    /// no longer raise Source changes here.
    /// </summary>
    private static void _OnSourcePropertyChanging(BindableObject bindable, object oldValue, object newValue)
    {
      var webViewSource = oldValue as WebViewSource;
      if (webViewSource != null)
      {
        webViewSource.SourceChanged -= (bindable as ExWebView)._OnSourceChanged;
      }
    }

    /// <summary>
    /// The source object signals that its contents changed while the Source reference stays the
    /// same. Raising PropertyChanged for Source makes observers read it again.
    /// </summary>
    protected void _OnSourceChanged(object sender, EventArgs e)
    {
      OnPropertyChanged(SourceProperty.PropertyName);
    }

    /// <summary>
    /// Null or empty scripts from the requester are dropped instead of being passed to Eval.
    /// </summary>
    private void _RequestRecieved(object sender, string e)
    {
      if (!string.IsNullOrEmpty(e))
        Eval(e);
    }

    public void SetAndroidAcceleration(bool isAccelerationOn)
    {
      SetAndroidAccelerationRequested?.Invoke(this, isAccelerationOn);
    }

    public void Eval(string script)
    {
      // If nothing is subscribed, the script is discarded silently.
      EvalRequested?.Invoke(this, new EvalRequested(script));
    }

    public void GoBack()
    {
      GoBackRequested?.Invoke(this, EventArgs.Empty);
    }

    public void GoForward()
    {
      GoForwardRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Passes the new context on to Source and EvalRequester, so bindings declared on them follow
    /// the view's context.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      var source = Source;
      if (source != null)
      {
        BindableObject.SetInheritedBindingContext(source, BindingContext);
      }
      var requester = EvalRequester;
      if (requester != null)
      {
        BindableObject.SetInheritedBindingContext(requester, BindingContext);
      }
    }

    protected override void OnPropertyChanged(string propertyName)
    {
      // Does the same context hand-off when a BindingContext change arrives as a property
      // notification, before the base notification goes out.
      if (propertyName == "BindingContext")
      {
        var source = Source;
        if (source != null)
        {
          BindableObject.SetInheritedBindingContext(source, BindingContext);
        }
        var requester = EvalRequester;
        if (requester != null)
        {
          BindableObject.SetInheritedBindingContext(requester, BindingContext);
        }
      };
      base.OnPropertyChanged(propertyName);
    }

    public void SendNavigated(WebNavigatedEventArgs args)
    {
      // IsLoading is cleared before the event and the command run, so their handlers already see
      // loading as finished.
      IsLoading = false;
      Navigated?.Invoke(this, args);

      // The command runs after the event, and only if it exists and CanExecute accepts these
      // arguments.
      if (NavigatedCommand != null && NavigatedCommand.CanExecute(args))
        NavigatedCommand.Execute(args);
    }

    public void SendNavigating(WebNavigatingEventArgs args)
    {
      // IsLoading is set before any handler runs; it stays true until SendNavigated clears it.
      IsLoading = true;
      Navigating?.Invoke(this, args);

      if (NavigatingCommand != null && NavigatingCommand.CanExecute(args))
        NavigatingCommand.Execute(args);
    }
  }
}
