// Stands in for Xamarin.Forms.Maps' Map, the model without a renderer: its pins, the region it
// shows (MoveToRegion takes effect at once, as no native map has to move), and the MapClicked
// event of a tap on the map (no map is drawn here to tap).
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public bool IsShowingUser { get; set; }

        public bool HasScrollEnabled { get; set; } = true;

        public bool HasZoomEnabled { get; set; } = true;

        public MapSpan VisibleRegion { get; private set; }

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
