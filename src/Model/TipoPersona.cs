/*
 * Person type as a numeric Value paired with its display Description.
 */
namespace DORDAVIO.Model
{
    public class TipoPersona
    {
        public int Value { get; set; }
        public string Description { get; set; }
    }
}
