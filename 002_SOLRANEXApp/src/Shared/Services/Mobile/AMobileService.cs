using SOLRANEX.Core.Services.Api;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SOLRANEX.App.Shared.Services.Mobile {
    /// <summary>
    /// Keeps one local table of mobile events, each stamped with the current session number, and
    /// uploads the whole table to the server on Sync.
    /// </summary>
    public abstract class AMobileService : AApiService, IMobileService {
        public AMobileService() {
            SessionID = 0;
            try {
                string _path = DatabasePath("MIBingoLogs.db3");
                // Any failure to open or create the database is logged and rethrown, so the
                // service cannot be built without a working connection.
                this._Database = new SQLiteConnection(_path, true);
                this._Database.CreateTable<MobileEvent>();
            }
            catch (Exception _Ex) {
                Forms.SOLRANEXApplication.LogException(_Ex);
                Console.WriteLine(_Ex);
                throw _Ex;
            }

            // Continues numbering from the highest stored session, so the next OnStart gives a
            // number one above any already in the log. With an empty table the count stays at 0
            // and the first session becomes 1.
            MobileEvent _Session = this._Database.Table<MobileEvent>().OrderByDescending(m => m.SessionID).FirstOrDefault();
            if (_Session != null) {
                this.SessionID = _Session.SessionID;
            }
        }

        public override Type IService { get { return typeof(IMobileService); } }

        #region Variables
        /// <summary>
        /// Current Session ID
        /// </summary>
        public int SessionID { get; private set; }

        protected readonly SQLiteConnection _Database;
        #endregion

        #region Methods
        /// <summary>
        /// Gets All Mobile Events
        /// </summary>
        /// <returns>List of Mobile Events or an Empty List.</returns>
        public IList<MobileEvent> All() {
            try {
                return this._Database.Table<MobileEvent>().ToList();
            }
            catch (Exception ex) {
                Forms.SOLRANEXApplication.LogException(ex);
                Debug.WriteLine(ex);
            }

            // Reached only when the query throws; callers get an empty list rather than an
            // exception.
            return new List<MobileEvent>();
        }

        /// <summary>
        /// Database Path On Device
        /// </summary>
        /// <param name="database">Database Name</param>
        /// <returns>Full database path on current device platform</returns>
        protected abstract string DatabasePath(string database);

        /// <summary>
        /// Logs the mobile event to the local database
        /// </summary>
        /// <param name="mobileEvent">Mobile Event.</param>
        private bool _Log(MobileEvent mobileEvent) {
            // The event is always stamped with the session current at insert time, overriding any
            // value the caller set.
            mobileEvent.SessionID = this.SessionID;
            try {
                Debug.WriteLine(mobileEvent);
                // Insert failures are swallowed and reported only as a false return, so logging
                // never throws to the caller.
                this._Database.Insert(mobileEvent);
            }
            catch (Exception ex) {
                Debug.WriteLine(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Log Event w/Details.
        /// </summary>
        /// <param name="eventKey">Event Keyword</param>
        /// <param name="details">Details</param>
        public bool Log(string eventKey, string details, bool status = false, MobilePriority priority = MobilePriority.Debug) {
            return this.Log(eventKey, details, null, null, status, priority);
        }

        /// <summary>
        /// Log Event w/Details and Data
        /// </summary>
        /// <param name="eventKey">Event Keyword</param>
        /// <param name="details">Details</param>
        /// <param name="data">Mobile Data</param>
        public bool Log(string eventKey, string details, object data, bool status = false, MobilePriority priority = MobilePriority.Debug) {
            return this.Log(eventKey, details, data, null, status, priority);
        }

        /// <summary>
        /// Log Event w/Details and Exception
        /// </summary>
        /// <param name="eventKey">Event Keyword</param>
        /// <param name="details">Details</param>
        /// <param name="exception">Exception</param>
        public bool Log(string eventKey, string details, Exception exception, bool status = false, MobilePriority priority = MobilePriority.Debug) {
            return this.Log(eventKey, details, null, exception, status, priority);
        }

        /// <summary>
        /// Log Event w/Details, Data, and Exception
        /// </summary>
        /// <param name="eventKey">Event Keyword</param>
        /// <param name="details">Details</param>
        /// <param name="data">Mobile Data</param>
        /// <param name="exception">Exceeption</param>
        public bool Log(string eventKey, string details, object data, Exception exception, bool status = false, MobilePriority priority = MobilePriority.Debug) {
            var _Event = new MobileEvent() {
                EventKey = eventKey,
                Details = details,
                Priority = priority,
                Status = status
            };

            if (data != null) {
                _Event.SetData(data);
            }

            if (exception != null) {
                _Event.SetException(exception);
            }

            return this._Log(_Event);
        }

        /// <summary>
        /// Raised when the application comes out of paused state.
        /// </summary>
        public void OnResume() {
            this.Log("OnResume", $"Session {this.SessionID} has resumed.", true, MobilePriority.Info);
        }

        /// <summary>
        /// Raised when the application is is paused
        /// </summary>
        public void OnSleep() {
            this.Log("OnSleep", $"Session {this.SessionID} has paused.", true, MobilePriority.Info);
        }

        /// <summary>
        /// Raised when the application is first loaded
        /// </summary>
        public void OnStart() {
            // Incrementing before logging makes the start event carry the new session number.
            // OnSleep and OnResume do not change the number, so they share it with the last
            // OnStart.
            this.SessionID++;
            this.Log("OnStart", $"Session {this.SessionID} has started.", true, MobilePriority.Info);
        }

        /// <summary>
        /// Syncs all mobile logs with the server
        /// </summary>
        public async Task<ApiResult> Sync() {
            var _Logs = this.All();
            foreach (var c in _Logs) {
                Debug.WriteLine(c);
            }
            // Every stored event is sent in one request, and nothing is deleted afterwards, so
            // repeated syncs resend earlier rows.
            string _Data = ((Core.Services.Serialization.IStringSerializer)Core.IOC.Resolver.Resolve<Core.Services.Serialization.ISerializationService>().GetSerializer()).Serialize(_Logs);
            Debug.WriteLine(_Data);
            var _Params = new Dictionary<string, string>();
            // The count lets the server check the payload against the number of events sent.
            _Params.Add("count", _Logs.Count.ToString());
            _Params.Add("data", _Data);

            var _Result = await this.PostAsync($"mobile/log", _Params);

            // Only a 200 status counts as success; any other code, including other 2xx codes,
            // returns a failed result with the server messages.
            if (_Result.StatusCode == 200) {
                return new ApiResult(true, _Result.Messages.AsReadOnly());
            } else {
                return new ApiResult(false, _Result.Messages.AsReadOnly());
            }
        }
        #endregion
    }
}
