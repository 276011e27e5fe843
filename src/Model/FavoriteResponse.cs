/*
 * Result holding an Error flag and its message text.
 */
namespace DORDAVIO.Model
{
    public class FavoriteResponse
    {
        public bool Error { get; set; }
        public string ErrorMsg { get; set; }
    }
}
