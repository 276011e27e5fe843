using System.IO;

namespace DORDAVIO.Interfaces
{
    /// <summary>
    /// Draws a barcode of the code as an image of the given size.
    /// </summary>
    public interface IBarcodeService
    {
        Stream ConvertImageStream(string code, int width, int height);
    }
}
