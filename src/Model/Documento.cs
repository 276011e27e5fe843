/*
 * Row model for one document in a list, combining raw values with display text and images.
 * ValorString and VenceString are computed on each read from Valor and Vence under es-CO culture
 * rules, so the shown text always matches the data. Their setters accept a value and drop it,
 * which lets two-way bindings assign to them without effect.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;
using SQLite;

namespace DORDAVIO.Model
{
    public class Documento
    {
        public string TipoDocumento { get; set; }
        public string Estado { get; set; }
        public string NumeroFactura { get; set; }
        public string Periodo { get; set; }
        public double Valor { get; set; }

        /// <summary>
        /// Uses the currency format under the es-CO culture, so the symbol and separators follow
        /// that culture rather than the device's culture.
        /// </summary>
        public string ValorString
        {
            get
            {
                return string.Format(new CultureInfo("es-CO"), "{0:C}", Valor);
            }
            set
            {
                // The text always comes from Valor, so an assigned text is not kept.
            }
        }
        public string NIC { get; set; }
        public DateTime? Vence { get; set; }
        /// <summary>
        /// Gives month, day and four-digit year joined by hyphens. When Vence is null,
        /// string.Format receives a null argument and yields an empty string.
        /// </summary>
        public string VenceString
        {
            get
            {
                return string.Format(new CultureInfo("es-CO"), "{0:MM-dd-yyyy}", Vence);
            }
            set
            {
                // The text always comes from Vence, so an assigned text is not kept.
            }
        }
        public string Consumo { get; set; }
        /// <summary>
        /// An int here, unlike the text field of the same name in Ciudad.
        /// </summary>
        public int num_TotalFilas { get; set; }
        /// <summary>
        /// Image sources are stored per row so a bound list cell can show them directly.
        /// </summary>
        public ImageSource PSE { get; set; }
        public ImageSource VerDetalle { get; set; }
        public ImageSource VerPdf { get; set; }
        public Boolean Seleccionado { get; set; }

        public string cd_NumeroReciboCaja { get; set; }

        public string cd_CodigoBarras { get; set; }

        public string Alias { get; set; }

    }
}
