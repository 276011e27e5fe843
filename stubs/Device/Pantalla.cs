// Stand-in for the phone's screen: it shows the app's visible page (as the platform renderers do:
// Appearing/Disappearing, alerts, action sheets, web views) and takes the person's touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using DORDAVIO;
using DORDAVIO.CustomRenderers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace Movil
{
    public static class Pantalla
    {
        static readonly object suscriptor = new object();
        static List<Page> mostradas = new List<Page>();
        static readonly ConditionalWeakTable<WebView, string> cargadas = new ConditionalWeakTable<WebView, string>();
        static readonly ConditionalWeakTable<NavigationPage, NavigationPage> vigiladas = new ConditionalWeakTable<NavigationPage, NavigationPage>();
        static readonly ConditionalWeakTable<ListView, Dictionary<object, Cell>> filas = new ConditionalWeakTable<ListView, Dictionary<object, Cell>>();

        // Answers to the next alerts or action sheets (the text of the chosen button), in order.
        public static Queue<string> Respuestas { get; } = new Queue<string>();
        // Asked when an alert has a choice and no answer is queued (the example asks the person).
        public static Func<string, string[], string> Preguntar { get; set; }
        public static List<string> Alertas { get; } = new List<string>();

        internal static void Instalar()
        {
            mostradas = new List<Page>();
            Respuestas.Clear();
            Alertas.Clear();
            PopupNavigation.Instance.PopAllAsync(false);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(suscriptor, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(suscriptor, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(suscriptor, Page.AlertSignalName, (p, a) =>
            {
                var r = Responder($"{a.Title}: {a.Message}", new[] { a.Accept, a.Cancel });
                a.SetResult(r != null && r == a.Accept);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(suscriptor, Page.ActionSheetSignalName, (p, a) =>
                a.SetResult(Responder(a.Title, new[] { a.Destruction }.Concat(a.Buttons).Concat(new[] { a.Cancel }).ToArray())));
        }

        static string Responder(string texto, string[] opciones)
        {
            opciones = opciones.Where(o => o != null).ToArray();
            Telefono.Decir("alerta", Alertas, $"{texto} [{string.Join(" / ", opciones)}]");
            if (opciones.Length < 2) return opciones.FirstOrDefault();
            if (Respuestas.Count > 0) return Respuestas.Dequeue();
            return Preguntar?.Invoke(texto, opciones) ?? opciones.Last();
        }

        // The pages shown, from the window down to the top popup.
        public static IReadOnlyList<Page> Paginas => mostradas;
        public static Page Visible => Arriba(Application.Current);

        static Page Arriba(Application app)
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0) return popups[popups.Count - 1];
            var p = Raiz(app);
            while (p != null)
            {
                var h = p is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : p is NavigationPage n ? n.CurrentPage : null;
                if (h == null) return p;
                p = h;
            }
            return null;
        }

        static Page Raiz(Application app)
        {
            if (app?.MainPage == null) return null;
            var modales = app.MainPage.Navigation.ModalStack;
            return modales.Count > 0 ? modales[modales.Count - 1] : app.MainPage;
        }

        static IEnumerable<Page> Mostradas(Page p)
        {
            if (p == null) yield break;
            yield return p;
            var hijas = p is FlyoutPage f ? new[] { f.Flyout, f.Detail } : p is NavigationPage n ? new[] { n.CurrentPage } : new Page[0];
            foreach (var h in hijas.SelectMany(Mostradas)) yield return h;
        }

        // What the renderers do after each main-thread call: pages that come into view appear, those
        // that leave disappear, web views load the address they were sent to.
        internal static void Actualizar()
        {
            var app = Application.Current;
            if (app?.MainPage == null) return;
            for (int vuelta = 0; vuelta < 10; vuelta++)
            {
                var nuevas = Mostradas(Raiz(app)).Concat(PopupNavigation.Instance.PopupStack).ToList();
                var antes = mostradas;
                if (nuevas.SequenceEqual(antes)) break;
                mostradas = nuevas;
                foreach (var p in antes.Except(nuevas).Reverse()) p.SendDisappearing();
                foreach (var p in nuevas)
                {
                    p.IsPlatformEnabled = true;
                    if (!antes.Contains(p)) p.SendAppearing();
                    if (p is NavigationPage n && vigiladas.TryAdd(n, n))
                    {
                        ((INavigationPageController)n).PopRequested += (s, a) => Sale(n.CurrentPage);
                        ((INavigationPageController)n).PopToRootRequested += (s, a) => Sale(n.CurrentPage);
                    }
                }
            }
            foreach (var p in new[] { app.MainPage }.Concat(app.MainPage.Navigation.ModalStack).SelectMany(Pilas))
                p.IsPlatformEnabled = true;
            foreach (var w in Elementos(Visible, false).OfType<WebView>())
                if (w.Source is UrlWebViewSource u && (!cargadas.TryGetValue(w, out var url) || url != u.Url))
                    Navegar(w, u.Url);
        }

        // As the renderers do, a page being popped disappears while it is still on its stack.
        static void Sale(Page p)
        {
            var idas = Mostradas(p).Where(mostradas.Contains).Reverse().ToList();
            mostradas = mostradas.Except(idas).ToList();
            foreach (var x in idas) x.SendDisappearing();
        }

        static IEnumerable<Page> Pilas(Page p) =>
            new[] { p }.Concat(p is FlyoutPage f ? Pilas(f.Flyout).Concat(Pilas(f.Detail)) : p is NavigationPage n ? n.Navigation.NavigationStack.SelectMany(Pilas) : new Page[0]);

        static void Navegar(WebView w, string url)
        {
            cargadas.AddOrUpdate(w, url);
            var fuente = new UrlWebViewSource { Url = url };
            var ida = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, fuente, url);
            ((IWebViewController)w).SendNavigating(ida);
            if (ida.Cancel) return;
            ((IElementController)w).SetValueFromRenderer(WebView.SourceProperty, fuente);
            ((IWebViewController)w).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, fuente, url, WebNavigationResult.Success));
        }

        // The visible elements under e, in order: template parts, layouts, list rows, map pins.
        public static IEnumerable<Element> Elementos(Element e, bool filas = true)
        {
            if (e == null || e is VisualElement v && !v.IsVisible) yield break;
            yield return e;
            IEnumerable<Element> hijos = e is ListView l ? (filas ? Filas(l) : new Element[0])
                : e is ViewCell c ? new Element[] { c.View }
                : e is Map m ? m.Pins.Cast<Element>()
                : e.LogicalChildren;
            foreach (var h in hijos.ToList())
                foreach (var x in Elementos(h, filas))
                    yield return x;
        }

        // One cell per item, kept as a renderer keeps it while the item is in the list.
        static IEnumerable<Element> Filas(ListView l)
        {
            var celdas = filas.GetOrCreateValue(l);
            var items = l.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == null || !celdas.TryGetValue(items[i], out var c) || c.Parent != l)
                    celdas[items[i] ?? new object()] = c = l.TemplatedItems[i];
                yield return c;
            }
        }

        // The visible page as text: title, labels, [entries], <pickers>, {switches}, (buttons and
        // other touchable things), - list rows, a running activity indicator, the top popup.
        public static string Texto()
        {
            var sb = new StringBuilder();
            var pagina = Arriba(Application.Current);
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                Volcar(sb, Mostradas(Raiz(Application.Current)).Last());
                sb.AppendLine("---- popup ----");
            }
            Volcar(sb, pagina);
            return sb.ToString();
        }

        static void Volcar(StringBuilder sb, Page p)
        {
            if (p == null) return;
            sb.AppendLine($"== {p.GetType().Name}{(string.IsNullOrEmpty(p.Title) ? "" : ": " + p.Title)}");
            foreach (var e in Elementos(p))
            {
                if (e is Cell c && c.Parent is ListView)
                {
                    var partes = c is TextCell t ? new[] { t.Text, t.Detail } : Elementos(c).Skip(1).Select(Linea);
                    sb.AppendLine("- " + string.Join(" | ", partes.Where(x => !string.IsNullOrWhiteSpace(x))));
                }
                else if (!EnFila(e) && Linea(e) is string linea && linea != "")
                    sb.AppendLine(linea);
            }
        }

        static bool EnFila(Element e)
        {
            for (var x = e.Parent; x != null; x = x.Parent)
                if (x is Cell) return true;
            return false;
        }

        static string Linea(Element e)
        {
            string nombre = Nombre(e);
            switch (e)
            {
                case Label l: return Tocable(l) ? $"({TextoDe(l)})" : TextoDe(l);
                case Button b: return $"({(string.IsNullOrWhiteSpace(b.Text) ? nombre : b.Text.Trim())})";
                case Picker k:
                    return $"<{nombre} «{k.Title}»: {(k.SelectedIndex >= 0 && k.SelectedIndex < k.Items.Count ? k.Items[k.SelectedIndex] : "")}> {string.Join(" | ", k.Items)}";
                case DatePicker d: return $"[{nombre}: {d.Date:yyyy-MM-dd}]";
                case InputView i: return $"[{nombre} «{Propiedad(i, "Placeholder")}»: {i.Text}]";
                case Switch s: return $"{{{nombre}: {(s.IsToggled ? "sí" : "no")}}}";
                case Pin pin: return $"({pin.Label})";
                case CustomMapLocationSetter _: return $"({nombre})";
                case WebView w: return $"web: {(w.Source as UrlWebViewSource)?.Url ?? "(html)"}";
                case ActivityIndicator a when a.IsRunning: return "... cargando ...";
                case View v when Propiedad(v, "IsChecked") is bool marcado: return $"{{{nombre} {Propiedad(v, "Text")}: {(marcado ? "sí" : "no")}}}";
                case View v when Tocable(v) && !Elementos(v).Skip(1).Any(h => h is Label || h is Button):
                    return (nombre ?? Archivo(v)) is string n ? $"({n})" : null;
            }
            return null;
        }

        // A switch without x:Name goes by "switch" (its n-th one: Tocar's n).
        static string Nombre(Element e) => e.StyleId ?? (e is Switch ? "switch" : null);
        static bool Tocable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        static object Propiedad(object o, string nombre) => o.GetType().GetProperty(nombre)?.GetValue(o);
        static string Archivo(View v) => ((v as Image)?.Source as FileImageSource)?.File;

        static string TextoDe(Element e)
        {
            switch (e)
            {
                case Label l: return (l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text)?.Trim();
                case Button b: return b.Text?.Trim();
                case Pin p: return p.Label;
                case TextCell t: return t.Text;
                case Picker k: return k.Title;
                case InputView i: return Propiedad(i, "Placeholder") as string;
                case View v: return Propiedad(v, "Text") as string ?? Archivo(v);
            }
            return null;
        }

        // "" or "()" is a touchable label still without text (shown "()").
        static bool Es(Element e, string cual) =>
            (cual.Trim() == "" || cual == "()") && e is Label l && Tocable(l) && string.IsNullOrWhiteSpace(TextoDe(l))
            || string.Equals(Nombre(e), cual, StringComparison.OrdinalIgnoreCase)
            || string.Equals(TextoDe(e)?.Trim(), cual.Trim(), StringComparison.OrdinalIgnoreCase)
            || e is Image i && Archivo(i) is string f && (string.Equals(f, cual, StringComparison.OrdinalIgnoreCase)
                || string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), cual, StringComparison.OrdinalIgnoreCase));

        // The n-th visible element (0 first) whose x:Name, text, placeholder, title or image is `cual`
        // ("()": an empty touchable label, as Texto shows it).
        public static Element Buscar(string cual, int n = 0)
        {
            var e = Elementos(Visible).Where(x => Es(x, cual)).Skip(n).FirstOrDefault();
            return e ?? throw new InvalidOperationException($"No se ve «{cual}» en la pantalla:\n{Texto()}");
        }

        // luego: what else happens on the phone at once, before the app goes on (the person turns
        // location off as a page opens).
        public static void Tocar(string cual, int n = 0, Action luego = null)
        {
            var e = Buscar(cual, n);
            Telefono.Ejecutar(() => { Tocar(e); luego?.Invoke(); });
        }

        static void Tocar(Element e)
        {
            // A disabled layout keeps the touches from what it holds (Android's renderers intercept them).
            for (var d = e; d != null; d = d.Parent)
                if (d is VisualElement ve && !ve.IsEnabled)
                    throw new InvalidOperationException($"«{TextoDe(e) ?? e.StyleId}» está desactivado");
            switch (e)
            {
                case Button b: ((IButtonController)b).SendClicked(); return;
                case ImageButton ib: ((IButtonController)ib).SendClicked(); return;
                case Switch s: s.IsToggled = !s.IsToggled; return;
                case Pin p: p.SendTap(); return;
                case CustomMapLocationSetter m: Ubicar(m); return;
                case InputView _: case Picker _: case DatePicker _: Enfocar((VisualElement)e, true); Enfocar((VisualElement)e, false); return;
            }
            for (var x = e; x != null && !(x is Page); x = x.Parent)
            {
                if (x is View v && v.GetType().GetProperty("IsChecked") is var pc && pc?.PropertyType == typeof(bool))
                {
                    pc.SetValue(v, !(bool)pc.GetValue(v));
                    return;
                }
                if (x is View g && g.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer t)
                {
                    t.SendTapped(g);
                    return;
                }
                if (x is Cell c && c.Parent is ListView l)
                {
                    l.NotifyRowTapped(l.ItemsSource.Cast<object>().ToList().IndexOf(c.BindingContext), c);
                    return;
                }
            }
            throw new InvalidOperationException($"«{TextoDe(e) ?? e.StyleId}» no responde al toque");
        }

        // The location setter's renderer: a touch picks the middle of the map shown and hands it to
        // the app with its address (this phone has no geocoder: the coordinates stand for it).
        static void Ubicar(Map m)
        {
            App.PosicionDelFraude = m.VisibleRegion?.Center ?? new Position();
            App.DireccionSeleccionada = string.Format(CultureInfo.InvariantCulture, "{0:0.#####}, {1:0.#####}", App.PosicionDelFraude.Latitude, App.PosicionDelFraude.Longitude);
        }

        static void Enfocar(VisualElement v, bool si) => ((IElementController)v).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, si);

        static T Campo<T>(string nombre, int n = 0) where T : View =>
            Elementos(Visible).OfType<View>().Where(e => Es(e, nombre))
                .Select(e => e as T ?? Elementos(e).OfType<T>().FirstOrDefault()).Where(e => e != null).Skip(n).FirstOrDefault()
            ?? throw new InvalidOperationException($"No se ve el campo «{nombre}»:\n{Texto()}");

        // Types into the n-th entry, editor or date picker (by x:Name or placeholder), as the keyboard does.
        public static void Escribir(string nombre, string texto, int n = 0)
        {
            View v = Elementos(Visible).OfType<DatePicker>().FirstOrDefault(e => Es(e, nombre)) ?? (View)Campo<InputView>(nombre, n);
            Telefono.Ejecutar(() =>
            {
                Enfocar(v, true);
                if (v is DatePicker d) d.Date = DateTime.Parse(texto, CultureInfo.InvariantCulture);
                else if (v is InputView i) i.Text = texto.Length > i.MaxLength ? texto.Substring(0, i.MaxLength) : texto;
                Enfocar(v, false);
            });
        }

        // Chooses an item of the n-th picker (by x:Name or title), as its dialog does.
        public static void Elegir(string nombre, string item, int n = 0)
        {
            var k = Campo<Picker>(nombre, n);
            int i = k.Items.ToList().FindIndex(x => string.Equals(x?.Trim(), item.Trim(), StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new InvalidOperationException($"«{nombre}» no tiene «{item}»: {string.Join(" | ", k.Items)}");
            Telefono.Ejecutar(() =>
            {
                Enfocar(k, true);
                k.SelectedIndex = i;
                Enfocar(k, false);
            });
        }

        // The back button: the top popup, else the top modal page or the main page (which passes it
        // on to its navigation page); what nobody takes pops the modal page or closes the app.
        public static void Atras() => Telefono.Ejecutar(() =>
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups[popups.Count - 1].SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                return;
            }
            var app = Application.Current;
            if (Raiz(app).SendBackButtonPressed()) return;
            if (app.MainPage.Navigation.ModalStack.Count > 0) app.MainPage.Navigation.PopModalAsync();
            else app.Quit();
        });

        // A swipe to the right over the page (it opens the side menu).
        public static void Deslizar()
        {
            var v = Elementos(Visible).OfType<View>().FirstOrDefault(x => x.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any(g => g.Direction.HasFlag(SwipeDirection.Right)))
                ?? throw new InvalidOperationException("Nada se desliza en esta pantalla:\n" + Texto());
            Telefono.Ejecutar(() => v.GestureRecognizers.OfType<SwipeGestureRecognizer>().First(g => g.Direction.HasFlag(SwipeDirection.Right)).SendSwiped(v, SwipeDirection.Right));
        }

        // The web page shown in the visible web view goes to another address (a link or a redirect).
        public static void Web(string direccion)
        {
            var w = Elementos(Visible).OfType<WebView>().FirstOrDefault()
                ?? throw new InvalidOperationException("No se ve ninguna página web:\n" + Texto());
            Telefono.Ejecutar(() => Navegar(w, direccion));
        }
    }
}
