// Stand-in for the utility's back end: its data, in memory, seeded from datos.json (accounts
// and bills, users and favourites, payments, catalogues, map points, news, reports), and what
// several routes share (look-ups, distances, money text, a one-page PDF, a blank image).
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    public class Cuenta { public string nic, direccion, ciudadBarrio, circuito; public double latitud, longitud; }

    /// <summary>A bill as the app reads it; a grouped account ("CA") also lists its bills.</summary>
    public class Factura
    {
        public string TipoDocumento, Estado, NumeroFactura, Periodo, NIC, Consumo, cd_CodigoBarras, cd_NumeroReciboCaja;
        public double Valor;
        public DateTime? Vence;
        public List<string> miembros;
        public string estadoPrevio;
        public int usuario;
    }

    public class Favorito { public string nic, alias; }

    public class Usuario
    {
        public int id, tipoDocumento;
        public string email, nombre, celular, documento, token;
        public List<Favorito> favoritos = new List<Favorito>();
    }

    /// <summary>A payment: 10 started, 20 sent to the bank, 30 approved (see estadosTransaccion).</summary>
    public class Pago
    {
        public int id, estado = 10, diasAtras;
        public string referencia, usuario, correo, nombre, documento, tipoDocumento, banco, ticket, concepto;
        public List<string> facturas = new List<string>();
        public double valor, aporte;
        public DateTime creado, modificado;
        public bool indicadorApp;
    }

    public class Punto { public double latitud, longitud; public string ciudad, depto, direccion, centro, horario, cd_PuntoPago; }

    public class Mantenimiento { public double latitud, longitud; public string sectores, inicio, fin; public int dias; }

    public class Noticia
    {
        public long id_Noticias;
        public string ds_Titulo, ds_Cuerpo, cd_TipoNoticia;
        public bool ind_Activo, ind_Eliminado;
        public DateTime dt_Modificado;
    }

    public class Sms { public string numero, sms; public DateTime fecha; }

    public class Estado
    {
        public List<Cuenta> cuentas;
        public List<Factura> facturas;
        public List<Usuario> usuarios;
        public List<Pago> pagos;
        public List<Punto> puntos;
        public List<Mantenimiento> mantenimientos;
        public List<Noticia> noticias;
        public JsonArray tiposIdentificacion, estadosPago, bancos, tiposPersona, estadosTransaccion, paises, ciudades,
            tiposSolicitud, conceptos, tiposReclamo, tipologias, causales, recursosPuntos, consejos, tecnicos;
        public List<JsonObject> reportesDano, pqrs = new List<JsonObject>(), reportesAseo = new List<JsonObject>(), denuncias = new List<JsonObject>();
        public List<Sms> sms = new List<Sms>();
        public List<string> pedidos = new List<string>();   // each request's path and query, in order
        public Dictionary<string, byte[]> archivos = new Dictionary<string, byte[]>();
        internal ILogger Log;
        private int secuencia = 1000;

        public static Estado Cargar(ILogger log)
        {
            using var datos = typeof(Estado).Assembly.GetManifestResourceStream("datos.json");
            var estado = JsonSerializer.Deserialize<Estado>(datos, Peticion.Opciones);
            estado.Log = log;
            foreach (var pago in estado.pagos)
            {
                pago.creado = pago.modificado = Estado.Ahora.Date.AddDays(-pago.diasAtras).AddHours(10);
                pago.correo = pago.usuario.Contains('@') ? pago.usuario : null;
            }
            return estado;
        }

        /// <summary>The next number of the server's own sequence (ids, references, filings).</summary>
        public int Nuevo() => ++secuencia;

        public Usuario UsuarioPorEmail(string email) => usuarios.Find(u => string.Equals(u.email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>The user by e-mail when given, else by the numeric id.</summary>
        public Usuario Usuario(string id, string email) =>
            (string.IsNullOrEmpty(email) ? null : UsuarioPorEmail(email)) ?? (int.TryParse(id, out var n) ? usuarios.Find(u => u.id == n) : null);

        public Cuenta Cuenta(string nic) => cuentas.Find(c => c.nic == nic?.Trim());

        public Factura Factura(string numero) => facturas.Find(f => f.NumeroFactura == numero?.Trim());

        public Pago Pago(string referencia) => pagos.Find(p => p.referencia == referencia?.Trim());

        public JsonNode Banco(string codigo) => bancos.FirstOrDefault(b => b.S("cd_Banco") == codigo);

        public string NombreEstado(int estado) => estadosTransaccion.FirstOrDefault(x => x.S("Key") == estado.ToString())?.S("Value") ?? estado.ToString();

        /// <summary>Items within radio metres of the query's latitud/longitud, nearest first.</summary>
        public IEnumerable<T> Cerca<T>(IEnumerable<T> lista, Func<T, (double, double)> posicion, Peticion p, double radio, int maximo)
        {
            double lat = Num(p.Q("latitud")), lon = Num(p.Q("longitud"));
            return lista.Select(x => (x, d: Distancia(lat, lon, posicion(x)))).Where(t => t.d <= radio).OrderBy(t => t.d).Take(maximo).Select(t => t.x);
        }

        public static double Distancia(double lat, double lon, (double lat, double lon) b)
        {
            double r = Math.PI / 180, dLat = (b.lat - lat) * r, dLon = (b.lon - lon) * r;
            var h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat * r) * Math.Cos(b.lat * r) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }

        public static double Num(string texto) =>
            double.TryParse(texto?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : throw new FormatException("Número inválido: " + texto);

        /// <summary>Now, to the second, without a time zone (as the app's own dates travel).</summary>
        public static DateTime Ahora
        {
            get
            {
                var ahora = DateTime.Now.Ticks;
                return new DateTime(ahora - ahora % TimeSpan.TicksPerSecond);
            }
        }

        public static int Entero(string texto, int defecto) => int.TryParse(texto, out var n) && n > 0 ? n : defecto;

        public static DateTime? Fecha(string texto) =>
            DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) ? f : null;

        public static string Pesos(double valor) => "$ " + valor.ToString("#,0", CultureInfo.InvariantCulture).Replace(',', '.');

        public static readonly string PngBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR42mP4//8/AAX+Av4zEpUUAAAAAElFTkSuQmCC";

        public static readonly byte[] Png = Convert.FromBase64String(PngBase64);

        /// <summary>A one-page PDF (Helvetica, WinAnsi) showing the given lines.</summary>
        public static byte[] Pdf(IEnumerable<string> lineas)
        {
            var texto = new StringBuilder("BT /F1 13 Tf 18 TL 50 800 Td");
            foreach (var linea in lineas)
            {
                texto.Append(" (").Append(linea.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
            }
            texto.Append(" ET");
            var objetos = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + texto.Length + " >>\nstream\n" + texto + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var posiciones = new List<int>();
            for (int i = 0; i < objetos.Length; i++)
            {
                posiciones.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objetos[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objetos.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var posicion in posiciones) pdf.Append(posicion.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objetos.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
