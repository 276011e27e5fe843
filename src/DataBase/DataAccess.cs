using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DORDAVIO.Model;
using SQLite;

namespace DORDAVIO.DataBase
{
    /// <summary>
    /// The local SQLite store (file DORDAVIO.db3 in the app's local folder). News types:
    /// "1" press bulletins, "2" service suspensions, "3" other news (tips).
    /// </summary>
    public class DataAccess : SQLiteConnection
    {
        public DataAccess()
            : base(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DORDAVIO.db3"))
        {
            CreateTable<Usuario>();
            CreateTable<CodigoValidacion>();
            CreateTable<ValidarCodigo>();
            CreateTable<TokenHub>();
            CreateTable<Noticia>();
            CreateTable<FechaSync>();
        }

        // A news item the server sends again replaces the stored one (its id is the key).
        public int Insert<T>(T item)
        {
            return item is Noticia ? InsertOrReplace(item) : base.Insert(item);
        }

        /// <summary>
        /// Newest first: the first user is the one registered last.
        /// </summary>
        public List<Usuario> GetListUsuario()
        {
            return Table<Usuario>().OrderByDescending(u => u.Id).ToList();
        }

        public int InsertarUsuario(Usuario usuario)
        {
            return Insert(usuario);
        }

        public int InsertarFechaAsync(FechaSync fecha)
        {
            return Insert(fecha);
        }

        public int InsertCodigoValidacion(CodigoValidacion codigo)
        {
            return Insert(codigo);
        }

        public int InsertarValidarCodigo(ValidarCodigo codigo)
        {
            return Insert(codigo);
        }

        public int InsertTokenHub(TokenHub token)
        {
            return Insert(token);
        }

        // The Get methods of single records give the last one stored, or null when there is none.
        public FechaSync GetFechaAsync()
        {
            return Table<FechaSync>().OrderByDescending(f => f.Id).FirstOrDefault();
        }

        public CodigoValidacion GetValidation()
        {
            return Table<CodigoValidacion>().OrderByDescending(c => c.Id).FirstOrDefault();
        }

        public ValidarCodigo GetValidarCodigo()
        {
            return Table<ValidarCodigo>().OrderByDescending(v => v.Id).FirstOrDefault();
        }

        public TokenHub GetToken()
        {
            return Table<TokenHub>().OrderByDescending(t => t.Id).FirstOrDefault();
        }

        /// <summary>
        /// The unread news of every type.
        /// </summary>
        public List<Noticia> GetNoticias()
        {
            return Table<Noticia>().Where(n => !n.leida).ToList();
        }

        // Without "All" or "Leidos" in the name: the unread news of the type.
        public List<Noticia> GetBoletinesPrensa() { return Noticias("1", false); }
        public List<Noticia> GetBoletinesPrensaAll() { return Noticias("1", null); }
        public List<Noticia> GetBoletinesPrensaLeidos() { return Noticias("1", true); }
        public List<Noticia> GetSuspensionServicios() { return Noticias("2", false); }
        public List<Noticia> GetSuspensionServiciosLeidos() { return Noticias("2", true); }
        public List<Noticia> GetOtrasNoticias() { return Noticias("3", false); }
        public List<Noticia> GetOtrasNoticiasAll() { return Noticias("3", null); }
        public List<Noticia> GetOtrasNoticiasLeidas() { return Noticias("3", true); }

        List<Noticia> Noticias(string tipo, bool? leida)
        {
            var query = Table<Noticia>().Where(n => n.cd_TipoNoticia == tipo);
            if (leida.HasValue)
            {
                bool valor = leida.Value;
                query = query.Where(n => n.leida == valor);
            }
            return query.ToList();
        }

        // The news of the type that the server marks as removed or inactive leave the store.
        public void ActualizarNoticiasEliminadasBoletinesPrensa() { EliminarNoticias("1"); }
        public void ActualizarNoticiasEliminadasSuspensionServicios() { EliminarNoticias("2"); }
        public void ActualizarNoticiasEliminadasOtrasNoticias() { EliminarNoticias("3"); }

        void EliminarNoticias(string tipo)
        {
            Table<Noticia>().Delete(n => n.cd_TipoNoticia == tipo && (n.ind_Eliminado || !n.ind_Activo));
        }
    }
}
