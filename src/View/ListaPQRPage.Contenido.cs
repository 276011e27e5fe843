/*
 * Builds the PQR lookup page in code: a bound query form, a result grid shown by IsVisibleFormu,
 * and an IsRunning loading overlay.
 */
using DORDAVIO.Behaviors;
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace DORDAVIO.View
{
    public partial class ListaPQRPage : ContentPage
    {
        private ListaPQRPage Pagina;
        /// <summary>
        /// When its text is empty, Text.Length triggers hide both it and its caption.
        /// </summary>
        private Label RadicadoPadre;
        /// <summary>
        /// When hidden, a trigger shows the "No" label in its cell instead.
        /// </summary>
        private Label indTerminosCondiciones;

        private void InitializeComponent()
        {
            var colorTitulo = Color.FromHex("#61C4D6");
            var colorValor = Color.FromHex("#767676");

            Label CrearEtiqueta(int columna, int fila, Color color, string texto, string rutaTexto = null, string rutaVisible = null)
            {
                var etiqueta = new Label { TextColor = color };
                Grid.SetColumn(etiqueta, columna);
                Grid.SetRow(etiqueta, fila);
                if (rutaVisible != null)
                    etiqueta.SetBinding(VisualElement.IsVisibleProperty, rutaVisible);
                if (texto != null)
                    etiqueta.Text = texto;
                if (rutaTexto != null)
                    etiqueta.SetBinding(Label.TextProperty, rutaTexto);
                return etiqueta;
            }

            DataTrigger CrearTrigger(object fuente, string ruta, string valor, bool visible)
            {
                var trigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding(ruta, source: fuente),
                    Value = valor
                };
                trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = visible });
                return trigger;
            }

            Pagina = this;
            ControlTemplate = (ControlTemplate)Application.Current.Resources["MainPageTemplateNoButtonConsultarPQR"];
            BackgroundColor = Color.White;

            var scroll = new ScrollView
            {
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var gridPrincipal = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10)
            };

            var stackContenido = new StackLayout();

            // Formulario de consulta
            var gridConsulta = new Grid();
            gridConsulta.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridConsulta.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridConsulta.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridConsulta.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridConsulta.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var lblTitulo = new Label
            {
                Text = " Consulta de radicación de PQR",
                BackgroundColor = Color.FromHex("#71B841"),
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HeightRequest = 36,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(lblTitulo, 0);
            Grid.SetRow(lblTitulo, 0);
            Grid.SetColumnSpan(lblTitulo, 2);
            gridConsulta.Children.Add(lblTitulo);

            var pickerTipoIdentificacion = new Picker { Title = "Tipo identificación*" };
            Grid.SetColumn(pickerTipoIdentificacion, 0);
            Grid.SetRow(pickerTipoIdentificacion, 1);
            pickerTipoIdentificacion.SetBinding(Picker.ItemsSourceProperty, "TiposIdentificacion");
            pickerTipoIdentificacion.ItemDisplayBinding = new Binding("cd_TipoIdentificacion");
            pickerTipoIdentificacion.SelectedIndex = 0;
            pickerTipoIdentificacion.SetBinding(Picker.SelectedItemProperty, "TipoIdentificacionSeleccionado");
            pickerTipoIdentificacion.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker));
            pickerTipoIdentificacion.TextColor = colorValor;
            gridConsulta.Children.Add(pickerTipoIdentificacion);

            var entryDocumento = new Entry { Placeholder = "N° Identificiación*" };
            Grid.SetColumn(entryDocumento, 1);
            Grid.SetRow(entryDocumento, 1);
            entryDocumento.SetBinding(Entry.TextProperty, "DocumentoIdentificacion");
            entryDocumento.Keyboard = Keyboard.Numeric;
            entryDocumento.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry));
            entryDocumento.TextColor = colorValor;
            entryDocumento.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 20, IsNumeric = true });
            gridConsulta.Children.Add(entryDocumento);

            var entryRadicado = new Entry { Placeholder = "N° Radicado PQR*" };
            Grid.SetColumn(entryRadicado, 0);
            Grid.SetRow(entryRadicado, 2);
            entryRadicado.SetBinding(Entry.TextProperty, "Radicado");
            entryRadicado.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry));
            entryRadicado.TextColor = colorValor;
            entryRadicado.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 70 });
            gridConsulta.Children.Add(entryRadicado);

            var btnAceptar = new Button
            {
                HeightRequest = 36,
                Text = "Aceptar",
                TextColor = Color.White,
                BorderRadius = 8,
                BackgroundColor = Color.FromHex("#139EDF")
            };
            Grid.SetColumn(btnAceptar, 1);
            Grid.SetRow(btnAceptar, 2);
            btnAceptar.SetBinding(Button.CommandProperty, "ConsultarPQRCommand");
            gridConsulta.Children.Add(btnAceptar);

            stackContenido.Children.Add(gridConsulta);

            // Abre el formulario de radicación (Button_Clicked).
            var btnRadicar = new Button { Text = "Radicar PQR", TextColor = Color.White, BorderRadius = 8, BackgroundColor = Color.FromHex("#71B841") };
            btnRadicar.Clicked += Button_Clicked;
            stackContenido.Children.Add(btnRadicar);

            // Resultado de la consulta
            var gridDatos = new Grid();
            gridDatos.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleFormu");
            gridDatos.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            gridDatos.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int i = 0; i < 33; i++)
                gridDatos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var stackEncabezado = new StackLayout();
            Grid.SetColumn(stackEncabezado, 0);
            Grid.SetRow(stackEncabezado, 0);
            Grid.SetColumnSpan(stackEncabezado, 2);

            stackEncabezado.Children.Add(new Label
            {
                Text = "Datos ingresados",
                TextColor = colorTitulo,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            });

            var lblRadicacion = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = colorTitulo,
                Text = "Radicación de PQR"
            };
            lblRadicacion.SetBinding(VisualElement.IsVisibleProperty, "PQRConsultada.ind_PQR");
            stackEncabezado.Children.Add(lblRadicacion);

            var lblRecurso = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = colorTitulo
            };
            lblRecurso.SetBinding(VisualElement.IsVisibleProperty, "PQRConsultada.ind_RecursoReposicion");
            lblRecurso.Text = "Presentación de recurso";
            stackEncabezado.Children.Add(lblRecurso);

            var lblRecursoApelacion = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = colorTitulo
            };
            lblRecursoApelacion.SetBinding(VisualElement.IsVisibleProperty, "PQRConsultada.ind_RecursoReposicionApelacion");
            lblRecursoApelacion.Text = "Presentación de recurso";
            stackEncabezado.Children.Add(lblRecursoApelacion);

            gridDatos.Children.Add(stackEncabezado);

            gridDatos.Children.Add(CrearEtiqueta(0, 1, colorTitulo, "Recurso de reposición:", rutaVisible: "PQRConsultada.ind_RecursoReposicion"));
            gridDatos.Children.Add(CrearEtiqueta(1, 1, colorValor, "Si", rutaVisible: "PQRConsultada.ind_RecursoReposicion"));
            gridDatos.Children.Add(CrearEtiqueta(0, 2, colorTitulo, "Recurso de reposición y en subsidio apelación:", rutaVisible: "PQRConsultada.ind_RecursoReposicionApelacion"));

            var lblSiApelacion = CrearEtiqueta(1, 2, colorValor, "Si", rutaVisible: "PQRConsultada.ind_RecursoReposicionApelacion");
            lblSiApelacion.VerticalOptions = LayoutOptions.EndAndExpand;
            lblSiApelacion.HorizontalTextAlignment = TextAlignment.Start;
            gridDatos.Children.Add(lblSiApelacion);

            gridDatos.Children.Add(CrearEtiqueta(0, 3, colorTitulo, "Nombres:"));
            gridDatos.Children.Add(CrearEtiqueta(1, 3, colorValor, null, "PQRConsultada.cd_Nombres"));
            gridDatos.Children.Add(CrearEtiqueta(0, 4, colorTitulo, "Apellidos:"));
            gridDatos.Children.Add(CrearEtiqueta(1, 4, colorValor, null, "PQRConsultada.cd_Apellidos"));
            gridDatos.Children.Add(CrearEtiqueta(0, 5, colorTitulo, "Tipo de identificación:"));

            var lblTipoIdentificacion = CrearEtiqueta(1, 5, colorValor, null, "PQRConsultada.cd_TipoIdentificacion");
            lblTipoIdentificacion.VerticalOptions = LayoutOptions.EndAndExpand;
            lblTipoIdentificacion.HorizontalTextAlignment = TextAlignment.Start;
            gridDatos.Children.Add(lblTipoIdentificacion);

            gridDatos.Children.Add(CrearEtiqueta(0, 6, colorTitulo, "N° Identificación:"));
            gridDatos.Children.Add(CrearEtiqueta(1, 6, colorValor, null, "PQRConsultada.cd_Identificacion"));
            gridDatos.Children.Add(CrearEtiqueta(0, 7, colorTitulo, "N° Póliza:"));
            gridDatos.Children.Add(CrearEtiqueta(1, 7, colorValor, null, "PQRConsultada.cd_Poliza"));

            RadicadoPadre = CrearEtiqueta(1, 8, colorValor, null, "PQRConsultada.cd_RadicadoPadre");

            var lblRadicadoPadre = CrearEtiqueta(0, 8, colorTitulo, "N° radicado padre:");
            lblRadicadoPadre.Triggers.Add(CrearTrigger(RadicadoPadre, "Text.Length", "0", false));
            gridDatos.Children.Add(lblRadicadoPadre);

            RadicadoPadre.Triggers.Add(CrearTrigger(RadicadoPadre, "Text.Length", "0", false));
            gridDatos.Children.Add(RadicadoPadre);

            gridDatos.Children.Add(CrearEtiqueta(0, 9, colorTitulo, "Dirección:"));
            gridDatos.Children.Add(CrearEtiqueta(1, 9, colorValor, null, "PQRConsultada.cd_Direccion"));
            gridDatos.Children.Add(CrearEtiqueta(0, 10, colorTitulo, "Municipio:"));
            gridDatos.Children.Add(CrearEtiqueta(1, 10, colorValor, null, "PQRConsultada.nm_Municipio"));
            gridDatos.Children.Add(CrearEtiqueta(0, 11, colorTitulo, "Correo electrónico:"));

            var lblEmail = CrearEtiqueta(1, 11, colorValor, null, "PQRConsultada.cd_Email");
            lblEmail.VerticalOptions = LayoutOptions.EndAndExpand;
            lblEmail.HorizontalTextAlignment = TextAlignment.Start;
            gridDatos.Children.Add(lblEmail);

            gridDatos.Children.Add(CrearEtiqueta(0, 12, colorTitulo, "Celular:"));
            gridDatos.Children.Add(CrearEtiqueta(1, 12, colorValor, null, "PQRConsultada.cd_Celular"));
            gridDatos.Children.Add(CrearEtiqueta(0, 13, colorTitulo, "Motivo de la PQR:"));

            var stackMotivo = new StackLayout
            {
                HeightRequest = 100,
                BackgroundColor = Color.FromHex("#F6F6F6"),
                Padding = new Thickness(5),
                Margin = new Thickness(5, 0, 5, 0)
            };
            Grid.SetColumn(stackMotivo, 0);
            Grid.SetRow(stackMotivo, 14);
            Grid.SetColumnSpan(stackMotivo, 2);

            var lblMotivo = new Label { TextColor = colorValor };
            lblMotivo.SetBinding(Label.TextProperty, "PQRConsultada.ds_MotivoPQR");
            lblMotivo.HeightRequest = 100;
            lblMotivo.LineBreakMode = LineBreakMode.WordWrap;
            var tapMotivo = new TapGestureRecognizer();
            tapMotivo.Tapped += ComentariosEditorPopup;
            lblMotivo.GestureRecognizers.Add(tapMotivo);
            stackMotivo.Children.Add(lblMotivo);
            gridDatos.Children.Add(stackMotivo);

            var lblAdjuntos = CrearEtiqueta(0, 15, colorTitulo, "Archivos adjuntos:");
            lblAdjuntos.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            gridDatos.Children.Add(lblAdjuntos);

            var stackAdjuntos = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(stackAdjuntos, 0);
            Grid.SetRow(stackAdjuntos, 16);
            Grid.SetColumnSpan(stackAdjuntos, 2);

            var lblRutaAdjunto = new Label
            {
                IsVisible = false,
                TextColor = colorValor
            };
            lblRutaAdjunto.SetBinding(Label.TextProperty, "PQRConsultada.cd_RutaContenedorAzure");
            lblRutaAdjunto.FontAttributes = FontAttributes.Bold;
            stackAdjuntos.Children.Add(lblRutaAdjunto);

            var lblDescargar = new Label
            {
                TextColor = colorTitulo,
                Text = "Descargar adjunto aquí"
            };
            lblDescargar.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleLblDescargar");
            lblDescargar.TextDecorations = TextDecorations.Underline;
            var tapDescargar = new TapGestureRecognizer();
            tapDescargar.SetBinding(TapGestureRecognizer.CommandProperty, "DescargarAdjuntoCommand");
            tapDescargar.SetBinding(TapGestureRecognizer.CommandParameterProperty, "PQRConsultada.cd_RutaContenedorAzure");
            lblDescargar.GestureRecognizers.Add(tapDescargar);
            stackAdjuntos.Children.Add(lblDescargar);
            gridDatos.Children.Add(stackAdjuntos);

            var lblOpcionesNotificacion = new Label
            {
                Text = "Opciones de notificación.",
                TextColor = colorTitulo,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetColumn(lblOpcionesNotificacion, 0);
            Grid.SetRow(lblOpcionesNotificacion, 17);
            Grid.SetColumnSpan(lblOpcionesNotificacion, 2);
            gridDatos.Children.Add(lblOpcionesNotificacion);

            gridDatos.Children.Add(CrearEtiqueta(0, 18, colorTitulo, "Notificación Electrónica:", rutaVisible: "PQRConsultada.ind_NotElectronica"));
            gridDatos.Children.Add(CrearEtiqueta(1, 18, colorValor, "Si", rutaVisible: "PQRConsultada.ind_NotElectronica"));
            gridDatos.Children.Add(CrearEtiqueta(0, 19, colorTitulo, "Nombre:", rutaVisible: "PQRConsultada.ind_NotElectronica"));
            gridDatos.Children.Add(CrearEtiqueta(1, 19, colorValor, null, "PQRConsultada.cd_NombreNotElectronica", "PQRConsultada.ind_NotElectronica"));
            gridDatos.Children.Add(CrearEtiqueta(0, 20, colorTitulo, "Correo:", rutaVisible: "PQRConsultada.ind_NotElectronica"));
            gridDatos.Children.Add(CrearEtiqueta(1, 20, colorValor, null, "PQRConsultada.cd_EmailNotElectronica", "PQRConsultada.ind_NotElectronica"));

            gridDatos.Children.Add(CrearEtiqueta(0, 18, colorTitulo, "Notificación personal:", rutaVisible: "PQRConsultada.ind_NotPersonal"));
            gridDatos.Children.Add(CrearEtiqueta(1, 18, colorValor, "Si", rutaVisible: "PQRConsultada.ind_NotPersonal"));
            gridDatos.Children.Add(CrearEtiqueta(0, 19, colorTitulo, "Nombre:", rutaVisible: "PQRConsultada.ind_NotPersonal"));
            gridDatos.Children.Add(CrearEtiqueta(1, 19, colorValor, null, "PQRConsultada.cd_NombreNotPersonal", "PQRConsultada.ind_NotPersonal"));
            gridDatos.Children.Add(CrearEtiqueta(0, 20, colorTitulo, "Dirección:", rutaVisible: "PQRConsultada.ind_NotPersonal"));
            gridDatos.Children.Add(CrearEtiqueta(1, 20, colorValor, null, "PQRConsultada.cd_DireccionNotPersonal", "PQRConsultada.ind_NotPersonal"));
            gridDatos.Children.Add(CrearEtiqueta(0, 21, colorTitulo, "Ciudad:", rutaVisible: "PQRConsultada.ind_NotPersonal"));
            gridDatos.Children.Add(CrearEtiqueta(1, 21, colorValor, null, "PQRConsultada.cd_CiudadNotPersonal", "PQRConsultada.ind_NotPersonal"));

            gridDatos.Children.Add(CrearEtiqueta(0, 22, colorTitulo, "Terminos y condiciones:"));

            indTerminosCondiciones = CrearEtiqueta(1, 22, colorValor, "Si", rutaVisible: "PQRConsultada.ind_TerminosCondiciones");
            gridDatos.Children.Add(indTerminosCondiciones);

            var lblNoTerminos = CrearEtiqueta(1, 22, colorValor, "No");
            lblNoTerminos.IsVisible = false;
            lblNoTerminos.Triggers.Add(CrearTrigger(indTerminosCondiciones, "IsVisible", "False", true));
            gridDatos.Children.Add(lblNoTerminos);

            var lblNotificado = CrearEtiqueta(0, 14, colorTitulo, "Notificado:");
            lblNotificado.IsVisible = false;
            gridDatos.Children.Add(lblNotificado);

            var lblAutorizo = CrearEtiqueta(1, 14, colorValor, null, "PQRConsultada.radicacionPQR.cd_Autorizo");
            lblAutorizo.IsVisible = false;
            gridDatos.Children.Add(lblAutorizo);

            var lblEspacio = new Label
            {
                IsVisible = false,
                Text = ""
            };
            Grid.SetColumn(lblEspacio, 1);
            Grid.SetRow(lblEspacio, 29);
            gridDatos.Children.Add(lblEspacio);

            stackContenido.Children.Add(gridDatos);
            gridPrincipal.Children.Add(stackContenido);

            var cargando = new ContentView
            {
                ControlTemplate = (ControlTemplate)Application.Current.Resources["LoadingControl"]
            };
            cargando.SetBinding(VisualElement.IsVisibleProperty, "IsRunning");
            gridPrincipal.Children.Add(cargando);

            scroll.Content = gridPrincipal;
            Content = scroll;
        }
    }
}
