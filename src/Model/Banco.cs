/*
 * Maps a JSON payload whose data list holds entries. Each entry's properties are bound by
 * JsonProperty names, so the C# property names can differ from the names on the wire.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DORDAVIO.Model
{
    public class Bancos
    {
        public List<Banco> data { get; set; }
    }

    public class Banco
    {
        /// <summary>
        /// Read from and written as nm_Banco in JSON, not under this property's own name; the same
        /// holds for cd_Banco on the code below.
        /// </summary>
        [JsonProperty("nm_Banco")]
        public string financialInstitutionName { get; set; }


        [JsonProperty("cd_Banco")]
        public string financialInstitutionCode { get; set; }

        [JsonProperty("Id_Recaudadora")]
        public int Id_Recaudadora { get; set; }

        [JsonProperty("Id_Contrato")]
        public int Id_Contrato { get; set; }

        /// <summary>
        /// Typed as object, so any JSON token here (null, a string, a number or an object) can be
        /// deserialized into it; the same holds for nm_Recaudadora.
        /// </summary>
        [JsonProperty("cd_Recaudadora")]
        public object cd_Recaudadora { get; set; }

        [JsonProperty("nm_Recaudadora")]
        public object nm_Recaudadora { get; set; }

        [JsonProperty("id_Entidad")]
        public int id_Entidad { get; set; }

        [JsonProperty("id_Punto")]
        public int id_Punto { get; set; }

        [JsonProperty("id_Caja")]
        public int id_Caja { get; set; }
    }
}
