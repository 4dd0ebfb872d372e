/*
 * Backs a page that shows remote web content and acts on messages sent back from that content's
 * JavaScript. A web view bound to NavigatedCommand reports navigation results, and one bound to
 * ReceivedCommand delivers script messages. Each script message carries a name and an info string
 * that pick an action: close the page, save a base64 PNG to the device's Downloads folder, open an
 * external link, or replace this page with another page. Setting Source turns IsLoading on, and a
 * successful navigation turns it off again. DownloadImage awaits GetPermissions and then reads the
 * Permissions flag that call sets.
 */
using System;
using System.Threading.Tasks;

using Android.OS;

using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms;
using SOLRANEX.Forms.Data;
using SOLRANEX.Forms.Data.Web;
using SOLRANEX.Forms.MVVM.ViewModels;

using SOLRANEX.App.Shared.Pages;

using Xamarin.Essentials;
using Xamarin.Forms;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using WebNavigatedEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatedEventArgs;

namespace SOLRANEX.App.Shared.ViewModels
{
    public class RemoteContentViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Created on first get by JavascriptRequest, so every later get returns the same instance.
        /// </summary>
        EvalRequester _Javascript;

        Command<WebNavigatedEventArgs> _NavigatedCommand;
        Command<JavascriptResponse> _ReceivedCommand;

        string _Source;
        /// <summary>
        /// Holds the result of the latest GetPermissions call and starts false; DownloadImage reads
        /// it right after awaiting that call.
        /// </summary>
        bool Permissions;
        #endregion

        #region Properties

        public EvalRequester JavascriptRequest
        {
            get { return _Javascript ?? (_Javascript = new EvalRequester()); }
        }

        public Command<WebNavigatedEventArgs> NavigatedCommand
        {
            // Each command is built once on first get, so a bound view keeps the same instance.
            get { return _NavigatedCommand ?? (_NavigatedCommand = new Command<WebNavigatedEventArgs>(_Navigated)); }
        }

        public Command<JavascriptResponse> ReceivedCommand
        {
            get { return _ReceivedCommand ?? (_ReceivedCommand = new Command<JavascriptResponse>(_ExecuteReceivedCommand)); }
        }

        public string Source
        {
            get { return _Source; }
            // Passes _SourcePropertyChanged as the callback, which marks the page as loading for
            // the new address.
            set { SetProperty(ref _Source, value, nameof(Source), _SourcePropertyChanged); }
        }

