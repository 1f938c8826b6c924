/*
 * An empty class with no base type, members or attributes, so it performs no validation on its
 * own.
 */
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Etype;

namespace TelriDor.Web.CoreModules.Application.Stocks.LendBackBill.Dtos.Validation
{
    public class LendBackBillHeaderValidator
    {
    }
}
