using DORDAVIO.Model;
using DORDAVIO.Services;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class CodigoBarrasViewModel
    {
        public ImageSource BarcodeImageSource { get; set; }
        public CodigoBarrasViewModel(Documento codigo)
        {
            var barcodeService = DependencyService.Get<Interfaces.IBarcodeService>();

            if (!string.IsNullOrEmpty(codigo.cd_CodigoBarras))
            {
                // Renders the code at 300 by 130; with an empty or null code the image source
                // stays null and nothing is shown.
                var image = barcodeService.ConvertImageStream(codigo.cd_CodigoBarras, 300, 130);

                // The lambda returns the same stream object each time the image source is loaded.
                BarcodeImageSource = ImageSource.FromStream(() => image);
            }
        }
    }
}
