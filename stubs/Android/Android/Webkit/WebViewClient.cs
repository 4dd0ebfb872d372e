// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Webkit.WebViewClient and the error types
// WebView reports to it.
using System;
using Android.Graphics;

namespace Android.Webkit
{
    /// <summary>
    /// Gets told by a WebView when a page starts, finishes or fails to load.
    /// </summary>
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        /// <summary>
        /// As on Android, the default passes a main-frame error on to the older overload.
        /// </summary>
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            if (request.IsForMainFrame)
            {
                OnReceivedError(view, error.ErrorCode, error.Description, request.Url.ToString());
            }
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }

        bool IsForMainFrame { get; }

        string Method { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        public WebResourceError(ClientError errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public ClientError ErrorCode { get; }

        public string Description { get; }
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Io = -7,
        Timeout = -8,
        BadUrl = -12,
        File = -13,
        FileNotFound = -14
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }
}
