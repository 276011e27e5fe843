/*
 * Builds a fixed two-entry menu, one item for payment points and one for service offices, each
 * with a display text and an image file name. The menu is exposed as an observable collection for
 * binding, next to a bindable IsRunning flag.
 */
using DORDAVIO.Clases;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DORDAVIO.ViewModel
{
    public class PuntoPagoYAtencionMenuViewModel : INotifyPropertyChanged
    {
        private bool _IsRunning;
        private ObservableCollection<GenericMenuItem> _items;

        public PuntoPagoYAtencionMenuViewModel()
        {
            this.inicializar();
        }
        /// <summary>
        /// Assigning items through its property raises PropertyChanged before the two entries are
        /// added. The entries then reach the view through the collection's own change events, in
        /// display order.
        /// </summary>
        private void inicializar()
        {
            items = new ObservableCollection<GenericMenuItem>();

            GenericMenuItem menu1 = new GenericMenuItem();
            menu1.texto = "Puntos de pago";
            menu1.imagen = "ic_puntos_pago_atencion.png";
            items.Add(menu1);

            GenericMenuItem menu2 = new GenericMenuItem();
            menu2.texto = "Oficinas de atención";
            menu2.imagen = "mitevikgps.png";
            items.Add(menu2);
        }

        public bool IsRunning
        {
            get { return this._IsRunning; }
            set
            {
                if (this._IsRunning != value)
                {
                    this._IsRunning = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRunning"));
            }
        }


        public ObservableCollection<GenericMenuItem> items
        {
            get => _items;
            set
            {
                if (_items != value)
                {
                    _items = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("items"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
