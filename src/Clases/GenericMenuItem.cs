namespace DORDAVIO.Clases
{
    /// <summary>
    /// Entry of a sub-menu list: text, icon file and the badge count shown on the icon.
    /// </summary>
    public class GenericMenuItem
    {
        public string texto { get; set; }
        public string imagen { get; set; }
        public string ContadorBadge { get; set; }
        public bool IsRunning { get; set; }
    }
}
