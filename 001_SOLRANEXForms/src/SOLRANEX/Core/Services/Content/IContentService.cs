using System.Threading.Tasks;

namespace SOLRANEX.Core.Services.Content
{
    /// <summary>
    /// The portal's content pieces by alias (how_to_play_1, rules_1, ...).
    /// </summary>
    public interface IContentService : IService
    {
        /// <summary>
        /// The content of the alias, or null when the portal does not give it.
        /// </summary>
        Task<ContentItem> Fetch(string alias);
    }
}
