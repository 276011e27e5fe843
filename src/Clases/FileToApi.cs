namespace DORDAVIO.Clases
{
    /// <summary>
    /// A file picked or recorded by the user, as it is uploaded with a form.
    /// </summary>
    public class FileToApi
    {
        public byte[] DataArray { get; set; }
        public string FileName { get; set; }
    }
}
