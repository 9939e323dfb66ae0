// Stand-in for the Xamarin.Forms.Maps package (Map), which no registry here serves: the map's data
// (pins, type, the region moved to) without any map tiles or rendering.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        public bool IsShowingUser { get; set; }

        public MapType MapType { get; set; }

        public IList<Pin> Pins => pins;

        /// <summary>
        /// The region last moved to; with no renderer to report otherwise, it is what the map shows.
        /// </summary>
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }

    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }
}
