using System;
using System.Threading.Tasks;

namespace SOLRANEX.Core.Services.Support
{
    /// <summary>
    /// The signed-in session's timing: a warning before its end, the keep-alive, and its end.
    /// The events are raised on a timer thread.
    /// </summary>
    public interface ISessionService : IService
    {
        /// <summary>
        /// Raised the warning time (from the login answer) before a signed-in session ends, with the seconds left.
        /// </summary>
        event EventHandler<double> SessionWarning;

        /// <summary>
        /// Raised when the portal refused a keep-alive: the session has ended and the player has
        /// been signed out.
        /// </summary>
        event EventHandler SessionEnded;

        /// <summary>
        /// Asks the portal to keep the session alive, which starts its lifetime again; when the
        /// portal refuses, signs the player out and raises <see cref="SessionEnded"/>.
        /// </summary>
        Task KeepAlive();
    }
}
