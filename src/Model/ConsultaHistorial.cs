/*
 * Query record in which every field is text, including the dates and the page index and size.
 * Callers must format numbers and dates themselves before setting them.
 */
namespace DORDAVIO.Model
{    
    public class ConsultaHistorial
    {
        public string PassPOL { get; set; }
        public string cd_Banco { get; set; }
        public string cd_Contrato { get; set; }
        public string cd_EstadoTransaccion { get; set; }
        public string cd_Usuario { get; set; }
        public string dt_Final { get; set; }
        public string dt_Inicial { get; set; }
        public string pageIndex { get; set; }
        public string pageSize { get; set; }
    }

}
