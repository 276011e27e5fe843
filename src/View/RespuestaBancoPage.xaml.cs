/*
 * Code-behind for a compiled Xamarin.Forms XAML page that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RespuestaBancoPage : ContentPage
	{
		public RespuestaBancoPage()
		{
			InitializeComponent();
		}
	}
}
