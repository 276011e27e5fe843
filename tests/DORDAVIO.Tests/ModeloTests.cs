using System;
using DORDAVIO.Model;
using Newtonsoft.Json;
using Xunit;

namespace DORDAVIO.Tests
{
    // The bill list shows each bill's value and due date through these formatted properties.
    public class ModeloTests
    {
        [Fact]
        public void DocumentoFormateaValorYVencimiento()
        {
            var documento = new Documento { Valor = 15000, Vence = new DateTime(2026, 3, 5) };
            Assert.Equal("$ 15.000,00", documento.ValorString);
            Assert.Equal("03-05-2026", documento.VenceString);
            Assert.Equal("", new Documento().VenceString);

            // A row that carries the texts too maps onto the model; they still come from Valor and Vence.
            documento = JsonConvert.DeserializeObject<Documento>("{\"Valor\": 15000, \"ValorString\": \"15000\", \"Vence\": \"2026-03-05T00:00:00\", \"VenceString\": \"2026-03-05\"}");
            Assert.Equal("$ 15.000,00", documento.ValorString);
            Assert.Equal("03-05-2026", documento.VenceString);
        }
    }
}
