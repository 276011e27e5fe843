/*
 * Menu page code-behind for a master-detail layout; its tap handler sets IsPresented to false on
 * App.Master.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GarmeRoMasterDetailPageMaster : ContentPage
	{ 
		public ListView ListView;

		public GarmeRoMasterDetailPageMaster()
		{
			// Builds the controls declared in the page's compiled XAML.
			InitializeComponent();
			 
		}

		private void IsPresented_Tapped(object sender, EventArgs e)
		{
            App.Master.IsPresented = false;
        }
	}
}
