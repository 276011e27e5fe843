/*
 * Describes a saved nic with its location fields, alias and selection flag, plus two read-only
 * display strings built from them.
 */
namespace DORDAVIO.Model
{
	public class NicFavorito
    {
		public string celular { get; set; }
		public string nic { get; set; }
		public string departamento { get; set; }
		public string municipio { get; set; }
		public string barrio { get; set; }
		public string direccion { get; set; }
		public string alias { get; set; }
		public string circuito { get; set; }
        public bool Seleccionado { get; set; }

        // Tambien para unico campo visulizable
        public string PickerDisplayName
        {
            // When alias and direccion are both null or empty, the joined text is exactly " - ",
            // so the nic is shown instead; alias "Casa" with no direccion still gives "Casa - ".
            get => $"{alias} - {direccion}" == " - " ? nic : $"{alias} - {direccion}";
        }
        public string LabelDisplayName
        {
            get => $"{municipio} - {barrio}";
        }

    }
}
