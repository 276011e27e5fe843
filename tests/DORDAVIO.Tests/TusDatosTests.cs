/*
 * Drives Tu información (TusDatosPage) for the test user Ana. AbrirTuInformacion registers her,
 * runs an optional callback through Entorno.Registrado to change server or connectivity state,
 * sets her phone on the server and opens the menu entry. Tests then compare screen text, alerts
 * and notices with Ana's favourites on the server after adding, renaming or deleting policies, by
 * taps or by running the view model's commands directly. Confirmation answers are queued in
 * Pantalla.Respuestas before the tap that asks.
 */
using System;
using System.Linq;
using DORDAVIO.View;
using Movil;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;

namespace DORDAVIO.Tests
{
    // Jobs 9 and 10 (and EditFavoritePage of 23): Tu información shows the user's data and manages the favourite policies.
    public class TusDatosTests
    {
        /// <summary>
        /// Looked up by email on every read, so it reflects the server's current user.
        /// </summary>
        static Server.Usuario Ana => Entorno.Servidor.Estado.UsuarioPorEmail("ana.ruiz@correo.example");

        static void AbrirTuInformacion(Action antes = null)
        {
            Entorno.Registrado(s => antes?.Invoke());
            // Set after registration, so the online screen shows this number, while the offline
            // test sees the stored 3001234567 instead.
            Ana.celular = "3109876543";
            Pantalla.Tocar("m_TuInformacion");
        }

        [Fact]
        public void TuInformacionMuestraLosDatosDelServidor()
        {
            AbrirTuInformacion();

            Assert.IsType<TusDatosPage>(Pantalla.Visible);
            Assert.Contains("Ana  Maria Ruiz\n3109876543\nana.ruiz@correo.example", Pantalla.Texto());
        }

        [Fact]
        public void PolizaSinDatosDeEnergiaSigueEnLaLista()
        {
            // The account data for 234567 is removed, yet the policy still appears with its alias.
            AbrirTuInformacion(() => Entorno.Servidor.Estado.cuentas.RemoveAll(c => c.nic == "234567"));

            Assert.Contains("CASA | 123456", Pantalla.Texto());
            Assert.Contains("LOCAL | 234567", Pantalla.Texto());
        }

        [Fact]
        public void SinConexionLosDatosGuardadosYElAviso()
        {
            // Offline, the page shows the stored data and a notice; deleting then fails because
            // the list holds no policies.
            AbrirTuInformacion(() => CrossConnectivity.Current.IsConnected = false);

            Assert.Contains("Ana  Maria Ruiz\n3001234567\nana.ruiz@correo.example", Pantalla.Texto());
            Assert.Contains("Verifique su conexión a internet.", Telefono.Avisos);
            Telefono.Ejecutar(() => ((TusDatosPage)Pantalla.Visible).TusDatosvm.DeleteFavoriteCommand.Execute(null));
            Assert.Equal("Error: La lista no tiene pólizas. [Aceptar]", Pantalla.Alertas.Last());
        }

        [Fact]
        public void AgregarEditarAliasYEliminarPolizas()
        {
            AbrirTuInformacion();
            Pantalla.Tocar("add_tool");
            // The alias is typed in lower case and listed in upper case.
            Pantalla.Escribir("eAlias", "oficina");
            Pantalla.Escribir("eNic", "345678");
            Pantalla.Tocar("Aceptar");
            Assert.Contains("Se ha guardado la póliza.", Telefono.Avisos);
            Assert.Contains("OFICINA | 345678", Pantalla.Texto());

            // Index 1 is the second favourite, 234567.
            Pantalla.Tocar("EditAlias", 1);
            Pantalla.Escribir("Alias", "BODEGA");
            Pantalla.Tocar("Aceptar");
            Assert.Contains("BODEGA | 234567", Pantalla.Texto());

            // The first policy is selected and a "Si" answer is queued for the confirmation that
            // trash raises; the server keeps the other two in order.
            Pantalla.Tocar("switchSeleccion", 0);
            Pantalla.Respuestas.Enqueue("Si");
            Pantalla.Tocar("trash");
            Assert.DoesNotContain("123456", Pantalla.Texto());
            Assert.Equal(new[] { "234567:BODEGA", "345678:OFICINA" }, Ana.favoritos.Select(f => f.nic + ":" + f.alias));
        }

