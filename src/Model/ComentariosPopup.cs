/*
 * Holds a single comments text and has no behaviour.
 */
using Rg.Plugins.Popup.Pages;

namespace DORDAVIO.Model
{
    public class ComentariosPopup
    {
        public string Comentarios { get; set; }
    }
}
