// Stand-in for the utility's back end: users (registration, id, information, push token),
// favourite policies (NIC), bills (list, group, ungroup, PDFs). Paths as ApiService builds them.
namespace Server
{
    internal static class Rutas
    {
        public const string M = "/API/Gateway.Maestro.MantProgramado";
        public const string DM = "/DesktopModules/Gateway.Maestro.MantProgramado/API";
        public const string GC = "/API/Gateway.Commons";
        const string C = "/DesktopModules/Gateway.Commons/API";
        const string AME = "/API/Gateway.AppMobileExterno";
        const string POL = "/API/Gateway.Seguridad.AdministracionPolizas/DatosEnergy";

        public static void Mapear(WebApplication app, Estado e)
        {
            void Get(string ruta, Func<Peticion, object> f) => Peticion.Get(app, e, ruta, f);
            void Post(string ruta, Func<Peticion, object> f) => Peticion.Post(app, e, ruta, f);
            object NoEncontrado(string que) => Peticion.Error(404, que + " no encontrado.");

            Get(GC + "/IdentificationType/Get", p => new
            {
                items = e.tiposIdentificacion.Select(t => new { Value = (int)t["Value"], Description = t.S("Description") }),
                pageNumber = 1,
                pageSize = e.tiposIdentificacion.Count,
                totalItemCount = e.tiposIdentificacion.Count,
                totalPages = 1
            });

            // Users. The app compares the registration reply's raw text (a JSON string) with its own.
            Post(AME + "/Registro/Save", p =>
            {
                var r = p.Cuerpo;
                string email = r.S("Email")?.Trim(), nombre = r.S("ContactName")?.Trim();
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(nombre)) return Peticion.Texto("\"Faltan datos del registro.\"", 400);
                if (e.Cuenta(r.S("numPoliza")) == null)
                {
                    return Peticion.Texto("\"La póliza ingresada no se encuentra registrada en el sistema. Por favor intente de nuevo con una póliza correcta.\"");
                }
                if (e.UsuarioPorEmail(email) != null) return Peticion.Texto("\"El usuario ya existe en nuestro sistema.\"");
                var u = new Usuario
                {
                    id = e.usuarios.Select(x => x.id).DefaultIfEmpty(100).Max() + 1,
                    email = email,
                    nombre = nombre,
                    celular = r.S("CellphoneNumber"),
                    documento = r.S("IdentificationNumber"),
                    tipoDocumento = int.TryParse(r.S("IdentificationType"), out var tipo) ? tipo : 0
                };
                e.usuarios.Add(u);
                e.Log.LogInformation("Usuario {id} registrado: {email}", u.id, u.email);
                return Peticion.Texto("\"OK\"");
            });
            Get(AME + "/ConsultaUsuario/Consultar", p => e.UsuarioPorEmail(p.Q("usuario")) is Usuario u ? "token-" + u.id : "");
            Post(AME + "/Registro/codigoVerificacionEmailApp", p =>
            {
                if (e.UsuarioPorEmail(p.Q("email")) == null) return NoEncontrado("Usuario");
                e.Log.LogInformation("Código {codigo} enviado al correo {email}", p.Q("codigoVerificacion"), p.Q("email"));
                return "OK";
            });
            Post(M + "/InformacionUsuario/UsuarioDnn", p => Peticion.Texto((e.UsuarioPorEmail(p.Cuerpo?.ToString())?.id ?? 0).ToString()));
            Post(M + "/InformacionUsuario/TuInformacion/TuInformacion", p =>
            {
                var u = e.UsuarioPorEmail(p.Q("email") ?? p.Cuerpo?.ToString());
                if (u == null) return NoEncontrado("Usuario");
                var espacio = u.nombre.IndexOf(' ');
                return new { Telefono = u.celular, Email = u.email, Apellido = espacio < 0 ? "" : u.nombre.Substring(espacio + 1), TipoIdentificacion = u.tipoDocumento.ToString() };
            });
            // The push token: the user by userId/idUsuarioDnn/email, the token as appToken/token
            // (query or JSON body), under whatever prefix ApiService gives Notification/UpdateToken.
            Post("/Notification/UpdateToken", p =>
            {
                var b = p.Cuerpo;
                var u = e.Usuario(p.Q("userId") ?? p.Q("idUsuarioDnn") ?? b.S("userId") ?? b.S("idUsuarioDnn"), p.Q("email") ?? b.S("email"));
                if (u == null) return NoEncontrado("Usuario");
                u.token = p.Q("appToken") ?? p.Q("token") ?? b.S("appToken") ?? b.S("token") ?? "";
                return true;
            });

