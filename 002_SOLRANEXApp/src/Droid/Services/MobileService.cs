/*
 * Supplies the Android location for the shared mobile service's database files.
 */
using System;
using System.IO;
using Xamarin.Forms;
using SOLRANEX.App.Droid;
using SOLRANEX.App.Shared.Services.Ixtavan;
using SOLRANEX.App.Shared.Services.Mobile;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Analytics;


namespace SOLRANEX.App.Droid.Services
{
    public class MobileService : AMobileService
    {

        #region Protected Methods
        /// <summary>
        /// Joins the filename onto the user's personal folder, which is created if it does not
        /// exist yet.
        /// </summary>
        protected override string DatabasePath(string filename)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), filename);
        }
        #endregion
    }
}
