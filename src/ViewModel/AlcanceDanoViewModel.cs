using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace DORDAVIO.ViewModel
{
    public partial class AlcanceDanoViewModel
    {
        public AlcanceDanoViewModel()
        {


        }

        /// <summary>
        /// Each read creates a new RelayCommand bound to NavegarAReportePor.
        /// </summary>
        public ICommand NavigateCommand => new RelayCommand(NavegarAReportePor);
    }
}
