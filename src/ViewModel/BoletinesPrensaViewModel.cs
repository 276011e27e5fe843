/*
 * Loads press bulletins for App.NumeroCelular and shows them newest first. GetNoticia fetches the
 * server list, removes local entries the server no longer lists or marks inactive or deleted, then
 * fills NoticiasNovedadesLista from the local store. IsRunning brackets the load, and SinNoticias
 * flags an empty result. The constructor starts the first load, and RefreshCommand repeats it.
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

namespace DORDAVIO.ViewModel
{
    public class BoletinesPrensaViewModel : INotifyPropertyChanged
    {
        NavigationService navigationService;
        ApiService apiService;
        DataBaseService dbser;

        private bool _SinNoticias;
        private bool isRun;
        private ObservableCollection<Noticia> _NoticiasNovedadesLista;



        public BoletinesPrensaViewModel()
        {
            navigationService = new NavigationService();
            apiService = new ApiService();
            dbser = new DataBaseService();
            SinNoticias = false;
           

            // GetNoticia is async void, so the constructor returns at its first await and the list
            // is filled later.
            GetNoticia();
        }

        public async void GetNoticia()
        {
            IsRunning = true;

            string Numero = App.NumeroCelular;

            List<Noticia> lst = new List<Noticia>();
            List<Noticia> init = new List<Noticia>();

            init = await apiService.GetNoticias(Numero, "", "", "", "1");

            // First pass: any local bulletin whose id is missing from the server list is deleted.
            // For example, with server ids 3, 5 and 7 and local ids 2, 3 and 5, local 2 is
            // removed.
            foreach (var item in dbser.GetBoletinesPrensaAll())
            {
                if (init.Where(x => x.id_Noticias == item.id_Noticias).FirstOrDefault() == null)
                {
                    dbser.DeleteNoticia(item);
                }
            }

            // Second pass: only items that are not deleted and are active go into lst. Every other
            // server item is passed to DeleteNoticia, so an inactive 5 in the example is also
            // removed locally. lst is used only for its count.
            foreach (var item in init)
            {
                if (item.ind_Eliminado == false && item.ind_Activo == true)
                {
                    lst.Add(item);
                }
                else
                {
                    dbser.DeleteNoticia(item);
                }
            }

            var countLstNoticia = lst.Count;
            var countLeidas = dbser.GetBoletinesPrensaLeidos().Count;

            // The displayed list comes from the local database, not from lst. The orderby is
            // deferred and is applied when the loop below enumerates it.
            var listaOrdenada = (from item in dbser.GetBoletinesPrensaAll()
                                 orderby item.id_Noticias descending
                                 select item);

            // When the number of active server bulletins equals the number of locally read ones,
            // this local update runs before the list is enumerated.
            if (countLstNoticia == countLeidas)
            {
                dbser.ActualizarNoticiasEliminadasBoletinesPrensa();
            }


            NoticiasNovedadesLista = new ObservableCollection<Noticia>();

            foreach (var item in listaOrdenada)
            {
                NoticiasNovedadesLista.Add(item);
            }

            if (NoticiasNovedadesLista.Count == 0)
            {
                SinNoticias = true;
            }
            else
            {
                SinNoticias = false;
            }
            IsRunning = false;
        }

  


        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(GetNoticia);
            }
        }

    

        public event PropertyChangedEventHandler PropertyChanged;

        public bool SinNoticias
        {
            get { return _SinNoticias; }
            set
            {
                if (_SinNoticias != value)
                {
                    _SinNoticias = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SinNoticias)));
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
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }

        public ObservableCollection<Noticia> NoticiasNovedadesLista { get { return _NoticiasNovedadesLista; } set { if (_NoticiasNovedadesLista != value) { _NoticiasNovedadesLista = value; } PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NoticiasNovedadesLista))); } }

        public ICommand NoticiaNovedadCommand
        {
            get
            {
                return new RelayCommand<Noticia>(NoticiaNovedad);
            }
        }

        /// <summary>
        /// Navigates to the page registered as "NoticiaNovedadPage" and passes the tapped bulletin
        /// as the parameter.
        /// </summary>
        async void NoticiaNovedad(Noticia noticia)
        {
            await navigationService.NavigateParameter("NoticiaNovedadPage", noticia);
        }
    }
}
