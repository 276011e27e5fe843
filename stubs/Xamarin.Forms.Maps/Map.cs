// Stand-in for the Xamarin.Forms.Maps package: a map view that keeps its pins and the region it shows.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street }

    public class Map : View
    {
        public bool IsShowingUser { get; set; }

        public MapType MapType { get; set; }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        MapSpan visibleRegion;
        public MapSpan VisibleRegion
        {
            get => visibleRegion;
            private set { visibleRegion = value; OnPropertyChanged(); }
        }

        public void MoveToRegion(MapSpan region) => VisibleRegion = region;
    }
}
