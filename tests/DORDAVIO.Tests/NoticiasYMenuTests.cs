using System;
using System.Linq;
using DORDAVIO.Services;
using DORDAVIO.View;
using DORDAVIO.ViewModel;
using Movil;
using Xamarin.Forms;
using Xunit;

namespace DORDAVIO.Tests
{
    // Jobs 20-22: news and tips with the unread badge (and the tips, flat news list and suspensions
    // from their own entry), the technician check, the drawer and its links.
    public class NoticiasYMenuTests
    {
        /// <summary>
        /// Pushes on the UI thread through Telefono.Ejecutar; the page is built inside that call.
        /// </summary>
        static void Ir(Func<Page> pagina) => Telefono.Ejecutar(() => App.Navigator.PushAsync(pagina()));
        /// <summary>
        /// Exactly one badge must be on the visible page; Single throws if there is none or more
        /// than one.
        /// </summary>
        static string Contador() => Pantalla.Elementos(Pantalla.Visible).OfType<View.Control.BadgeView>().Single().Text;

        [Fact]
        public void NoticiaLeidaBajaElContadorYLaRetiradaDesaparece()
        {
            Server.Noticia nueva = null;
            // The added news is active and dated one minute back, so it starts unread. It is kept
            // to change and remove it later.
            Entorno.Registrado(s => s.noticias.Add(nueva = new Server.Noticia { id_Noticias = s.Nuevo(), ds_Titulo = "Corte en Bocagrande", ds_Cuerpo = "Sin agua el martes.", cd_TipoNoticia = "1", ind_Activo = true, dt_Modificado = DateTime.Now.AddMinutes(-1) }));
            var servidor = Entorno.Servidor.Estado;
            // The badge counts unread items, the added news among them.
            Assert.Equal("6", Contador());

            Pantalla.Tocar("m_Ahorro");
            Assert.Contains("- 3 | Noticias", Pantalla.Texto());
            Pantalla.Tocar("Noticias");
            var lista = Pantalla.Texto();
            Assert.Contains("Pague su factura desde la app", lista);
            Assert.DoesNotContain("Jornada de atención retirada", lista);
            Pantalla.Tocar("Corte en Bocagrande");
            Assert.Contains("Sin agua el martes.", Pantalla.Texto());
            Pantalla.Atras();
            Pantalla.Atras();
            // Reading one news item drops the Noticias count from 3 to 2 and the badge from 6 to
            // 5.
            Assert.Contains("- 2 | Noticias", Pantalla.Texto());
            Pantalla.Atras();
            Assert.Equal("5", Contador());

            // The server sends the read one again, then removes it.
            nueva.dt_Modificado = DateTime.Now;
            Pantalla.Tocar("m_Ahorro");
            Pantalla.Atras();
            servidor.noticias.Remove(nueva);
            Pantalla.Tocar("m_Ahorro");
            Pantalla.Tocar("Noticias");
            Assert.DoesNotContain("Corte en Bocagrande", Pantalla.Texto());
            Pantalla.Atras();
            Pantalla.Tocar("Tips DaldeRel");
            Assert.Contains("Tip: duchas cortas", Pantalla.Texto());
        }

        [Fact]
        public void ConsejosListaPlanaYSuspensionesDesdeSuEntrada()
        {
            Entorno.Registrado();
            // Opens the tips page directly with the tips collection, not from the menu.
            Telefono.Ejecutar(() => new NavigationService().NavigateParameter("AhorroEnergiaPage", MainViewModel.GetInstance().ConsejosAhorro));
            Telefono.Esperar(() => Pantalla.Texto().Contains("Use lavadora con carga completa"));
            // Retired tips are left out of the list.
            Assert.DoesNotContain("Consejo retirado", Pantalla.Texto());
            Pantalla.Tocar("img1");
            Assert.IsType<DescripcionPage>(Pantalla.Visible);
            Assert.Contains("Ahorre hasta 12 litros por minuto.", Pantalla.Texto());

            Telefono.Ejecutar(() => new NavigationService().NavigateParameter("NoticiasNovedadesListaPage", null));
            Assert.Contains("Nueva oficina en el centro", Pantalla.Texto());

            Ir(() => new SuspensionServiciosPage());
            Pantalla.Tocar("Suspensión en Manga");
            Assert.Contains("Por mantenimiento de redes", Pantalla.Texto());
            // Opening a suspension stores it as read; exactly one row is in the local table.
            Assert.True(new DataBaseService().GetSuspensionServiciosLeidos().Single().leida);
        }

