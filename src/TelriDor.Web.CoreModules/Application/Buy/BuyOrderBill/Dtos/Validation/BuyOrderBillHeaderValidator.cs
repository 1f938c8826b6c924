/*
 * Checks the header of a purchase order input and returns a list holding the first error found, or
 * null when the target is not a BuyOrderBillInput or every check passes. Referenced records are
 * checked first through the injected validators and CommonAppValidator. A database lookup then
 * keeps the department fixed for an existing bill whose IfAudit is 6. Next the currency, rate,
 * tax, discount and deposit values are checked, and finally each entry of the multiple-account
 * list.
 */
using TelriDor.Repository;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.DbConnection;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos.Validation
{
    public class BuyOrderBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Shared with the CommonAppValidator account and currency checks, and used to open the
        /// context for the department lookup.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// 仓库验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Stock.IBillStockValidator StockValidator
        {
            get;
            set;
        }

        /// <summary>
        /// 职员验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Stype.IBillStypeValidator StypeValidator
        {
            get;
            set;
        }

        /// <summary>
        /// 职员验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Etype.IBillETypeValidator EtypeValidator
        {
            get;
            set;
        }

        /// <summary>
        /// 部门验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Dtype.IBillDTypeValidator DtypeValidator
        {
            get;
            set;
        }

        /// <summary>
        /// 往来单位验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Btype.IBillBTypeValidator BtypeValidator
        {
            get;
            set;
        }

        /// <summary>
        /// 账户验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Atype.IBillATypeValidator AtypeValidator
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BuyOrderBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        #region IValidator 成员

        /// <summary>
        /// The six validator properties are called without null checks, so all of them must be
        /// assigned before this runs.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            BuyOrderBillInput q = target as BuyOrderBillInput;
            if (q == null) return null;

            // Each direct error return adds one entry to this empty list, so the caller receives a
            // single error.
            List<ValidationResult> result = new List<ValidationResult>();

            //操作员验证结果
            List<ValidationResult> stypeResult = StypeValidator.Validate(q.SID, q.SFullName, "sid");
            if (stypeResult.HasError()) return stypeResult;

            //往来单位验证结果
            List<ValidationResult> dealBidResult = BtypeValidator.Validate(q.DealBID, -1, q.DealBName, "dealbid", "往来单位", q.Billtype);
            // The same Btype validator checks both the deal unit and the settlement unit,
            // differing only in id, name, field and label; -1 is passed where the detail validator
            // passes a row number.
            if (dealBidResult.HasError()) return dealBidResult;

            //结算单位验证结果
            List<ValidationResult> bidResult = BtypeValidator.Validate(q.BID, -1, q.BFullName, "bid", "结算单位", q.Billtype);
            if (bidResult.HasError()) return bidResult;


            //仓库验证结果
            List<ValidationResult> kidResult = StockValidator.Validate(q.KID, q.SID, -1, q.KFullName, "kid", "入库仓库");
            if (kidResult.HasError()) return kidResult;

            //经手人验证结果
            List<ValidationResult> eidResult = EtypeValidator.Validate(q.EID, -1, q.EFullName, "eid", "经手人");
            if (eidResult.HasError()) return eidResult;

            //部门验证结果
            List<ValidationResult> depResult = DtypeValidator.Validate(q.DID, q.DFullName, "did");
            if (depResult.HasError()) return depResult;

            //账号信息验证
            var aIDValidateResult = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, q.SID ?? default, q.MultAType, q.SFullName, "aid");
            // The account check is made against the operator SID (0 when null) together with the
            // multiple-account list.
            if (aIDValidateResult.HasError()) return aIDValidateResult;

            // Applies only to a bill that already has a BillNumberId and whose IfAudit equals 6.
            // For such a bill, the DID stored in Bill_orderIndex for that number and bill type
            // must equal the incoming DID, or the change is refused.
            if (q.BillNumberId > 0 && q.IfAudit == 6)
            {
                using (var context = _dbConnectionFactory.Create())
                {
                    // The bill number id and bill type are passed as parameters rather than placed
                    // in the SQL text.
                    SqlDbParameters sqlDbParameters=new SqlDbParameters();
                    sqlDbParameters.Add("@billnumberid",q.BillNumberId);
                    sqlDbParameters.Add("@billtype",(int)q.Billtype);
                    int did = context.QueryFirstOrDefault<int>(@"select DID FROM Bill_orderIndex where billnumberid=@billnumberid and billtype=@billtype", sqlDbParameters);
                    if (did!=q.DID)
                    {
                        return result.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }
                    
                }
            }
            //币别验证结果
            List<ValidationResult> currentResult = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, q.CID ?? default, q.CFullName, -1, "cid");
            if (currentResult.HasError()) return currentResult;


            // The rate must be present and positive; for example, 1 passes, while 0 or null fails.
            if (q.Rate == null || q.Rate <= 0)
            {
                //添加错误提示信息
                return result.AddError("汇率不能为0或为空，请确认后重试！", "rate");
            }
            if (q.Tax < 0)
            {
                //添加错误提示信息
                return result.AddError("税率不能为空，请确认后重试！", "tax");
            }
            // The discount must be present and then non-negative.
            if (q.Discount == null)
            {
                //添加错误提示信息
                return result.AddError("扣率不能为空，请确认后重试！", "discount");
            }
            if (q.Discount < 0)
            {
                //添加错误提示信息
                return result.AddError("系统要求扣率大于等于0，请确认后重试！", "discount");
            }
            // A deposit and its account must come together. With NDeposit 50 and no AID, the
            // account error is returned; with AID set and NDeposit 0 or null, the deposit error is
            // returned; with neither, the check passes.
            if (q.NDeposit < 0)
            {
                //添加错误提示信息
                return result.AddError("订金不能小于零！", "ndeposit");
            }
            if ((q.AID == null || q.AID == 0) && q.NDeposit > 0)
            {
                //添加错误提示信息
                return result.AddError("订金账户不能为空！", "aid");
            }
            if (q.AID != null && q.AID != 0 && (q.NDeposit == null || q.NDeposit <= 0))
            {
                //添加错误提示信息
                return result.AddError("订金不能为空或者小于等于零！", "ndeposit");
            }

            #region 多账户验证
            // Each entry of the multiple-account list is checked with 0 as its last argument,
            // stopping at the first failure; a null or empty list skips this step.
            if (q.MultAType != null && q.MultAType.Count > 0)
            {
                foreach (var ADetail in q.MultAType)
                {
                    var multAValid = AtypeValidator.Validate(ADetail.AID, ADetail.AFullName, "aid", 0);
                    if (multAValid.HasError()) return multAValid;
                }
            }
            #endregion
            // Reached only when every header check passes.
            return null;
        }

        #endregion
    }
}
