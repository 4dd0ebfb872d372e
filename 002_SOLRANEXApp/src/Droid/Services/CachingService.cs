using System;
using System.IO;
using SOLRANEX.Forms.Services.Caching;

namespace SOLRANEX.App.Droid.Services
{
    /// <summary>
    /// The settings cache, a SQLite database in the app's personal folder.
    /// </summary>
    public class CachingService : ACachingService
    {
        public CachingService()
            : base(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "cache.db3"))
        {
        }
    }
}
