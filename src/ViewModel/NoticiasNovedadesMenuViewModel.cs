/*
 * Builds a two-entry menu for news and tips whose badges show how many rows the local database
 * returns from GetBoletinesPrensa and GetOtrasNoticias. The counts are read once, when the
 * constructor calls inicializar, and each call replaces the items collection.
 */
using DORDAVIO.Clases;
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;

namespace DORDAVIO.ViewModel
{
    public class NoticiasNovedadesMenuViewModel : BaseViewModel
    {
        #region Atributos

        private DataBaseService dataBaseService;

        #endregion


        #region Propiedades

        ObservableCollection<GenericMenuItem> _items;

        public ObservableCollection<GenericMenuItem> items { get { return _items; } set { SetValue(ref _items, value, "items"); } }

        #endregion



        #region constructor

        public NoticiasNovedadesMenuViewModel()
        {
            dataBaseService = new DataBaseService();

            inicializar();
        }

        #endregion

        #region Metodos

        public void inicializar()
        {
            string boletinesCount = "0";
            string tipsDaldeRelCount = "0";

            var listBoletines = dataBaseService.GetBoletinesPrensa();
            var listOtrasNoticias = dataBaseService.GetOtrasNoticias();

            // ContadorBadge takes text, so each count is converted to a string, and an empty table
            // gives "0".
            boletinesCount = dataBaseService.GetBoletinesPrensa().Count.ToString();
            tipsDaldeRelCount = dataBaseService.GetOtrasNoticias().Count.ToString();

            items = new ObservableCollection<GenericMenuItem>();

            items.Add(new GenericMenuItem { texto = "Noticias", imagen = "ic_noticias_y_novedades.png", ContadorBadge = boletinesCount });
            items.Add(new GenericMenuItem { texto = "Tips DaldeRel", imagen = "ic_Tips_DaldeRel.png", ContadorBadge = tipsDaldeRelCount });


        }
        #endregion Metodos


    }

}
