/*
 * Declares the stock import bill output type, which has no base type, attributes or properties of
 * its own.
 */
using TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Serial;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockImportBill.Dtos

{
    public class StockImportBillOutput
    {

    }
}
