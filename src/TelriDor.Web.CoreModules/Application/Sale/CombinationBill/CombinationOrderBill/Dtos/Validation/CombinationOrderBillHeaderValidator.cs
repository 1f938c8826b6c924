/*
 * Checks the header of a combination order bill, one field at a time, and stops at the first
 * error. The order is sale type, dealing unit, settlement unit, outgoing stock, handler,
 * department, the account list against the sale type, each listed account, and finally the deposit
 * account. The header checks pass -1 where the detail validator passes a row number. A null return
 * means the header passed.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos.Validation
{
    /// <summary>
    /// 验证订单主单
    /// </summary>
    public class CombinationOrderBillHeaderValidator : ValidatorBase
    {
        #region 公共数据声明

        /// <summary>
        /// Holds the factory given to the constructor, and it is passed to CheckStypeAccount.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        #endregion

        #region 公共属性声明

        /// <summary>
        /// 仓库验证器接口
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        /// <summary>
        /// 销售类型验证器接口
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        /// <summary>
        /// 业务员验证器接口
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// 部门验证器接口
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 经销商验证器接口
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// 账户验证器接口
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbConnectionFactory">数据库连接工作对象</param>
        public CombinationOrderBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        #endregion


        #region 业务方法实现
        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="target">单据</param>
        /// <returns>返回验证真实结果</returns>
        public override List<ValidationResult> Validate(object target)
        {
            // A target of any other type returns null, the same value returned at the end when the
            // header passes.
            var billEntity = target as CombinationOrderBillInput;
            if (billEntity == null)
                return null;

            var stypeResult = StypeValidator.Validate(billEntity.SID, billEntity.SFullName, "sid");
            if (stypeResult.HasError()) return stypeResult;

            // The same BtypeValidator checks both DealBID and BID, and only the field name and the
            // label in the message differ.
            var dealBidResult = BtypeValidator.Validate(billEntity.DealBID, -1, billEntity.DealBName, "dealbid", "往来单位");
            if (dealBidResult.HasError()) return dealBidResult;

            var bidResult = BtypeValidator.Validate(billEntity.BID, -1, billEntity.BFullName, "bid", "结算单位");
            if (bidResult.HasError()) return bidResult;

            // The outgoing stock is checked against the bill's SID, as the detail rows are.
            var kidResult = StockValidator.Validate(billEntity.KID, billEntity.SID, -1, billEntity.KFullName, "kid", "出库仓库");
            if (kidResult.HasError()) return kidResult;

            var eidResult = EtypeValidator.Validate(billEntity.EID, -1, billEntity.EFullName, "eid", "经手人");
            if (eidResult.HasError()) return eidResult;

            var didResult = DtypeValidator.Validate(billEntity.DID, billEntity.DFullName, "did");
            if (didResult.HasError()) return didResult;

            // A null SID is passed as 0. This check gets the whole MultAType list before the
            // accounts in it are checked one by one.
            var resultCheckStypeAccount = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, billEntity.SID ?? 0, billEntity.MultAType, billEntity.SFullName, "aid");
            if (resultCheckStypeAccount.HasError()) return resultCheckStypeAccount;

            #region 收款账户处理
            // A null or empty MultAType list skips the per-account check.
            if (billEntity.MultAType != null && billEntity.MultAType.Count > 0)
            {
                foreach (ATypeDetailEntity item in billEntity.MultAType)
                {
                    // The first account that fails stops the loop, so later accounts are not
                    // checked.
                    var result = AtypeValidator.Validate(item.AID, item.AFullName, "aid");
                    if (result.HasError()) return result;
                }
            }

            // A deposit greater than 0 needs an AID that is neither null nor 0. For example,
            // NDeposit 100 with AID 0 gives this error, but a zero deposit with no AID passes.
            if ((billEntity.AID == null || billEntity.AID == 0) && billEntity.NDeposit > 0)
                return new List<ValidationResult>().AddError("订金账户不能为空！", "aid");

            #endregion

            // Null means every header check passed.
            return null;
        }
        #endregion
    }
}
