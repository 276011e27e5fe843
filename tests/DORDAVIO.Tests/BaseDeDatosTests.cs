/*
 * Each test opens DataBaseService, writes rows through its Insert and Update methods, and reads
 * them back through the matching getters. A second DataBaseService is then built over the same
 * folder, so the later asserts read what the first instance left on disk. The tests check users by
 * NIC, validation codes, and news that has been read, deleted or eliminated.
 */
using System;
using System.IO;
using DORDAVIO.Model;
using DORDAVIO.Services;
using Xunit;

namespace DORDAVIO.Tests
{
    // The local SQLite store, through DataBaseService, in a fresh folder for each test
    // (the app's local folder is $XDG_DATA_HOME on this machine).
    public class BaseDeDatosTests
    {
        public BaseDeDatosTests()
        {
            // xUnit builds a new instance of the class for each test, so every Fact points the
            // variable at its own empty temporary folder before it creates its first
            // DataBaseService.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        [Fact]
        public void UsuarioGuardadoOVacio()
        {
            var db = new DataBaseService();
            // An empty store gives back a Usuario whose NombreUsuario is null, not a null Usuario,
            // which is why the result can be dereferenced here.
            Assert.Null(db.GetUsuario("").NombreUsuario);

            db.InsertUsuario(new Usuario { NIC = 123456, NombreUsuario = "Ana", NumeroCelular = 3001234567 });
            db.InsertUsuario(new Usuario { NIC = 654321, NombreUsuario = "Luis" });

            db = new DataBaseService();
            // An empty NIC reads the most recently inserted user, so Luis, added after Ana, is
            // returned.
            Assert.Equal("Luis", db.GetUsuario("").NombreUsuario);
            // A NIC given as text finds the user stored under that numeric NIC, together with the
            // phone number that was saved with it.
            Assert.Equal(3001234567, db.GetUsuario("123456").NumeroCelular);
            // A NIC that is not stored also gives an empty Usuario instead of null.
            Assert.Null(db.GetUsuario("999").NombreUsuario);
        }

        [Fact]
        public void CodigoQueLeeElInicio()
        {
            var db = new DataBaseService();
            // These two getters, unlike GetUsuario, return null when their table is empty.
            Assert.Null(db.GetCodigoValidacion());
            Assert.Null(db.GetValidarCodigo());

            db.InsertValidation(new CodigoValidacion { Codigovalidacion = "12345678", Fecha = DateTime.Now });
            // The code was inserted without setting Validado, so it reads back as the int default,
            // 0.
            Assert.Equal(0, db.GetCodigoValidacion().Validado);
            db.InsertValidarCodigo(new ValidarCodigo { Digitado = "87654321", Validado = 0 });
            // After the reopen below, GetCodigoValidacion shows Validado 1, so this later record
            // is the one it returns.
            db.InsertCodigoValidacion(new CodigoValidacion { Codigovalidacion = "12345678", Fecha = DateTime.Now, Validado = 1 });

            db = new DataBaseService();
            Assert.Equal(1, db.GetCodigoValidacion().Validado);
            Assert.Equal("87654321", db.GetValidarCodigo().Digitado);
        }

        [Fact]
        public void NoticiasLeidasYEliminadas()
        {
            var db = new DataBaseService();
            Assert.Null(db.GetFechaAsync());
            // Two news items of type "1" and one of type "3" feed the bulletin getters and the
            // other-news getters below.
            db.InsertNoticias(new Noticia { id_Noticias = 1, cd_TipoNoticia = "1", ind_Activo = true });
            db.InsertNoticias(new Noticia { id_Noticias = 2, cd_TipoNoticia = "1", ind_Activo = true });
            db.InsertNoticias(new Noticia { id_Noticias = 3, cd_TipoNoticia = "3", ind_Activo = true });
            db.InsertFechaAsync(new FechaSync { FechaSyncro = "2026-03-05T10:00:00" });
            Assert.Equal(3, db.GetNoticiasToCount().Count);

            // Marking id 1 as read lowers the unread count from 3 to 2. The bulletin lists then
            // split into unread id 2 and read id 1, and the All list still holds both.
            db.UpdateNoticias(new Noticia { id_Noticias = 1, cd_TipoNoticia = "1", ind_Activo = true, leida = true });
            Assert.Equal(2, db.GetNoticiasToCount().Count);
            Assert.Equal(2, db.GetBoletinesPrensa()[0].id_Noticias);
            Assert.Equal(1, db.GetBoletinesPrensaLeidos()[0].id_Noticias);
            Assert.Equal(2, db.GetBoletinesPrensaAll().Count);
            Assert.Single(db.GetOtrasNoticias());
            Assert.Empty(db.GetOtrasNoticiasLeidas());
            Assert.Equal("2026-03-05T10:00:00", db.GetFechaAsync().FechaSyncro);

            db.UpdateNoticias(new Noticia { id_Noticias = 2, cd_TipoNoticia = "1", ind_Activo = true, ind_Eliminado = true });
            // Id 2 is flagged as eliminated, this call acts on the flag, and DeleteNoticia then
            // removes id 3 from its id alone. That leaves one bulletin and no other news.
            db.ActualizarNoticiasEliminadasBoletinesPrensa();
            db.DeleteNoticia(new Noticia { id_Noticias = 3 });
            Assert.Single(db.GetBoletinesPrensaAll());
            Assert.Empty(db.GetOtrasNoticiasAll());
        }
    }
}
