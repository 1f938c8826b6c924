/*
 * Names twenty entry fields as distinct powers of two, from NMPrice = 1 to TaxTotal = 524288, with
 * None = 0, so several results can be OR-combined into one value.
 */
using System;

namespace TelriDor.Web.Core.NumericCalculator
{
    /// <summary>
    /// Calculation result type
    /// </summary>
    [Serializable]
    public enum NumericState
    {
        None = 0,

        NMPrice = 1,

        NMDiscountPrice = 2,

        NMTaxPrice = 4,

        NPrice = 8,

        NDiscountPrice = 16,

        NTaxPrice = 32,

        MPrice = 64,

        MDiscountPrice = 128,

        MTaxPrice = 256,

        Price = 512,

        DiscountPrice = 1024,

        TaxPrice = 2048,

        Qty = 4096,

        MQty = 8192,

        NTotal = 16384,

        Total = 32768,

        NDiscountTotal = 65536,

        DiscountTotal = 131072,

        NTaxTotal = 262144,

        TaxTotal = 524288,
    }
}
