/*
 * Declares no base type, members or attributes, so on its own it performs no validation.
 */
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Etype;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos.Validation
{
    public class BorrowBackBillHeaderValidator
    {
    }
}
