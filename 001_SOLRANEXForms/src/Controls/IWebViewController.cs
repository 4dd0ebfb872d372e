/*
 * Two-way contract for a web view. Events ask whoever handles the view to evaluate script, go back
 * or forward, or toggle Android acceleration. The Send methods and the CanGo flags carry
 * navigation state back. The aliases select the project's own event argument types over the Forms
 * ones.
 */
using System;
using SOLRANEX.Forms.Data.Web;
using Xamarin.Forms;
using EvalRequested = SOLRANEX.Forms.Data.Web.EvalRequested;
using WebNavigatedEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatedEventArgs;
using WebNavigatingEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatingEventArgs;

namespace SOLRANEX.Forms.Controls
{
    public interface IWebViewController : IViewController
    {
        bool CanGoBack { get; set; }
        bool CanGoForward { get; set; }

        event EventHandler<EvalRequested> EvalRequested;

        event EventHandler GoBackRequested;

        event EventHandler GoForwardRequested;

        event EventHandler<bool> SetAndroidAccelerationRequested;

        void SendNavigated(WebNavigatedEventArgs args);

        void SendNavigating(WebNavigatingEventArgs args);
    }
}
