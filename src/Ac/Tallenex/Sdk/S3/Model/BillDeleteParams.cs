/*
 * Serializable holder pairing an array of Int64 business ids with one AcBillType.
 */
using System;

namespace Tallenex.Sdk.S3.Model
{
    [Serializable]
    public class BillDeleteParams
    {
        public Int64[] BusinessId { get; set; }

        public AcBillType BillType { get; set; }

    }
}
