/*
 * Empty validator class for allot bill header data.
 */
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill.Dtos.Validation
{
    public class StockAllotBillHeaderValidator
    {
    }
}
