/*
 * Checks the header of an OverFlowBillInput in a fixed order: branch, inbound warehouse, handler,
 * department, then the branch's accounts and each entry in MultAType. The first failing check's
 * result is returned at once and later checks are skipped. Null means every check passed, or the
 * target was not that input type. The validator properties are called without null checks, so they
 * must be assigned before Validate runs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos.Validation
{
    public class OverFlowBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        public OverFlowBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            OverFlowBillInput input = target as OverFlowBillInput;
            if (input == null)
                return null;

            #region 分支机构的合法性验证

            // The branch is checked first because its SID is then passed to the warehouse check.
            var validateResult = this.StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (validateResult.HasError()) return validateResult;
            #endregion

            #region 仓库合法性判断
            // The inbound warehouse is validated together with the branch SID, and errors are
            // labelled 入库仓库 on the KInID column.
            validateResult = this.StockValidator.Validate(input.KInID, input.SID, -1, input.KInFullName, "KInID", "入库仓库", default(BillType));
            if (validateResult.HasError()) return validateResult;
            #endregion

            #region 经手人的合法性验证
            validateResult = this.EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (validateResult.HasError()) return validateResult;
            #endregion

            #region 部门的合法性验证

            validateResult = this.DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (validateResult.HasError()) return validateResult;
            #endregion

            #region 录入账户的合法性验证

            // The branch-level account check runs even when MultAType is null or empty, using SID
            // 0 when none is set. The per-account loop below runs only when there are entries.
            validateResult = CommonAppValidator.CheckStypeAccount(this._dbConnectionFactory, input.SID ?? 0, input.MultAType, input.SFullName, "aid");
            if (validateResult.HasError()) return validateResult;

            if (input.MultAType != null && input.MultAType.Count > 0)
            {
                foreach (var item in input.MultAType)
                {
                    // Each account is checked by AID and name, and the first bad entry ends
                    // validation.
                    validateResult = this.AtypeValidator.Validate(item.AID, item.AFullName, "aid");
                    if (validateResult.HasError()) return validateResult;
                }
            }

            #endregion

            return null;
        }
    }
}
