/*
 * Collects a claim's contact name, address, phones and email, policy, reading, message, comments,
 * claim type code and text, destination email and an Anexo attachment in one object.
 */
using Newtonsoft.Json;

namespace DORDAVIO.Model
{
    public class Peticion
    {
        public string nm_Nombres      { get; set; }
        public string ds_Direccion          { get; set; }
        public string cd_TipoReclamo  { get; set; }
        public string nm_Canal        { get; set; }
        public string cd_Poliza       { get; set; }
        public string ds_Lectura      { get; set; }
        public string ds_Mensaje      { get; set; }
        public string cd_CodigoSolicitud { get; set; }
        public string num_Telefono1   { get; set; }
        public string num_Telefono2   { get; set; }
        public string cd_CorreoContacto { get; set; }
        public string ds_Comentarios  { get; set; }
        /// <summary>
        /// Anexo is the only non-string member and stays null until assigned.
        /// </summary>
        public Anexo Anexo            { get; set; }
        public string ds_TipoReclamo  { get; set; }
        public string cd_CorreoDestino { get; set; }
    }
}
