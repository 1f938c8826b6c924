/*
 * An empty class with no base type, members or attributes, so it checks nothing on its own.
 */
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos.Validation
{
    public class BorrowBillDetailValidator
    {
    }
}
