/*
 * Derives from ValidatorBase and adds no members, so it behaves exactly as the base class does.
 */
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos.Validation
{
    public class AllotBackBillDetailValidator : ValidatorBase
    {
    }
}
