/*
 * Loads energy-saving tips from the API service into a bindable collection, keeping only those
 * whose estado flag is true. IsRunning and ConsejosAhorro raise PropertyChanged so a bound view
 * can show a busy indicator while loading and refresh its list. Tapping a tip navigates to
 * DescripcionPage with that tip as the parameter.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using System.ComponentModel;

namespace DORDAVIO.ViewModel
{
    public class AhorroEnergiaViewModel : INotifyPropertyChanged
    {
        NavigationService navigationService;
        private ApiService apiService;
        private bool isRun;
        public event PropertyChangedEventHandler PropertyChanged;

        public IList<AhorroEnergia> Ahorros { get; set; }

        public string CurrentAhorro { get; set; }

        private ObservableCollection<ConsejoAhorro> _consejosAhorro { get; set; }

        public ObservableCollection<ConsejoAhorro> ConsejosAhorro
        {
            get
            {
                return _consejosAhorro;
            }
            set
            {
                if (_consejosAhorro != value)
                {
                    _consejosAhorro = value;
                }

                // The notification is raised on every set, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.ConsejosAhorro)));
            }
        }

        public bool IsRunning
        {
            get { return isRun; }
            set
            {
                if (isRun != value)
                {
                    isRun = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsRunning)));
            }
        }
        public AhorroEnergiaViewModel(ObservableCollection<ConsejoAhorro> consejos)
        {
            Ahorros = new List<AhorroEnergia>();
            navigationService = new NavigationService();
            apiService = new ApiService();
            IsRunning = true;
            // LoadCollection is not awaited, so construction returns before the tips arrive; the
            // list and IsRunning update later through change notifications.
            LoadCollection();
        }

        public AhorroEnergiaViewModel()
        {
            Ahorros = new List<AhorroEnergia>();
            navigationService = new NavigationService();
            apiService = new ApiService();
            IsRunning = true;
            LoadCollection();
        }

        public Command TapCommand
        {
            // Each read builds a new Command; the tapped item arrives as the command parameter and
            // is cast to ConsejoAhorro.
            get { return new Command(OnTappedAsync); }
        }

        private async void OnTappedAsync(object consejo)
        {
            await navigationService.NavigateParameter("DescripcionPage", (ConsejoAhorro)consejo);
        }

        private async Task LoadCollection()
        {
            IsRunning = true;
            // A fresh empty collection is assigned before the fetch so the view rebinds to it;
            // later Adds reach the view through the collection's own change events.
            this.ConsejosAhorro = new ObservableCollection<ConsejoAhorro>();
            var consejos = await apiService.GetConsejosAhorro();
            foreach (var item in consejos)
            {
                // For example, of three fetched tips with estado true, false, true, two are added.
                if (item.estado == true)
                {
                    this.ConsejosAhorro.Add(item);
                }
            }
            IsRunning = false;
        }
    }
}
