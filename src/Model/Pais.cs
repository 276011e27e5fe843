namespace DORDAVIO.Model
{
  /*  {
  "id_Pais": 2,
  "cd_Pais": "CO",
  "nm_Pais": "Colombia",
  "num_TotalFilas": null,
  "value": null,
  "label": null
}*/

    public class Pais {
        /// <summary>
        /// Fields that arrive as null are typed object so any JSON value deserializes.
        /// </summary>
        public int id_Pais { get; set; }
        public string cd_Pais { get; set; }
        public string nm_Pais { get; set; }
        public object num_TotalFilas { get; set; }
        public object value { get; set; }
        public object label { get; set; }
    }
}
