/*
 * Wraps the portal's games paths. Each method builds a query or form, sends it through the base
 * class's GetAsync or PostAsync, and turns the answer into an ApiResult whose Success is true only
 * for status 200. The portal's messages pass through on success and on failure alike. Data is
 * default when the answer had none, so callers must check Success before using it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Game.InteractiveGames;

namespace SOLRANEX.Core.Services.Game
{
    /// <summary>
    /// Calls the portal's games/... paths; a call succeeds on status 200.
    /// </summary>
    public class GamesService : AApiService, IGamesService
    {
        public override Type IService => typeof(IGamesService);

        public async Task<ApiResult<UnplayedGames>> Unplayed(string project)
        {
            return _Result(await GetAsync<UnplayedGames>("games/unplayed", new Dictionary<string, string> { { "project", project } }));
        }

        public async Task<ApiResult<GameEntry>> SubmitEntry(string project, string gameNumber, string book, string ticket, string virn, string code)
        {
            // A null ticket part goes as an empty string, so the portal always receives all six
            // fields.
            var form = new Dictionary<string, string>
            {
                { "project", project },
                { "gamenum", gameNumber ?? "" },
                { "book", book ?? "" },
                { "ticket", ticket ?? "" },
                { "virn", virn ?? "" },
                { "code", code ?? "" },
            };
            return _Result(await PostAsync<GameEntry>("games/submit", form));
        }

        public async Task<ApiResult<InteractiveGame>> GetFunGame(string project, List<string> gameIds)
        {
            // Game numbers are joined with commas, e.g. ["343","345"] gives "343,345". A null list
            // sends an empty games value.
            var form = new Dictionary<string, string> { { "project", project }, { "games", string.Join(",", gameIds ?? new List<string>()) } };
            return _Result(await PostAsync<InteractiveGame>("games/fun", form));
        }

        public async Task<ApiResult<InteractiveGame>> Replay(string project, int id)
        {
            var query = new Dictionary<string, string> { { "project", project }, { "id", id.ToString() } };
            return _Result(await GetAsync<InteractiveGame>("games/replay", query));
        }

        public async Task<ApiResult<NextGame>> Next(string project, int id, List<string> gameIds)
        {
            var form = new Dictionary<string, string> { { "project", project }, { "id", id.ToString() } };
            // Unlike GetFunGame, a null list leaves games out of the form entirely instead of
            // sending it empty.
            if (gameIds != null)
            {
                form["games"] = string.Join(",", gameIds);
            }
            return _Result(await PostAsync<NextGame>("games/next", form));
        }

        public async Task<ApiResult> UpdateGame(string plugin, int id, bool skipped, bool end)
        {
            // Booleans go as the lowercase words true and false, and the game id is sent as gid.
            var form = new Dictionary<string, string>
            {
                { "plugin", plugin ?? "" },
                { "gid", id.ToString() },
                { "skipped", skipped ? "true" : "false" },
                { "end", end ? "true" : "false" },
            };
            // Uses the PostAsync overload that does not read data, so only the status and messages
            // are kept.
            var response = await PostAsync("games/update", form);
            return new ApiResult(response.StatusCode == 200, response.Messages);
        }

        public async Task<ApiResult<GameHistory>> History(string project)
        {
            return _Result(await GetAsync<GameHistory>("games/history", new Dictionary<string, string> { { "project", project } }));
        }

        private static ApiResult<T> _Result<T>(ApiResponse<T> response)
        {
            // Success depends on the status alone, so a 200 whose body is not JSON still succeeds,
            // with default Data and no messages.
            return new ApiResult<T>(response.StatusCode == 200, response.Messages, response.Data);
        }
    }
}
