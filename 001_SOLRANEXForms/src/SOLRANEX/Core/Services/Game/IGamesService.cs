using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Game.InteractiveGames;

namespace SOLRANEX.Core.Services.Game
{
    /// <summary>
    /// The player's entries and games on the portal (project e.g. "wildtime").
    /// </summary>
    public interface IGamesService : IService
    {
        /// <summary>
        /// How many unplayed games the player has, and the oldest one's id.
        /// </summary>
        Task<ApiResult<UnplayedGames>> Unplayed(string project);

        /// <summary>
        /// Submits a ticket's entry code; an accepted entry earns one unplayed game.
        /// </summary>
        Task<ApiResult<GameEntry>> SubmitEntry(string project, string gameNumber, string book, string ticket, string virn, string code);

        /// <summary>
        /// A fun game (Id 0, played for no prize) of one of the game numbers.
        /// </summary>
        Task<ApiResult<InteractiveGame>> GetFunGame(string project, List<string> gameIds);

        /// <summary>
        /// One of the player's games by id.
        /// </summary>
        Task<ApiResult<InteractiveGame>> Replay(string project, int id);

        /// <summary>
        /// The oldest unplayed game other than id (Next is null when none is left); gameIds, when
        /// not null, limits it to those game numbers.
        /// </summary>
        Task<ApiResult<NextGame>> Next(string project, int id, List<string> gameIds);

        /// <summary>
        /// Reports a game's progress; with end true the game is played and joins the history.
        /// </summary>
        Task<ApiResult> UpdateGame(string plugin, int id, bool skipped, bool end);

        /// <summary>
        /// The player's played games with their results and coupons.
        /// </summary>
        Task<ApiResult<GameHistory>> History(string project);
    }
}
