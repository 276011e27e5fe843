// Stand-in for the utility's forms and content: PQR filing, appeal and look-up with their
// catalogues, damage, cleaning and fraud reports, map points, offices and maintenance by
// distance, news, saving tips, technicians; and for the SMS gateway with each phone's inbox.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Server
{
    internal static class Formularios
    {
        const string FR = "/Api/Gateway.Commons/FormularioReportePQR";
        const string RP = "/DesktopModules/API/GatewayMitevik.Formularios/RadicacionPQR";
        const string RD = "/Api/Gateway.Commons/FormularioReporteDanos";

        public static void Mapear(WebApplication app, Estado e)
        {
            void Get(string ruta, Func<Peticion, object> f) => Peticion.Get(app, e, ruta, f);
            void Post(string ruta, Func<Peticion, object> f) => Peticion.Post(app, e, ruta, f);
            bool Vacio(JsonNode n, params string[] claves) => claves.Any(c => string.IsNullOrWhiteSpace(n.S(c)));

            // PQR: the filing number is the server's; an appeal names an existing filing.
            Get(FR + "/GetTiposIdentificacion", p => e.tiposIdentificacion.Select(t => new
            {
                id_TipoIdentificacion = (int)t["Value"],
                cd_TipoIdentificacion = t.S("cd"),
                ds_TipoIdentificacion = t.S("Description"),
                nm_TipoIdentificacion = t.S("Description")
            }));
            Post(RP + "/Post", p =>
            {
                var pqr = p.Cuerpo.AsObject();
                if (Vacio(pqr, "cd_Nombres", "id_TipoIdentificacion", "cd_Identificacion", "ds_MotivoPQR")) return Peticion.Error(400, "Faltan datos obligatorios de la PQR.");
                if (pqr.S("ind_PQR") == "false" && !e.pqrs.Any(x => x.S("id_PQR") == pqr.S("cd_RadicadoPadre")?.Trim()))
                {
                    return Peticion.Error(400, "El radicado padre no existe.");
                }
                var numero = e.Nuevo();
                pqr["id_PQR"] = numero;
                pqr["Guid_Base"] = Guid.NewGuid().ToString();
                pqr["id_EstadoPQR"] = 1;
                pqr["nm_EstadoPQR"] = "RADICADA";
                pqr["cd_TipoIdentificacion"] = e.tiposIdentificacion.FirstOrDefault(t => t.S("Value") == pqr.S("id_TipoIdentificacion"))?.S("cd");
                pqr["dt_FechaVal"] = Estado.Ahora.ToString("s");
                pqr["cd_RutaContenedorAzure"] = pqr["Adjunto"].S("Location");
                pqr["ind_TerminosCondiciones"] ??= false;
                pqr["ind_PQR"] ??= false;
                pqr["ind_App"] ??= false;
                e.pqrs.Add(pqr);
                e.Log.LogInformation("PQR radicada {numero} ({identificacion})", numero, pqr.S("cd_Identificacion"));
                return new { codigo = numero.ToString() };
            });
            Get(FR + "/getRadicadoPQR", p => e.pqrs.FirstOrDefault(x => x.S("id_PQR") == p.Q("cdRadicado")?.Trim()
                && x.S("cd_Identificacion") == p.Q("cdNumeroIdentificacion")?.Trim()
                && (p.Q("idTipoIdentificacion") == "-1" || x.S("id_TipoIdentificacion") == p.Q("idTipoIdentificacion"))));
            Get(Rutas.GC + "/Localization/GetPais", p => e.paises);
            Get(Rutas.GC + "/Localization/GetCiudad", p => e.ciudades.Where(c => c.S("id_Pais") == p.Q("id_Pais")));
            Get(RP + "/GetTiposSolicitudesPQR", p => e.tiposSolicitud);
            Get(RP + "/GetConceptosPQR", p => e.conceptos.Where(c => c.S("id_TipoSolicitudPQR") == p.Q("id_TipoSolicitudPQR")));
            Get("/DesktopModules/GatewayOficinaVirtual.Maestro.TipoReclamo/API/TipoReclamo/List", p => new { items = e.tiposReclamo });
            Get(Rutas.DM + "/Mantenimiento/getTipologias", p => e.tipologias.Where(c => c.S("tipo") == (p.Q("tipo") ?? "1")));
            Get(Rutas.DM + "/Mantenimiento/getCausales", p => e.causales.Where(c => c.S("tipologia") == p.Q("tipologia")));
            Post("/Belrenia/Upload.ashx", p =>
            {
                var archivo = p.Form?.Files["Archivo"];
                if (archivo == null) return Peticion.Error(400, "No se recibió el archivo.");
                var nombre = e.Nuevo() + "_" + Path.GetFileName(archivo.FileName);
                using var datos = new MemoryStream();
                archivo.CopyTo(datos);
                e.archivos[nombre] = datos.ToArray();
                return new
                {
                    fileInfo = new
                    {
                        Location = p.Base + "Belrenia/archivos/" + nombre,
                        Extension = Path.GetExtension(nombre).TrimStart('.'),
                        FileName = archivo.FileName,
                        ContentType = archivo.ContentType,
                        ContentLength = datos.Length
                    }
                };
            });
            Get("/Belrenia/archivos/{nombre}", p => e.archivos.TryGetValue(p.R("nombre"), out var datos)
                ? Results.Bytes(datos, "application/octet-stream") : Peticion.Error(404, "Archivo no encontrado."));

            // Damage, cleaning and fraud reports: each gets the server's id; damage reports are
            // found again by e-mail, paged.
            object Reporte(Peticion p, List<JsonObject> lista, string clave, string nombre)
            {
                var r = p.Cuerpo.AsObject();
                if (Vacio(r, "cd_Nombres", "cd_Email")) return Peticion.Error(400, "Faltan datos obligatorios del reporte.");
                var id = e.Nuevo();
                r[clave] = id;
                r["dt_Creado"] = Estado.Ahora.ToString("s");
                r["ind_resuelto"] = false;
                lista.Add(r);
                e.Log.LogInformation("{nombre}: radicado {id} ({email})", nombre, id, r.S("cd_Email"));
                return new { id = id.ToString(), Mensaje = nombre + ": radicado " + id + "." };
            }
            Post(RD + "/PostApp", p => Reporte(p, e.reportesDano, "id_ReporteDano", "Reporte de daño"));
            Post(Rutas.GC + "/Formularios/PostApp", p => Reporte(p, e.reportesAseo, "id_ReporteAseo", "Reporte de aseo"));
            Post("/API/GatewayMitevik.FormularioDenunciaFraudes/DenunciaFraudes/PostApp", p => Reporte(p, e.denuncias, "id_DenunciaFraude", "Denuncia de fraude"));
            Get("/API/GatewayMitevik.ListadoReporteDano/ReporteDanos/Get", p =>
            {
                var lista = e.reportesDano.Where(r => string.Equals(r.S("cd_Email"), p.Q("cdEmail")?.Trim(), StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(r => r.S("dt_Creado")).ToList();
                int pagina = Estado.Entero(p.Q("pageIndex"), 1), tamano = Estado.Entero(p.Q("pageSize"), 10);
                return new
                {
                    items = lista.Skip((pagina - 1) * tamano).Take(tamano).Select(r =>
                    {
                        var copia = r.DeepClone().AsObject();
                        copia["TotalRowCount"] = lista.Count;
                        return copia;
                    })
                };
            });

            // Maps: payment point types with their icons, points and offices, maintenance.
            Get(Rutas.M + "/PuntoPago/GetPuntoPago", p => e.recursosPuntos.Select(r => new
            {
                id_PuntoPago = (int)r["id_PuntoPago"],
                nm_PuntoPago = r.S("nm_PuntoPago"),
                ind_Activo = (bool)r["ind_Activo"],
                url_Icono = p.Base + "recursos/icono-" + r.S("recurso") + ".png",
                url_PIN = p.Base + "recursos/pin-" + r.S("recurso") + ".png",
                RutaImagenPin = (string)null,
                Seleccionado = true
            }));
            Get("/recursos/{nombre}", p => Results.Bytes(Estado.Png, "image/png"));
            Get(Rutas.M + "/PuntoPago/Get", p => e.Cerca(e.puntos, x => (x.latitud, x.longitud), p, 20000, 100).Select(x => new
            {
                Coordenada = (object)null,
                x.latitud,
                x.longitud,
                x.ciudad,
                x.depto,
                x.direccion,
                x.centro,
                x.horario,
                x.cd_PuntoPago,
                Visible = true
            }));
            Get(Rutas.M + "/AcuaMantenimiento/GetMantenimientosMitevik", p => e.Cerca(e.mantenimientos, x => (x.latitud, x.longitud), p,
                Estado.Entero(p.Q("radioGet"), 5000), Estado.Entero(p.Q("numRowGet"), 100)).Select(x => new
                {
                    Latitud = x.latitud.ToString(CultureInfo.InvariantCulture),
                    Longitud = x.longitud.ToString(CultureInfo.InvariantCulture),
                    nm_sectores = x.sectores,
                    Inicio = x.inicio,
                    Fin = x.fin,
                    dt_fechaprogramacion = Estado.Ahora.Date.AddDays(x.dias).ToString("s")
                }));

            // News of one type, or changed since a date (removed ones flagged), tips, technicians.
            Get(Rutas.GC + "/Mobile/GetNoticias", p =>
            {
                var tipo = p.Q("Tipo");
                var desde = Estado.Fecha(p.Q("FechaAsync"));
                return new
                {
                    items = e.noticias.Where(n => (tipo == null || n.cd_TipoNoticia == tipo) && (desde == null || n.dt_Modificado > desde)).Select(n => new
                    {
                        n.id_Noticias,
                        n.ds_Titulo,
                        n.ds_Cuerpo,
                        cd_Telefono = p.Q("cd_Telefono"),
                        leida = false,
                        n.cd_TipoNoticia,
                        n.ind_Activo,
                        n.ind_Eliminado
                    })
                };
            });
            Get(Rutas.M + "/AcuaMantenimiento/GetConsejos", p => e.consejos.Select(c => new
            {
                codigo = c.S("codigo"),
                descripcion = c.S("descripcion"),
                imagen = Estado.PngBase64,
                observacion = c.S("observacion"),
                estado = (bool)c["estado"]
            }));
            Get(Rutas.M + "/AcuaMantenimiento/GetContratista", p => e.tecnicos.Where(t => t.S("Cedula") == p.Q("num_Identificacion")?.Trim()).Select(t => new
            {
                Nombre = t.S("Nombre"),
                Apellidos = t.S("Apellidos"),
                EmpreContrat = t.S("EmpreContrat"),
                Cedula = t.S("Cedula"),
                Foto = Estado.PngBase64,
                Cargo = t.S("Cargo")
            }));

            // The SMS gateway: keeps each message; the app reads the reply only up to "sms".
            Post("/sms/envio", p =>
            {
                string numero = p.Form?["numero"].ToString(), texto = p.Form?["sms"].ToString();
                if (string.IsNullOrEmpty(numero) || string.IsNullOrEmpty(texto)) return Peticion.Error(400, "Número o mensaje vacío.");
                var id = e.Nuevo();
                e.sms.Add(new Sms { numero = numero, sms = texto, fecha = Estado.Ahora });
                e.Log.LogInformation("SMS a {numero}: {texto}", numero, texto);
                return new
                {
                    status = "1x000",
                    error_description = (string)null,
                    loteId = "L" + id,
                    smsId = "S" + id,
                    ip = p.Ctx.Connection.RemoteIpAddress?.ToString(),
                    sms = new { numero, texto }
                };
            });
            // A phone's inbox: the messages sent to numbers ending in the given digits (all without).
            Get("/sms/bandeja/{numero?}", p => e.sms.Where(s => s.numero.EndsWith(p.R("numero") ?? "")).Select(s => new { s.numero, s.sms, s.fecha }));
        }
    }
}
