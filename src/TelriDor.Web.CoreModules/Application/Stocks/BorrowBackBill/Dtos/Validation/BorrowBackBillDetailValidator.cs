/*
 * An empty class with no base type, members or attributes; on its own it checks nothing.
 */
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos.Validation
{
    public class BorrowBackBillDetailValidator
    {
    }
}
