namespace DORDAVIO.Clases
{
    /// <summary>
    /// Icons of the bill list as base64 images. No artwork ships with the code, so each is the same
    /// blank 1x1 PNG.
    /// </summary>
    public static class Base64StringImages
    {
        const string Blanco = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

        public const string BotonPSE = Blanco;
        public const string BotonPdf = Blanco;
        public const string CuentaAgrupada = Blanco;
        public const string CuponDePago = Blanco;
        public const string DocumentoNoPagable = Blanco;
        public const string DocumentoPagado = Blanco;
        public const string DocumentoPorPagar = Blanco;
        public const string FacturaCorriente = Blanco;
        public const string PagoBloqueado = Blanco;
        public const string PagoEnProceso = Blanco;
        public const string ReciboDeCaja = Blanco;
    }
}
