/*
 * Loads the service-suspension notices for the current phone number and exposes them in
 * NoticiasNovedadesLista, with IsRunning set during the load. The constructor and RefreshCommand
 * both run GetNoticia, and NoticiaNovedadCommand opens the detail page for a tapped notice.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DORDAVIO.ViewModel
{
    public class SuspensionServiciosViewModel : INotifyPropertyChanged
    {
        private NavigationService navigationService;
        private ApiService apiService;
        private DataBaseService dbser;

        bool isRun;

        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsRunning
        {
            get
            {
                return isRun;
            }
            set
            {
                if (isRun != value)
                    isRun = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }

        ObservableCollection<Noticia> _NoticiasNovedadesLista;
        public ObservableCollection<Noticia> NoticiasNovedadesLista
        {
            get
            {
                return _NoticiasNovedadesLista;
            }
            set
            {
                if (_NoticiasNovedadesLista != value)
                    _NoticiasNovedadesLista = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NoticiasNovedadesLista)));
            }
        }

        public SuspensionServiciosViewModel()
        {
            navigationService = new NavigationService();
            apiService = new ApiService();
            dbser = new DataBaseService();

            // Not awaited, so the list fills after the constructor returns.
            GetNoticia();
        }

        public async void GetNoticia()
        {
            IsRunning = true;

            var numero = App.NumeroCelular;
            List<Noticia> NewsSusp = new List<Noticia>();

            // Fixed arguments besides the phone number: three empty strings and "2".
            NewsSusp=await apiService.GetNoticias(numero, "", "", "","2");
            int totalNewsServer = NewsSusp.Count;
            // Compares the server count with the count of locally stored read entries; e.g. 5 and
            // 5 calls ActualizarNoticiasEliminadasSuspensionServicios, while 5 and 4 skips it.
            int totalNewsLocal = dbser.GetSuspensionServiciosLeidos().Count;
            if(totalNewsServer == totalNewsLocal)
                dbser.ActualizarNoticiasEliminadasSuspensionServicios();

            // A new collection on each run, so a refresh replaces the notices instead of adding
            // them twice.
            NoticiasNovedadesLista = new ObservableCollection<Noticia>();
            foreach (var item in NewsSusp)
            {
                NoticiasNovedadesLista.Add(item);
            }
            
            IsRunning = false;
        }

        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                // A new RelayCommand is built on each property read.
                return new RelayCommand(GetNoticia);
            }
        }

        public System.Windows.Input.ICommand NoticiaNovedadCommand
        {
            get
            {
                return new RelayCommand<Noticia>(NoticiaNovedad);
            }
        }
        /// <summary>
        /// Passes the tapped Noticia as the navigation parameter of NoticiaNovedadPage.
        /// </summary>
        async void NoticiaNovedad(Noticia noticia)
        {
            await navigationService.NavigateParameter("NoticiaNovedadPage", noticia);
        }
    }
}