            // Favourite policies.
            object Favoritos(Usuario u) => u == null ? NoEncontrado("Usuario") : u.favoritos.Select(f => new
            {
                Alias = f.alias,
                Nic = f.nic,
                Circuito = (string)null,
                CiudadBarrio = e.Cuenta(f.nic)?.ciudadBarrio,
                Direccion = e.Cuenta(f.nic)?.direccion,
                Seleccionado = false,
                amt_ValorDeuda = e.facturas.Where(x => x.NIC == f.nic && x.miembros == null && x.Estado == "POR_PAGAR").Sum(x => x.Valor)
            });
            Post(M + "/NicFavorito/GetNicList", p => Favoritos(e.Usuario(p.Q("idUsuarioDnn"), p.Q("email"))));
            Post(M + "/NicFavorito/GetSuscripciones", p => Favoritos(e.Usuario(p.Q("idUsuarioDnn"), null)));
            Post(POL + "/Get", p => new
            {
                Table1 = p.Cuerpo.AsArray().Where(x => e.Cuenta(x.S("poliza")) != null).Select(x => new
                {
                    poliza = x.S("poliza"),
                    circuito = e.Cuenta(x.S("poliza"))?.circuito,
                    alias = e.UsuarioPorEmail(x.S("email"))?.favoritos.Find(f => f.nic == x.S("poliza"))?.alias
                })
            });
            Post(M + "/NicFavorito/AgregarNicFavorito", p =>
            {
                var b = p.Cuerpo;
                var u = e.Usuario(p.Q("idUsuarioDnn") ?? b.S("IdUsuarioDnn"), p.Q("email") ?? b.S("CorreoElectronico"));
                var nic = (p.Q("nic") ?? b.S("Nic"))?.Trim();
                var error = u == null ? "El usuario no se encuentra registrado."
                    : e.Cuenta(nic) == null ? "El NIC ingresado no se encuentra registrado en el sistema."
                    : u.favoritos.Any(f => f.nic == nic) ? "El NIC ingresado ya se encuentra asociado al usuario." : null;
                if (error == null) u.favoritos.Add(new Favorito { nic = nic });
                return new { Error = error != null, ErrorMsg = error };
            });
            Post(POL + "/UpdateAlias", p =>
            {
                var b = p.Cuerpo;
                var f = e.UsuarioPorEmail(b.S("email"))?.favoritos.Find(x => x.nic == b.S("poliza"));
                if (f != null) f.alias = b.S("alias");
                return new
                {
                    Enviado = f != null,
                    Documento = b.S("poliza"),
                    Fecha = Estado.Ahora.ToString("s"),
                    Descripcion = f != null ? "Alias actualizado." : "La póliza no está asociada al usuario."
                };
            });
            Post(M + "/NicFavorito/BorrarNicFavoritos", p =>
            {
                var u = e.Usuario(p.Q("idUsuarioDnn"), p.Q("email"));
                if (u == null) return NoEncontrado("Usuario");
                var nics = p.Cuerpo.AsArray().Select(x => x.S("Nic")).ToList();
                u.favoritos.RemoveAll(f => nics.Contains(f.nic));
                return new { Error = false, ErrorMsg = (string)null };
            });
            Get(DM + "/NicFavorito/ValidarNic", p => e.Cuenta(p.Q("nic")) == null ? NoEncontrado("NIC")
                : new { Poliza = "ok|" + (e.UsuarioPorEmail(p.Q("email")) != null ? "ok" : "no") });
            Get(DM + "/NicFavorito/GetNicDireccion", p => e.Cuenta(p.Q("nic")) is Cuenta c ? new { Poliza = c.direccion } : NoEncontrado("NIC"));
            Get(DM + "/Mantenimiento/GetDireccion", p => e.Cerca(e.cuentas, c => (c.latitud, c.longitud), p, 2000, 50)
                .Select(c => new { nic = c.nic, direccion = c.direccion }));

