using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using TelriDor.Web.Models.Serial;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CoreModules.Application.Stocks.StockImportBill.Dtos.Validation;

using TelriDor.Web.BillPublicService.UserDefine.Dto;
namespace TelriDor.Web.CoreModules.Application.Stocks.StockImportBill.Dtos
{
    /// <summary>
    /// The stock import bill input adds no fields of its own; everything comes from BillInputDto.
    /// </summary>
    public class StockImportBillInput : BillInputDto
    {

    }
}
