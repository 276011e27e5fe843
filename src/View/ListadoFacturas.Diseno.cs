/*
 * Builds the invoice-list page in code: a header for choosing a policy, filtering by state and
 * grouping, a paging bar, the list itself, a legend panel pinned near the bottom, and a loading
 * overlay. Controls that other code needs are kept in public fields and registered by name. Most
 * values come from bindings to the page's BindingContext, which this method does not set. User
 * actions go to event handlers or to bound commands. Children of the root AbsoluteLayout are added
 * in order, so later ones are drawn on top: first the content, then the legend, then the loading
 * overlay.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DORDAVIO.View {
	public partial class ListadoFacturas : ContentPage {
		/// <summary>
		/// Points back to this page once InitializeComponent runs; every field below is null until
		/// then.
		/// </summary>
		public ListadoFacturas Page;
		public Picker EstadoDocumentoPicker;
		public Image btAgrupar;
		public Image btDesagrupar;
		public Entry Pagina;
		public Picker PickerRegistros;
		public ListView MyListView;
		public Frame ConvencionesPanel;
		public Label textoConvenciones;

		/// <summary>
		/// Must run before any field or bound command is used. It creates the controls, registers
		/// their names, then assembles the layout and assigns it to Content.
		/// </summary>
		void InitializeComponent ()
		{
			var grisTexto = Color.FromRgb (118, 118, 118);
			var azulTitulo = Color.FromRgb (97, 196, 214);

			// Reads an application-level resource by key. The casts at each call site throw if the
			// stored value has a different type.
			object Recurso (string clave) => Application.Current.Resources [clave];
			// Returns the requested size on iOS and 0 on every other platform, so explicit font
			// sizes apply to iOS only.
			double TamanoIOS (double tamano) => Device.RuntimePlatform == Device.iOS ? tamano : 0d;

			Page = this;
			EstadoDocumentoPicker = new Picker ();
			btAgrupar = new Image ();
			btDesagrupar = new Image ();
			Pagina = new Entry ();
			PickerRegistros = new Picker ();
			MyListView = new ListView (ListViewCachingStrategy.RecycleElement);
			ConvencionesPanel = new Frame ();
			textoConvenciones = new Label ();

			// Reuses an existing name scope if the page already has one, so these names are added
			// to it instead of replacing it.
			var nombres = NameScope.GetNameScope (this) ?? new NameScope ();
			NameScope.SetNameScope (this, nombres);
			// Registers each control under its field name. It fills StyleId only when StyleId is
			// unset, so a value that is already there is kept.
			void Registrar (string nombre, Element elemento)
			{
				nombres.RegisterName (nombre, elemento);
				if (elemento.StyleId == null)
					elemento.StyleId = nombre;
			}
			Registrar ("Page", this);
			Registrar ("EstadoDocumentoPicker", EstadoDocumentoPicker);
			Registrar ("btAgrupar", btAgrupar);
			Registrar ("btDesagrupar", btDesagrupar);
			Registrar ("Pagina", Pagina);
			Registrar ("PickerRegistros", PickerRegistros);
			Registrar ("MyListView", MyListView);
			Registrar ("ConvencionesPanel", ConvencionesPanel);
			Registrar ("textoConvenciones", textoConvenciones);

			// Replaces the page template with a shared resource. That resource must exist and must
			// be a ControlTemplate.
			ControlTemplate = (ControlTemplate)Recurso ("MainPageTemplateNoButtonMisFac");

			var raiz = new AbsoluteLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var contenido = new Grid ();
			// With proportional flags, the content covers the full width and the top 93% of the
			// height. The remaining 7% is where the legend panel's header shows.
			AbsoluteLayout.SetLayoutBounds (contenido, new Rectangle (0, 0, 1, 0.93));
			AbsoluteLayout.SetLayoutFlags (contenido, AbsoluteLayoutFlags.All);
			contenido.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			contenido.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			// Header and paging rows take only the height they need. The list row gets all the
			// space that is left.
			contenido.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });

			// Encabezado: póliza, filtro de estado y agrupación
			var encabezado = new Grid { Margin = new Thickness (5, 0) };
			Grid.SetRow (encabezado, 0);
			encabezado.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			encabezado.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			// Two star columns split the width evenly between the policy button and the state
			// filter. The two Auto columns fit the group and ungroup icons.
			encabezado.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			encabezado.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			encabezado.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			encabezado.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			var botonPoliza = new Button { Text = "Selec. póliza" };
			botonPoliza.Clicked += BtSeleccionarPoliza;
#pragma warning disable 612, 618
			botonPoliza.SetValue (Button.BorderRadiusProperty, 8);
#pragma warning restore 612, 618
			botonPoliza.BackgroundColor = (Color)Recurso ("BotonAceptarColor");
			botonPoliza.TextColor = Color.White;
			Grid.SetColumn (botonPoliza, 0);
			Grid.SetRow (botonPoliza, 0);
			botonPoliza.HeightRequest = 36;
			encabezado.Children.Add (botonPoliza);

			EstadoDocumentoPicker.Title = "Filtrar estado";
			Grid.SetColumn (EstadoDocumentoPicker, 1);
			Grid.SetRow (EstadoDocumentoPicker, 0);
			// The picker starts hidden while it shares cell (1,0) with the read-only entry and the
			// label. Handlers elsewhere can show it when the filter is opened.
			EstadoDocumentoPicker.IsVisible = false;
			EstadoDocumentoPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
			EstadoDocumentoPicker.TextColor = grisTexto;
			EstadoDocumentoPicker.ItemDisplayBinding = new Binding ("Description");
			// Selection is tied to the bound EstadoDocumento object. Its Description is shown both
			// in the picker and in the label below.
			EstadoDocumentoPicker.SetBinding (Picker.SelectedItemProperty, "EstadoDocumento");
			EstadoDocumentoPicker.SelectedIndexChanged += PickerEstadoDocumento_SelectedIndexChanged;
			encabezado.Children.Add (EstadoDocumentoPicker);

			var entradaEstado = new Entry ();
			Grid.SetColumn (entradaEstado, 1);
			Grid.SetRow (entradaEstado, 0);
			entradaEstado.TextColor = grisTexto;
			// Read-only, so the keyboard does not edit the state. Focus is routed to Entry_Focused
			// instead.
			entradaEstado.IsReadOnly = true;
			entradaEstado.Focused += Entry_Focused;
			encabezado.Children.Add (entradaEstado);

			var etiquetaEstado = new Label ();
			etiquetaEstado.SetBinding (Label.TextProperty, "EstadoDocumento.Description");
			Grid.SetColumn (etiquetaEstado, 1);
			Grid.SetRow (etiquetaEstado, 0);
			etiquetaEstado.TextColor = grisTexto;
			etiquetaEstado.Focused += Entry_Focused;
			etiquetaEstado.VerticalOptions = LayoutOptions.CenterAndExpand;
			etiquetaEstado.Margin = new Thickness (5, 0, 0, 0);
			// The label is added after the entry in the same cell, so it sits on top and its tap
			// reaches TapGestureRecognizer_FiltEsta.
			var tapFiltroEstado = new TapGestureRecognizer ();
			tapFiltroEstado.Tapped += TapGestureRecognizer_FiltEsta;
			etiquetaEstado.GestureRecognizers.Add (tapFiltroEstado);
			encabezado.Children.Add (etiquetaEstado);

			btAgrupar.HeightRequest = 20;
			btAgrupar.Source = ImageSource.FromFile ("AgruparFactura.png");
			btAgrupar.WidthRequest = 30;
			// Both grouping icons start disabled at 30% opacity. Other code is expected to enable
			// them and raise opacity when grouping applies.
			btAgrupar.IsEnabled = false;
			btAgrupar.Opacity = 0.3;
			Grid.SetColumn (btAgrupar, 2);
			Grid.SetRow (btAgrupar, 0);
			var tapAgrupar = new TapGestureRecognizer ();
			tapAgrupar.SetBinding (TapGestureRecognizer.CommandProperty, "AgruparCommand");
			btAgrupar.GestureRecognizers.Add (tapAgrupar);
			encabezado.Children.Add (btAgrupar);

			btDesagrupar.HeightRequest = 20;
			btDesagrupar.Source = ImageSource.FromFile ("EliminarAgrupacion.png");
			btDesagrupar.WidthRequest = 30;
			btDesagrupar.IsEnabled = false;
			btDesagrupar.Opacity = 0.3;
			Grid.SetColumn (btDesagrupar, 3);
			Grid.SetRow (btDesagrupar, 0);
			var tapDesagrupar = new TapGestureRecognizer ();
			tapDesagrupar.SetBinding (TapGestureRecognizer.CommandProperty, "DesagruparCommand");
			btDesagrupar.GestureRecognizers.Add (tapDesagrupar);
			encabezado.Children.Add (btDesagrupar);

			var desplazamientoPolizas = new ScrollView ();
			Grid.SetColumn (desplazamientoPolizas, 0);
			Grid.SetRow (desplazamientoPolizas, 1);
			// Spans all four header columns. It scrolls sideways so that a long PolizasStr text
			// can be read in full instead of being cut off.
			Grid.SetColumnSpan (desplazamientoPolizas, 4);
			desplazamientoPolizas.Orientation = ScrollOrientation.Horizontal;
			desplazamientoPolizas.HorizontalOptions = LayoutOptions.CenterAndExpand;
			desplazamientoPolizas.VerticalOptions = LayoutOptions.CenterAndExpand;
			var etiquetaPolizas = new Label ();
			etiquetaPolizas.SetBinding (Label.TextProperty, "PolizasStr");
			etiquetaPolizas.TextColor = azulTitulo;
			etiquetaPolizas.FontAttributes = FontAttributes.Bold;
			etiquetaPolizas.HorizontalOptions = LayoutOptions.CenterAndExpand;
			etiquetaPolizas.VerticalOptions = LayoutOptions.CenterAndExpand;
			desplazamientoPolizas.Content = etiquetaPolizas;
			encabezado.Children.Add (desplazamientoPolizas);
			contenido.Children.Add (encabezado);

			// Paginación
			var paginacion = new StackLayout ();
			Grid.SetRow (paginacion, 1);
			paginacion.Orientation = StackOrientation.Horizontal;
			paginacion.Margin = new Thickness (5, 0);

			var etiquetaPagina = new Label {
				Text = "Página",
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = grisTexto
			};
			etiquetaPagina.FontSize = TamanoIOS (10);
			paginacion.Children.Add (etiquetaPagina);

			var anterior = new Image { Source = ImageSource.FromFile ("previous.png") };
			// The previous and next arrows appear only while the bound Previous and Next flags are
			// true. Tapping them runs the bound page commands.
			anterior.SetBinding (VisualElement.IsVisibleProperty, "Previous");
			var tapAnterior = new TapGestureRecognizer ();
			tapAnterior.SetBinding (TapGestureRecognizer.CommandProperty, "PreviousPageCommand");
			anterior.GestureRecognizers.Add (tapAnterior);
			paginacion.Children.Add (anterior);

			Pagina.SetBinding (Entry.TextProperty, new Binding ("Pagina", BindingMode.TwoWay));
			// Disabled, so the page number is shown but cannot be typed. The two-way binding still
			// lets the view model update it.
			Pagina.IsEnabled = false;
			Pagina.HorizontalOptions = LayoutOptions.FillAndExpand;
			paginacion.Children.Add (Pagina);

			var siguiente = new Image { Source = ImageSource.FromFile ("nextpag.png") };
			siguiente.SetBinding (VisualElement.IsVisibleProperty, "Next");
			var tapSiguiente = new TapGestureRecognizer ();
			tapSiguiente.SetBinding (TapGestureRecognizer.CommandProperty, "NextPageCommand");
			siguiente.GestureRecognizers.Add (tapSiguiente);
			paginacion.Children.Add (siguiente);

			var etiquetaFilas = new Label {
				Text = "Filas por página",
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = grisTexto
			};
			etiquetaFilas.FontSize = TamanoIOS (10);
			paginacion.Children.Add (etiquetaFilas);

			PickerRegistros.Title = "Registros";
			PickerRegistros.TextColor = grisTexto;
			PickerRegistros.HorizontalOptions = LayoutOptions.FillAndExpand;
			PickerRegistros.SetBinding (Picker.SelectedItemProperty, "Registros");
			PickerRegistros.SelectedIndexChanged += PickerRegistros_SelectedIndexChanged;
			// The picker offers only 5, 10 or 15 rows. The bound Registros value is matched
			// against these boxed short values when it is selected.
			PickerRegistros.ItemsSource = new short[] { 5, 10, 15 };
			paginacion.Children.Add (PickerRegistros);
			contenido.Children.Add (paginacion);

			// Listado de facturas
			var contenedorLista = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			Grid.SetRow (contenedorLista, 2);

			MyListView.HasUnevenRows = true;
			MyListView.VerticalOptions = LayoutOptions.FillAndExpand;
			MyListView.HorizontalOptions = LayoutOptions.FillAndExpand;
			// Selection is turned off, so taps on rows do not leave a highlighted item. Any row
			// action must come from the cell template.
			MyListView.SelectionMode = ListViewSelectionMode.None;
			MyListView.SetBinding (ItemsView<Cell>.ItemsSourceProperty, "Facturas");
			MyListView.SetBinding (ListView.RefreshCommandProperty, "RefreshListCommand");
			// CrearCeldaFactura is called to build each row's cell. RecycleElement reuses those
			// cells as rows scroll, so a cell must depend only on its binding context.
			MyListView.ItemTemplate = new DataTemplate (CrearCeldaFactura);
			contenedorLista.Children.Add (MyListView);

			// Shares the grid cell with the list and is added after it, so when SinRegistros is
			// true the TxtMensaje text is drawn over the list area.
			var sinRegistros = new StackLayout ();
			sinRegistros.SetBinding (VisualElement.IsVisibleProperty, "SinRegistros");
			sinRegistros.VerticalOptions = LayoutOptions.FillAndExpand;
			sinRegistros.HorizontalOptions = LayoutOptions.FillAndExpand;
			var mensaje = new Label ();
			mensaje.SetBinding (Label.TextProperty, "TxtMensaje");
			mensaje.TextColor = Color.Gray;
			mensaje.VerticalOptions = LayoutOptions.Center;
			mensaje.HorizontalOptions = LayoutOptions.Center;
			sinRegistros.Children.Add (mensaje);
			contenedorLista.Children.Add (sinRegistros);
			contenido.Children.Add (contenedorLista);
			raiz.Children.Add (contenido);

			// Panel de convenciones
			ConvencionesPanel.BackgroundColor = Color.White;
			// Proportional Y positions the panel at (parent height − panel height) × 1.55. With a
			// height of 1000, the panel is 400 tall and starts at (1000 − 400) × 1.55 = 930. That
			// leaves only its top 70 units visible, just below the content.
			AbsoluteLayout.SetLayoutBounds (ConvencionesPanel, new Rectangle (0, 1.55, 1, 0.4));
			AbsoluteLayout.SetLayoutFlags (ConvencionesPanel, AbsoluteLayoutFlags.All);
			ConvencionesPanel.Margin = new Thickness (5);
			ConvencionesPanel.Padding = new Thickness (0);
			var tapConvenciones = new TapGestureRecognizer ();
			// Tapping anywhere on the panel raises TapGestureRecognizer_Tapped, which can move the
			// panel to reveal the legend.
			tapConvenciones.Tapped += TapGestureRecognizer_Tapped;
			ConvencionesPanel.GestureRecognizers.Add (tapConvenciones);

			var panelConvenciones = new StackLayout ();
			textoConvenciones.Text = " Mostrar convenciones";
			textoConvenciones.FontAttributes = FontAttributes.Bold;
			// These grid positions have no effect here, because the label's parent is a
			// StackLayout.
			Grid.SetColumn (textoConvenciones, 1);
			Grid.SetRow (textoConvenciones, 0);
			textoConvenciones.Margin = new Thickness (5, 0, 5, 0);
			textoConvenciones.TextColor = azulTitulo;
			panelConvenciones.Children.Add (textoConvenciones);

			var separador = new BoxView {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgb (113, 184, 65),
				HeightRequest = 3
			};
			panelConvenciones.Children.Add (separador);

			// Six columns in three pairs, each a fixed-width icon column followed by a star column
			// for its caption. Row 0 holds titles and rows 1–3 hold entries.
			var tablaConvenciones = new Grid { Padding = new Thickness (2) };
			tablaConvenciones.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (30) });
			tablaConvenciones.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			tablaConvenciones.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (20) });
			tablaConvenciones.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			tablaConvenciones.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (20) });
			tablaConvenciones.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			tablaConvenciones.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			tablaConvenciones.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			tablaConvenciones.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			tablaConvenciones.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });

			// Puts a title in row 0 across the given number of columns, starting at the given
			// column.
			void AgregarTitulo (int columna, int columnas, string texto)
			{
				var titulo = new Label {
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Text = texto,
					TextColor = azulTitulo
				};
				Grid.SetColumn (titulo, columna);
				Grid.SetRow (titulo, 0);
				Grid.SetColumnSpan (titulo, columnas);
				titulo.FontSize = TamanoIOS (10);
				tablaConvenciones.Children.Add (titulo);
			}

			// The icon's Source is bound to the property path passed as ruta, so every legend
			// image comes from the binding context rather than from a file.
			void AgregarIcono (int columna, int fila, double alto, string ruta)
			{
				var icono = new Image { HeightRequest = alto, WidthRequest = 20 };
				Grid.SetColumn (icono, columna);
				Grid.SetRow (icono, fila);
				icono.SetBinding (Image.SourceProperty, ruta);
				tablaConvenciones.Children.Add (icono);
			}

			void AgregarLeyenda (int columna, int fila, string texto)
			{
				var leyenda = new Label {
					VerticalTextAlignment = TextAlignment.Center,
					Text = texto,
					TextColor = grisTexto
				};
				Grid.SetColumn (leyenda, columna);
				Grid.SetRow (leyenda, fila);
				leyenda.FontSize = TamanoIOS (8);
				tablaConvenciones.Children.Add (leyenda);
			}

			// Document types use columns 0–1. Document states span columns 2–5, so each row lists
			// one type followed by two states.
			AgregarTitulo (0, 2, "Tipos de documentos");
			AgregarTitulo (2, 4, "Estados de los documentos");
			AgregarIcono (0, 1, 20, "FacturaCorriente");
			AgregarLeyenda (1, 1, "Factura corriente");
			AgregarIcono (2, 1, 20, "CuponDePago");
			AgregarLeyenda (3, 1, "Cupón de pago");
			AgregarIcono (4, 1, 20, "DocumentoPorPagar");
			AgregarLeyenda (5, 1, "Documento por pagar");
			// This icon is 15 high instead of 20, so it renders smaller than the others.
			AgregarIcono (0, 2, 15, "CuentaAgrupada");
			AgregarLeyenda (1, 2, "Cuenta Agrupada");
			AgregarIcono (2, 2, 20, "DocumentoNoPagable");
			AgregarLeyenda (3, 2, "Documento no pagable");
			AgregarIcono (4, 2, 20, "DocumentoPagado");
			AgregarLeyenda (5, 2, "Documento pagado");
			AgregarIcono (0, 3, 20, "ReciboDeCaja");
			AgregarLeyenda (1, 3, "Recibo de caja");
			AgregarIcono (2, 3, 20, "PagoEnProceso");
			AgregarLeyenda (3, 3, "Pago en proceso");
			AgregarIcono (4, 3, 20, "PagoBloqueado");
			AgregarLeyenda (5, 3, "Pago bloqueado");

			panelConvenciones.Children.Add (tablaConvenciones);
			ConvencionesPanel.Content = panelConvenciones;
			raiz.Children.Add (ConvencionesPanel);

			// Indicador de carga
			var cargando = new ContentView ();
			// Added last, so while IsRunning is true this full-page overlay covers both the
			// content and the legend panel.
			cargando.ControlTemplate = (ControlTemplate)Recurso ("LoadingControl");
			cargando.SetBinding (VisualElement.IsVisibleProperty, "IsRunning");
			AbsoluteLayout.SetLayoutBounds (cargando, new Rectangle (0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags (cargando, AbsoluteLayoutFlags.All);
			raiz.Children.Add (cargando);

			Content = raiz;
		}
	}
}
