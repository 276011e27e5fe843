using DORDAVIO.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Maps;

namespace DORDAVIO.CustomRenderers
{
    /// <summary>
    /// Map of the app's pins, with the position the search is centred on and the payment points
    /// whose pin images it shows. The phone's renderer draws it.
    /// </summary>
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; set; }
        public Position CurrentMapPosition { get; set; }
        public ObservableCollection<PuntoPagoResource> OCPuntoPago { get; set; }
    }

    /// <summary>
    /// Pin of a payment point, office or maintenance. Id hides Element.Id: the app sets it to its
    /// own text key.
    /// </summary>
    public class CustomPin : Pin
    {
        public new string Id { get; set; }
        public string Url { get; set; }
        public string EsPuntoPago { get; set; }
        public string ServicioFormaPago { get; set; }
    }

    /// <summary>
    /// Map on which the user picks a location.
    /// </summary>
    public class CustomMapLocationSetter : Map
    {
    }
}
