namespace DORDAVIO.Model
{
    /// <summary>
    /// PQR concept of a request type; nm_ConceptoPQR_num is the numbered name the app builds for display.
    /// </summary>
    public class TipoConcepto
    {
        public string id_ConceptoPQR { get; set; }
        public string cd_ConceptoPQR { get; set; }
        public string nm_ConceptoPQR { get; set; }
        public string nm_ConceptoPQR_num { get; set; }
    }
}
