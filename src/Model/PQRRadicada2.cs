/*
 * Holds one request record with applicant identity, policy, address, motive, parent radicado,
 * notification choices and appeal flags, plus a validation date, a container path and an app flag.
 */
using System;

namespace DORDAVIO.Model
{
    public class PQRRadicada2
    {
        public int id_PQR { get; set; }
        public string Guid_Base { get; set; }
        public int id_EstadoPQR { get; set; }
        public string nm_EstadoPQR { get; set; }
        public string cd_Nombres { get; set; }
        public string cd_Apellidos { get; set; }
        public int id_TipoIdentificacion { get; set; }
        public string cd_TipoIdentificacion { get; set; }
        public string cd_Identificacion { get; set; }
        public string cd_Poliza { get; set; }
        public string cd_Direccion { get; set; }
        public string nm_Municipio { get; set; }
        public string cd_Email { get; set; }
        public string cd_Celular { get; set; }
        public string ds_MotivoPQR { get; set; }
        public string cd_RadicadoPadre { get; set; }
        /// <summary>
        /// Notification and appeal flags are bool?, so null means unset and is distinct from false,
        /// while ind_TerminosCondiciones, ind_PQR and ind_App are plain bool and default to false.
        /// </summary>
        public bool? ind_NotElectronica { get; set; }
        public string cd_NombreNotElectronica { get; set; }
        public string cd_EmailNotElectronica { get; set; }
        public bool? ind_NotPersonal { get; set; }
        public string cd_NombreNotPersonal { get; set; }
        public string cd_DireccionNotPersonal { get; set; }
        public string cd_CiudadNotPersonal { get; set; }
        public bool ind_TerminosCondiciones { get; set; }
        public bool ind_PQR { get; set; }
        public bool? ind_RecursoReposicion { get; set; }
        public bool? ind_RecursoReposicionApelacion { get; set; }
        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when never set.
        /// </summary>
        public DateTime dt_FechaVal { get; set; }
        public string cd_RutaContenedorAzure { get; set; }
        public bool ind_App { get; set; }
    }
}
