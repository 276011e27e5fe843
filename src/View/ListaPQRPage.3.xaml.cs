using DORDAVIO.Utils;
using DORDAVIO.ViewModel;
using CarouselView.FormsPlugin.Abstractions;
using Microsoft.WindowsAzure.Storage.Blob;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaPQRPage : ContentPage
    {
        public ListaPQRPage()
        {
            // Builds the controls declared in XAML; named elements are null until this has run.
            InitializeComponent();
        }
    }
}
