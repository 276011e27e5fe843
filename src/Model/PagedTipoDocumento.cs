/*
 * Wraps one page of TipoDocumento items with the page number, page size, total item count and
 * total pages.
 */
using System.Collections.Generic;

namespace DORDAVIO.Model
{
	public class PagedTipoDocumento
	{
		public List<TipoDocumento> items { get; set; }
		public int pageNumber { get; set; }
		public int pageSize { get; set; }
		public int totalItemCount { get; set; }
		public int totalPages { get; set; }
	}
}
