/*
 * Validates a pre-settlement payment bill before saving, against user configuration settings and
 * the database. The constructor keeps the bill entity and database context and builds a common
 * validator on that same context. ProcessValidation then runs, in order, the header checks, the
 * detail checks, the footer money and rate checks, and a final pre-save index check. The detail
 * check reads each linked order and compares it with the bill header. PassProcessValidation is a
 * separate entry point that checks only the bill code.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Validation
{
    public class PreSettlePayBillDomainValidator : IPreSettlePayBillDomainValidator
    {
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }

        protected PreSettlePayBillEntity PreSettlePayBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public PreSettlePayBillDomainValidator(TelriDor.DbConnection.IDbContext dbContext, PreSettlePayBillEntity preSettlePayBillEntity)
        {
            IDbContext = dbContext;
            PreSettlePayBillEntity = preSettlePayBillEntity;
            // The common validator gets the same context, so its checks and the order queries in
            // CheckOrder share one database context.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The IsPreSaveCheck flag is not passed on. The detail check always gets false, and the
        /// footer check always gets true for both of its flags.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //0 基本数据检验
            #region  基本数据检验

            //检查主表内容
            CheckBillIndex(IsCruxDataModify);
            //检查从表内容
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
            #endregion
        }

        /// <summary>
        /// 检查主体数据信息
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            #region 根据使用科目校验往来往来单位、职员、部门必填。

            ValidatorUtil.CheckValidateAccount();
            #endregion
            #region 单据编码－不允许单据编码重复,不允许空值
            // In C#, && binds tighter than ||. Example: repeats are not allowed, the bill is a
            // draft, BillCodeCreateTime is "1" and AlertBillCodeRepeat is false. The outer test
            // passes because the time is not "2". The first inner branch fails because the alert
            // is off and the bill is a draft. The else-if then picks CheckBillCodeWithAuto. A
            // draft with BillCodeCreateTime "2" skips every code check here.
            if (!UserConfigSetting.BillCodeAllowRepeat && (!PreSettlePayBillEntity.Draft || !(TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2")))
            {
                if (UserConfigSetting.AlertBillCodeRepeat && PreSettlePayBillEntity.Draft || !(PreSettlePayBillEntity.Draft))
                {

                    // For non-drafts, and for drafts with the alert on, IfBillCode chooses between
                    // the plain code check and the confirm variant.
                    if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.BillCode, PreSettlePayBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.BillCode, PreSettlePayBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && PreSettlePayBillEntity.Draft)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.BillCode, PreSettlePayBillEntity.BillNumberId);
                }
            }

            #endregion

            #region 明细科目 null不允许，且二级科目
            ValidatorUtil.CheckAcItems(PreSettlePayBillEntity.ARAPACID, PreSettlePayBillEntity.SID);
            #endregion

            #region 账户检查
            ValidatorUtil.CheckCid(PreSettlePayBillEntity.ARAPACID, PreSettlePayBillEntity.SID, PreSettlePayBillEntity.CID);
            #endregion

            #region 单据日期判断
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PreSettlePayBillEntity.SID,
                PreSettlePayBillEntity.IsIni,
                PreSettlePayBillEntity.BillDate,
                PreSettlePayBillEntity.Draft,
                PreSettlePayBillEntity.BillType, 0);
            #endregion

            #region ＝检查单据数据合法性，是否期初
            ValidatorUtil.CheckIsiniBill(PreSettlePayBillEntity.IsIni,
                PreSettlePayBillEntity.SID,
                PreSettlePayBillEntity.BillNumberId,
                PreSettlePayBillEntity.BillType);
            #endregion
        }

        /// <summary>
        /// 检查具体明细行数据的合法性
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckOrder();
        }

        /// <summary>
        /// 检查单据尾部是否可以保存
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            ValidatorUtil.CheckPreferenceMoney(PreSettlePayBillEntity.PreferenceMoney, PreSettlePayBillEntity.NPreferenceMoney, PreSettlePayBillEntity.Maker);

            ValidatorUtil.CheckRate(PreSettlePayBillEntity.Rate, PreSettlePayBillEntity.TotalMoney, PreSettlePayBillEntity.NTotalMoney, PreSettlePayBillEntity.TotalMoney, PreSettlePayBillEntity.NTotalMoney);

        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(
                PreSettlePayBillEntity.BillDate,
                PreSettlePayBillEntity.BillType,
                PreSettlePayBillEntity.SID,
                PreSettlePayBillEntity.IsIni,
                -999
                );
        }

        /// <summary>
        /// 快速统计界面快速过账前调用的Validate
        /// </summary>
        public void PassProcessValidation()
        {
            //不填自动编码，且不允许重复
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.BillCode, PreSettlePayBillEntity.BillNumberId);
            }
        }

        #region Private

        /// <summary>
        /// 检查订单是否中止
        /// </summary>
        private void CheckOrder()
        {
            // An empty Details list runs no queries. Two lines that point at the same order each
            // query it separately.
            foreach (var item in PreSettlePayBillEntity.Details)
            {
                // Lines with an order id of zero or less are not linked to an order, so they are
                // not checked.
                if (item.OrderBillNumberID > 0)
                {
                    var selectSQL = @"SELECT IsStop,Deposit,TotalinMoney,CID,AID,SID,BID,DealBID FROM dbo.Bill_OrderIndex WHERE billNumberId=@BillID";
                    // The read joins the context's current transaction, so it sees rows written
                    // earlier in that transaction.
                    var ordBillDy = IDbContext.QueryFirstOrDefault(selectSQL, new { BillID = item.OrderBillNumberID }, IDbContext.Transaction);
                    // The missing-row test comes first because the lines below read IsStop, CID,
                    // SID and BID from the returned row.
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(ordBillDy == null, "预付款单与关联订单不存在或者已被删除，不能保存");
                    BillHandleResultException.ThrowError((bool)ordBillDy.IsStop, "预付款单关联的订单已被中止，不能保存");
                    //币种
                    BillHandleResultException.ThrowError((int)ordBillDy.CID != PreSettlePayBillEntity.CID, "预付款单与关联订单的币种不一致，不能保存");
                    //分支机构
                    BillHandleResultException.ThrowError((int)ordBillDy.SID != PreSettlePayBillEntity.SID, "预付款单与关联订单的分支机构不一致，不能保存");
                    //结算单位
                    BillHandleResultException.ThrowError((int)ordBillDy.BID != PreSettlePayBillEntity.BID, "预付款单与关联订单的结算单位不一致，不能保存");

                }
            }
        }

        #endregion
    }
}
