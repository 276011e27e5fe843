/*
 * Generic result wrapper that pairs a success flag and a message with a typed Result payload.
 */
namespace DORDAVIO.Services
{
    public class Response2<T>
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public T Result { get; set; }
    }
}