        [Fact]
        public void TecnicoConocidoMuestraSusDatosYFoto()
        {
            Entorno.Registrado();
            Pantalla.Tocar("m_VerificacionTecnico");
            Pantalla.Escribir("txtNumDocumento", "73123456");
            Pantalla.Tocar("Validar cédula");

            var texto = Pantalla.Texto();
            Assert.Contains("Pérez Gómez", texto);
            Assert.Contains("Redes del Caribe S.A.S.", texto);
            Assert.Contains("Técnico lector", texto);
            // The technician's photo must be built from a stream, not a file or a URL.
            Assert.Contains(Pantalla.Elementos(Pantalla.Visible).OfType<Image>(), i => i.Source is StreamImageSource);
        }

        [Fact]
        public void TecnicoSinCedulaODesconocido()
        {
            Entorno.Registrado();
            Pantalla.Tocar("m_VerificacionTecnico");
            // Pantalla.Tocar throws on Validar cédula while the document field is empty; the same
            // happens after it is cleared.
            Assert.Throws<InvalidOperationException>(() => Pantalla.Tocar("Validar cédula"));

            Pantalla.Escribir("txtNumDocumento", "999");
            Pantalla.Tocar("Validar cédula");
            Assert.Contains("Código no encontrado.", Pantalla.Texto());
            Pantalla.Tocar("Aceptar");
            Pantalla.Escribir("txtNumDocumento", "");
            Assert.Throws<InvalidOperationException>(() => Pantalla.Tocar("Validar cédula"));
        }

        [Fact]
        public void MenuLateralAbreSusPaginasYEnlaces()
        {
            Entorno.Registrado();
            // Each drawer item must open its own page; going back returns to home before the next
            // swipe.
            foreach (var (item, pagina) in new[] { ("Paga tu factura", typeof(PagaFacturaMenuPage)), ("Tu información", typeof(TusDatosPage)),
                ("Puntos de pago y atención", typeof(PuntosPagoYAtencionMenuPage)), ("PQR", typeof(PQRMenuPage)), ("Reporte de daños", typeof(ReporteDanosMenuPage)),
                ("Somos AguaViva", typeof(NoticiasNovedadesMenuPage)), ("Verificación de Técnico", typeof(VerificacionTecnicaPage)) })
            {
                Pantalla.Deslizar();
                Pantalla.Tocar(item);
                Assert.IsType(pagina, Pantalla.Visible);
                Pantalla.Atras();
            }
            Pantalla.Deslizar();
            Pantalla.Tocar("Trabaja con nosotros");
            Pantalla.Deslizar();
            Pantalla.Tocar("Solicitud de reconexión");
            foreach (var red in new[] { "Facebook", "Twitter", "Instagram", "WhatsApp", "YouTube" })
                Pantalla.Tocar(red);
            // External links are recorded in the order they were tapped, so the list order must
            // follow the taps.
            Assert.Equal(new[] { AppConfiguration.urlTrabajeConNosotros, AppConfiguration.urlSolicitudReconexion, AppConfiguration.urlFacebook,
                AppConfiguration.urlTwitter, AppConfiguration.urlInstagram, AppConfiguration.urlWhatsApp, AppConfiguration.urlYoutube }, Telefono.Enlaces);

            // The menu button of the pages that have one.
            Ir(() => new SuspensionServiciosPage());
            Pantalla.Tocar("Menú");
            Pantalla.Tocar("Somos AguaViva");
            Assert.IsType<NoticiasNovedadesMenuPage>(Pantalla.Visible);
        }
    }
}
