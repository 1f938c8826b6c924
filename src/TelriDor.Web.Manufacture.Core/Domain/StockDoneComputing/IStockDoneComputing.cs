/*
 * Declares one computation over a list of StockDoneProduct inputs under a
 * StockDoneComputingConfig, with a rounding flag and a ResultOutput result.
 */
using TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing
{
    public interface IStockDoneComputing
    {
        ResultOutput Compute(StockDoneComputingConfig configInput, List<StockDoneProduct> inputs, bool rounding);
    }
}
