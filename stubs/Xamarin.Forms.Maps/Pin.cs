// Stand-in for the Xamarin.Forms.Maps package: a pin on the map, which the phone taps through SendTap.
using System;

namespace Xamarin.Forms.Maps
{
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin : Element
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public PinType Type { get; set; }

        public event EventHandler Clicked;

        public void SendTap() => Clicked?.Invoke(this, EventArgs.Empty);
    }
}
