/*
 * Holds a popup page whose tap handler clears the shared view model's reference to the popup and
 * then pops every open popup with animation, plus a menu item type whose target page defaults to
 * the detail page.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GarmeRoMasterDetailPageMasterPopupPage : PopupPage
    {
        private MainViewModel mainViewModel;

        public GarmeRoMasterDetailPageMasterPopupPage()
        {
            this.InitializeComponent();
            // Keeps the shared view model so the tap handler can clear its popup reference.
            this.mainViewModel = MainViewModel.GetInstance();
        }

        private async void IsPresented_Tapped(object sender, EventArgs e)
        {
            this.mainViewModel.MasterDetailPageMasterPopupPage = null;
            await PopupNavigation.Instance.PopAllAsync(true);
        }
    }

    public class GarmeRoMasterDetailPageMenuItem
    {
        public GarmeRoMasterDetailPageMenuItem()
        {
            // Default target only; the public setter can replace it.
            TargetType = typeof(GarmeRoMasterDetailPageDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public Type TargetType { get; set; }
    }
}
