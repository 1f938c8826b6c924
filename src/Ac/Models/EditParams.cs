/*
 * Carries the operation type and 64-bit Id that Ac_Bas_Common_Voucher_Dto inherits.
 */
using System;

namespace Models
{
    [Serializable]
    public class  EditParams
    {
        public int operationtype { get; set; }
        public Int64 Id { get; set; }
    }
}
