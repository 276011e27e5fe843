using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlPickerPage : PopupPage
    {
        /// <summary>
        /// Kept so the tap handler can check the same object's runtime type name and write the
        /// chosen bank back to it.
        /// </summary>
        public Object viewModel;
        public ControlPickerPage()
        {
            InitializeComponent();

        }

        /// <summary>
        /// The list, title and template are set up only when the view model's full type name
        /// matches the HistorialPagoViewModel one; any other object leaves the popup with just what
        /// InitializeComponent builds.
        /// </summary>
        public ControlPickerPage(Object viewmodel, PickerConf pickerConf)
        {
            InitializeComponent();
            viewModel = viewmodel;

            if (viewmodel.GetType().ToString().Equals("DORDAVIO.ViewModel.HistorialPagoViewModel"))
            {
                HistorialPagoViewModel vm = viewmodel as HistorialPagoViewModel;
                this.BindingContext = vm;
                string type = vm.BancosFilter.GetType().ToString();

                // The colour strings from pickerConf go through Color.FromHex, so they are
                // expected to be hex colour strings.
                titleBV.BackgroundColor = Color.FromHex(pickerConf.TitleBackgroundColor);
                titleLb.Text = pickerConf.Title;
                titleLb.TextColor = Color.FromHex(pickerConf.TitleColor);

                DataTemplate cellTemplate = new DataTemplate(() =>
                {
                    Grid tileContainer = new Grid();

                    Label row_1 = new Label
                    {
                        VerticalTextAlignment = TextAlignment.Center
                        ,
                        Margin = new Thickness(10, 0, 0, 0)
                    };
                    // DisplayName is used as a binding path on each list item, so a value such as
                    // financialInstitutionName shows that property of every bank.
                    row_1.SetBinding(Label.TextProperty, pickerConf.DisplayName);
                    tileContainer.Children.Add(row_1);

                    return new ViewCell { View = tileContainer };
                });

                // The items shown come from the view model's BancosFilter collection.
                lvPicker.ItemsSource = vm.BancosFilter;
                lvPicker.ItemTemplate = cellTemplate;

            }
        }

        private async void BtnCancelar_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// The popup is closed before the selection is handled, so a tapped item that is not a
        /// Banco still closes it and then changes nothing.
        /// </summary>
        private async void LvPicker_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            if (viewModel.GetType().ToString().Equals("DORDAVIO.ViewModel.HistorialPagoViewModel"))
            {
                HistorialPagoViewModel vm = viewModel as HistorialPagoViewModel;
                Banco banco = e.Item as Banco;
                if (banco == null) { return; }
                vm.BancoFilter = banco.financialInstitutionCode;
                vm.NombreBanco = banco.financialInstitutionName;
                // Runs after the bank code and name are stored, so it works with the newly chosen
                // bank.
                vm.GetHistorial();
            }
        }
    }

    public class PickerConf
    {
        public string Title { get; set; }
        public string TitleColor { get; set; }
        public string TitleBackgroundColor { get; set; }
        public string DisplayName { get; set; }
    }
}
