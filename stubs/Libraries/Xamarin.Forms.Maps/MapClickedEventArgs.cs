// Stands in for Xamarin.Forms.Maps' MapClickedEventArgs: where on the map the user tapped.
using System;

namespace Xamarin.Forms.Maps
{
    public sealed class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }
}
