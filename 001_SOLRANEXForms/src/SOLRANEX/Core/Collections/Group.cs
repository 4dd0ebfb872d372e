using System.Collections.ObjectModel;

namespace SOLRANEX.Core.Collections
{
    /// <summary>
    /// An observable group of items.
    /// </summary>
    public class Group<T> : ObservableCollection<T>
    {
    }
}
