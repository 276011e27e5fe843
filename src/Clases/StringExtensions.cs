namespace DORDAVIO.Clases
{
    public static class StringExtensions
    {
        /// <summary>
        /// "CÉDULA DE CIUDADANÍA" gives "Cédula de ciudadanía": first letter upper case, the rest lower case.
        /// </summary>
        public static string FirstCharToUpper(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }
    }
}
