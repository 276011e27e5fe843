/*
 * Carries only the time at which a record was last modified.
 */
using System;

namespace DORDAVIO.Model
{
    public class AuditInfo
    {
        public DateTime ModifiedDate { get; set; }
    }
}