            // Bills: of the user's policies (or the listed ones), by state, one page at a time.
            Get(C + "/EstadoPago/Get", p => new
            {
                items = e.estadosPago.Select(x => new { Value = (int)x["Value"], Description = x.S("Description") }),
                pageNumber = 1,
                pageSize = 99999,
                totalItemCount = e.estadosPago.Count,
                totalPages = 1
            });
            Get(M + "/DocumentoCuenta/GetFacturasApp", p =>
            {
                var u = e.Usuario(p.Q("id_UsuarioDNN"), null);
                if (u == null) return NoEncontrado("Usuario");
                var poliza = p.Q("Poliza") ?? "Todas";
                var nics = poliza == "Todas" ? u.favoritos.Select(f => f.nic).ToList() : poliza.Split(',').Select(x => x.Trim()).ToList();
                var valor = p.Q("estadoPago");
                var estado = string.IsNullOrEmpty(valor) ? null : e.estadosPago.FirstOrDefault(x => x.S("Value") == valor)?.S("Estado") ?? "-";
                var lista = e.facturas
                    .Where(f => nics.Contains(f.NIC) && (f.miembros == null || f.usuario == u.id) && (estado == null || f.Estado == estado))
                    .OrderByDescending(f => f.Vence).ThenByDescending(f => f.NumeroFactura).ToList();
                int pagina = Estado.Entero(p.Q("pageIndex"), 1), tamano = Estado.Entero(p.Q("pageSize"), 10);
                return lista.Skip((pagina - 1) * tamano).Take(tamano).Select(f => new
                {
                    f.TipoDocumento,
                    f.Estado,
                    f.NumeroFactura,
                    f.Periodo,
                    f.Valor,
                    f.NIC,
                    f.Vence,
                    f.Consumo,
                    num_TotalFilas = lista.Count,
                    Seleccionado = false,
                    f.cd_NumeroReciboCaja,
                    f.cd_CodigoBarras,
                    Alias = u.favoritos.Find(x => x.nic == f.NIC)?.alias
                });
            });
            // Grouping makes a grouped account "CA" of two or more payable bills, which stop being
            // payable on their own until it is paid or ungrouped. The reply is its number, as text.
            Post(M + "/DocumentoCuenta/AgruparCuenta", p =>
            {
                var b = p.Cuerpo;
                var u = e.Usuario(b.S("id_UsuarioDNN"), null);
                var bills = (b.S("documentos") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(e.Factura).ToList();
                if (u == null || bills.Count < 2 || bills.Any(f => f == null || f.Estado != "POR_PAGAR" || f.miembros != null))
                {
                    return Peticion.Texto("Seleccione mínimo dos facturas por pagar.", 400);
                }
                var ca = new Factura
                {
                    TipoDocumento = "CA",
                    Estado = "POR_PAGAR",
                    NumeroFactura = e.Nuevo().ToString(),
                    Periodo = bills.Max(f => f.Periodo),
                    NIC = bills[0].NIC,
                    Consumo = "",
                    Valor = bills.Sum(f => f.Valor),
                    Vence = bills.Max(f => f.Vence),
                    usuario = u.id,
                    miembros = bills.Select(f => f.NumeroFactura).ToList()
                };
                ca.cd_CodigoBarras = "415770999800001680200" + ca.NumeroFactura + "3900" + (long)ca.Valor;
                foreach (var f in bills)
                {
                    f.estadoPrevio = f.Estado;
                    f.Estado = "NO_PAGABLE";
                }
                e.facturas.Add(ca);
                return Peticion.Texto(ca.NumeroFactura);
            });
            Post(M + "/DocumentoCuenta/EliminarCuentaAgrupada", p =>
            {
                var ca = e.Factura(p.Q("id_Documento"));
                if (ca?.miembros == null || ca.Estado != "POR_PAGAR") return Peticion.Texto("La cuenta agrupada no existe o ya no se puede eliminar.", 400);
                foreach (var f in ca.miembros.Select(e.Factura)) f.Estado = f.estadoPrevio;
                e.facturas.Remove(ca);
                return "OK";
            });

            // The PDFs of a bill, a grouped account, a payment slip and a cash receipt.
            object Pdf(Factura f, string titulo) => f == null ? NoEncontrado("Documento") : Results.File(Estado.Pdf(new[]
            {
                titulo + " N° " + f.NumeroFactura,
                "Póliza (NIC): " + f.NIC,
                "Tipo de documento: " + f.TipoDocumento,
                "Periodo: " + f.Periodo,
                "Vence: " + f.Vence?.ToString("yyyy-MM-dd"),
                "Valor: " + Estado.Pesos(f.Valor),
                "Estado: " + f.Estado,
                f.miembros == null ? "" : "Facturas agrupadas: " + string.Join(", ", f.miembros),
                f.cd_CodigoBarras == null ? "" : "Código de barras: " + f.cd_CodigoBarras,
                f.cd_NumeroReciboCaja == null ? "" : "Recibo de caja: " + f.cd_NumeroReciboCaja
            }.Where(l => l != "")), "application/pdf", f.NumeroFactura + ".pdf");
            Get(C + "/Pdf/Get", p => Pdf(e.Factura(p.Q("id")), "Factura"));
            Get(C + "/Pdf/GetCuentaAgrupada", p => Pdf(e.Factura(p.Q("id")), "Cuenta agrupada"));
            Get(C + "/Pdf/GetVolantePagoCBView", p => Pdf(e.Factura(p.Q("id")), "Volante de pago"));
            Get(C + "/Pdf/GetReciboCaja", p => Pdf(e.facturas.Find(f => f.cd_NumeroReciboCaja != null && f.cd_NumeroReciboCaja == p.Q("id")), "Recibo de caja de la factura"));
        }
    }
}
