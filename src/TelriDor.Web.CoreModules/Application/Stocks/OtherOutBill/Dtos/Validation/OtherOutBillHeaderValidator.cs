/*
 * Checks the header of an OtherOutBillInput in a fixed order and returns the first failing result.
 * The order is branch, outbound warehouse, handler, department, business category, branch account
 * allocation, then each multi-account entry. Each check gets the ID, its display name where there
 * is one, and the lowercase form key that the error is placed on. The CommonAppValidator helpers
 * receive the injected IDbContextFactory, while the interface validators are set through
 * properties. Null means the header passed.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;

using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos.Validation
{
    /// <summary>
    /// 其它出库单主表验证类
    /// </summary>
    public class OtherOutBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public OtherOutBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 仓库验证
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 验证分支机构
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 对方单位
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }
        /// <summary>
        /// 往来帐款类型
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            OtherOutBillInput input = target as OtherOutBillInput;
            // A target of any other type returns the same null as a header with no errors.
            if (input == null)
                return null;
            // The branch is checked first, and SID is then reused by the warehouse, category and
            // account checks.
            var validationResults = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (validationResults.HasError())
                return validationResults;
            // The outbound warehouse is checked with the header SID and a fixed -1. The detail
            // validator checks the same KOutID again for every row.
            validationResults = StockValidator.Validate(input.KOutID, input.SID, -1, input.KOutFullName, "koutid", "出库仓库");
            if (validationResults.HasError())
                return validationResults;
            validationResults = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (validationResults.HasError())
                return validationResults;
            validationResults = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (validationResults.HasError())
                return validationResults;
            // A null SID or OtherInOutType is sent as 0, with BillType passed along, and the error
            // is keyed to otherinouttype.
            validationResults = CommonAppValidator.CheckOtherType(_dbConnectionFactory, input.BillType, input.SID ?? 0, input.OtherInOutType ?? 0, "otherinouttype");
            if (validationResults.HasError())
                return validationResults;
            // The whole MultAType list, possibly null, is checked against the branch before any
            // single entry. Account errors are keyed to aid.
            validationResults = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, input.SID ?? 0, input.MultAType, input.SFullName, "aid");
            if (validationResults.HasError())
                return validationResults;
            // A null or empty list skips the loop. Otherwise each entry's AID and AFullName are
            // checked in list order with a fixed 0, and the first bad entry stops the validation.
            if (input.MultAType != null && input.MultAType.Count > 0)
            {
                foreach (var item in input.MultAType)
                {
                    var validationResult = AtypeValidator.Validate(item.AID, item.AFullName, "aid", 0);
                    if (validationResult.HasError())
                        return validationResult;
                }
            }

            // Reached only when every header check passed.
            return null;
        }
    }
}
