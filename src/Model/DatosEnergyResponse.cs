/*
 * JSON record for the poliza, circuito and alias texts.
 */
using Newtonsoft.Json;

namespace DORDAVIO.Model
{
    /// <summary>
    /// OptIn means only members marked JsonProperty are read or written, so any new property needs
    /// that attribute too.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DatosEnergyResponse
    {

        [JsonProperty("poliza")]
        public string poliza { get; set; }

        [JsonProperty("circuito")]
        public string circuito { get; set; }

        [JsonProperty("alias")]
        public string alias { get; set; }
    }
}
