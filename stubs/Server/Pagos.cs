// Stand-in for the payment side: the payment registration, the bank gateway (its page and its
// own approval call), the status the app asks for on return, the paid indicator, the in-app PSE
// checkout and the payment history.
using System.Net;

namespace Server
{
    internal static class Pagos
    {
        public static void Mapear(WebApplication app, Estado e)
        {
            void Get(string ruta, Func<Peticion, object> f) => Peticion.Get(app, e, ruta, f);
            void Post(string ruta, Func<Peticion, object> f) => Peticion.Post(app, e, ruta, f);
            object NoEncontrado() => Peticion.Error(404, "Pago no encontrado.");
            string UrlPago(Peticion p, Pago x) => p.Base + "pasarela/pago/" + x.referencia + "/";
            string UrlConfirmacion(Peticion p, Pago x) => p.Base + "Confirmacion-Pago#/" + x.referencia;
            IEnumerable<(string, double)> Conceptos(Pago x) => x.facturas.Select(n => ("Factura " + n, e.Factura(n)?.Valor ?? 0))
                .Concat(x.aporte > 0 ? new[] { ("Aporte voluntario", x.aporte) } : new (string, double)[0]);

            // Registers a payment of the bills (PagoDocumento) and answers the gateway URL of that
            // payment, whose second-to-last segment the app keeps as the reference.
            object Registrar(Peticion p)
            {
                var b = p.Cuerpo;
                var bills = b["NumeroDocumento"].AsArray().Select(n => e.Factura(n.ToString())).ToList();
                if (bills.Count == 0 || bills.Any(f => f == null || f.Estado != "POR_PAGAR"))
                {
                    return Peticion.Error(400, "Las facturas no existen o no están por pagar.");
                }
                var u = b["userInfo"];
                var x = new Pago
                {
                    id = e.Nuevo(),
                    correo = u.S("correo"),
                    usuario = u.S("correo") ?? u.S("num_identificacion"),
                    nombre = (u.S("Nombre") + " " + u.S("Apellido")).Trim(),
                    documento = u.S("num_identificacion"),
                    tipoDocumento = u.S("tipo_identificacion"),
                    facturas = bills.Select(f => f.NumeroFactura).ToList(),
                    aporte = p.Ctx.Request.Path.Value.EndsWith("Aporte") && b.S("aporteVoluntario") == "true" ? Estado.Num(b.S("valorAporte") ?? "0") : 0,
                    creado = Estado.Ahora
                };
                x.referencia = x.id.ToString();
                x.ticket = "T" + x.referencia;
                x.valor = bills.Sum(f => f.Valor) + x.aporte;
                x.modificado = x.creado;
                x.concepto = (bills.Count == 1 ? "Pago factura " : "Pago facturas ") + string.Join(" ", x.facturas);
                e.pagos.Add(x);
                e.Log.LogInformation("Pago {referencia} registrado ({concepto}): {url}", x.referencia, x.concepto, UrlPago(p, x));
                return new { url = UrlPago(p, x) };
            }
            Post("/api/Payments/IniciarTransaccion", Registrar);
            Post("/Pago/DocSinLogeado", Registrar);
            Post("/Pago/DocSinLogeadoAporte", Registrar);

            // The bank gateway's page: what is paid, a button to its approval call and the link
            // back to the app's confirmation address, which BancoPage's WebView waits for.
            Get("/pasarela/pago/{referencia}", p => e.Pago(p.R("referencia")) is Pago x ? Results.Content(
                "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Pasarela de pagos de prueba</title></head><body>" +
                "<h1>Pago " + x.referencia + "</h1><p>" + WebUtility.HtmlEncode(x.concepto) + "</p><p>Valor: " + Estado.Pesos(x.valor) + "</p>" +
                "<p>Estado: " + e.NombreEstado(x.estado) + "</p><form method=\"post\" action=\"" + p.Base + "pasarela/aprobar/" + x.referencia + "\">" +
                "<button type=\"submit\">Aprobar</button></form><p><a id=\"volver\" href=\"" + UrlConfirmacion(p, x) + "\">Volver al comercio</a></p>" +
                "</body></html>", "text/html; charset=utf-8") : NoEncontrado());
            Get("/Confirmacion-Pago", p => Results.Content(
                "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Confirmación de pago</title></head><body><p>Regresando a la aplicación…</p></body></html>",
                "text/html; charset=utf-8"));

            // The gateway stand-in's own approval call (a test's, or a person's): until it comes,
            // the payment is not approved. Approving pays the bills (a grouped account's too).
            object Info(Peticion p, Pago x) => new
            {
                x.referencia,
                x.estado,
                nm_estado = e.NombreEstado(x.estado),
                x.facturas,
                x.valor,
                x.banco,
                x.ticket,
                x.concepto,
                x.indicadorApp,
                urlPago = UrlPago(p, x),
                urlConfirmacion = UrlConfirmacion(p, x)
            };
            Post("/pasarela/aprobar/{referencia}", p =>
            {
                var x = e.Pago(p.R("referencia"));
                if (x == null) return NoEncontrado();
                if (x.estado == 30) return Info(p, x);
                if (x.estado > 30) return Peticion.Error(409, "El pago ya fue finalizado: " + e.NombreEstado(x.estado) + ".");
                x.banco ??= p.Q("banco") ?? e.bancos[0].S("cd_Banco");
                x.estado = 30;
                x.modificado = Estado.Ahora;
                var recibo = "RC" + e.Nuevo();
                foreach (var f in x.facturas.Select(e.Factura).SelectMany(f => new[] { f }.Concat(f.miembros?.Select(e.Factura) ?? new Factura[0])))
                {
                    f.Estado = "PAGADO";
                    f.cd_NumeroReciboCaja = recibo;
                }
                e.Log.LogInformation("Pago {referencia} aprobado", x.referencia);
                return Info(p, x);
            });
            Get("/pasarela/pagos", p => e.pagos.Select(x => Info(p, x)));
            Get("/pasarela/pagos/{referencia}", p => e.Pago(p.R("referencia")) is Pago x ? Info(p, x) : NoEncontrado());

            // What the app asks on return from the gateway, and the paid indicator it then sends.
            Post("/API/Gateway.Pago.ConfirmacionPago/ConfirmacionPago/ObtenerInformacionPago", p => e.Pago(p.Cuerpo.S("ReferenciaPago")) is Pago x
                ? new { PaymentStatus = e.NombreEstado(x.estado), Transaccion = new { cd_Ticket = x.ticket, ds_ConceptoGeneral = x.concepto } }
                : NoEncontrado());
            Post(Rutas.M + "/InformacionUsuario/TransaccionAppMarcar", p =>
            {
                var x = e.pagos.Find(y => y.ticket == p.Q("cd_Ticket"));
                if (x == null || x.estado != 30) return Peticion.Error(400, "La transacción no existe o no está aprobada.");
                x.indicadorApp = true;
                return "OK";
            });

            // The in-app PSE checkout: initial data, the payment's information, start and summary.
            Get("/api/Payments/BankList", p => e.bancos);
            Get("/api/PSE/ObtenerDatosIniciales", p => new { TipoPersona = e.tiposPersona, ListadoBancos = e.bancos });
            Get("/api/CheckOut/StartCheckOut", p => e.Pago(p.Q("ReferenciaPago")) is Pago x ? new
            {
                InformacionPago = new
                {
                    NombreCompleto = x.nombre,
                    TipoIdentificacion = x.tipoDocumento,
                    NumeroIdentificacion = x.documento,
                    Usuario = x.usuario,
                    Correo = x.correo,
                    DireccionIP = p.Ctx.Connection.RemoteIpAddress?.ToString(),
                    EstadoPago = x.estado,
                    Finalizado = x.estado >= 30
                },
                DetallePago = new
                {
                    ValorNeto = x.valor,
                    IVA = 0.0,
                    TotalPagar = x.valor,
                    ValorNetoFormato = Estado.Pesos(x.valor),
                    IVAFormato = Estado.Pesos(0),
                    TotalPagarFormato = Estado.Pesos(x.valor),
                    ConceptoGeneral = x.concepto,
                    ReferenciaPago = x.referencia,
                    DetallesConceptoPago = Conceptos(x).Select(c => new
                    {
                        ValorTotal = c.Item2,
                        IVA = 0.0,
                        ValorTotalFormato = Estado.Pesos(c.Item2),
                        IVAFormato = Estado.Pesos(0),
                        Concepto = c.Item1
                    })
                }
            } : NoEncontrado());
            Post("/api/Payments/PagoPse", p =>
            {
                var b = p.Cuerpo;
                var x = e.Pago(b.S("ReferenciaPago"));
                var banco = e.Banco(b["datosAdicionales"].S("CodigoBancoSeleccionado"));
                if (x == null || banco == null || x.estado >= 30) return Peticion.Error(400, "No se pudo crear la transacción.");
                x.banco = banco.S("cd_Banco");
                x.estado = 20;
                x.modificado = Estado.Ahora;
                return new
                {
                    GatewayName = "PSE",
                    Traceability = "TR" + x.referencia,
                    BankCode = x.banco,
                    BankUrl = UrlPago(p, x),
                    BankName = banco.S("nm_Banco"),
                    Ticket = x.ticket,
                    BankCodeRecive = x.banco,
                    CashReceiptUrl = (string)null
                };
            });
            Post("/api/Payments/ConfirmarPago", p => e.Pago(p.Cuerpo.S("idTransaccion")) is Pago x ? new
            {
                Id = x.id,
                PaymentStatus = x.estado,
                ExternalSystemUserInfo = new { UserId = x.usuario, UserName = x.nombre, ClientIP = "127.0.0.1" },
                GatewayTransaction = new
                {
                    GatewayName = "PSE",
                    Traceability = "TR" + x.referencia,
                    BankCode = x.banco,
                    BankUrl = UrlPago(p, x),
                    BankName = e.Banco(x.banco)?.S("nm_Banco"),
                    Ticket = x.ticket,
                    BankCodeRecive = x.banco,
                    CashReceiptUrl = (string)null
                },
                Client = new { FullName = new { CompleteName = x.nombre }, Identification = new { Number = x.documento } },
                RefCuponPago = x.referencia,
                PaymentConcepts = Conceptos(x).Select(c => new { Description = c.Item1, Value = c.Item2 }),
                ContractId = 1,
                AuditInfo = new { ModifiedDate = x.modificado },
                totalValue = x.valor,
                totalVAT = 0.0
            } : NoEncontrado());

            // Payment history of one user (e-mail or document), bank and date range, paged.
            Get(Rutas.M + "/Pagos/GetEstadosTransacciones", p => new { data = e.estadosTransaccion });
            Post("/api/Payments/HistorialDePago", p =>
            {
                var b = p.Cuerpo;
                string usuario = b.S("cd_Usuario"), banco = b.S("cd_Banco"), estado = b.S("cd_EstadoTransaccion");
                DateTime? desde = Estado.Fecha(b.S("dt_Inicial")), hasta = Estado.Fecha(b.S("dt_Final"));
                var lista = e.pagos.Where(x => string.Equals(x.usuario, usuario, StringComparison.OrdinalIgnoreCase)
                        && (string.IsNullOrEmpty(banco) || x.banco == banco) && (string.IsNullOrEmpty(estado) || x.estado.ToString() == estado)
                        && (desde == null || x.creado.Date >= desde.Value.Date) && (hasta == null || x.creado.Date <= hasta.Value.Date))
                    .OrderByDescending(x => x.creado).ToList();
                int pagina = Estado.Entero(b.S("pageIndex"), 1), tamano = Estado.Entero(b.S("pageSize"), 10);
                return new
                {
                    historial = lista.Skip((pagina - 1) * tamano).Take(tamano).Select(x => new
                    {
                        id_Transaccion = x.id.ToString(),
                        cd_RefPago = x.referencia,
                        nm_NombreBanco = e.Banco(x.banco)?.S("nm_Banco"),
                        cd_Gateway = "PSE",
                        ds_ConceptoGeneral = x.concepto,
                        num_TotalPagar = x.valor,
                        num_TotalPagarFormateado = Estado.Pesos(x.valor),
                        cd_Trazabilidad = "TR" + x.referencia,
                        id_estadoTransaccion = x.estado,
                        cd_estado = x.estado.ToString(),
                        nm_estado = e.NombreEstado(x.estado),
                        dt_Creado = x.creado,
                        num_TotalFilas = lista.Count,
                        cd_Id_UsuarioExterno = x.usuario,
                        nm_Nombre_UsuarioExterno = x.nombre
                    })
                };
            });
        }
    }
}
