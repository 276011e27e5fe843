/*
 * Plain pair of nic and direccion texts.
 */
namespace DORDAVIO.Model
{    
    public class Finca
    {
        public string nic { get; set; }
        public string direccion { get; set; }
    }
}
