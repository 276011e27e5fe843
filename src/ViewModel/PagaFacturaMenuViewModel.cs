/*
 * Provides the bound items for a two-entry menu, built once by the constructor through
 * inicializar; the order of entries is their display order.
 */
using DORDAVIO.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DORDAVIO.ViewModel
{
    public class PagaFacturaMenuViewModel : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        #region constructor

        public PagaFacturaMenuViewModel()
        {
            inicializar();
        }
        #endregion constructor

        #region metodos

        void inicializar()
        {
            items = new ObservableCollection<ReporteDanoMenuItem>();
            items.Add(new ReporteDanoMenuItem { texto = "Mis facturas", imagen = "PagaTuFactura.png" });
            items.Add(new ReporteDanoMenuItem { texto = "Historial de pagos PSE", imagen = "Ms_HistPago.png" });

        }

        #endregion metodos

        #region propiedades
        ObservableCollection<ReporteDanoMenuItem> _items;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even of the same collection;
        /// during construction there are no subscribers yet, so the null check skips the call.
        /// </summary>
        public ObservableCollection<ReporteDanoMenuItem> items { get { return _items; }
            set
            {
                if (_items != value)
                {

                    _items = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("items"));
                }
            }
        }

        #endregion propiedades
    }

}
