/*
 * Builds, in code, the card used for each invoice row: a white frame around a six-row grid holding
 * a selection switch, titled invoice fields, document-type and status icons, and three tappable
 * action icons. Bindings without an explicit source resolve against the cell's BindingContext, the
 * invoice item. The three tap commands are instead read from the page's own BindingContext and
 * receive that item as their parameter. Selection state lives on the item through the switch's
 * two-way binding, and Estado decides both whether the switch is enabled and whether the pay icon
 * shows.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace DORDAVIO.View
{
    public partial class ListadoFacturas : ContentPage
    {
        /// <summary>
        /// Every call builds a fresh control tree with its own converters and gesture recognizers,
        /// so no control or recognizer is shared between cells.
        /// </summary>
        private ViewCell CrearCeldaFactura()
        {
            // Zero row spacing makes the six fixed rows stack to exactly 6 × 20 = 120 units of
            // height, with no gaps added between them.
            Grid grid = new Grid { RowSpacing = 0 };

            // Column 0 sizes itself to the switch, columns 1 and 2 split what remains equally, and
            // columns 3 and 4 are fixed at 30 for the icons. For example, a 330-wide grid with a
            // 50-wide switch gives columns 1 and 2 (330 − 50 − 60) / 2 = 110 each.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });

            // Rows come in title/value pairs: rows 0–1 hold number and period, rows 2–3 due date
            // and alias/NIC, and rows 4–5 the amount.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });

            Switch swSeleccionarFactura = new Switch { VerticalOptions = LayoutOptions.Center };
            // TwoWay writes each toggle back to the item's Seleccionado and lets changes on the
            // item move the switch.
            swSeleccionarFactura.SetBinding(Switch.IsToggledProperty, "Seleccionado", BindingMode.TwoWay);
            // Uses the same Estado converter as the pay icon's visibility, so an item whose switch
            // is disabled also has its pay icon hidden.
            swSeleccionarFactura.SetBinding(VisualElement.IsEnabledProperty, new Binding("Estado", converter: new Converters.EstadoToBooleanConverter()));
            swSeleccionarFactura.SetValue(Grid.ColumnProperty, 0);
            swSeleccionarFactura.SetValue(Grid.RowProperty, 0);
            // Spanning all six rows with centred vertical options keeps the switch in the middle
            // of the card's height.
            swSeleccionarFactura.SetValue(Grid.RowSpanProperty, 6);
            // Toggled follows IsToggled, so this handler can also run when the binding sets the
            // value from an item, not only on a user tap.
            swSeleccionarFactura.Toggled += SwSeleccionarFactura;

            Label tituloNumeroFactura = new Label
            {
                Text = "N° Factura",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            tituloNumeroFactura.SetValue(Grid.ColumnProperty, 1);
            tituloNumeroFactura.SetValue(Grid.RowProperty, 0);
            tituloNumeroFactura.SetValue(Label.TextColorProperty, Color.FromRgb(97,196,214));

            Label tituloPeriodo = new Label
            {
                Text = "Período",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.None,
            };
            tituloPeriodo.SetValue(Grid.ColumnProperty, 2);
            tituloPeriodo.SetValue(Grid.RowProperty, 0);
            tituloPeriodo.SetValue(Label.TextColorProperty, Color.FromRgb(97, 196, 214));

            Label tituloVence = new Label
            {

                Text = "Vence",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            tituloVence.SetValue(Grid.ColumnProperty, 1);
            tituloVence.SetValue(Grid.RowProperty, 2);
            tituloVence.SetValue(Label.TextColorProperty, Color.FromRgb(97, 196, 214));

            Label detAlias = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            // Alias takes the title slot above NIC (column 2, row 2) and uses title styling, so it
            // acts as that column's heading.
            detAlias.SetBinding(Label.TextProperty, "Alias");
            detAlias.SetValue(Grid.ColumnProperty, 2);
            detAlias.SetValue(Grid.RowProperty, 2);
            detAlias.SetValue(Label.TextColorProperty, Color.FromRgb(97, 196, 214));
            // Tail truncation keeps a long alias on a single line inside its 20-unit row.
            detAlias.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);

            Label tituloValor = new Label
            {
                Text = "Valor",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            tituloValor.SetValue(Grid.ColumnProperty, 1);
            tituloValor.SetValue(Grid.RowProperty, 4);
            tituloValor.SetValue(Label.TextColorProperty, Color.FromRgb(97, 196, 214));

            Label detNumeroFactura = new Label
            {
                FontSize = new OnPlatform<double> { Platforms = { new On { Platform = new List<string> { Device.iOS }, Value = 10d } } },
            };
            detNumeroFactura.SetBinding(Label.TextProperty, "NumeroFactura");
            detNumeroFactura.SetValue(Grid.ColumnProperty, 1);
            detNumeroFactura.SetValue(Grid.RowProperty, 1);
            detNumeroFactura.SetValue(Label.TextColorProperty, Color.FromRgb(118, 118, 118));

            Label detPeriodo = new Label
            {
                FontSize = new OnPlatform<double> { Platforms = { new On { Platform = new List<string> { Device.iOS }, Value = 10d } } },
            };
            detPeriodo.SetBinding(Label.TextProperty, "Periodo");
            detPeriodo.SetValue(Grid.ColumnProperty, 2);
            detPeriodo.SetValue(Grid.RowProperty, 1);
            detPeriodo.SetValue(Label.TextColorProperty, Color.FromRgb(118, 118, 118));

            Label detVence = new Label
            {
                FontSize = new OnPlatform<double> { Platforms = { new On { Platform = new List<string> { Device.iOS }, Value = 10d } } },
            };
            // The format renders the due date as two-digit day, two-digit month and four-digit
            // year separated by dashes.
            detVence.SetBinding(Label.TextProperty, new Binding("Vence", stringFormat: "{0:dd-MM-yyyy}"));
            detVence.SetValue(Grid.ColumnProperty, 1);
            detVence.SetValue(Grid.RowProperty, 3);
            detVence.SetValue(Label.TextColorProperty, Color.FromRgb(118, 118, 118));

            Label detNIC = new Label
            {
                FontSize = new OnPlatform<double> { Platforms = { new On { Platform = new List<string> { Device.iOS }, Value = 10d } } },
            };
            detNIC.SetBinding(Label.TextProperty, "NIC");
            detNIC.SetValue(Grid.ColumnProperty, 2);
            detNIC.SetValue(Grid.RowProperty, 3);
            detNIC.SetValue(Label.TextColorProperty, Color.FromRgb(118, 118, 118));

            Label detValor = new Label
            {
                FontSize = new OnPlatform<double> { Platforms = { new On { Platform = new List<string> { Device.iOS }, Value = 10d } } },
            };
            // ValorString arrives already as text, so no format is applied; the column span lets
            // it use the width of columns 1 and 2.
            detValor.SetBinding(Label.TextProperty, "ValorString");
            detValor.SetValue(Grid.ColumnProperty, 1);
            detValor.SetValue(Grid.RowProperty, 5);
            detValor.SetValue(Grid.ColumnSpanProperty, 2);
            detValor.SetValue(Label.TextColorProperty, Color.FromRgb(118, 118, 118));

            StackLayout slv = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            // Only the span is set here; column 2 and row 4 are supplied when the layout is added
            // to the grid, so it covers rows 4 and 5.
            slv.SetValue(Grid.RowSpanProperty, 2);
            Image TipoImage = new Image
            {
                HeightRequest = 25,
                WidthRequest = 25
            };
            // Both icons get their image from converters, one from TipoDocumento and one from
            // Estado, placed side by side at 25 × 25.
            TipoImage.SetBinding(Image.SourceProperty, "TipoDocumento", converter: new Converters.TipoDocumentoToImageSourceConverter());
            slv.Children.Add(TipoImage);
            Image EstadoImage = new Image
            {
                HeightRequest = 25,
                WidthRequest = 25
            };
            EstadoImage.SetBinding(Image.SourceProperty, "Estado", converter: new Converters.EstadoDocumentoToImageSourceConverter());
            slv.Children.Add(EstadoImage);

            grid.Children.Add(swSeleccionarFactura);
            grid.Children.Add(tituloNumeroFactura);
            grid.Children.Add(tituloPeriodo);
            grid.Children.Add(tituloVence);
            grid.Children.Add(detAlias);
            grid.Children.Add(tituloValor);
            grid.Children.Add(detNumeroFactura);
            grid.Children.Add(detPeriodo);
            grid.Children.Add(detVence);
            grid.Children.Add(detNIC);
            grid.Children.Add(detValor);
            // This overload of Add sets column 2 and row 4 and keeps the row span set earlier.
            grid.Children.Add(slv,2,4);

            // The pay icon takes column 4 across rows 0–2, and the 20-unit image sits inside the
            // 30-unit column.
            Image Pagar = new Image { HeightRequest = 20, WidthRequest = 20 };
            Pagar.Source = ImageSource.FromFile("pagarfactura");
            Pagar.SetValue(Grid.ColumnProperty, 4);
            Pagar.SetValue(Grid.RowProperty, 0);
            Pagar.SetValue(Grid.RowSpanProperty, 3);

            // When the converter yields false, the icon is hidden and its tap cannot fire.
            Pagar.SetBinding(Image.IsVisibleProperty, new Binding("Estado", converter: new Converters.EstadoToBooleanConverter()));
            TapGestureRecognizer PagarTap = new TapGestureRecognizer();
            // Using the page as source makes the path read PagarCommand from the page's
            // BindingContext, because the cell's own context is the item. The "." binding passes
            // that item as the command parameter.
            PagarTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PagarCommand", source: this));
            PagarTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            Pagar.GestureRecognizers.Add(PagarTap);
            grid.Children.Add(Pagar);

            Image Qr = new Image { HeightRequest = 20, WidthRequest = 20 };
            Qr.Source = ImageSource.FromFile("Codigo_Barra.png");
            Qr.SetValue(Grid.ColumnProperty, 4);
            Qr.SetValue(Grid.RowProperty, 3);
            Qr.SetValue(Grid.RowSpanProperty, 3);

            TapGestureRecognizer QrTap = new TapGestureRecognizer();
            // Same pattern as the pay icon. The barcode icon sits in column 4 across rows 3–5 and
            // invokes DescargarVolantePagoCommand with the item.
            QrTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DescargarVolantePagoCommand", source: this));
            QrTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            Qr.GestureRecognizers.Add(QrTap);
            grid.Children.Add(Qr);

            Image Ver = new Image { HeightRequest = 20, WidthRequest = 20 };
            Ver.Source = ImageSource.FromFile("VerPdf1.png");
            Ver.SetValue(Grid.ColumnProperty, 3);
            Ver.SetValue(Grid.RowProperty, 3);
            Ver.SetValue(Grid.RowSpanProperty, 3);

            TapGestureRecognizer VerTap = new TapGestureRecognizer();
            // The PDF icon sits in column 3 across rows 3–5, beside the barcode icon, and invokes
            // DescargarPdfCommand with the item.
            VerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DescargarPdfCommand", source: this));
            VerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            Ver.GestureRecognizers.Add(VerTap);
            grid.Children.Add(Ver);

            // The frame adds 5 units of padding on every side and a margin of 5 horizontally and 1
            // vertically. The 120-unit grid therefore sits in a 130-unit-tall frame with 1 unit of
            // margin above and below.
            return new ViewCell
            {
                View = new Frame
                {
                    BackgroundColor = Color.White,
                    
                    Margin = new Thickness(5, 1, 5, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = 5,
                    Content = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,

                        Children = {
                            grid
                        }
                    }
                }
            };
        }
    }
}
