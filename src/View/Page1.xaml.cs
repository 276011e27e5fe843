/*
 * Code-behind for an otherwise empty page whose XAML layout is compiled.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Page1 : ContentPage
	{
		public Page1 ()
		{
			InitializeComponent ();
		}
	}
}
