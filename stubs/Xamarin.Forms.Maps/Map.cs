// Stand-in for Xamarin.Forms.Maps (not served on NuGet here): a Map view with its Pins collection and the region it shows.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Map view. It draws nothing; it keeps its pins and the region it was last moved to.
    /// </summary>
    public class Map : View
    {
        private readonly ObservableCollection<Pin> _Pins = new ObservableCollection<Pin>();

        /// <summary>
        /// The pins shown on the map.
        /// </summary>
        public ObservableCollection<Pin> Pins
        {
            get { return _Pins; }
        }

        /// <summary>
        /// The region the map shows, set by MoveToRegion.
        /// </summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Moves the map to show the given region.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            if (mapSpan == null)
            {
                throw new System.ArgumentNullException(nameof(mapSpan));
            }

            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
