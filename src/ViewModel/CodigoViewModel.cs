/*
 * Backs a code-entry screen. ValidarCodigo checks the typed code against App.CodigoSecondStep and
 * records each wrong attempt and the success in the local database. After a success it registers
 * App.NIC as a favourite and moves to the main page. SolicitarCodigo asks the API to send an SMS
 * code to App.NumeroCelular. The constructor creates the services, and they are kept for the view
 * model's lifetime.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace DORDAVIO.ViewModel
{
    public class CodigoViewModel : INotifyPropertyChanged
    {
        MessagingService messagingService;
        DataBaseService dataBaseService;
        NavigationService navigationService;
        ApiService apiService;

        string codigo;
        bool validado;
        bool _isRunning;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Codigo
        {
            get
            {
                return codigo;
            }

            set
            {
                codigo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Codigo)));
            }
        }

        public bool Validado
        {
            get
            {
                return validado;
            }

            set
            {
                validado = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Validado)));
            }
        }
        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }


        public CodigoViewModel()
        {
            messagingService = new MessagingService();
            dataBaseService = new DataBaseService();
            navigationService = new NavigationService();
            apiService = new ApiService();
        }


        public ICommand ValidarCodigoCommand
        {
            get
            {
                return new RelayCommand(ValidarCodigo);
            }
        }

        /// <summary>
        /// Async void: any failure, including in navigation or the favourite calls, is shown to
        /// the user as a message.
        /// </summary>
        public async void ValidarCodigo()
        {
            try
            {

                // Checks run in order: empty input, then fewer than 8 characters, then a mismatch.
                // For example, "1234567" gets "Código erroneo.". Each failure clears IsRunning and
                // Validado and exits.
                if (string.IsNullOrEmpty(Codigo))
                {
                    IsRunning = false;
                    await messagingService.ShowMessage("Error validando", "Debe ingresar el código a validar.");
                    Validado = false;
                    return;
                }
                else if (Codigo.Length < 8)
                {
                    IsRunning = false;
                    await messagingService.ShowMessage("Error validando", "Código erroneo.");
                    Validado = false;
                    return;
                }

                // A mismatch is stored with Validado 0, so every wrong attempt is recorded
                // locally.
                if (Codigo != App.CodigoSecondStep)
                {
                    IsRunning = false;
                    await messagingService.ShowMessage("Validando código", "Código inválido.");
                    Validado = false;
                    dataBaseService.InsertValidarCodigo(new ValidarCodigo { Digitado = Codigo, Validado = 0 });
                    return;
                }


                // The success record is written before the favourite call, so it stays stored even
                // if that call later fails or returns null.
                dataBaseService.InsertCodigoValidacion(new Model.CodigoValidacion { Codigovalidacion = Codigo, Fecha = DateTime.Now, Validado = 1 });

                await messagingService.ShowMessage("Validando código", "Se ha validado su código de manera correcta.");
                // Codigo is cleared and Validado raised only after the awaited message has
                // completed.
                Codigo = string.Empty;
                Validado = true;

                FavoriteRequest favoriterequest = new FavoriteRequest
                {
                    CorreoElectronico = App.CorreoElectronico,
                    IdUsuarioDnn = App.IdUsuarioDnn,
                    Nic = App.NIC.ToString(),
                    SuscribePoliza = false,
                };

                // Registers App.NIC as a favourite for the current user. If the response has Error
                // false, the alias is then set to "SIN ALIAS". If it has Error true, the alias
                // step is skipped but the main page is still set.
                FavoriteResponse response = await apiService.AddFavoriteNic(favoriterequest);
                if (response != null)
                {
                    if (response.Error == false)
                    {
                        EditAliasRequest request = new EditAliasRequest
                        {
                            poliza = App.NIC.ToString(),
                            email = App.CorreoElectronico,
                            alias = "SIN ALIAS"
                        };
                        await apiService.EditFavoriteNic(request);
                    }
                }
                else
                {
                    // A null response shows a short alert and returns without navigating. The user
                    // stays on this page with Codigo already cleared.
                    Xamarin.Forms.DependencyService.Get< DORDAVIO.Interfaces.IMessage>().ShortAlert("Por favor solicite un nuevo código.");
                    return;
                }

                navigationService.SetMainPage();
            }
            catch (Exception ex)
            {
                // Exceptions from the checks, storage, API calls or navigation all end up here and
                // are shown with their message text.
                await messagingService.ShowMessage("Error", ex.Message);
            }

        }


        public async void SolicitarCodigo()
        {
            // App.NumeroCelular is converted to a 64-bit number, so a value with non-digit
            // characters throws FormatException here. The alert is shown after the SMS call
            // completes, whatever it returns.
            await apiService.EnvioSMS(Convert.ToInt64(App.NumeroCelular));
            Xamarin.Forms.DependencyService.Get<DORDAVIO.Interfaces.IMessage>().ShortAlert("Se ha enviado un código de activación por SMS.");
        }

    }
}
