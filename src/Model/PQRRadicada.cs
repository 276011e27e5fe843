/*
 * Models a radicacion as three linked shapes. PQRRadicada groups the main record in radicacionPQR
 * with its attachment list, management attachments, the final answer and the expected answer date.
 * PQRRadicadaRespuesta carries the applicant's identity, address, state, request type, concept and
 * dates, and AdjuntoPQR describes one attachment by file name, content type, extension and two
 * flags. AdjuntoPQR shares the id_RadicacionPQR field name with PQRRadicadaRespuesta, and all
 * three types expose cd_RutaContenedorAzure.
 */
using System;
using System.Collections.Generic;

namespace DORDAVIO.Model
{
	public class PQRRadicada
	{

        public PQRRadicadaRespuesta radicacionPQR { get; set; }
        public List<AdjuntoPQR> adjuntoPQR { get; set; }
        /// <summary>
        /// Typed as object or List&lt;object&gt;, these accept any assigned value, so code reading
        /// them must check the runtime type before casting.
        /// </summary>
        public List<object> adjuntosGestion { get; set; }
        public object adjuntosRespuestaFinal { get; set; }
        public object fechaRespuestaFinal { get; set; }
        public string fechaEsperaRespuesta { get; set; }
        public string dsRespuestaFinal { get; set; }
        public bool indRespuestaFinal { get; set; }
        /// <summary>
        /// Flat copies of one attachment's name, id and path sit beside the adjuntoPQR list, and
        /// nothing here keeps them matching its entries.
        /// </summary>
        public string adjuntoPQR_nm_Archivo { get; set; }
        public int id_AdjuntoPQR { get; set; }
        public string adjuntoPQR_cd_RutaContenedorAzure { get; set; }
	}

    public class PQRRadicadaRespuesta
    {
        public int id_RadicacionPQR { get; set; }
        public string cd_NumeroRadicado { get; set; }
        public string cd_Email { get; set; }
        public string uid_Base { get; set; }
        public bool ind_Autorizo { get; set; }
        public string cd_Autorizo { get; set; }
        public int id_TipoIdentificacion { get; set; }
        public string nm_TipoIdentificacion { get; set; }
        public string cd_Identificacion { get; set; }
        public string cd_Nombres { get; set; }
        public string cd_Apellidos { get; set; }
        public string nm_Ciudad { get; set; }
        public string nm_Barrio { get; set; }
        public string nm_Pais { get; set; }
        public string cd_Direccion { get; set; }
        public string cd_Telefono { get; set; }
        public string cd_Celular { get; set; }
        public int id_EstadoPQR { get; set; }
        public string nm_EstadoPQR { get; set; }
        public int id_TipoSolicitudPQR { get; set; }
        /// <summary>
        /// Unlike the int id beside it, this name is object-typed and must be checked before use as
        /// text.
        /// </summary>
        public object nm_TipoSolicitudPQR { get; set; }
        public int id_ConceptoPQR { get; set; }
        public object nm_ConceptoPQR { get; set; }
        public string cd_Registrado { get; set; }
        public object ds_Comentarios { get; set; }
        public object cd_Comentarios { get; set; }
        public string cd_Poliza { get; set; }
        public object dt_Radicado { get; set; }
        /// <summary>
        /// dt_Vencimiento is the only non-nullable date here and reads DateTime.MinValue when
        /// unset, while the other dates are object.
        /// </summary>
        public DateTime dt_Vencimiento { get; set; }
        public object dt_Finalizado { get; set; }
        public object dt_Consulta { get; set; }
        public object ds_Gestion { get; set; }
        public object ind_Adjuntos { get; set; }
        public object nm_Archivo { get; set; }
        public object nm_ArchivoGestion { get; set; }
        public object nm_ArchivoRespuestaFinal { get; set; }
        public object Guid_Base { get; set; }
        public object TotalRowCount { get; set; }
        public object id_Archivo { get; set; }
        public object id_ArchivoRespuestaFinal { get; set; }
        public object id_ArchivoGestion { get; set; }
        public string cd_RutaContenedorAzure { get; set; }
    }

    public class AdjuntoPQR
    {
        public int id_AdjuntoPQR { get; set; }
        public int id_RadicacionPQR { get; set; }
        public string cd_RutaContenedorAzure { get; set; }
        public string nm_Archivo { get; set; }
        public string nm_ContentType { get; set; }
        public string nm_Extension { get; set; }
        /// <summary>
        /// ind_Gestion and ind_RespuestaFinal are independent booleans, so both can be true or
        /// false together.
        /// </summary>
        public bool ind_Gestion { get; set; }
        public bool ind_RespuestaFinal { get; set; }
    }
}
