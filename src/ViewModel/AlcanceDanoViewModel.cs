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

        /// <summary>
        /// Goes to the page that chooses a damage report by policy or by address, as the
        /// page's own "Vivienda" tap does.
        /// </summary>
        async void NavegarAReportePor()
        {
            await App.Navigator.PushAsync(new View.ReporteDanoPorPage());
        }
    }
}
