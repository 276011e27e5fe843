/*
 * Wraps one DataAccess store and exposes its user, sync-date, validation-code, token and news
 * operations. Most methods pass straight through. GetUsuario adds selection rules and never
 * returns null. InsertValidation turns a completed generic insert into the value 1.
 */
using System;
using System.Collections.Generic;
using DORDAVIO.DataBase;
using DORDAVIO.Model;
using SQLite;
using Xamarin.Forms;

namespace DORDAVIO.Services
{
    public class DataBaseService
    {
        /// <summary>
        /// Created once in the constructor, so each DataBaseService works with its own DataAccess.
        /// </summary>
        DataAccess db = null;
        public DataBaseService()
        {
            db = new DataAccess();
        }

        /// <summary>
        /// Picks a stored user by numeric NIC, or the first stored user when nic is empty. For
        /// example, "25" looks for NIC 25 and "" takes index 0. A non-numeric nic makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        public Usuario GetUsuario(String nic = "")
        {
            // Convert.ToInt32 also turns a null string into 0, so null behaves like the empty
            // default.
            int Nic = nic == "" ? 0 : Convert.ToInt32(nic);
            Usuario fin = new Usuario();
            if ((Nic != 0))
            {
                // Find returns null when no user matches; the check below replaces that with an
                // empty Usuario.
                fin = db.GetListUsuario().Find(u => u.NIC == Nic);
            }
            else if (db.GetListUsuario().Count > 0)
            {
                // The list is fetched again here, a second read after the Count check.
                fin = db.GetListUsuario()[0];
            }
            // Covers a NIC with no match. With an empty table and no nic, fin is still the new
            // Usuario created above.
            if (fin == null)
            {
                fin = new Usuario();
            }
            return fin;
        }

        /// <summary>
        /// Returns whatever InsertarUsuario reports; any exception is rethrown unchanged to the
        /// caller.
        /// </summary>
        public int InsertUsuario(Usuario user)
        {
            int result = 0;
            try
            {
                result = db.InsertarUsuario(user);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Same shape as InsertUsuario: it hands the FechaSync to DataAccess and returns that
        /// call's result.
        /// </summary>
        public int InsertFechaAsync(FechaSync fechaAsync)
        {
            int result = 0;
            try
            {
                result = db.InsertarFechaAsync(fechaAsync);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public List<Noticia> GetBoletinesPrensaLeidos()
        {
            return db.GetBoletinesPrensaLeidos();
        }

        /// <summary>
        /// Returns 1 once the generic Insert completes. On failure the exception propagates, so 0
        /// is never returned.
        /// </summary>
        public int InsertValidation(CodigoValidacion codigo)
        {
            int result = 0;
            try
            {
                db.Insert<CodigoValidacion>(codigo);
                result = 1;
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public int InsertCodigoValidacion(CodigoValidacion validarCodigo)
        {
            return db.InsertCodigoValidacion(validarCodigo);
        }

        public int InsertValidarCodigo(ValidarCodigo validarCodigo)
        {
            return db.InsertarValidarCodigo(validarCodigo);
        }

        public int InsertTokenHub(TokenHub token)
        {
            return db.InsertTokenHub(token);
        }

        public TokenHub GetTokenHub()
        {
            return db.GetToken();
        }

        public CodigoValidacion GetCodigoValidacion()
        {
            return db.GetValidation();
        }

        public ValidarCodigo GetValidarCodigo()
        {
            return db.GetValidarCodigo();
        }

        public void InsertNoticias(Noticia noticia)
        {
            db.Insert(noticia);
        }

        public void UpdateNoticias(Noticia noticia)
        {
            db.Update(noticia);
        }

        public List<Noticia> GetNoticiasToCount()
        {
            return db.GetNoticias();
        }

        /// <summary>
        /// Both this method and GetNoticiasToCount call db.GetNoticias, so they return the same
        /// rows.
        /// </summary>
        public List<Noticia> GetNoticiasAll()
        {
            return db.GetNoticias();
        }

        public void DeleteNoticia(Noticia noticia)
        {
            db.Delete(noticia);
        }

        public FechaSync GetFechaAsync()
        {
            return db.GetFechaAsync();
        }

        public List<Noticia> GetBoletinesPrensaAll()
        {
            return db.GetBoletinesPrensaAll();
        }

        public List<Noticia> GetBoletinesPrensa()
        {
            return db.GetBoletinesPrensa();
        }

        public List<Noticia> GetSuspensionServicios()
        {
            return db.GetSuspensionServicios();
        }

        public List<Noticia> GetSuspensionServiciosLeidos()
        {
            return db.GetSuspensionServiciosLeidos();
        }

        public List<Noticia> GetOtrasNoticias()
        {
            return db.GetOtrasNoticias();
        }

        public List<Noticia> GetOtrasNoticiasAll()
        {
            return db.GetOtrasNoticiasAll();
        }

        public List<Noticia> GetOtrasNoticiasLeidas()
        {
            return db.GetOtrasNoticiasLeidas();
        }

        /// <summary>
        /// Each of the three Actualizar methods forwards to the DataAccess method of the same name,
        /// with no arguments and no result.
        /// </summary>
        public void ActualizarNoticiasEliminadasBoletinesPrensa()
        {
            db.ActualizarNoticiasEliminadasBoletinesPrensa();
        }

        public void ActualizarNoticiasEliminadasSuspensionServicios()
        {
            db.ActualizarNoticiasEliminadasSuspensionServicios();
        }

        public void ActualizarNoticiasEliminadasOtrasNoticias()
        {
            db.ActualizarNoticiasEliminadasOtrasNoticias();
        }
    }
}
