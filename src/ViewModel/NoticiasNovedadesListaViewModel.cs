/*
 * Loads the news list from the API for App.NumeroCelular and opens a detail page for a tapped
 * item. The constructor starts GetNoticia, and RefreshCommand runs it again. Each run builds a new
 * collection and assigns it to NoticiasNovedadesLista. NoticiaNovedadCommand hands the chosen
 * Noticia to the navigation service as the page parameter.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace DORDAVIO.ViewModel
{
    public class NoticiasNovedadesListaViewModel : INotifyPropertyChanged
    {
        #region Atributos
        NavigationService navigationService;

        ApiService apiService;

        #endregion

        #region Constructor
        public NoticiasNovedadesListaViewModel()
        {
            this.navigationService = new NavigationService();
            this.apiService = new ApiService();

            GetNoticia();

        }
        #endregion

        #region Metodos
        public async void GetNoticia()
        {
            IsRunning = true;

            var NumeroCelular = App.NumeroCelular;

            // The three empty strings and "1" are passed as given; OtrasNoticiasViewModel calls
            // the same method with "3".
            var Noticias = await apiService.GetNoticias(NumeroCelular, "", "", "", "1");

            // Each run replaces the collection, so a refresh never appends to earlier results.
            NoticiasNovedadesLista = new ObservableCollection<Noticia>();

            foreach (var _Noticia in Noticias)
            {
                NoticiasNovedadesLista.Add(_Noticia);
            }

            IsRunning = false;
        }
        #endregion METodos

        #region Comandos

        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(GetNoticia);
            }
        }

        #endregion

        #region Propiedades
        public event PropertyChangedEventHandler PropertyChanged;

        bool isRun;

        ObservableCollection<Noticia> _NoticiasNovedadesLista;

        public bool IsRunning
        {
            get { return isRun; }
            set
            {
                // The notification is raised on every set, even when the value is unchanged.
                if (isRun != value)
                {

                    isRun = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsRunning"));
                }

            }
        }

        public ObservableCollection<Noticia> NoticiasNovedadesLista
        {
            get
            {
                return _NoticiasNovedadesLista;
            }
            set
            {
                if (_NoticiasNovedadesLista != value)
                {

                    _NoticiasNovedadesLista = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("NoticiasNovedadesLista"));
                }
            }
        }

        #endregion


        #region Comandos

        /// <summary>
        /// Built anew on each read; RelayCommand&lt;Noticia&gt; receives the tapped item as its
        /// command parameter.
        /// </summary>
        public ICommand NoticiaNovedadCommand { get { return new RelayCommand<Noticia>(this.NoticiaNovedad); } }

        #endregion

        #region Navegar

        private async void NoticiaNovedad(Noticia noticia)
        {
            await navigationService.NavigateParameter("NoticiaNovedadPage", noticia);
        }

        #endregion Navegar

    }
}
