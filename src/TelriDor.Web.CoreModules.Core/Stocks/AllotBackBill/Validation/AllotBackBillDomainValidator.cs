/*
 * Checks an allot-back bill against user configuration and the database before it is saved or
 * posted. The service builds it with its current DbContext and entity, so every query runs inside
 * the caller's transaction. A failed check is raised as a BillHandleResultException, which the
 * service turns into a returned result. ProcessValidation runs the save-time checks in a fixed
 * order: the account and bill code, the source-bill state, the per-line quantities and then the
 * shared index checks. PassProcessValidation is the narrower check used at posting.
 */
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Validation
{
    public class AllotBackBillDomainValidator : IAllotBackBillDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected AllotBackBillEntity AllotBackBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public AllotBackBillDomainValidator(DbContext dbContext, AllotBackBillEntity allotBackBillEntity)
        {
            DbContext = dbContext;
            AllotBackBillEntity = allotBackBillEntity;
            // The common validator shares this context, so its code checks also see rows already
            // written in the transaction.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            // The account check runs first, whatever the bill-code settings are.
            ValidatorUtil.CheckValidateAccount();

            // When repeated codes are not allowed, a draft skips the code check if
            // BillCodeCreateTime is "2". Otherwise, CheckBillCode (IfBillCode false) or
            // CheckBillCodeWithConfirm (IfBillCode true) handles any non-draft bill, or a draft
            // when AlertBillCodeRepeat is on. A draft with AlertBillCodeRepeat off goes through
            // CheckBillCodeWithAuto.
            if (!UserConfigSetting.BillCodeAllowRepeat)//单据编号不能重复
            {
                if (!(AllotBackBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))//不是（未过账且设置保存时生成）
                {
                    // && binds tighter than ||, so the condition is (AlertBillCodeRepeat && Draft)
                    // || !Draft; a non-draft always takes this branch.
                    if (UserConfigSetting.AlertBillCodeRepeat && AllotBackBillEntity.Draft || !AllotBackBillEntity.Draft)
                    {
                        if (UserConfigSetting.IfBillCode == false)
                        {
                            ValidatorUtil.CheckBillCode(AllotBackBillEntity.BillType, AllotBackBillEntity.BillCode, AllotBackBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(AllotBackBillEntity.BillType, AllotBackBillEntity.BillCode, AllotBackBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && AllotBackBillEntity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(AllotBackBillEntity.BillType, AllotBackBillEntity.BillCode, AllotBackBillEntity.BillNumberId);
                    }
                }
            }

            // Non-draft saves reject a bill whose source bill has been reversed; only the first
            // detail line's source bill is looked up.
            if (!AllotBackBillEntity.Draft)
            {
                var param = AllotBackBillEntity.Details.FirstOrDefault();
                StringBuilder relBuilder = new StringBuilder();
                // The index table name comes from MoveBillType and is formatted into the SQL,
                // while the ids are bound as parameters; any row with RedWord<>0 counts as
                // reversed.
                relBuilder.AppendFormat("SELECT TOP 1 billcode FROM {0} WHERE BillNumberId = @BillNumberId AND BillType = @BillType AND RedWord<>0", param.MoveBillType.GetIndexTableName());

                var relRecord = DbContext.SelectFirstRow(relBuilder.ToString(), new { BillNumberId = param.MoveBillNumberID, BillType = (int)param.MoveBillType }, DbContext.Transaction);

                if (relRecord != null)
                {
                    // The message names the source as a same-price allot bill for TongJiaAllot and
                    // as a changed-price allot bill for every other type.
                    BillHandleResultException.ThrowError(string.Format("该单据关联的" + (param.MoveBillType == BillType.TongJiaAllot ? "同价调拨单" : "变价调拨单") + "【{0}】已红冲，请确认后重试！", relRecord.GetValue<string>("billcode", string.Empty)));
                }
            }
        }

        public void CheckBillDetails()
        {
            if (!AllotBackBillEntity.Draft)
            {
                StringBuilder stockDetailBuilder = new StringBuilder();
                foreach (var param in AllotBackBillEntity.Details)//检查该单据明细关联的单据明细是否有数量被修改
                {
                    stockDetailBuilder = new StringBuilder();
                    // The remaining quantity on the source line is issued minus received minus
                    // initially received, per unit. For example, MQty 10, ReceiveMQty 6 and
                    // IniReceiveMQty 1 give RefundMQty 3, which this line's MQty must equal
                    // exactly.
                    stockDetailBuilder.AppendFormat("SELECT TOP 1 (MQty-ReceiveMQty-IniReceiveMQty) AS RefundMQty,(Qty-ReceiveQty-IniReceiveQty) AS RefundQty,(FloatQty-ReceiveFloatQty-IniReceiveFloatQty) AS RefundFloatQty FROM {0} WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID AND RedWord=0", GetDetailTableName(param.MoveBillType));

                    var stockDetail = DbContext.SelectFirstRow(stockDetailBuilder.ToString(),
                         new { BillNumberId = param.MoveBillNumberID, BillType = param.MoveBillType, ID = param.MoveBillID }, DbContext.Transaction);

                    // If no source row is found, including when the source line has RedWord other
                    // than 0, the line is not checked.
                    if (stockDetail != null)
                    {
                        decimal refundMQty = stockDetail.GetValue<decimal>("refundmqty", 0);
                        decimal refundQty = stockDetail.GetValue<decimal>("refundqty", 0);
                        decimal refundFloatQty = stockDetail.GetValue<decimal>("refundfloatqty", 0);

                        if (param.MQty != refundMQty)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据明细第{0}行，" + (param.MoveBillType == BillType.TongJiaAllot ? "同价调拨单" : "变价调拨单") + "中的退回数量【{1}】与该单据中的退回数量【{2}】不一致，请确认后重试！", param.__RowIndex + 1, refundMQty.ToQtyDisplay(), param.MQty.ToQtyDisplay()));
                        }
                        if (param.Qty != refundQty)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据明细第{0}行，" + (param.MoveBillType == BillType.TongJiaAllot ? "同价调拨单" : "变价调拨单") + "中的基本单位退回数量【{1}】与该单据中的基本单位退回数量【{2}】不一致，请确认后重试！", param.__RowIndex + 1, refundQty.ToQtyDisplay(), param.Qty.ToQtyDisplay()));
                        }
                        if (param.FloatQty != refundFloatQty)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据明细第{0}行，" + (param.MoveBillType == BillType.TongJiaAllot ? "同价调拨单" : "变价调拨单") + "中的浮动单位退回数量【{1}】与该单据中的浮动单位退回数量【{2}】不一致，请确认后重试！", param.__RowIndex + 1, refundFloatQty.ToQtyDisplay(), param.FloatQty.ToQtyDisplay()));
                        }
                    }
                }
            }
        }

        public void CheckBillEnd()
        {
        }

        /// <summary>
        /// 验证保存索引
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // The false and -999 arguments are fixed here and match the -999 ImportType that the
            // index save passes.
            ValidatorUtil.BeforeSaveIndexValidate(
                AllotBackBillEntity.BillDate,
                AllotBackBillEntity.BillType,
                AllotBackBillEntity.SID,
                false,
                -999
               );
        }

        //审核的时候会用到的验证
        public void PassProcessValidation()
        {
            // At posting, the code is checked with confirmation only when BillCodeCreateTime is
            // "2" and repeats are not allowed, which is the case where CheckBillIndex skips
            // drafts.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(AllotBackBillEntity.BillType, AllotBackBillEntity.BillCode, AllotBackBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// Reads the detail table name for a bill type from Sys_BillName inside the current
        /// transaction; CheckBillDetails calls it once for each line.
        /// </summary>
        private string GetDetailTableName(BillType billtype)
        {
            string strBuilder = "SELECT TOP 1 detailtable FROM dbo.Sys_BillName WHERE BillType=@billtype";

            SqlDbParameters dbParam = new SqlDbParameters();
            dbParam.Add("@billtype", (int)billtype);

            var billRecord = DbContext.QueryFirstOrDefault(strBuilder.ToString(), dbParam, DbContext.Transaction);

            return billRecord.detailtable;
        }
    }
}
