/*
 * Validates a bill entity and its detail rows before saving. It reports each failed rule through
 * BillHandleResultException, either as a hard error or as a confirmation carrying a message type.
 * ProcessValidation runs the header checks, then the detail checks, then the pre-save check. Those
 * cover the accounting period, duplicate bill codes, virtual stock, minimum discount, amount and
 * price consistency, serial numbers, low sale price and referenced orders. Most lookups go through
 * one CommonDomainValidator built on the same DbContext, and direct queries pass
 * DbContext.Transaction. PassProcessValidation is a separate entry point that only checks the bill
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CommonModules.Core.Basic;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain;
using System.Data;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Dictionaries;
using TelriDor.Web.Models.Bill;
namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Validation
{
    /// <summary>
    /// Holds the bill being checked for the life of the validator, so every check reads the same
    /// entity instance.
    /// </summary>
    public class WtSendBillDomainValidator : IWtSendBillDomainValidator
    {
        /// <summary>
        /// 数据库访问上下文
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 当前操作的单据
        /// </summary>
        protected WtSendBillEntity WtSendBillEntity { get; set; }

        /// <summary>
        /// Shared rule helper; the constructor creates it from the same DbContext so its checks use
        /// the context this validator queries.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="wtSendBillEntity"></param>
        public WtSendBillDomainValidator(DbContext dbContext, WtSendBillEntity wtSendBillEntity)
        {
            this.DbContext = dbContext;
            this.WtSendBillEntity = wtSendBillEntity;
            // Created here rather than injected, so each validator instance gets its own helper
            // tied to the supplied context.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The order matters because the first failing rule raises and stops the rest: a closed
        /// period or duplicate code is reported before any detail-row problem, and the pre-save
        /// check runs only after every detail rule has passed.
        /// </summary>
        public void ProcessValidation()
        {
            //单据“索引”的业务规则检查
            this.CheckBillIndex();
            //单据“编辑”的业务规则检查
            this.CheckBillDetails();
            //单据“尾部”的业务规则检查
            this.CheckBillEnd();
            //单据“索引”保存前业务规则的执行
            this.BeforeSaveIndexValidate();
        }
        #region 单据“尾部”的业务规则检查

        /// <summary>
        /// 单据“尾部”的业务规则检查
        /// </summary>
        public void CheckBillEnd()
        {
        }


        /// <summary>
        /// 单据“索引”保存前业务规则的执行
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Hands the bill date, type, SID and IsIni to the shared pre-save check; this
            // validator adds no logic of its own here.
            this.ValidatorUtil.BeforeSaveIndexValidate(WtSendBillEntity.BillDate, WtSendBillEntity.BillType, WtSendBillEntity.SID, WtSendBillEntity.IsIni);
        }
        #endregion
        /// <summary>
        /// Acts only when BillCodeCreateTime is "2" and repeats are disallowed, and then runs the
        /// confirm-style duplicate check; with any other settings it does nothing.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                this.ValidatorUtil.CheckBillCodeWithConfirm(WtSendBillEntity.BillType, WtSendBillEntity.BillCode, WtSendBillEntity.BillNumberId);
            }
        }
        #region 单据“索引”的业务规则检查

        /// <summary>
        /// 单据“索引”的业务规则检查
        /// </summary>
        public void CheckBillIndex()
        {
            //检查帐期是否关闭
            this.ValidatorUtil.CheckValidateAccount();
            // The duplicate-code check runs only when repeats are disallowed, and it is skipped
            // entirely for a draft whose code is generated automatically (BillCodeCreateTime "2").
            if (UserConfigSetting.BillCodeAllowRepeat == false)
            {
                //草稿时，如选择了自动生成单据编号 ，则省略此步，即单据编号不再检查重复
                if (!(WtSendBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    //勾选编号重复警示时【开单】检测(需求审核单不扣库存)
                    if (UserConfigSetting.AlertBillCodeRepeat && WtSendBillEntity.Draft || !WtSendBillEntity.Draft)
                    {
                        // IfBillCode chooses between the plain duplicate check and the variant
                        // that raises a confirmation.
                        if (UserConfigSetting.IfBillCode == false)
                        {
                            this.ValidatorUtil.CheckBillCode(WtSendBillEntity.BillType, WtSendBillEntity.BillCode, WtSendBillEntity.BillNumberId);
                        }
                        else
                        {
                            this.ValidatorUtil.CheckBillCodeWithConfirm(WtSendBillEntity.BillType, WtSendBillEntity.BillCode, WtSendBillEntity.BillNumberId);
                        }
                    }
                    //不勾选编号重复警示时
                    else if (!UserConfigSetting.AlertBillCodeRepeat && WtSendBillEntity.Draft)
                    {
                        this.ValidatorUtil.CheckBillCodeWithAuto(WtSendBillEntity.BillType, WtSendBillEntity.BillCode, WtSendBillEntity.BillNumberId);
                    }
                }
            }


            // Runs whatever the bill-code settings are, with a trailing argument of 0.
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(WtSendBillEntity.SID, WtSendBillEntity.IsIni, WtSendBillEntity.BillDate, WtSendBillEntity.Draft, WtSendBillEntity.BillType, 0);
        }

        #endregion

        #region 单据“编辑”的业务规则检查

        /// <summary>
        /// 单据“编辑”的业务规则检查
        /// </summary>
        public void CheckBillDetails()
        {
            //虚拟库存
            if (UserConfigSetting.isVirtualStock)
            {
                // VirtualStockBillType is a comma-separated list of numeric bill-type codes,
                // compared as strings against the enum's integer value. Example: a list of "3,7"
                // matches a BillType whose value is 7.
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)WtSendBillEntity.BillType).ToString()))
                {
                    // Draft is inverted and turned into "1" for a non-draft or "0" for a draft.
                    // That digit must appear in the comma-separated DraftPosting list, and the
                    // bill must have at least one detail row. Example: Draft=false gives "1".
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(WtSendBillEntity.Draft)).ToString()) && WtSendBillEntity.Details != null && WtSendBillEntity.Details.Count > 0)
                    {
                        // Collects one virtual-stock entry per detail row, then checks them
                        // together in a single call.
                        List<VirtualStockEntity> item = new List<VirtualStockEntity>();
                        foreach (WtSendBillEntityDetail m_GoodsDetail in WtSendBillEntity.Details)
                        {
                            ValidatorUtil.AppendVirtualToTable(item, m_GoodsDetail.KID, m_GoodsDetail.PID, m_GoodsDetail.ProduceDate, m_GoodsDetail.ValidDate, m_GoodsDetail.ItemID, m_GoodsDetail.GoodsNumber, m_GoodsDetail.CargoID, m_GoodsDetail.Qty, m_GoodsDetail.UID, m_GoodsDetail.MUID, m_GoodsDetail.GoodsCostPrice, m_GoodsDetail.OrderBillID);
                        }
                        ValidatorUtil.CheckVirtualStock(WtSendBillEntity.BillNumberId, (int)WtSendBillEntity.BillType, item);
                    }
                }
            }

            //最低折扣率
            this.CheckBuyOrSaleMinDiscount();

            //单据通用明细规则检测
            this.CheckCommonDetails();
            //单据序列号检查  销售出库需要验证库存量
            this.CheckSeriaDetails();
            //单据价格检查
            this.CheckPrice();
            //检查用于转单的订单状态
            this.CheckOrder();
        }
        /// <summary>
        /// 检查是否进货(销售)折扣下限
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // The fixed value 2 is passed as the bill type when looking up the current employee's
            // (SessionManager.EID) minimum discount.
            int billTyp = 2;//单据类型
            decimal minDiscount = 0;//最小折扣
            minDiscount = this.ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, (int)billTyp);
            //折扣下限为0时不检测
            if (minDiscount == 0)
            {
                return;
            }
            DataTable dt = this.ValidatorUtil.CreateMinDiscountTable();
            // Offending rows are collected into one table instead of raising per row, so a single
            // confirmation lists every row below the limit.
            for (int i = 0; i < WtSendBillEntity.Details.Count; i++)
            {
                WtSendBillEntityDetail detail = WtSendBillEntity.Details[i];
                //价格来源
                string priceSource = detail.PriceSource;

                //会员检查  价格跟踪
                if (priceSource != "会员折扣" && priceSource != "会员价格" && priceSource != "促销活动" && priceSource != "简易促销" && priceSource != "价格跟踪"
                    && !priceSource.Contains("高级价格") && !priceSource.Contains("最近价跟踪") && detail.Discount < minDiscount)
                {
                    DataRow dr = dt.NewRow();
                    // __RowIndex is zero-based, so one is added for the displayed row number, as
                    // in the other messages.
                    dr["RowIndex"] = detail.__RowIndex + 1;
                    dr["PtypeCode"] = detail.UserCode;
                    dr["PtypeFullName"] = detail.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Amount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Amount);
                    dt.Rows.Add(dr);
                }
            }
            if (dt.Rows.Count > 0)
            {
                // Raises a confirmation, not a hard error, and attaches the table of offending
                // rows.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.MinDiscountWarnning, dt);
            }
        }
        /// <summary>
        /// 通用的单据明细规则检测
        /// </summary>
        private void CheckCommonDetails()
        {
            // Rows are checked in order, and the first rule a row breaks raises, so later rows are
            // not examined.
            foreach (WtSendBillEntityDetail detail in WtSendBillEntity.Details)
            {
                BillHandleResultException.ThrowError(detail.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1));
                if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                // Total, DiscountTotal and TaxTotal must be either all non-zero or all zero.
                // Example: 100, 90, 0 is a mix and is rejected; 0, 0, 0 passes.
                if (!(detail.Total != 0 && detail.DiscountTotal != 0 && detail.TaxTotal != 0) && !(detail.Total == 0 && detail.DiscountTotal == 0 && detail.TaxTotal == 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                if (!(detail.Price != 0 && detail.DiscountPrice != 0 && detail.TaxPrice != 0) && !(detail.Price == 0 && detail.DiscountPrice == 0 && detail.TaxPrice == 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                }

                // The deviation is a percentage relative to the stored total, compared with
                // BillMoneyBalance; the non-zero test avoids dividing by zero. Example: MQty 3 ×
                // NMDiscountPrice 10 = 30 against NDiscountTotal 29 gives |30/29 − 1| × 100 ≈
                // 3.45, which fails if the tolerance is 1.
                if (detail.NDiscountTotal != 0 && (Math.Abs((((detail.MQty * detail.NMDiscountPrice) / detail.NDiscountTotal) - 1) * 100) > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                // The same tolerance test applied to Qty × Price against Total; the next two
                // blocks repeat it for the discount and tax figures.
                if (detail.Total != 0 && (Math.Abs((((detail.Qty * detail.Price) / detail.Total) - 1) * 100) > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                if (detail.DiscountTotal != 0 && (Math.Abs((((detail.Qty * detail.DiscountPrice) / detail.DiscountTotal) - 1) * 100) > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                if (detail.TaxTotal != 0 && (Math.Abs((((detail.Qty * detail.TaxPrice) / detail.TaxTotal) - 1) * 100) > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                // Without double units, or when the unit rate is 1, the large-unit quantity must
                // equal the base quantity exactly.
                if (UserConfigSetting.DoubleUnit == false || detail.MUnitRate == 1)
                {
                    if (detail.MQty != detail.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", detail.__RowIndex + 1, detail.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// 单据的价格检查
        /// </summary>
        private void CheckPrice()
        {
            // Declared outside the loop; when LowSalePriceCheck is not 2, 3 or 4 it is never
            // assigned from the database, and the comparison below is skipped as well.
            decimal lowsaleprice;
            lowsaleprice = 0;
            for (int i = 0; i < WtSendBillEntity.Details.Count; i++)
            {
                WtSendBillEntityDetail detail = WtSendBillEntity.Details[i];
                //低价检查
                if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                {
                    bool isPriceType = false;
                    // The customer's pricetype flag decides the source table. When set, the low
                    // price is read from the per-SID table; otherwise it comes from the general
                    // table. Both use only the base-unit row.
                    var stype = this.DbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = WtSendBillEntity.SID }, this.DbContext.Transaction);
                    if (stype != null)
                    {
                        isPriceType = Convert.ToBoolean(stype.pricetype);
                    }

                    string sql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";

                    if (isPriceType)
                    {
                        sql = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }

                    var result = this.DbContext.QueryFirstOrDefault(sql, new { PID = detail.PID, SID = WtSendBillEntity.SID }, this.DbContext.Transaction);
                    // With no price row the floor is 0. Negative prices are already rejected by
                    // CheckCommonDetails, which runs first, so a missing row never triggers the
                    // warning.
                    if (result == null)
                    {
                        lowsaleprice = 0;
                    }
                    else
                    {
                        lowsaleprice = result.lowsaleprice;
                    }

                }
                string lowSalePriceDisplay = string.Empty;
                // Without the low-sale-price permission the floor is shown as "****" in the
                // message; otherwise its formatted value is shown.
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    lowSalePriceDisplay = "****";
                }
                if (lowSalePriceDisplay != "****")
                {
                    lowSalePriceDisplay = lowsaleprice.ToPriceDisplay();
                }
                // Rows at or before CheckIndex are not checked. The row position i is passed to
                // ThrowConfirmWithSkip along with the message.
                if (WtSendBillEntity.CheckIndex < i)
                {
                    string checkMessage = "";

                    //单价检查用折后单价 还是 含税单价
                    decimal currentPrice = UserConfigSetting.PtypeTaxPreSalePrice == true ? detail.TaxPrice : detail.DiscountPrice;
             
                    //低价检查
                    if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                    {
                        if (currentPrice < lowsaleprice)
                        {
                            checkMessage += string.Format("◆ 售价（ {0}  元）低于最低售价（ {1}  元）！\n\n", currentPrice.ToPriceDisplay(), lowSalePriceDisplay);
                        }
                    }
                    // Raises only when a message was built, naming the 1-based row and the
                    // product.
                    BillHandleResultException.ThrowConfirmWithSkip(checkMessage != string.Empty, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, checkMessage), MsgType.PriceWarnning, i);
                }
            }
        }

        #region 检查用于转单的订单
        /// <summary>
        /// 检查用于转单的订单
        /// </summary>
        private void CheckOrder()
        {
            // rows builds a comma-separated list of 1-based row numbers, and isStop counts them so
            // a comma goes before every entry after the first. Example: stopped rows at indexes 1
            // and 4 give "2,5".
            string rows = "";
            int isStop = 0;
            foreach (WtSendBillEntityDetail detail in WtSendBillEntity.Details)
            {
                //订单是否作废
                var orderbillid = DbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_OrderBill WHERE ID=@orderid", new { orderid = detail.OrderBillID }, DbContext.Transaction);
                // For a row that references an order, a missing order row is treated as deleted
                // or changed and stops the save, and this runs before the OrderBillID > 0 test below.
                if (detail.OrderBillID > 0 && orderbillid == null)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", detail.__RowIndex + 1));
                }



                if (detail.OrderBillID > 0)
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@billType", WtSendBillEntity.BillType);
                    param.Add("@orderid", detail.OrderBillID);
                    // The procedure's result is compared with two values. A result of 2 fails at
                    // once; 1 records the row and continues; any other value passes.
                    var result = DbContext.Execute("Web_CheckOrderBillIsStop", param, DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    if (result == 2)
                    {
                        BillHandleResultException.ThrowError("调用的单据已被中止，请确认后重试！");
                    }

                    if (result == 1)
                    {
                        if (isStop != 0)
                        {
                            rows = rows + ",";
                        }
                        rows = rows + (detail.__RowIndex + 1);
                        isStop++;
                    }
                }
            }
            // After all rows, one error lists every row whose order reported 1.
            if (rows != "")
            {
                BillHandleResultException.ThrowError("行数为" + rows + "的明细已被中止！\r\n");
            }
        }
        #endregion
        /// <summary>
        /// 序列号检查
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isProduct = false;
            foreach (WtSendBillEntityDetail detail in WtSendBillEntity.Details)
            {
                // isProduct is true when MUID equals UID. The shared serial check receives the
                // zero-based __RowIndex, unlike the 1-based numbers used in this file's own
                // messages.
                isProduct = detail.MUID == detail.UID ? true : false;
                this.ValidatorUtil.CheckSeriaDetails(WtSendBillEntity.IsIni, WtSendBillEntity.Draft, WtSendBillEntity.BillType,
                    detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, isProduct, detail.Qty);
            }
        }

        #endregion
    }
}
