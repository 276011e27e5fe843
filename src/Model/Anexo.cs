/*
 * Describes one attached file by its location, extension, name, content type and an int length.
 */
namespace DORDAVIO.Model
{
    public class Anexo
    {
        public string Location { get; set; }
        public string Extension { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public int ContentLength { get; set; }
    }
}
