/*
 * Serializable request naming one bill by nullable id and type, plus EID.
 */
using System;

namespace TelriDor.Web.Models.Auditing
{
    [Serializable]
    public class RevokeAuditParams
    {
        public long? BillnumberID { get; set; }

        public BillType BillType { get; set; }

        public int EID { get; set; }
    }
}
