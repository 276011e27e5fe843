/*
 * SQLite-mapped row holding a code text, a date and an int flag, keyed by an auto-incremented Id.
 */
using SQLite;
using System;
using Xamarin.Essentials;

namespace DORDAVIO.Model
{
    public class CodigoValidacion
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }


        public string Codigovalidacion { get; set; }

        public DateTime Fecha { get; set; }

        public int Validado { get; set; }
        /// <summary>
        /// The hash is the Id itself, so rows not yet inserted, still at Id 0, all hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }
    }
}
