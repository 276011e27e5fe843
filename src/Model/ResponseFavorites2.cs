/*
 * Describes a favorite nic with alias, two selection flags and a debt amount, and builds a display
 * label from nic and alias. NicAlias and NicAlias2 run the same branches, so for equal input they
 * return the same text.
 */
using System;

namespace DORDAVIO.Model
{
    public class ResponseFavorites2
    {
        /// <summary>
        /// Ej.  1000878296
        /// </summary>
        public string Nic { get; set; }
        /// <summary>
        /// Ej.  true
        /// </summary>
        public bool Seleccionado { get; set; }
        /// <summary>
        /// Ej.  Fav1
        /// </summary>
        public string Alias { get; set; }
        /// <summary>
        /// Ej.  false
        /// </summary>
        public bool swSelec { get; set; }

        

        /// <summary>
        /// Ej.  Nic(Alias)
        /// </summary>
        public string NicAlias 
        {
            get
            {
                string resp = string.Empty;

                // A null or empty nic, or the "Todas" entry, is returned unchanged, so a null Nic
                // yields null.
                if (string.IsNullOrEmpty(this.Nic) || this.Nic == "Todas")
                {
                    resp = this.Nic;
                }                    
                else if (this.Nic == "0")
                {
                    // A nic of "0" shows only the alias, even when the alias is null or empty.
                    resp = this.Alias;
                }                    
                else if (string.IsNullOrEmpty(this.Alias) || this.Alias.ToLower().Trim() == "SIN ALIAS".ToLower().Trim())
                {
                    // Reached when the alias is empty or reads "sin alias" ignoring case and outer
                    // spaces; for example, " Sin Alias " shows just the nic.
                    resp = this.Nic;
                }                    
                else
                {
                    // Otherwise nic and alias are joined, so "1000878296" and "Fav1" give
                    // "1000878296(Fav1)".
                    resp = this.Nic + "(" + this.Alias + ")";
                }                    
                  
                return resp;
            }
        }

        /// <summary>
        /// Ej.  Nic(Alias) v2
        /// </summary>
        public string NicAlias2
        {
            get
            {
                string resp = string.Empty;
                
                // Checks run in the same order as in NicAlias: empty or "Todas", then "0", then a
                // missing alias, then the joined form.
                if (string.IsNullOrEmpty(this.Nic) || this.Nic == "Todas")
                {
                    resp = this.Nic;
                }                    
                else if (this.Nic == "0")
                {
                    resp = this.Alias;
                }                    
                else if (string.IsNullOrEmpty(this.Alias) || this.Alias.ToLower().Trim() == "SIN ALIAS".ToLower().Trim())
                {
                    resp = this.Nic;
                }                    
                else
                {
                    resp = this.Nic + "(" + this.Alias + ")";
                }                    
                  
                return resp;
            }
        }

        public decimal amt_ValorDeuda { get; set; }
    }
}
