/*
 * Holds value and description pairs, plus a paged wrapper that carries a list of them with page
 * number, page size and total counts.
 */
using System.Collections.Generic;

namespace DORDAVIO.Model
{
    public class EstadoDocumento
    {
        public int Value { get; set; }
        public string Description { get; set; }
    }

    public class EstadoDocumentoResponse
    {
        public List<EstadoDocumento> items { get; set; }
        public int pageNumber { get; set; }
        public int pageSize { get; set; }
        public int totalItemCount { get; set; }
        public int totalPages { get; set; }
    }
}
