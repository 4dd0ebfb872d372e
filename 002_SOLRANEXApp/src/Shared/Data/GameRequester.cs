/*
 * Drives a game page by sending it script commands. Back and Pause always send their script. Start
 * and UpdateSetting return false without sending anything when their input is missing, and return
 * true once the call has been passed to Eval.
 */
using SOLRANEX.App.Shared.Data;
using SOLRANEX.Core.Services.Game.InteractiveGames;
using SOLRANEX.Forms.Data.Web;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Data
{
    /// <summary>
    /// Builds JavaScript calls into the embedded game's SolranexInterface.game object and passes
    /// them to Eval.
    /// </summary>
    public class GameRequester : EvalRequester
    {
        #region Events
        public event System.EventHandler<JavascriptExec> Executed;
        #endregion Events

        #region Methods
        public void Back()
        {
            Eval("SolranexInterface.game.back();");
        }

        public void Pause()
        {
            Eval("SolranexInterface.game.pause();");
        }

        public bool Start(InteractiveGame game)
        {
            if (game == null) return false;

            // The game is serialised with ToJson and placed directly as the literal argument of
            // the start call.
            Eval($"SolranexInterface.game.start({game.ToJson()});");

            return true;
        }

        public bool UpdateSetting(string key, string value)
        {
            // A key or value that is null, empty or whitespace rejects the update.
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(value)) return false;

            Eval($"SolranexInterface.game.updateSettings('{EscapeScript(key)}','{EscapeScript(value)}');");

            return true;
        }

        public void UnPause()
        {
        }

        /// <summary>
        /// Backslashes are escaped first, so the backslashes added for quotes and line breaks are
        /// not doubled again. For example, it's becomes it\'s inside the single-quoted script
        /// string.
        /// </summary>
        private static string EscapeScript(string text)
        {
            return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        #endregion Methods
    }
}