        [Fact]
        public void PolizaVaciaDesconocidaOYaAsociadaSeRechazan()
        {
            AbrirTuInformacion();
            // Empty, unknown and already-associated policies each raise one error; only after the
            // empty one does the test tap Cancelar.
            foreach (var poliza in new[] { "", "999999", "123456" })
            {
                Pantalla.Tocar("add_tool");
                Pantalla.Escribir("eNic", poliza);
                Pantalla.Tocar("Aceptar");
                if (poliza == "") Pantalla.Tocar("Cancelar");
            }

            Assert.Equal(new[]
            {
                "Error: El campo póliza no puede estar vacío [Aceptar]",
                "Error: La póliza ingresada no se encuentra registrada en el sistema. [Aceptar]",
                "Error: La póliza ingresada ya se encuentra asociada al usuario. [Aceptar]"
            }, Pantalla.Alertas);
            // None of the three was added.
            Assert.Equal(2, Ana.favoritos.Count);
        }

        [Fact]
        public void AliasVacioYLaUltimaPolizaSeRechazan()
        {
            // One favourite is removed before loading, so only 123456 remains.
            AbrirTuInformacion(() => Ana.favoritos.RemoveAt(1));
            var vm = ((TusDatosPage)Pantalla.Visible).TusDatosvm;
            // A blank alias is rejected, and Cancelar closes the edit.
            Pantalla.Tocar("EditAlias", 0);
            Pantalla.Escribir("Alias", " ");
            Pantalla.Tocar("Aceptar");
            Pantalla.Tocar("Cancelar");
            // Deleting the only policy fails both from the trash button and from the cancel
            // command on that item, giving the same error twice.
            Pantalla.Tocar("switchSeleccion", 0);
            Pantalla.Tocar("trash");
            Pantalla.Respuestas.Enqueue("Si");
            Telefono.Ejecutar(() => vm.TapCancelFavoriteCommand.Execute(vm.ListaNicFavoritos[0]));

            var ultima = "Error: No puede eliminar todos sus favoritos, debe conservar al menos uno de ellos. [Aceptar]";
            // Only error alerts are compared, in the order raised.
            Assert.Equal(new[] { "Error: El Alias no puede estar vacío [Aceptar]", ultima, ultima },
                Pantalla.Alertas.Where(a => a.StartsWith("Error")));
            Assert.Equal(new[] { "123456:CASA" }, Ana.favoritos.Select(f => f.nic + ":" + f.alias));
        }

        [Fact]
        public void TodasLasPolizasSeleccionadasSeRechazan()
        {
            AbrirTuInformacion();
            var vm = ((TusDatosPage)Pantalla.Visible).TusDatosvm;
            // With both policies selected, the trash button and the delete command both refuse,
            // and the server keeps both favourites.
            Pantalla.Tocar("switchSeleccion", 0);
            Pantalla.Tocar("switchSeleccion", 1);
            Pantalla.Respuestas.Enqueue("Si");
            Pantalla.Tocar("trash");
            Pantalla.Respuestas.Enqueue("Si");
            Telefono.Ejecutar(() => vm.DeleteFavoriteCommand.Execute(null));

            Assert.Equal(2, Pantalla.Alertas.Count(a => a.StartsWith("Error: No puede eliminar todos sus favoritos")));
            Assert.Equal(2, Ana.favoritos.Count);
        }

        [Fact]
        public void EditFavoritePageCambiaElAlias()
        {
            AbrirTuInformacion();
            var pagina = (TusDatosPage)Pantalla.Visible;
            // The tap handler is called directly with the first favourite, opening
            // EditFavoritePage.
            Telefono.Ejecutar(() => pagina.OnFavoriteEditTapped(null, new TappedEventArgs(pagina.TusDatosvm.ListaNicFavoritos[0])));
            Pantalla.Escribir("eAlias", "casa principal");
            // The longer alias is not kept; the field reads empty.
            Assert.Contains("[eAlias «Alias»: ]", Pantalla.Texto());
            Pantalla.Escribir("eAlias", "casita");
            // The new alias is saved upper-cased, both on screen and on the server.
            Pantalla.Tocar("Aceptar");

            Assert.Contains("Se ha actualizado el alias correctamente.", Telefono.Avisos);
            Assert.Contains("CASITA | 123456", Pantalla.Texto());
            Assert.Equal("CASITA", Ana.favoritos[0].alias);
        }
    }
}
