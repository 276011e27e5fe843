/*
 * Wraps a list of DatosEnergyResponse items under the name Table1.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace DORDAVIO.Model
{
    public class FavoritosAliasResponse
    {
        public List<DatosEnergyResponse> Table1 { get; set; }
    }
}
