/*
 * Popup page for choosing where a photo or video comes from: the constructor binds the page to the
 * caller's view model and shows only the photo or only the video controls, and the button handler
 * closes the popup.
 */
using System;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelecFuenteMediaPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SelecFuenteMediaPage(string mediaType, object viewmodel)
        {
            InitializeComponent();

            // Matches the full runtime type name, so only these three view model types get bound;
            // any other type leaves BindingContext unset.
            switch (viewmodel.GetType().ToString())
            {
                case "DORDAVIO.ViewModel.DenunciaFraudeViewModel":
                    this.BindingContext = viewmodel as ViewModel.DenunciaFraudeViewModel;
                    break;

                case "DORDAVIO.ViewModel.FormularioReporteDanosViewModel":
                    this.BindingContext = viewmodel as ViewModel.FormularioReporteDanosViewModel;
                    break;

                case "DORDAVIO.ViewModel.AseoViewModel":
                    this.BindingContext = viewmodel as ViewModel.AseoViewModel;
                    break;
            }

            // The comparison is exact and case-sensitive, so any value other than "foto" shows the
            // video controls.
            if (mediaType == "foto")
            {
                deviceIconVideo.IsVisible = false;
                deviceIconCamara.IsVisible = true;
                FilePicture.IsVisible = true;
                FileVideo.IsVisible = false;
            }
            else
            {
                deviceIconCamara.IsVisible = false;
                deviceIconVideo.IsVisible = true;
                FilePicture.IsVisible = false;
                FileVideo.IsVisible = true;
            }
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // Closes this popup by removing the top page from the shared popup stack.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
