/*
 * Text is set on bare Xamarin.Forms controls that carry the app's behaviors and read straight
 * back. Two of the app's value converters are called directly with invariant culture, which covers
 * a null input as well.
 */
using System.Globalization;
using DORDAVIO.Behaviors;
using DORDAVIO.Converters;
using DORDAVIO.CustomRenderers;
using Xamarin.Forms;
using Xunit;

namespace DORDAVIO.Tests
{
    // The forms cut what is typed to each field's length (digits only in numeric fields); the bill list
    // lets only unpaid bills be paid, and menu badges hide a zero count.
    public class ComportamientosTests
    {
        [Fact]
        public void CamposCortanElTextoYDejanSoloDigitos()
        {
            var nombre = new Entry { Behaviors = { new EntryLengthValidatorBehavior { MaxLength = 5 } } };
            // "Ana María" has 9 characters and is cut to its first 5, "Ana M". The space counts
            // toward the limit.
            nombre.Text = "Ana María";
            Assert.Equal("Ana M", nombre.Text);

            var celular = new ClearEntry { Behaviors = { new ClearEntryLengthValidatorBehavior { MaxLength = 10, IsNumeric = true } } };
            // With IsNumeric set, the dashes and spaces are removed first, leaving 12 digits, and
            // the first 10 are kept: "3001234567".
            celular.Text = "300-123 45 67 89";
            Assert.Equal("3001234567", celular.Text);

            var descripcion = new Editor { Behaviors = { new EditorLengthValidatorBehavior { MaxLength = 4 } } };
            descripcion.Text = "corto";
            Assert.Equal("cort", descripcion.Text);
            // Text within MaxLength is left as typed.
            descripcion.Text = "ok";
            Assert.Equal("ok", descripcion.Text);
        }

        [Fact]
        public void SoloSePagaLoPorPagarYLaInsigniaCeroSeOculta()
        {
            var pagable = new EstadoToBooleanConverter();
            // Only "POR_PAGAR" gives true. Any other state, and null, gives false without
            // throwing.
            Assert.Equal(true, pagable.Convert("POR_PAGAR", typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, pagable.Convert("PAGADO", typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, pagable.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));

            var visible = new ZeroToBooleanConverter();
            // The count arrives as a string: "3" shows the badge, while "0" and null hide it.
            Assert.Equal(true, visible.Convert("3", typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, visible.Convert("0", typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, visible.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));
        }
    }
}
