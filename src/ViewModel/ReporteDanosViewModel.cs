/*
 * Exposes IsOpen and items through BaseViewModel.SetValue, and fills items with fixed text and
 * icon entries when constructed.
 */
using System.Collections.ObjectModel;
using DORDAVIO.Model;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// Menu view model for the damage section; it starts open with its two entries.
    /// </summary>
    public class ReporteDanosViewModel : BaseViewModel
    {
        public ReporteDanosViewModel()
        {
            IsOpen = true;
            inicializar();
        }

        private ObservableCollection<ReporteDanoMenuItem> _items;

        bool _isOpen;
        public bool IsOpen
        {
            get { return _isOpen; }
            set { SetValue(ref _isOpen, value); }
        }
        public ObservableCollection<ReporteDanoMenuItem> items
        {
            get { return _items; }
            set { SetValue(ref _items, value); }
        }

        private void inicializar()
        {
            // Assigned through the setter rather than _items, so the change goes through SetValue;
            // the entries then appear in the order added and share one icon.
            items = new ObservableCollection<ReporteDanoMenuItem>();

            items.Add(new ReporteDanoMenuItem
            {
                texto = "Reporte de daños",
                imagen = "ic_reporte_menu.png"
            });

            items.Add(new ReporteDanoMenuItem
            {
                texto = "Mis reportes",
                imagen = "ic_reporte_menu.png"
            });
        }
    }
}
