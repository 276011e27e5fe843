/*
 * Shows alerts on the app's current main page through DisplayAlert, so
 * Application.Current.MainPage must be set before either method is called.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DORDAVIO.Services
{
    public class MessagingService
    {
        public async Task ShowMessage(string title, string mesg)
        {
            await Application.Current.MainPage.DisplayAlert(title, mesg, "Aceptar");
        }

        /// <summary>
        /// Returns true when the msgAcepta button is tapped and false when the msgCancel button is
        /// tapped.
        /// </summary>
        public async Task<bool> ShowAllMessage(string title, string mesg, string msgAcepta, string msgCancel)
        {
            return await Application.Current.MainPage.DisplayAlert(title, mesg, msgAcepta, msgCancel);
        }
    }
}
