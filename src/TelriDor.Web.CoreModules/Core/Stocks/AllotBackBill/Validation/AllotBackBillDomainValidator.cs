/*
 * Validates an allot-back bill before it is saved, using the entity and database context given to
 * the constructor. ProcessValidation runs four checks in a fixed order: header checks, detail
 * checks, an end check with no body, and the date-window check. Header checks cover the accounting
 * period and bill-code duplication, with the route picked from the user config. For non-draft
 * bills they also reject a source allot bill that has been red-flushed. Detail checks require each
 * row's quantities to equal what is still outstanding on its source allot row. Failures are
 * reported through BillHandleResultException.ThrowError. PassProcessValidation is a separate entry
 * point with its own bill-code check.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.AllotModules;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Validation
{
    /// <summary>
    /// 调拨退回单领域验证类
    /// </summary>
    public class AllotBackBillDomainValidator : IAllotBackBillDomainValidator
    {
        /// <summary>
        /// The same context is handed to ValidatorUtil in the constructor, so direct queries here
        /// and the shared checks use one connection.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 调拨退回单实体
        /// </summary>
        protected AllotBackBillEntity AllotBackBillEntity { get; set; }
        /// <summary>
        /// 防止代码写在这个类中，难以调用，把通用的放到一个公共的验证类中，应该通过这种方式达到对象之间的方法调用
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="allotBackBillEntity"></param>
        public AllotBackBillDomainValidator(IDbContext dbContext, AllotBackBillEntity allotBackBillEntity)
        {
            this.IDbContext = dbContext;
            this.AllotBackBillEntity = allotBackBillEntity;
            // Shared checks (period, bill code, date window) live in CommonDomainValidator. This
            // class only adds the allot-back rules.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <summary>
        /// 处理验证操作
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Header checks run first, so a period or bill-code failure stops validation before
            // any per-row source queries are made.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 检查单据主参数
        /// IsCruxDataModify 是否是核心数据发生了修改，如果不是，那么框架核心代码无需执行
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //检验账期
            ValidatorUtil.CheckValidateAccount();
            #region 检验是否存在相同单据编号
            #region 是否允许单据编号相同
            //此配置影响未过账单据之间的变更，及，新单据与未过账单据的编码重复性校验
            //如果已配置不允许，那么一定走校验代码，否则判定是否存在开启提示的配置
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //如果为过账时生成单据编号，那么草稿单据不校验单据编码重复性
                //如果配置了草稿不检查单号，一定不检查
                if (!(AllotBackBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    //如果配置了重编码，检查BillCode，存在重复情况报错提醒
                    if (UserConfigSetting.AlertBillCodeRepeat && AllotBackBillEntity.Draft || !AllotBackBillEntity.Draft)
                    {
                        //如果不要求强制弹框提示，那么
                        if (!UserConfigSetting.IfBillCode)
                        {
                            //检查单号重复情况
                            ValidatorUtil.CheckBillCode(this.AllotBackBillEntity.BillType, this.AllotBackBillEntity.BillCode, this.AllotBackBillEntity.BillNumberId);
                        }
                        else
                        {
                            //如果要求弹出框提示
                            ValidatorUtil.CheckBillCodeWithConfirm(this.AllotBackBillEntity.BillType, this.AllotBackBillEntity.BillCode, this.AllotBackBillEntity.BillNumberId);
                        }
                    }
                    else
                    {
                        // Reached only for drafts when AlertBillCodeRepeat is off. Non-drafts, and
                        // drafts with the alert on, take the branch above and use CheckBillCode or
                        // CheckBillCodeWithConfirm depending on IfBillCode. Drafts under
                        // BillCodeCreateTime "2" skip every code check.
                        if (!UserConfigSetting.AlertBillCodeRepeat && AllotBackBillEntity.Draft)
                        {
                            // Drafts in this case go through the automatic variant instead of the
                            // plain or confirm checks.
                            ValidatorUtil.CheckBillCodeWithAuto(this.AllotBackBillEntity.BillType, this.AllotBackBillEntity.BillCode, this.AllotBackBillEntity.BillNumberId);
                        }
                    }
                }
            }
            #endregion
            #endregion
            //检查调拨退回单关联的源头调拨单是否已红冲
            //已审核的单据才检查
            //新单据，已审核的单据
            if (!AllotBackBillEntity.Draft)
            {
                // Only the first detail row's source bill is checked. The code needs Details to
                // hold at least one row, because FirstOrDefault returns null on an empty list and
                // the next lines read its members.
                var detailInfo = AllotBackBillEntity.Details.FirstOrDefault();

                // The table name comes from BillIndexHelper for the source bill type and is
                // formatted into the SQL. The id and type are bound as parameters.
                StringBuilder sql = new StringBuilder();
                //不用检查是否源头红冲的，如果源头单据红冲，那么源头单据的BillNumberId一定不符合查询的条件，无论红冲标记如何变化。此句包括了一切逻辑
                sql.AppendFormat("SELECT TOP 1 billcode FROM {0} WHERE BillNumberId = @BillNumberId AND BillType = @BillType AND RedWord<>0", BillIndexHelper.GetIndexTableName(detailInfo.MoveBillType));

                // A returned row means the source header has a nonzero RedWord, i.e. it is
                // red-flushed.
                var mustExsit = this.IDbContext.SelectFirstRow(sql.ToString(), new
                {
                    @BillNumberId = detailInfo.MoveBillNumberID,
                    @BillType = (int)detailInfo.MoveBillType
                });

                if (mustExsit != null)
                {
                    // The message labels the source as same-price when MoveBillType is
                    // ALLOT_VCHTYPE and as changed-price otherwise, and shows the source bill
                    // code.
                    BillHandleResultException.ThrowError(string.Format("该单据关联的" + (detailInfo.MoveBillType == BillType.ALLOT_VCHTYPE ? "同价调拨单" : "变价调拨单") + "【{0}】已红冲，请确认后重试！", mustExsit.GetValue("billcode", string.Empty)));
                }

            }
        }

        /// <summary>
        /// 检查单据详情
        /// IsCruxDataModify 是否是核心数据发生了修改，如果不是，那么框架核心代码无需执行
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck">是否追单操作时的检验</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //已审核的单据才检查
            //新单据，已审核的单据
            if (!AllotBackBillEntity.Draft)
            {
                StringBuilder sql = new StringBuilder();
                // Each row is matched to its source detail row by MoveBillNumberID, MoveBillType
                // and MoveBillID, and only when that row's RedWord is 0.
                foreach (var DemandGoods in AllotBackBillEntity.Details)
                {
                    // A fresh builder per row keeps AppendFormat from concatenating the previous
                    // row's query.
                    sql = new StringBuilder();
                    //查询变价单中的未已经退回等情况
                    sql.AppendFormat(@"SELECT TOP 1 (MQty-ReceiveMQty-IniReceiveMQty) AS RefundMQty,(Qty-ReceiveQty-IniReceiveQty) AS RefundQty,(FloatQty-ReceiveFloatQty-IniReceiveFloatQty) AS RefundFloatQty FROM {0} WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID AND RedWord=0", GetDetailTableName(DemandGoods.MoveBillType));
                    // The columns are the outstanding amounts: ordered minus received minus
                    // initially received. Example: Qty 10, ReceiveQty 6, IniReceiveQty 1 gives
                    // RefundQty 3, so this row must return exactly 3.
                    var tableResult = this.IDbContext.SelectFirstRow(sql.ToString(), new { @BillNumberId = DemandGoods.MoveBillNumberID, @BillType = DemandGoods.MoveBillType, @ID = DemandGoods.MoveBillID });
                    // No matching source row means the row is skipped without error.
                    if (tableResult != null)
                    {
                        //取得在变价单中未退回的应退回数量
                        decimal RefundMQty = tableResult.GetValue<decimal>("refundmqty", 0);
                        decimal RefundQty = tableResult.GetValue<decimal>("refundqty", 0);
                        decimal RefundFloatQty = tableResult.GetValue<decimal>("refundfloatqty", 0);

                        //如果和变价单中的主辅单位数量不符
                        if (DemandGoods.MQty != RefundMQty)
                        {
                            // The row number is shown 1-based from __RowIndex. The checks run in
                            // the order multi-unit, base, then float, and the first mismatch is
                            // the one reported.
                            BillHandleResultException.ThrowError(string.Format("单据明细第{0}行，" + (DemandGoods.MoveBillType == BillType.ALLOT_VCHTYPE ? "同价调拨单" : "变价调拨单") + "中的退回数量【{1}】与该单据中的退回数量【{2}】不一致，请确认后重试！", (DemandGoods.__RowIndex + 1), RefundMQty.ToQtyDisplay(), DemandGoods.MQty.ToQtyDisplay()));
                        }
                        if (DemandGoods.Qty != RefundQty)
                        {
                            // Base-unit quantity must match exactly as well; decimals are compared
                            // without rounding.
                            BillHandleResultException.ThrowError(string.Format("单据明细第{0}行，" + (DemandGoods.MoveBillType == BillType.ALLOT_VCHTYPE ? "同价调拨单" : "变价调拨单") + "中的基本单位退回数量【{1}】与该单据中的基本单位退回数量【{2}】不一致，请确认后重试！", (DemandGoods.__RowIndex + 1), RefundQty.ToQtyDisplay(), DemandGoods.Qty.ToQtyDisplay()));
                        }
                        if (DemandGoods.FloatQty != RefundFloatQty)
                        {
                            // The float-unit comparison is the last of the three per-row checks.
                            BillHandleResultException.ThrowError(string.Format("单据明细第{0}行，" + (DemandGoods.MoveBillType == BillType.ALLOT_VCHTYPE ? "同价调拨单" : "变价调拨单") + "中的浮动单位退回数量【{1}】与该单据中的浮动单位退回数量【{2}】不一致，请确认后重试！", (DemandGoods.__RowIndex + 1), RefundFloatQty.ToQtyDisplay(), DemandGoods.FloatQty.ToQtyDisplay()));
                        }
                    }


                }
            }
        }
        /// <summary>
        /// 检查单据其他方面校验
        /// IsCruxDataModify 是否是核心数据发生了修改，如果不是，那么框架核心代码无需执行
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck">是否追单操作时的检验</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }

        /// <summary>
        /// 执行引擎之前操作
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            //日期是否在禁止日期之内
            ValidatorUtil.BeforeSaveIndexValidate(this.AllotBackBillEntity.BillDate, this.AllotBackBillEntity.BillType, this.AllotBackBillEntity.SID, false, -999);
        }

        /// <summary>
        /// 补单时需要做的额外的检查和特定逻辑
        /// </summary>
        public void PassProcessValidation()
        {
            // Applies only when duplicates are disallowed and BillCodeCreateTime is "2", which the
            // header check treats as codes generated at posting. In that case drafts skip the code
            // check there, so it is done here.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // The confirm variant is used regardless of IfBillCode.
                ValidatorUtil.CheckBillCodeWithConfirm(this.AllotBackBillEntity.BillType, this.AllotBackBillEntity.BillCode, this.AllotBackBillEntity.BillNumberId);
            }
        }
        //根据单据类型获取明细表名
        private string GetDetailTableName(BillType billtype)
        {
            // The detail table name comes from the Sys_BillName row for the bill type. The bill
            // type must have such a row, because the result's detailtable member is read directly.
            StringBuilder sql = new StringBuilder("SELECT TOP 1 detailtable FROM dbo.Sys_BillName WHERE BillType=@billtype");
            SqlDbParameters parameters = new SqlDbParameters();
            // The enum is bound as its integer value to match the BillType column.
            parameters.Add("@billtype", (int)billtype);
            var datnew = IDbContext.QueryFirstOrDefault(sql.ToString(), parameters);
            return datnew.detailtable;
        }
    }
}