        void _ExecuteReceivedCommand(JavascriptResponse obj)
        {
            // Both "name" and "info" are read before the switch, so a null value for either throws
            // on ToString before any case runs.
            var name = obj.Data["name"].ToString();
            var info = obj.Data["info"].ToString();

            switch (name)
            {
                case "close":
                    // The pop is posted to the main thread, and this handler returns without
                    // waiting for it to finish.
                    Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());
                    break;

                case "download":
                    // Here info is a PNG data URI, and IsLoading stays on for the whole prompt,
                    // decode and save sequence.
                    var url = info;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsLoading = true;
                        await DownloadImage(url);
                        IsLoading = false;
                    });
                    break;

                case "link":
                    var link = info;

                    // An empty or null link is ignored.
                    if (string.IsNullOrEmpty(link)) break;

                    try
                    {
                        Launcher.TryOpenAsync(link);
                    }
                    catch (Exception ex)
                    {
                        // Errors from opening the link are logged and are not shown to the user.
                        SOLRANEXApplication.LogException(ex);
                    }
                    break;

                case "page":
                    var page = info;

                    if (string.IsNullOrEmpty(page)) break;

                    // Each known page name pushes a new page and then removes this one from the
                    // stack, so Back skips the current content page; any other name does nothing.
                    switch (info)
                    {
                        case "prizes":
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsLoading = true;

                                // The new page is pushed before this one is removed, so a page is
                                // on screen throughout, and IsLoading stays on for a further 500
                                // ms after the swap.
                                await Navigation.PushAsync(new RemoteContentPage("Prize Table", "mcontent.html?a=prizes_1&p=1"));
                                await Navigation.RemoveAsync(this);
                                await Task.Delay(500);

                                IsLoading = false;
                            });
                            break;

                        case "rules":
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsLoading = true;

                                await Navigation.PushAsync(new RemoteContentPage("Rules", "mcontent.html?a=rules_1&p=1"));
                                await Navigation.RemoveAsync(this);
                                await Task.Delay(500);

                                IsLoading = false;
                            });
                            break;

                        case "terms":
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsLoading = true;

                                await Navigation.PushAsync(new RemoteContentPage("Terms and Conditions", "mcontent.html?a=terms_of_use&p=1"));
                                await Navigation.RemoveAsync(this);
                                await Task.Delay(500);

                                IsLoading = false;
                            });
                            break;

                        case "how_to_play":
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsLoading = true;

                                await Navigation.PushAsync(new RemoteContentPage("How To Play", "mcontent.html?a=how_to_play_1&p=1"));
                                await Navigation.RemoveAsync(this);
                                await Task.Delay(500);

                                IsLoading = false;
                            });
                            break;

                        case "faq":
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsLoading = true;

                                await Navigation.PushAsync(new RemoteContentPage("FAQ's", "mcontent.html?a=faq_1&p=1"));
                                await Navigation.RemoveAsync(this);
                                await Task.Delay(500);

                                IsLoading = false;
                            });
                            break;

                        case "feedback":
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsLoading = true;

                                await Navigation.PushAsync(new FeedbackPage());
                                await Navigation.RemoveAsync(this);
                                await Task.Delay(500);

                                IsLoading = false;
                            });
                            break;

                        case "history":
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // History needs a signed-in user; when the resolver gives no
                                // service or the user is not authenticated, an alert is shown and
                                // this page stays.
                                var service = Resolver.Resolve<IUserService>();

                                if (service != null && service.Authenticated)
                                {
                                    IsLoading = true;

                                    await Navigation.PushAsync(new AccountHistoryPage());
                                    // Unlike the other cases, the delay here comes before
                                    // RemoveAsync, so this page stays in the stack for 500 ms
                                    // after the push.
                                    await Task.Delay(500);
                                    await Navigation.RemoveAsync(this);

                                    IsLoading = false;
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Error", "Please sign in to view your account history.", "Close");
                                }
                            });
                            break;
                    }
                    break;
            }
        }

        void _Navigated(WebNavigatedEventArgs status)
        {
            // Any result other than Success pops the page first and then shows the connection
            // error over the page beneath.
            if (status.Result == WebNavigationResult.Success)
            {
                IsLoading = false;
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    await Application.Current.MainPage.DisplayAlert("Error", "We are currently having difficulty connecting to the server. Please try again soon.", "Close");
                });
            }
        }
        #endregion

        #region Methods

        void _SourcePropertyChanged()
        {
            IsLoading = true;
        }

        public async Task DownloadImage(string URL)
        {

            // DisplayAlert returns true for its accept button, which is labelled "No" here, so
            // check is false only when the user taps "Yes"; tapping "No" skips the download.
            bool check = await Application.Current.MainPage.DisplayAlert("Download", "Do you want to save image? ", "No", "Yes");

            string ExistPath;

            if (!check)
            {
                try
                {
                    // Whole seconds since the Unix epoch name the file "Download_<seconds>.png";
                    // two saves within the same second share a name, and WriteAllBytes overwrites
                    // the earlier file.
                    int timeStamp = (Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

                    ExistPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;

                    string localFilename = "Download_" + timeStamp + ".png";
                    string localPath = System.IO.Path.Combine(ExistPath, localFilename);
                    // Only the PNG data-URI prefix is removed; any other prefix stays in the
                    // string and makes FromBase64String throw, which lands in the catch below.
                    var replace = URL.Replace("data:image/png;base64,", string.Empty);

                    // The loop bound is re-read after each append, so padding stops once the
                    // length reaches a multiple of 4: for a length of 10, i=0 sees 10%4=2 and
                    // appends, i=1 sees 11%4=3 and appends, and i=2 sees 12%4=0 and stops.
                    if (replace.Length % 4 != 0)
                    {
                        for (int i = 0; i < replace.Length % 4; i++)
                        {
                            replace = replace + "=";
                        }
                    }

                    byte[] data = Convert.FromBase64String(replace);

                    // The storage permission is requested only after decoding succeeds, so a bad
                    // payload fails before any permission prompt.
                    await GetPermissions();

                    if (Permissions)
                    {
                        System.IO.File.WriteAllBytes(localPath, data);
                        Android.App.DownloadManager downloadManager = Android.App.DownloadManager.FromContext(Android.App.Application.Context);

                        // Registers the file already written with DownloadManager so that it shows
                        // in the system downloads list with a notification; the length is read
                        // back from disk.
                        downloadManager.AddCompletedDownload(localFilename, "Coupon Image Downloaded Successfully", true, "image/png", localPath, System.IO.File.ReadAllBytes(localPath).Length, true);

                        await Application.Current.MainPage.DisplayAlert("Success", "Successfully downloaded", "Close");

                    }
                    else
                    {
                        const string title = "Error";
                        const string message = "The download was unable to complete. Please try again.";

                        // A denied permission shows the same message as a failed download.
                        SOLRANEXApplication.DisplayAlert(title, message, "Close");
                    }

                }
                catch (Exception)
                {
                    // A failure in decoding, writing or registering ends here with a general
                    // alert, and the exception is not logged.
                    const string title = "Error";
                    const string message = "The download was unable to complete. Please try again.";

                    SOLRANEXApplication.DisplayAlert(title, message, "Close");
                }

            }

        }

        public async Task GetPermissions() {

            // A request is made only when Storage is not already granted, and an explanatory alert
            // comes first when the platform reports that a rationale should be shown.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                {
                    await Application.Current.MainPage.DisplayAlert("Permissions", "Lakeview Wildtime App requires storage permissions in order to save coupon image.", "OK");
                }
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                // The status returned by the request replaces the earlier status, so the check
                // below sees the user's answer.
                status = results[Permission.Storage];
            }

            if (status == PermissionStatus.Granted)
            {
                Permissions = true;
            }
            else
            {
                Permissions = false;
            }

        }
        #endregion

        #region Constructors

        public RemoteContentViewModel() { }
        #endregion
    }
}
