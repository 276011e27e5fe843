/*
 * Pairs a success flag with a message text and carries no payload.
 */
namespace DORDAVIO.Services
{
    public class InternetModel
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }
    }
}
