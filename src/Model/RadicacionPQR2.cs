/*
 * Holds a request with identity, address, motive, notification choices, terms and appeal flags, a
 * parent radicado reference and an attachment.
 */
namespace DORDAVIO.Model
{
    public class RadicacionPQR2
    {
        public string cd_Nombres { get; set; }
        public string cd_Apellidos { get; set; }
        /// <summary>
        /// Most flags and ids are nullable, so an unset value stays null and does not default to
        /// false or zero.
        /// </summary>
        public int? id_TipoIdentificacion { get; set; }
        public string cd_Identificacion { get; set; }
        public string cd_Poliza { get; set; }
        public string cd_Direccion { get; set; }
        public string nm_Municipio { get; set; }
        public string cd_Email { get; set; }
        public string cd_Celular { get; set; }
        public string ds_MotivoPQR { get; set; }
        public int? id_TipoSolicitudPQR { get; set; }
        /// <summary>
        /// id_ConceptoPQR is a string, whereas id_TipoSolicitudPQR and id_TipoIdentificacion are
        /// int?.
        /// </summary>
        public string id_ConceptoPQR { get; set; }
        public string cd_ConceptoPQR { get; set; }
        public bool? ind_NotElectronica { get; set; }
        public string cd_NombreNotElectronica { get; set; }
        public string cd_EmailNotElectronica { get; set; }
        public bool? ind_NotPersonal { get; set; }
        public string cd_NombreNotPersonal { get; set; }
        public string cd_DireccionNotPersonal { get; set; }
        public string cd_CiudadNotPersonal { get; set; }
        public bool? ind_TerminosCondiciones { get; set; }
        public bool? ind_PQR { get; set; }
        public bool? ind_App { get; set; }
        /// <summary>
        /// Adjunto is object-typed and accepts any assigned value.
        /// </summary>
        public object Adjunto { get; set; }
        public string cd_RadicadoPadre { get; set; }
        public bool? ind_RecursoReposicion { get; set; }
        public bool? ind_RecursoReposicionApelacion { get; set; }
    }
}
