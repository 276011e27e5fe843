using DORDAVIO.Model;
using DORDAVIO.Services;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class CodigoBarrasViewModel
    {
        public ImageSource BarcodeImageSource { get; set; }
        public CodigoBarrasViewModel(Documento documento)
        {
            var barcodeService = DependencyService.Get<Interfaces.IBarcodeService>();

            if (!string.IsNullOrEmpty(documento.cd_CodigoBarras))
            {
                // Renders the code at 300 by 130; with an empty or null code the image source
                // stays null and nothing is shown.

                // The lambda renders a new stream each time the image source is loaded.
                BarcodeImageSource = ImageSource.FromStream(() => barcodeService.ConvertImageStream(documento.cd_CodigoBarras, 300, 130));
            }
        }
    }
}
