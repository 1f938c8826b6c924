using TelriDor.Web.CoreModules.Core.Accountant.AccountTime;
using TelriDor.Web.CoreModules.Core.Bill;
using TelriDor.Web.CoreModules.Core.Buy;
using TelriDor.Web.CoreModules.Core.Buy.ValueObjects;
using TelriDor.Web.CoreModules.Core.Common.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Security;
using TelriDor.Web.CoreModules.Core.Common.Util;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.ItemCode;
using TelriDor.Web.CoreModules.Core.NextBill.Buy.BuyOrderBill.Service;
using TelriDor.Web.CoreModules.Core.System;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Validation
{
    public partial class BuyOrderBillDomainValidator : IBuyOrderBillDomainValidator, IDomainValidator
    {

    }
}
