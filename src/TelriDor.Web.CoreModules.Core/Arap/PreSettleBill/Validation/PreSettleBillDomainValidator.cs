/*
 * Validates a pre-receipt offset bill before it is saved, running header, detail, footer and
 * pre-save checks in the fixed order set by ProcessValidation. The constructor keeps the DbContext
 * and the bill, and builds a CommonDomainValidator over the same context; most checks are handed
 * to that helper. The detail step reads each linked order from dbo.Bill_OrderIndex inside the
 * context's current transaction and compares it with the bill header. It passes each failing
 * condition and its message to BillHandleResultException.ThrowError. PassProcessValidation is a
 * separate entry point that repeats the bill-code confirmation under one configuration only.
 */
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Validation
{
    /// <summary>
    /// 预收冲销单业务校验类
    /// </summary>
    public class PreSettleBillDomainValidator : IPreSettleBillDomainValidator
    {

        protected DbContext DbContext { get; set; }
        protected PreSettleBillEntity PreSettleBillEntity { get; set; }
        /// <summary>
        /// Built in the constructor over the same DbContext that the detail query uses.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public PreSettleBillDomainValidator(DbContext dbContext, PreSettleBillEntity preSettleBillEntity)
        {
            DbContext = dbContext;
            PreSettleBillEntity = preSettleBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #region 统一流程出发点
        /// <summary>
        /// 统一流程出发点
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount(); //单据允许修改日期验证
            // Bill-code checking runs only when duplicate codes are disallowed. Below that, a
            // draft under BillCodeCreateTime "2" is skipped. A non-draft, or a draft with
            // AlertBillCodeRepeat on, gets the plain check or the confirm check, chosen by
            // IfBillCode. A draft with the alert off gets the auto variant.
            if (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!(PreSettleBillEntity.Draft && TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    if ((TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && PreSettleBillEntity.Draft) ||
                        (!PreSettleBillEntity.Draft))
                    {
                        if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(PreSettleBillEntity.BillType, PreSettleBillEntity.BillCode, PreSettleBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(PreSettleBillEntity.BillType, PreSettleBillEntity.BillCode, PreSettleBillEntity.BillNumberId);
                        }
                    }
                    else if (!TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && PreSettleBillEntity.Draft)
                    {
                        // Reached only for a draft with AlertBillCodeRepeat off, because failing
                        // the previous condition already implies both.
                        ValidatorUtil.CheckBillCodeWithAuto(PreSettleBillEntity.BillType, PreSettleBillEntity.BillCode, PreSettleBillEntity.BillNumberId);
                    }
                }
            }
            // These checks run whatever the bill-code branch did, using the ARAPACID, SID and CID
            // already set on the entity.
            ValidatorUtil.CheckAcItems(PreSettleBillEntity.ARAPACID, PreSettleBillEntity.SID); //科目验证
            ValidatorUtil.CheckCid(PreSettleBillEntity.ARAPACID, PreSettleBillEntity.SID, PreSettleBillEntity.CID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PreSettleBillEntity.SID, PreSettleBillEntity.IsIni, PreSettleBillEntity.BillDate, PreSettleBillEntity.Draft, PreSettleBillEntity.BillType, 0);
            ValidatorUtil.CheckIsiniBill(PreSettleBillEntity.IsIni, PreSettleBillEntity.SID, PreSettleBillEntity.BillNumberId, PreSettleBillEntity.BillType);
        }

        public void CheckBillDetails()
        {
            // Detail rows are validated only through their links to orders.
            CheckOrder();
        }

        public void CheckBillEnd()
        {
            // 优惠金额验证
            ValidatorUtil.CheckPreferenceMoney(PreSettleBillEntity.PreferenceMoney, PreSettleBillEntity.NPreferenceMoney, PreSettleBillEntity.Maker);
            //处理汇率赋值，自动带出汇率，校验汇率
            ValidatorUtil.CheckRate(PreSettleBillEntity.Rate, PreSettleBillEntity.TotalMoney, PreSettleBillEntity.NTotalMoney, PreSettleBillEntity.TotalMoney, PreSettleBillEntity.NTotalMoney);
        }

        public void BeforeSaveIndexValidate()
        {
            // Last step of ProcessValidation, so it is reached only after the header, detail and
            // footer checks have been called.
            ValidatorUtil.BeforeSaveIndexValidate(PreSettleBillEntity.BillDate, PreSettleBillEntity.BillType, PreSettleBillEntity.SID, PreSettleBillEntity.IsIni, -999); //20170512 改日期控制方法从1改到-999
        }

        /// <summary>
        /// Runs the confirm check when BillCodeCreateTime is "2" and repeats are disallowed, the
        /// same case in which CheckBillIndex skips drafts.
        /// </summary>
        public void PassProcessValidation()
        {
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(PreSettleBillEntity.BillType, PreSettleBillEntity.BillCode, PreSettleBillEntity.BillNumberId);
            }
        }
        #endregion

        #region 服务于统一流程中的明细校验


        /// <summary>
        /// 确认明细里的订单号与订单主表的结算单位、币种一致。
        /// </summary>
        private void CheckOrder()
        {
            // A null Details list would make the foreach throw, so callers must assign it, even if
            // it is empty.
            foreach (PreSettleBillDetailEntity item in PreSettleBillEntity.Details)
            {
                // Rows with an OrderBillNumberID of zero or below have no linked order and are
                // skipped.
                if (item.OrderBillNumberID > 0)
                {
                    var sql = "SELECT IsStop,Deposit,TotalinMoney,CID,AID,SID,BID,DealBID FROM dbo.Bill_OrderIndex WHERE billNumberId=@BillID";

                    // Passing DbContext.Transaction runs the query inside the caller's open
                    // transaction; when no row matches, the dynamic result is null.
                    var order = ((IDbConnection)DbContext).QueryFirstOrDefault(sql, new { BillID = item.OrderBillNumberID }, DbContext.Transaction);

                    // The null check has to come first because the following lines read members of
                    // order.
                    Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(order == null, "预收款单与关联订单不存在或者已被删除，不能保存");
                    Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError((bool)order.IsStop, "预收款单关联的订单已被中止，不能保存");
                    // Currency, branch and settlement unit are compared in that order against the
                    // header's CID, SID and BID. For example, an order with CID 2 on a bill with
                    // CID 1 is rejected with the currency message.
                    Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError((int)(order.CID) != PreSettleBillEntity.CID, "预收款单与关联订单的币种不一致，不能保存");
                    Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError((int)(order.SID) != PreSettleBillEntity.SID, "预收款单与关联订单的分支机构不一致，不能保存");
                    Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError((int)(order.BID) != PreSettleBillEntity.BID, "预收款单与关联订单的结算单位不一致，不能保存");
                }
            }
        }
        #endregion
    }
}
