/*
 * Runs the SMS code screen around a bound CodigoViewModel. Validating asks the view model to check
 * the code; on success it loads App.IdUsuarioDnn if needed, then switches to the main page.
 * Resending requests a new code and starts a per-second countdown, and BtnSolicitarSw carries that
 * countdown state between both handlers.
 */
using System;
using DORDAVIO.ViewModel;
using DORDAVIO.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;


namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodigoPage : ContentPage
    {
        CodigoViewModel codigoVM;
        NavigationService navigationService;

        ApiService apiService;

        private string strSms = "Solicitar código nuevamente";

        /// <summary>
        /// True when no resend countdown is running; only then may BtnValidar_ClickedAsync
        /// re-enable the resend button.
        /// </summary>
        bool BtnSolicitarSw = true;
        public CodigoPage()
        {
            this.InitializeComponent();

            codigoVM = new CodigoViewModel();
            navigationService = new NavigationService();
            apiService = new ApiService();

            this.BindingContext = codigoVM;

            if(App.NIC == "123456" && App.NumeroDocumento == "12345678")
            {
                ctCodigo.Text = App.CodigoSecondStep;
            }

            NavigationPage.SetHasNavigationBar(this, false);

        }

        //Empieza Click de validar el código recibido por SMS
        public async void BtnValidar_ClickedAsync(object sender, EventArgs e)
        {
            BtnValidar.IsEnabled = false;
            BtnSolicitar.IsEnabled = false;
            codigoVM.IsRunning = true;

            codigoVM.ValidarCodigo();

            if (codigoVM.Validado)
            {

                // Zero or less means no user id is known yet, so it is fetched by e-mail before
                // leaving the page.
                if (App.IdUsuarioDnn <= 0)
                {
                    App.IdUsuarioDnn = await apiService.GetUsuarioDnn(App.CorreoElectronico);
                }

                navigationService.SetMainPage();
                
            }

            BtnValidar.IsEnabled = true;
            // While a countdown runs, only the timer callback re-enables BtnSolicitar.
            if (BtnSolicitarSw)
            {
                BtnSolicitar.IsEnabled = true;
            }

        }//Termina Click de validar el código recibido por SMS

        //Empieza Click de invocar nuevamente el envío de SMS
        public async void BtnSolicitar_Clicked(object sender, EventArgs e)
        {
            BtnSolicitar.IsEnabled = false;
            codigoVM.SolicitarCodigo();

            await TiempoRegresivoSms();

        }//Termina Click de invocar nuevamente el envío de SMS

        //Empieza botones de redes sociales
        private void OnTapGestureRecognizerTappedFacebook(Object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        private void OnTapGestureRecognizerTappedTwitter(Object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        } //Termina botones de redes sociales


        /// <summary>
        /// Returns as soon as the timer is scheduled, without waiting for the countdown to end.
        /// </summary>
        public async Task TiempoRegresivoSms()
        {
            int SecondsElapsed = 0;
            int MaxSeconds = 30;

            // YES THIS IS A LOOP!
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // SecondsElapsed stays 0, so MaxSeconds counts down: labels show (30) through (0)
                // over 31 ticks, and the 32nd tick restores the text, enables the button and stops
                // the timer.
                if (SecondsElapsed <= MaxSeconds)
                {
                    BtnSolicitar.Text = strSms + " (" + MaxSeconds.ToString() + ")";
                    MaxSeconds--;
                    BtnSolicitarSw = false;
                    // Returning true keeps the timer firing every second.
                    return true;
                }
                else
                {
                    BtnSolicitar.Text = strSms;
                    BtnSolicitar.IsEnabled = true;
                    BtnSolicitarSw = true;
                    return false;
                }
            });
        }

    }
}
