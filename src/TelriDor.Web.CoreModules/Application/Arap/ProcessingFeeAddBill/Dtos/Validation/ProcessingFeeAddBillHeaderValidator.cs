/*
 * Checks the header of a processing fee receivable input. It checks the branch, the handler, the
 * department and the currency, in that fixed order. It stops at the first check that reports an
 * error and returns that result, so at most one header problem surfaces per call. Null means the
 * header passed, or that the target was not a ProcessingFeeAddBillInput.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill.Dtos.Validation
{
    /// <summary>
    /// 委外加工应收单 表头验证器
    /// </summary>
    public class ProcessingFeeAddBillHeaderValidator : ValidatorBase
    {
        #region 依赖注入资源
        public IDbContextFactory _dbConnectionFactory;
        #endregion

        #region 相关操作通用验证器资源
        /// <summary>
        /// 库存
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        /// <summary>
        /// 经手人验证
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }
        /// <summary>
        /// 业务往来
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }
        #endregion

        /// <summary>
        /// 初始化构造
        /// </summary>
        public ProcessingFeeAddBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 重写validateor
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            //验证对象转换
            var model = target as ProcessingFeeAddBillInput;
            // Null doubles as the success result, so a target of another type produces no errors.
            if (model == null) return null;
            #region  通用验证
            // The order of these checks decides which error the user sees when several header
            // fields are wrong at once, for example a bad branch hides a bad department.
            var validationSType = StypeValidator.Validate(model.SID, model.SFullName, "sid");//表头部分分支机构验证
            if (validationSType.HasError()) return validationSType;
            var validationEType = EtypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");//经手人验证
            if (validationEType.HasError()) return validationEType;
            var validationDType = DtypeValidator.Validate(model.DID, model.DFullName, "did");//部门验证
            if (validationDType.HasError()) return validationDType;
            // A null CID is passed as 0, so a missing currency is checked as id 0, with CFullName
            // still supplied for the message.
            var validationCurrency = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory,model.CID ?? 0, model.CFullName, -1, "cid");//币别验证
            if (validationCurrency.HasError()) return validationCurrency;
            #endregion

            // Reached only when all four checks pass.
            return null;
        }
    }
}
