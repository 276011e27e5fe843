/*
 * Plain record of ids, code and name texts. id_Departamento and id_Pais are nullable so they can
 * be absent, and num_TotalFilas is held as text rather than a number.
 */
namespace DORDAVIO.Model
{
    public class Ciudad
    {   
        public int id_Ciudad { get; set; }    
        public string cd_Ciudad { get; set; }    
        public string nm_Ciudad { get; set; }
        public int? id_Departamento { get; set; }
        public int? id_Pais { get; set; }
        public string num_TotalFilas{ get; set; }
        public string value { get; set; }
        public string label { get; set; }
    }
}
