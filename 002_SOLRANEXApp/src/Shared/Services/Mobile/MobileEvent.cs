using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Network;
using SOLRANEX.Core.Services.Serialization;
using SOLRANEX.Core.Services.User;
using SQLite;

namespace SOLRANEX.App.Shared.Services.Mobile
{
    /// <summary>
    /// Mobile event used for analytics
    /// </summary>
    public class MobileEvent : IDisposable
    {
        private bool _Disposed;

        /// <summary>
        /// The content serializer to use when
        /// trying to set / get properties are
        /// as a string value
        /// </summary>
        private IJsonSerializer _Serializer;

        /// <summary>
        /// The timestamp of the event
        /// </summary>
        private DateTimeOffset _Timestamp;

        /// <summary>
        /// Initializes a new instance of the event
        /// </summary>
        public MobileEvent()
        {
            // Goes through the property so the value is stored with the local offset.
            this.Timestamp = DateTimeOffset.Now;
            // Without a resolver, Connection stays at its default, UserID stays null and no
            // serializer is set, so the Set methods do nothing.
            if (Resolver.IsSet)
            {
                if (Resolver.IsRegistered<INetworkService>())
                {
                    INetworkService networkService = Resolver.Resolve<INetworkService>();
                    if (networkService.IsConnected)
                    {
                        // If the device is connected but reports no connection types, this gives
                        // the enum's default value.
                        this.Connection = networkService.ConnectionTypes.FirstOrDefault();
                    }
                    else
                    {
                        this.Connection = EConnectionType.None;
                    }
                }
                if (Resolver.IsRegistered<ISerializationService>())
                {
                    this._Serializer = Resolver.Resolve<ISerializationService>().GetSerializer();
                }
                if (Resolver.IsRegistered<IUserService>())
                {
                    IUserService userService = Resolver.Resolve<IUserService>();
                    if (userService.Authenticated)
                    {
                        // Stays null when nobody is signed in or no user service is registered.
                        this.UserID = userService.CurrentUser.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Finalizes the instance and allows
        /// for the garbage collector to free
        /// the _Serializer value
        /// </summary>
        ~MobileEvent()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// The network connection of the user's device
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public EConnectionType Connection { get; set; }

        /// <summary>
        /// JSON string data serialized to be consumed
        /// on analytics dashboards
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// Optional info that helps to explain
        /// why this event was logged
        /// </summary>
        public string Details { get; set; }

        /// <summary>
        /// The event key that tells how/what occured
        /// with this event
        /// </summary>
        public string EventKey { get; set; }

        /// <summary>
        /// JSON string representation of an Exception
        /// that was thrown during usage
        /// </summary>
        public string Exception { get; set; }

        /// <summary>
        /// The severity/priority level that determines
        /// whether or not the event can/should be thrown
        /// at all / immediately
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public MobilePriority Priority { get; set; }

        /// <summary>
        /// The session identifier that groups various
        /// events together
        /// </summary>
        [Indexed]
        public int SessionID { get; set; }

        /// <summary>
        /// Whether or not the event logging was successful
        /// and can be considered a success
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// The timestamp of the event
        /// </summary>
        public DateTimeOffset Timestamp
        {
            get
            {
                return this._Timestamp;
            }
            set
            {
                // Every assigned value, including one read back from the database or JSON, is
                // converted to the device's local offset. The instant is kept and only the offset
                // changes: 12:00 +00:00 on a device at +02:00 is stored as 14:00 +02:00.
                this._Timestamp = value.ToLocalTime();
            }
        }

        /// <summary>
        /// The user's unique ID, if logged in
        /// </summary>
        public int? UserID { get; set; }

        /// <summary>
        /// Allows for IDisposable
        /// so that managed resources can be properly
        /// disposed
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here and do nothing more.
            if (this._Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Only an explicit Dispose clears the serializer. The finalizer path just marks
                // the event as disposed.
                this._Serializer = null;
            }
            this._Disposed = true;
        }

        /// <summary>
        /// Convenience method to get the Data converted
        /// back to the expected type
        /// </summary>
        public T GetData<T>()
        {
            // Requires a serializer, which is only there if the constructor resolved one and
            // Dispose has not run since.
            return this._Serializer.Deserialize<T>(this.Data);
        }

        /// <summary>
        /// Convenience method to get the Exception converted
        /// back to the expected type
        /// </summary>
        public Exception GetException()
        {
            // Returns null when no serializer was resolved or the event has been disposed.
            return this._Serializer?.Deserialize<Exception>(this.Exception);
        }

        /// <summary>
        /// Sets the data to the appropriate serialized
        /// string
        /// </summary>
        public void SetData(object data)
        {
            // Without a serializer this call does nothing, and Data keeps its previous value.
            if (this._Serializer != null)
            {
                this.Data = this._Serializer.Serialize(data);
            }
        }

        /// <summary>
        /// Sets the exception to the appropriate serialized
        /// string
        /// </summary>
        public void SetException(Exception exception)
        {
            // Without a serializer this call does nothing, and Exception keeps its previous value.
            if (this._Serializer != null)
            {
                this.Exception = this._Serializer.Serialize(exception);
            }
        }

        /// <summary>
        /// Returns a string version of the object
        /// </summary>
        public override string ToString()
        {
            return $"[MobileEvent: Connection={this.Connection}, Data={this.Data}, Details={this.Details}, EventKey={this.EventKey}, Exception={this.Exception}, Priority={this.Priority}, SessionID={this.SessionID}, Status={this.Status}, Timestamp={this.Timestamp}, UserID={this.UserID}]";
        }

    }
}
