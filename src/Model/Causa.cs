/*
 * Plain record of two text fields, causa and nomcausa, with no behaviour.
 */
namespace DORDAVIO.Model
{    
    public class Causa
    {
        public string causa { get; set; }
        public string nomcausa { get; set; }
    }
}
