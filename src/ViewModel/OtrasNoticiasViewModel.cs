/*
 * Syncs the local store of other news with the API and shows what is left in it. GetNoticia runs
 * from the constructor and from RefreshCommand. It fetches the list for App.NumeroCelular, drops
 * local rows that the API no longer returns and deletes entries flagged deleted or inactive. It
 * then reads everything back from DataBaseService, sorted by descending id_Noticias. The view
 * binds NoticiasNovedadesLista, SinNoticias for the empty state and IsRunning, and a tapped item
 * is passed on through navigation.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class OtrasNoticiasViewModel : INotifyPropertyChanged
    {
        #region Atributos
        NavigationService navigationService;

        ApiService apiService;

        DataBaseService dbser;
        #endregion

        #region Constructor
        public OtrasNoticiasViewModel()
        {
            this.navigationService = new NavigationService();
            this.apiService = new ApiService();
            this.dbser = new DataBaseService();

            SinNoticias = false;
            GetNoticia();

        }
        #endregion

        #region Metodos
        public async void GetNoticia()
        {
            IsRunning = true;

            var NumeroCelular = App.NumeroCelular;

            var lstNoticia = new List<Noticia>();

            var _Noticias = new List<Noticia>();
            _Noticias = await apiService.GetNoticias(NumeroCelular, "", "", "", "3");


            // Any stored item whose id_Noticias is missing from the API list is deleted; stored
            // ids 4 and 5 against API ids 5, 6 and 7 remove 4.
            foreach (var item in dbser.GetOtrasNoticiasAll())
            {
                if (_Noticias.Where(x => x.id_Noticias == item.id_Noticias).FirstOrDefault() == null)
                    dbser.DeleteNoticia(item);
            }

            foreach (var _Noticia in _Noticias)
            {
                // A deleted or inactive entry is removed from storage and not counted; the rest go
                // into lstNoticia, which is used only for its count.
                if (_Noticia.ind_Eliminado == true || _Noticia.ind_Activo == false )
                {
                    dbser.DeleteNoticia(_Noticia);
                }
                else
                {
                    lstNoticia.Add(_Noticia);
                }               
            }

            Int32 total = lstNoticia.Count;
            Int32 LeidosCount = dbser.GetOtrasNoticiasLeidas().Count;

            var NoticiasNovedadesListaAll = dbser.GetOtrasNoticiasAll().OrderByDescending(x => x.id_Noticias);

            // Runs ActualizarNoticiasEliminadasOtrasNoticias when the active count equals the
            // number of stored read items; for example, 3 active API items and 3 read rows trigger
            // it.
            if (total == LeidosCount)
            {
                dbser.ActualizarNoticiasEliminadasOtrasNoticias();
            }

            // The shown list comes from local storage, not from the API response directly.
            NoticiasNovedadesLista = new ObservableCollection<Noticia>(NoticiasNovedadesListaAll);

            if (NoticiasNovedadesLista.Count == 0)
            {
                // Drives the empty-state view when storage holds no items after the sync.
                SinNoticias = true;
            }
            else
            {
                SinNoticias = false;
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


        bool _SinNoticias;

        public bool SinNoticias
        {
            get
            {
                return _SinNoticias;
            }
            set
            {
                if (_SinNoticias != value)
                {

                    _SinNoticias = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("SinNoticias"));
                }
            }
        }

        #endregion


        #region Comandos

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
