/*
 * Checks the header of a loss bill in a fixed order: branch, outgoing warehouse, handler and
 * department. It then checks whether the branch allows the multi-account split, and finally checks
 * each split account. It returns the results of the first failing check. Null means every check
 * passed or the target is not a LoseBillInput. Detail rows are left to LoseBillDetailValidator.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos.Validation
{
    public class LoseBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        public LoseBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            LoseBillInput input = target as LoseBillInput;
            if (input == null) return null;
            var rsSType = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (rsSType.HasError()) return rsSType;
            // The warehouse is checked together with the branch SID, passing -1 and
            // default(BillType), the enum's zero value, as the remaining arguments.
            var rsStock = StockValidator.Validate(input.KOutID , input.SID , -1 ,input.KOutFullName , "Koutid" , "出库仓库" , default(BillType));
            if (rsStock.HasError()) return rsStock;
            var rsEType = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (rsEType.HasError()) return rsEType;
            var rsDType = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (rsDType.HasError()) return rsDType;
            //是否禁用多账户
            var rsMultiSType = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, input.SID ?? 0, input.MultAType, input.SFullName, "aid");
            // The branch-account check receives SID as 0 when null and the split list as it is,
            // even when that list is null or empty.
            if (rsMultiSType.HasError()) return rsMultiSType;
            // A null or empty split list skips the per-account checks. Otherwise each account's
            // AID is validated, with its AFullName used in the message, and checking stops at the
            // first failure.
            if (input.MultAType != null && input.MultAType.Count > 0)
            {
                foreach (var item in input.MultAType)
                {
                    var result = AtypeValidator.Validate(item.AID, item.AFullName, "aid", 0);
                    if (result.HasError()) return result;
                }
            }
            return null;

        }

      
    }
}
