/*
 * Shows one news item's title and body, then marks the item as read through DataBaseService while
 * the page is being built.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticiaNovedadPage : ContentPage
    {
        DataBaseService dbser;
        public NoticiaNovedadPage(Model.Noticia noticia)
        {
            InitializeComponent();

            // Outside iOS the navigation bar is hidden; on iOS it stays but shows no title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }

            lbTitulo.Text = noticia.ds_Titulo;
            lbCuerpo.Text = noticia.ds_Cuerpo;

            dbser = new DataBaseService();

            // The flag is set before UpdateNoticias so the saved record is stored as read.
            noticia.leida = true;
            dbser.UpdateNoticias(noticia);
        }
    }
}
