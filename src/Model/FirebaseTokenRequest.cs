/*
 * Request carrying a user id and an app token, both as strings.
 */
namespace DORDAVIO.Model
{
    public class FirebaseTokenRequest
    {
        public string userId { get; set; }
        public string appToken { get; set; }
    }
}
