/*
 * Runs the validation rules applied when a bill is saved or posted. Each public method checks one
 * condition and, when it fails, raises an error through BillHandleResultException.ThrowError with
 * a user-facing message; no method returns a value. Bill-code, cost-item and branch-opening-date
 * checks are forwarded to a validator from the bill public service that is built over the same
 * database context. The other checks read global settings (SysDataSetting, UserConfigSetting,
 * VersionInfo, SessionManager) or query the database directly inside the context's current
 * transaction. The constructor sets up the forwarding validator and the mapper, and after that
 * each check can be called on its own in any order.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using SqlSugar;
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using JalviTec.Standard;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// Context for the direct queries below, which pass its Transaction so they read within the
        /// same transaction as the surrounding save.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Forwarding target for the bill-code, cost-item and opening-date checks.
        /// </summary>
        protected readonly TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator Validator;
        private ICreateMapper mapper;

        public CommonDomainValidator(IDbContext dbContext)
        {
            // The forwarding validator receives the same context object, so forwarded and direct
            // checks work against one connection.
            Validator = new BillPublicService.CommonDomain.CommonDomainValidator(dbContext);
            IDbContext = dbContext;
            mapper = IocInstance.Resolve<ICreateMapper>("");
        }

        /// <summary>
        /// 校验是否没激活
        /// </summary>
        public void CheckValidateAccount()
        {
            // Throws when the account set is not activated, which blocks both draft saving and
            // posting.
            BillHandleResultException.ThrowError(!SysDataSetting.IfValidateAccount, "您的账套没有被激活，不允许保存草稿及过账，请确认后重试！");
        }

        /// <summary>
        /// 检验单据号重复及格式
        /// </summary>
        /// <param name="billcode"></param>
        /// <param name="billnumberid"></param>
        public void CheckBillCode(BillType billtype, string billcode, long billnumberid)
        {
            Validator.CheckBillCode(billtype,billcode, billnumberid);
        }

        /// <summary>
        /// 检验单据是否重复，如果重复则返回单据号
        /// </summary>
        /// <param name="billcode"></param>
        /// <param name="billnumberid"></param>
        public void CheckBillCodeWithConfirm(BillType billtype, string billcode, long billnumberid)
        {
            Validator.CheckBillCodeWithConfirm(billtype, billcode, billnumberid);
        }


        /// <summary>
        /// 检验单据是否重复且是自动编码，如果重复则返回单据号
        /// </summary>
        /// <param name="billcode"></param>
        /// <param name="billnumberid"></param>
        public void CheckBillCodeWithAuto(BillType billtype, string billcode, long billnumberid)
        {
            Validator.CheckBillCodeWithAuto(billtype, billcode, billnumberid);
        }

        /// <summary>
        /// 成本项目
        /// </summary>
        public void CheckAcItems(int aid1, int sid)
        {
            Validator.CheckAcItems(aid1, sid);
        }

        /// <summary>
        /// 币种
        /// </summary>
        public void CheckCid(int aid1, int sid, int cid)
        {
        }

        /// <summary>
        /// 分支机构独立开账之后单据日期必须大于等于初始化，独立之前单据日期必须小于初始化日期
        /// </summary>
        public void CheckBillDateWhenStypeIndependentOpen(int sid, bool isini, string billdate, bool draft, BillType billtype, int id = 0)
        {
            // The context is handed over explicitly; the optional id argument is not among the
            // forwarded values.
            Validator.CheckBillDateWhenStypeIndependentOpen(IDbContext, sid, isini, billdate, draft, billtype);
        }

        /// <summary>
        /// 未使用第三方支付时往来单位与结算单位必须一致
        /// </summary>
        /// <param name="BID"></param>
        /// <param name="DealBID"></param>
        public void CheckBID(int BID, int DealBID)
        {
            // Without third-party payment the counterpart and settlement unit must match, e.g. BID
            // 5 with DealBID 7 throws. With third-party payment any pair passes.
            BillHandleResultException.ThrowError(!UserConfigSetting.UsedThirdPartyPay && BID != DealBID, "往来单位与结算单位不一致！");
        }

        /// <summary>
        /// 期初单据校验
        /// </summary>
        /// <param name="isini"></param>
        /// <param name="sid"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        public void CheckIsiniBill(bool isini, int sid, long billnumberid, BillType billtype)
        {
            // Only opening bills are checked; for any other bill the method returns without a
            // query.
            if (isini)
            {
                // The wording follows the version: S9 opens accounts per branch, other versions
                // system-wide. Whether opening has happened comes from GetIniSflag for the branch
                // sid.
                string msg = VersionInfo.IsS9Version() ? "分支机构已开账，不能保存期初单据！" : "系统已开账，不能保存期初单据！";
                BillHandleResultException.ThrowError(GetIniSflag(sid), msg);
                // A billnumberid of -1 skips the index lookup; any other id is looked up to see
                // whether the stored bill is a year-end carried opening bill.
                if (billnumberid != -1)
                {
                    // The index table is chosen per bill type by BillIndexHelper, and the id is
                    // bound as a parameter.
                    string SQL = $"SELECT ifyearbill FROM {BillIndexHelper.GetIndexTableName(billtype)} WHERE BillNumberId=@BillNumberId";
                    var ifyearbill = IDbContext.QueryFirstOrDefault(SQL, new { BillNumberId = billnumberid }, IDbContext.Transaction);
                    // A missing index row passes; only a row whose ifyearbill is true blocks the
                    // edit.
                    BillHandleResultException.ThrowError(ifyearbill != null && ifyearbill.ifyearbill == true, "年结的期初单据不能修改！");
                }
            }
        }
        /// <summary>
        /// 校验单据是否已经转凭证
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        public void CheckCredence(long billnumberid, int billtype, string billcode)
        {
            // When the finance setting is off, no voucher lookup is made at all.
            if (!UserConfigSetting.Finance)
            {
                return;
            }
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@billtype", billtype);
            sqlDbParameters.Add("@billnumberid", billnumberid);
            // The query returns a single billcode column either way: the linked voucher with
            // BillState 3 as its type character, '_' and its number (type 2, number 15 gives
            // '收_15'), or an empty string when no such voucher exists.
            string sql = @"if exists(select * from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  
	where  bv.BillState=3 and vr.billnumberid=@billnumberid and vr.billtype=@billtype)
	 select case bv.Type when 1 then '记' when 2 then '收' when 3 then '付' else '转' end+'_'+cast(bv.VoucherNo  as nvarchar) as billcode from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  
	where  bv.BillState=3 and vr.billnumberid=@billnumberid and vr.billtype=@billtype
else
	begin
        select '' as billcode
	end";

            IHashObject row = IDbContext.SelectFirstRow(sql, sqlDbParameters, IDbContext.Transaction);
            // The empty default also covers a missing column, so only a real voucher code leads to
            // the error.
            var credcode = row.GetValue("billcode", "");
            if (!string.IsNullOrEmpty(credcode))
            {
                // billcode is used only to name the bill in the message.
                BillHandleResultException.ThrowError(true, "【" + billcode + "】已经有记账凭证【" + credcode + "】，无法全面修改！");
            }
        }
        
        /// <summary>
        /// 校验折扣
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="discount"></param>
        public void CheckDiscount(BillType billtype, decimal discount)
        {
            // The minimum discounts come from the assist row of the employee in the current
            // session, not from the bill.
            var sql = "select buyerMinValue,saleMinValue from bas_employee_assist where eid=@eid";
            var empDiscount = IDbContext.QueryFirstOrDefault(sql, new { eid = SessionManager.EID }, IDbContext.Transaction);
            decimal buyerMinValue = 0;
            decimal saleMinValue = 0;
            // With no assist row both minimums stay 0, so any discount of 0 or more passes.
            if (empDiscount != null)
            {
                saleMinValue = empDiscount.saleMinValue;
                buyerMinValue = empDiscount.buyerMinValue;
            }
            // Sales-side bill types are held to saleMinValue, e.g. a minimum of 0.8 with a
            // discount of 0.75 throws and shows 0.8.
            if (BillType.RETAILSALE_VCHTYPE == billtype
            || BillType.RetailBackBill == billtype
            || BillType.SALEBACK_VCHTYPE == billtype
            || BillType.SALEGOODS_EXCHANGE_VCHTYPE == billtype
            || BillType.SALEORDER_VCHTYPE == billtype
            || BillType.SALE_VCHTYPE == billtype
            || BillType.COMBINATION_ORDERBILL_VCHTYPE == billtype
            || BillType.COMBINATION_SALEBACKBILL_VCHTYPE == billtype
            || BillType.COMBINATION_SALEBILL_VCHTYPE == billtype
            || BillType.PRICERESPONSE_VCHTYPE == billtype)
            {
                BillHandleResultException.ThrowError(saleMinValue > discount, string.Format("您所输入的折扣值低于您权限的最低折扣值【{0}】，不能保存，请确认后重试！", saleMinValue.ToString("0.##")));
            }
            // Purchase-side types use buyerMinValue; bill types in neither list skip the discount
            // check.
            if (BillType.BUYBACK_VCHTYPE == billtype
            || BillType.BUYGOODS_EXCHANGE_VCHTYPE == billtype
            || BillType.BUYORDER_VCHTYPE == billtype
            || BillType.BUY_VCHTYPE == billtype
            || BillType.PRICEQUERY_VCHTYPE == billtype
            || BillType.BUYREQUESTBILL_VCHTYPE == billtype)
            {
                BillHandleResultException.ThrowError(buyerMinValue > discount, string.Format("您所输入的折扣值低于您权限的最低折扣值【{0}】，不能保存，请确认后重试！", buyerMinValue.ToString("0.##")));
            }
        }

        /// <summary>
        /// 校验抹零金额
        /// </summary>
        /// <param name="preferencemoney"></param>
        /// <param name="npreferencemoney"></param>
        /// <param name="checkeid"></param>
        public void CheckPreferenceMoney(decimal preferencemoney, decimal npreferencemoney, int checkeid)
        {
            // The checks run only when npreferencemoney is nonzero, but the limits below are
            // compared with preferencemoney.
            if (npreferencemoney != 0)
            {
                var sql = "SELECT TOP 1 B.MaxPre,A.FullName FROM Bas_Employee A INNER JOIN Bas_Employee_Assist B ON A.EID=B.EID WHERE A.EID = @checkeid";
                var checkEmployee = IDbContext.QueryFirstOrDefault(sql, new { checkeid = checkeid }, IDbContext.Transaction);
                // An unknown checkeid throws here, before MaxPre and FullName are read from the
                // row.
                BillHandleResultException.ThrowError(checkEmployee == null, "制单人无效！");
                var checkMaxPre = (decimal)checkEmployee.MaxPre;
                var checkName = (string)checkEmployee.FullName;
                // Zero is allowed, but a nonzero amount whose magnitude is below 0.00000001 is
                // rejected.
                if (Math.Abs(preferencemoney) < 0.00000001m && preferencemoney != 0)
                {
                    BillHandleResultException.ThrowError("抹零金额的绝对值不能小于 0.00000001 ，请确认后重试！");
                }
                // A MaxPre of -1 means no limit. Otherwise only the upper bound is compared, e.g.
                // MaxPre 5 with preferencemoney 6 throws.
                if (checkMaxPre != -1m && preferencemoney > checkMaxPre)
                {
                    BillHandleResultException.ThrowError(string.Format("抹零金额不能大于制单人（{0}）的每单抹零金额{1}（本币），请确认后重试！", checkName, checkMaxPre.ToString("0.##")));
                }
            }
        }

        /// <summary>
        /// 校验人民币和原币的金额
        /// </summary>
        public void CheckRate(decimal rate, decimal totalmoney, decimal ntotalmoney, decimal totalinmoney, decimal ntotalinmoney)
        {
            // A rate of exactly 1 is treated as home currency, so both total pairs must match
            // exactly; other rates are not checked here.
            if (rate == 1)
            {
                BillHandleResultException.ThrowError(totalmoney != ntotalmoney, "单据币种为人民币，但原币合计与本币合计不等，不能保存！");
                BillHandleResultException.ThrowError(totalinmoney != ntotalinmoney, "单据币种为人民币，但实收原币合计与本币合计不等，不能保存！");
            }
        }
    }
}
