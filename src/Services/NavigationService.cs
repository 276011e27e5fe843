/*
 * Routes requests, given as page-name strings, onto the app's navigation stack. Navigate hides the
 * master pane, marks the main view model busy and closed, and runs one switch case. It then
 * restores those flags, clearing busy only when no maintenance page is pending. Location screens
 * first require GPS to be on and location permission to be granted, and ask for the permission
 * when it is missing. NavigateParameter pushes pages that take an argument cast from object, and
 * SetMainPage replaces the app root.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.View;
using DORDAVIO.ViewModel;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace DORDAVIO.Services
{
    public class NavigationService
    {
        /// <summary>
        /// Kept across Navigate calls so the same verification page can be pushed again; it is
        /// replaced only when its _canClose is true.
        /// </summary>
        VerificacionTecnicaPage _VerificacionTecnicaPage;
        /// <summary>
        /// Public and settable, so a caller can swap the service used for the permission messages.
        /// </summary>
        public MessagingService Ms { get; set; }

        /// <summary>
        /// Holds the IsOpen, IsRunning and ManteProgPage state that Navigate reads and writes.
        /// </summary>
        MainViewModel mainViewModel = null;
        /// <summary>
        /// Reads MainViewModel.GetInstance() once and keeps that reference for every later Navigate
        /// call.
        /// </summary>
        public NavigationService()
        {
            Ms = new MessagingService();
            mainViewModel = MainViewModel.GetInstance();
        }


        /// <summary>
        /// An unknown name falls to default and only triggers the flag reset after the switch. An
        /// exception thrown inside a case is caught below, leaving IsOpen true and IsRunning false.
        /// </summary>
        public async Task Navigate(string pageName)
        {
            (App.Master as GarmeRoMasterDetailPage).IsPresented = false;
            // IsOpen false and IsRunning true mark the shell busy while the case runs. Both are
            // set back after the switch or in the catch.
            mainViewModel.IsOpen = false;
            mainViewModel.IsRunning = true;
            try
            {

                // Several names lead to the same action. For example, MainPage and ToRoot both pop
                // to the root, and Back and RetronarAMenu both pop one page.
                switch (pageName)
                {
                    case "MainPage":
                        await App.Navigator.PopToRootAsync();
                        break;

                    case "Back":
                        await App.Navigator.PopAsync();
                        break;

                    // Many cases add one to App.ContadorMenuHamburguesa before pushing.
                    // FormularioReporteDano, RegistroPage, CodigoPage and the pop cases don't.
                    case "ReporteDanosMenuPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new ReporteDanosMenuPage());
                        break;

                    case "FormularioReporteDano":
                        await App.Navigator.PushAsync(new FormularioReporteDano());
                        break;

                    case "RetronarAMenu":
                        await App.Navigator.PopAsync();
                        break;

                    // PagosPage and ListadoFacturas both open PagaFacturaMenuPage.
                    case "PagosPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new PagaFacturaMenuPage());
                        break;

                    // Under this name NoticiasNovedadesMenuPage opens, the same page as the
                    // NoticiasNovedadesMenuPage case. NavigateParameter maps the same name to
                    // AhorroEnergiaPage instead.
                    case "AhorroEnergiaPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new NoticiasNovedadesMenuPage());
                        break;

                    case "ActualizacionDatosPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new TusDatosPage());
                        break;

                    case "RegistroPage":
                        await App.Navigator.PushAsync(new RegistroPage());
                        break;

                    case "MisReportesPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new MisReportesPage());
                        break;

                    case "ToRoot":
                        await App.Navigator.PopToRootAsync(true);
                        break;
                    // Order matters here: GPS must be on before the location permission is
                    // checked, and the page is pushed only when the permission ends up Granted.
                    case "PuntosPagoYAtencionPage":
                        App.ContadorMenuHamburguesa += 1;
                        // When ActivarGPS returns false, a long alert is shown through IMessage
                        // and nothing is pushed.
                        if (DependencyService.Get<IPermisoGPS>().ActivarGPS())
                        {
                            // The user is asked only when the current status isn't Granted, so an
                            // app that already has the permission goes straight to the page.
                            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                            if (status != PermissionStatus.Granted)
                            {
                                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                                // If the request returns null, the earlier status stays, and since
                                // it isn't Granted the denial message shows.
                                if (results != null)
                                {
                                    status = results[Permission.Location];
                                }
                            }
                            if (status == PermissionStatus.Granted)
                            {
                                await App.Navigator.PushAsync(new PuntosPagoYAtencionPage());
                            }
                            else
                            {
                                await Ms.ShowMessage("Acceso a ubicación", "Debe otorgar permisos de acceso a ubicación para ver los puntos de pago y atención.");
                            }
                        }

                        else
                        {
                            DependencyService.Get<IMessage>().LongAlert("Para acceder a los puntos de pago y atención es necesario activar el GPS de su teléfono.");
                        }
                        break;

                    // Same GPS and permission sequence as the case above, with identical texts,
                    // but the granted path opens PuntosAtencionPage.
                    case "PuntoAtencionPage":
                        App.ContadorMenuHamburguesa += 1;
                        if (DependencyService.Get<IPermisoGPS>().ActivarGPS())
                        {
                            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                            if (status != PermissionStatus.Granted)
                            {
                                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                                if (results != null)
                                {
                                    status = results[Permission.Location];
                                }
                            }
                            if (status == PermissionStatus.Granted)
                            {
                                await App.Navigator.PushAsync(new PuntosAtencionPage());
                            }
                            else
                            {
                                await Ms.ShowMessage("Acceso a ubicación", "Debe otorgar permisos de acceso a ubicación para ver los puntos de pago y atención.");
                            }
                        }

                        else
                        {
                            DependencyService.Get<IMessage>().LongAlert("Para acceder a los puntos de pago y atención es necesario activar el GPS de su teléfono.");
                        }
                        break;

                    // This case has its own try, so a failure here shows the permission alert and
                    // still reaches the flag reset after the switch, not the outer catch.
                    case "MantenimientoProgramadoPage":
                        App.ContadorMenuHamburguesa += 1;
                        try
                        {
                            if (DependencyService.Get<IPermisoGPS>().ActivarGPS())
                            {
                                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                                if (status != PermissionStatus.Granted)
                                {
                                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                                    if (results != null)
                                    {
                                        status = results[Permission.Location];
                                    }
                                }
                                if (status == PermissionStatus.Granted)
                                {
                                    // This page is created and stored in the view model but not
                                    // pushed here. While ManteProgPage is set (until its view model
                                    // has pushed it), IsRunning stays true after the switch.
                                    if (mainViewModel.ManteProgPage == null)
                                    {
                                        // A fresh page is created on every granted visit; the else
                                        // branch clears the old one first and ends with the same
                                        // result.
                                        mainViewModel.ManteProgPage = new MantenimientoProgramadoPage();
                                    }
                                    else
                                    {
                                        mainViewModel.ManteProgPage = null;
                                        mainViewModel.ManteProgPage = new MantenimientoProgramadoPage();
                                    }
                                }
                                else
                                {
                                    await Ms.ShowMessage("Acceso a ubicación", "Debe otorgar permisos de acceso a ubicación para ver los puntos de pago y atención.");
                                }
                            }

                            else
                            {
                                DependencyService.Get<IMessage>().LongAlert("Para acceder a los puntos de pago y atención es necesario activar el GPS de su teléfono.");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in this case, not only a permission error, ends with
                            // this alert.
                            DependencyService.Get<IMessage>().LongAlert("Para acceder a los mantenimientos programados es necesario otorgar los permisos del GPS de su teléfono.");

                        }

                        break;

                   
                    case "CodigoPage":
                        await App.Navigator.PushAsync(new CodigoPage());
                        break;
                    

                    case "LogoutPage":
                        LogoutApp();
                        break;
                    
                    case "NoticiasNovedadesMenuPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new NoticiasNovedadesMenuPage());
                        break;

                    case "ProcesoDePagoPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new ProcesoDePagoPage());
                        break;

                    case "ListadoFacturas":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new PagaFacturaMenuPage());
                        break;

                    // Reuses the cached page. A new one is made when none exists yet or when the
                    // cached one reports _canClose true.
                    case "VerificacionTecnicaPage":
                        App.ContadorMenuHamburguesa += 1;
                        if (_VerificacionTecnicaPage == null)
                        {
                            _VerificacionTecnicaPage = new VerificacionTecnicaPage();

                        }
                        if (_VerificacionTecnicaPage._canClose == true)
                        {
                            _VerificacionTecnicaPage = new VerificacionTecnicaPage();
                        }
                        await App.Navigator.PushAsync(_VerificacionTecnicaPage);
                        break;

                    case "PQRMenuPage":
                        App.ContadorMenuHamburguesa += 1;
                       await App.Navigator.PushAsync(new PQRMenuPage());
                        break;

                    case "PuntosPagoYAtencionMenuPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new PuntosPagoYAtencionMenuPage());
                        break;

                    case "AseoPage":
                        App.ContadorMenuHamburguesa += 1;
                        await App.Navigator.PushAsync(new AseoPage());
                        break;

                    // This case and SolicitudReconexionPage open an external URI from
                    // AppConfiguration through Device.OpenUri instead of pushing a page, and
                    // neither adds to the counter.
                    case "TrabajeConNosotrosPage":
                        Device.OpenUri(new Uri(AppConfiguration.urlTrabajeConNosotros));
                        break;

                    case "SolicitudReconexionPage":
                       Device.OpenUri(new Uri(AppConfiguration.urlSolicitudReconexion));
                        break;

                    case "CerrarPage":
                        // Ends the app's process at once, so nothing after the switch runs.
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                        break;
                    case "DenunciaFraudePage":
                        App.ContadorMenuHamburguesa += 1;
                        // The fraud view model on the main view model is created only when absent,
                        // so it persists across visits to the page.
                        if (MainViewModel.GetInstance().DenunciaFraudes == null)
                        {
                            MainViewModel.GetInstance().DenunciaFraudes = new DenunciaFraudeViewModel();
                        }

                        await App.Navigator.PushAsync(new DenunciaFraudePage());
                        break;

                    default:
                        break;
                }
                // Sets busy again whatever the case left behind; only the check below can clear
                // it.
                mainViewModel.IsRunning = true;
                if (mainViewModel.ManteProgPage == null)
                {
                    mainViewModel.IsRunning = false;
                }
                // IsOpen returns to true on every path that leaves the switch normally.
                mainViewModel.IsOpen = true;
            }
            catch (Exception)
            {
                // Any failure from a case ends here: the shell reopens and busy is cleared even if
                // a maintenance page is pending.
                mainViewModel.IsOpen = true;
                mainViewModel.IsRunning = false;
            }
        }

        /// <summary>
        /// Casts the object parameter to the type each page constructor takes. A wrong type throws
        /// InvalidCastException, and since there is no try here it reaches the caller. IsOpen and
        /// IsRunning aren't touched.
        /// </summary>
        public async Task NavigateParameter(string pageName, object parameter)
        {
            (App.Master as GarmeRoMasterDetailPage).IsPresented = false;
            switch (pageName)
            {
                case "DescripcionPage":
                    App.ContadorMenuHamburguesa += 1;
                    await App.Navigator.PushAsync(new DescripcionPage((ConsejoAhorro)parameter));
                    break;
                case "AhorroEnergiaPage":
                    App.ContadorMenuHamburguesa += 1;
                    await App.Navigator.PushAsync(new AhorroEnergiaPage((ObservableCollection<ConsejoAhorro>)parameter));
                    break;

                // The parameter is ignored for this name.
                case "NoticiasNovedadesListaPage":
                    App.ContadorMenuHamburguesa += 1;
                    await App.Navigator.PushAsync(new NoticiasNovedadesListaPage());
                    break;

                case "ProcesoDePagoPage":
                    App.ContadorMenuHamburguesa += 1;
                    await App.Navigator.PushAsync(new ProcesoDePagoPage((string)parameter));
                    break;
                // BancoPage takes a PagoResponse and increments the counter. BancoPageNew passes a
                // string to another constructor and doesn't increment it.
                case "BancoPage":
                    App.ContadorMenuHamburguesa += 1;
                    await App.Navigator.PushAsync(new BancoPage((PagoResponse)parameter));
                    break;
                case "BancoPageNew":
                    await App.Navigator.PushAsync(new BancoPage((string)parameter));
                    break;

                case "NoticiaNovedadPage":
                    App.ContadorMenuHamburguesa += 1;
                    await App.Navigator.PushAsync(new NoticiaNovedadPage((Noticia)parameter));
                    break;

                case "CodigoBarrasPage":
                    App.ContadorMenuHamburguesa += 1;
                    await App.Navigator.PushAsync(new CodigoBarrasPage((Documento)parameter));
                    break;
                    
                default:
                    break;
            }
        }

        private void LogoutApp()
        {

        }

        /// <summary>
        /// Replaces the app root with a new master-detail page. If that throws, it tries exactly
        /// once more, and a second failure propagates to the caller.
        /// </summary>
        internal void SetMainPage()
        {
          try
            {
                Application.Current.MainPage = new GarmeRoMasterDetailPage();
            }
            catch (Exception ex)
            {
                Application.Current.MainPage = new GarmeRoMasterDetailPage();
            }
        }
    }
}
