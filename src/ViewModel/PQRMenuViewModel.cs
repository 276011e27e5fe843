/*
 * Supplies the view's bound items collection. The order of entries here is their display order,
 * and the first and third share the ic_pqr.png icon.
 */
using DORDAVIO.Clases;
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// Static three-option complaints (PQR) menu built once in the constructor.
    /// </summary>
    public class PQRMenuViewModel : BaseViewModel
    {
        #region Propiedades

        ObservableCollection<ReporteDanoMenuItem> _items;

        public ObservableCollection<ReporteDanoMenuItem> items { get { return _items; } set { SetValue(ref _items, value, "items"); } }

        #endregion


        #region constructor

        public PQRMenuViewModel()
        {
            inicializar();
        }
        #endregion


        /// <summary>
        /// Called only from the constructor; assigning items goes through BaseViewModel.SetValue
        /// with the name "items".
        /// </summary>
        private void inicializar()
        {
            items = new ObservableCollection<ReporteDanoMenuItem>();
            items.Add(new ReporteDanoMenuItem { texto = "Radicación de PQR", imagen = "ic_pqr.png" });
            items.Add(new ReporteDanoMenuItem { texto = "Presentación de recursos", imagen = "PQR_PresRecu.png" });
            items.Add(new ReporteDanoMenuItem { texto = "Consulta de PQR", imagen = "ic_pqr.png" });


        }


    }
}
