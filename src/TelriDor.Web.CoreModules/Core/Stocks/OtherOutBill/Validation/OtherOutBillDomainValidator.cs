/*
 * Validates an other-outbound bill, held in the entity passed to the constructor, before it is
 * saved, and hands most checks to a CommonDomainValidator built on the same database context.
 * ProcessValidation is the main entry: it runs index checks (closed period, bill code, accounting
 * item, branch start date), then row checks (costing method, quantity and unit agreement, serial
 * numbers, virtual stock), then the end and save-time index checks. PassProcessValidation and
 * ValidateVirtualStockAfterSave are separate entry points for the bill-code confirmation and the
 * post-save virtual stock check. Every method reads the one entity and static UserConfigSetting
 * values, so the entity and its details must be filled before any call.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;
using TelriDor.Web.Models.Bill;

using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Validation
{
    /// <summary>
    /// 其他出库单，数据校验接口具体实现
    /// </summary>
    public class OtherOutBillDomainValidator : IOtherOutBillDomainValidator
    {
        /// <summary>
        /// 数据库操作访问
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 其他出库单数据实体
        /// </summary>
        protected OtherOutBillEntity OtherOutBillEntity { get; set; }

        /// <summary>
        /// 公共验证模块
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 默认方法
        /// </summary>
        public OtherOutBillDomainValidator(IDbContext dbContext, OtherOutBillEntity otherOutBillEntity)
        {
            IDbContext = dbContext;
            OtherOutBillEntity = otherOutBillEntity;
            // The helper is built on the same context given to this validator, so every delegated
            // check reads through the connection the caller supplied.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 添加前，输入输出数据合理性验证
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Index checks run first, then rows, then the end and save-time index steps;
            // IsCruxDataModify reaches the index and row steps, while the end step always receives
            // true for both flags.
            CheckBillIndex(IsCruxDataModify);

            CheckBillDetails(IsCruxDataModify, false);

            CheckBillEnd(true, true);

            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 添加前，主表合理性验证
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //强制检验关账期间是否可以提交事务
            ValidatorUtil.CheckValidateAccount();

            //检查单据编号
            if (!UserConfigSetting.BillCodeAllowRepeat
                && !(OtherOutBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // The whole code check is skipped when repeats are allowed, or when the bill is a
                // draft and BillCodeCreateTime is "2". Otherwise a non-draft bill, or a draft with
                // AlertBillCodeRepeat set, goes to the plain or confirm check below, and a draft
                // without that alert goes to the auto check.
                if ((UserConfigSetting.AlertBillCodeRepeat && OtherOutBillEntity.Draft)
                    || !OtherOutBillEntity.Draft)
                {
                    // IfBillCode picks between the plain duplicate check and the confirm variant;
                    // both take the bill type, code and bill id.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(OtherOutBillEntity.BillType,
                            OtherOutBillEntity.BillCode, OtherOutBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(OtherOutBillEntity.BillType,
                            OtherOutBillEntity.BillCode, OtherOutBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat
                        && OtherOutBillEntity.Draft)
                {
                    // Reached only for drafts when AlertBillCodeRepeat is off, e.g. Draft true,
                    // AlertBillCodeRepeat false, BillCodeAllowRepeat false and BillCodeCreateTime
                    // "1".
                    ValidatorUtil.CheckBillCodeWithAuto(OtherOutBillEntity.BillType,
                        OtherOutBillEntity.BillCode, OtherOutBillEntity.BillNumberId);
                }
            }

            //检查核算项目类型和核算项目是否匹配
            ValidatorUtil.CheckAcItems(OtherOutBillEntity.ARAPACID, OtherOutBillEntity.SID);

            //若设置成分支机构独立启用 已启用 则不能保存该月之前的单据 最先弹出提示
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(OtherOutBillEntity.SID, false,
                OtherOutBillEntity.BillDate, OtherOutBillEntity.Draft,
                OtherOutBillEntity.BillType);
        }

        /// <summary>
        /// 添加前，明细表合理性验证，明细表数量相对大些，若该部分需要上线时间验证，可以放到数据库端验证。
        /// </summary>
        /// <param name="IsCruxDataModify">是否关键数据修改</param>
        /// <param name="IsPreSaveCheck">是否预结账检查调用（预结账检查调用可不用检查出库数据）</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The costing-method check runs only when the bill is a full modification; ordinary
            // saves skip it.
            if (OtherOutBillEntity.IsAllModify)
            {
                //计价方式判断
                CheckNonWAPType();
            }

            CheckBuyOrSaleMinDiscount();

            //检查通用信息
            CheckCommonDetails();

            //检查序列号信息 
            CheckSeriaDetails();

            //检查价格
            CheckPrice();

            //库存数量
            CheckStockQty();

            //出库顺序
            CheckOrder();

            // Imported bills are never checked for virtual stock here; for others it runs unless a
            // full modification leaves core data unchanged, e.g. IsAllModify true with
            // IsCoreDataModify false skips it.
            if (!OtherOutBillEntity.IsImport)
            {
                //虚拟库存
                if (!OtherOutBillEntity.IsAllModify
                    || (OtherOutBillEntity.IsAllModify
                        && OtherOutBillEntity.IsCoreDataModify))
                {
                    CheckVirtualStock();
                }
            }
        }

        /// <summary>
        /// 添加前，主表、明细表合理性验证
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //信用额度验证
            CheckArLimit();
        }

        /// <summary>
        /// 保存前在索引表的验证方法
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // The save-time index check receives the bill date, type and branch, with fixed false
            // and -999 arguments.
            ValidatorUtil.BeforeSaveIndexValidate(OtherOutBillEntity.BillDate,
                OtherOutBillEntity.BillType, OtherOutBillEntity.SID, false, -999);
        }

        /// <summary>
        /// 验证过程名
        /// </summary>
        public void PassProcessValidation()
        {
            // With BillCodeCreateTime "2" and repeats not allowed, the confirm check runs here for
            // drafts and non-drafts alike, covering the draft case that CheckBillIndex leaves out.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(OtherOutBillEntity.BillType,
                    OtherOutBillEntity.BillCode, OtherOutBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 虚拟库存验证
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            //如果需要做虚拟库存验证，则验证虚拟库存
            if (UserConfigSetting.isVirtualStock
                && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((Int32)OtherOutBillEntity.BillType).ToString())
                && UserConfigSetting.DraftPosting.Split(',').Contains(
                 (Convert.ToInt32(!Convert.ToBoolean(OtherOutBillEntity.Draft))).ToString())
                && OtherOutBillEntity.Details != null
                && OtherOutBillEntity.Details.Count > 0
                && !OtherOutBillEntity.SkipVirtualStock)
            {
                // Runs only when virtual stock is on, the bill type's integer appears in the comma
                // list VirtualStockBillType, the draft state matches DraftPosting, there is at
                // least one row, and SkipVirtualStock is false. DraftPosting is matched on the
                // inverted draft flag: Draft false gives !false = true, converted to 1, so "1"
                // must be in the list, while a draft needs "0".
                var virtualStockParam = new List<VirtualStockEntity>();
                foreach (var detail in OtherOutBillEntity.Details)
                {
                    // Each detail row adds one entry built from its KID, product, batch dates,
                    // item, goods number, cargo, quantity, both units and cost price.
                    ValidatorUtil.AppendVirtualToTable(virtualStockParam, detail.KID, detail.PID, detail.ProduceDate,
                        detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID,
                        detail.MUID, detail.GoodsCostPrice);
                }
                // The filter and table match CheckVirtualStock; only this final call differs,
                // going to the helper's after-save check.
                ValidatorUtil.CheckVirtualStockAfterSave(OtherOutBillEntity.BillNumberId, (Int32)OtherOutBillEntity.BillType, virtualStockParam);
            }
        }

        #region 私有方法

        private void CheckOutOfPayMoney()
        {
        }

        private void CheckBuyOrSaleMinDiscount()
        {
        }

        /// <summary>
        /// 关键数据修改检查
        /// </summary>
        private void CheckNonWAPType()
        {
            //设置全面修改的情况下，计价方式如果不是移动加权/全月平均,则弹出提示。
            foreach (var item in OtherOutBillEntity.Details)
            {
                // Only costing methods 0 and 2 pass, as the message states; the first row with any
                // other code stops the full modification.
                if (item.CostingMethod != 0 &&
                    item.CostingMethod != 2)
                {
                    // Messages add 1 to __RowIndex, so a row whose index is 0 is reported as row
                    // 1.
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！", item.__RowIndex + 1));
                }
            }
        }

        /// <summary>
        /// 检查通用信息
        /// </summary>
        private void CheckCommonDetails()
        {
            // Each row's quantity must be positive: ThrowError gets the condition Qty <= 0, so a
            // Qty of 0 or -3 produces this message.
            foreach (var item in OtherOutBillEntity.Details)
            {
                //数据库端没有算，此处进行数量为0、负数检查
                BillHandleResultException.ThrowError(item.Qty <= 0,
                    string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！",
                    item.__RowIndex + 1));

                //基本单位和大单位相等时，数量&独立大单位数量
                if ((!UserConfigSetting.DoubleUnit || item.MUnitRate == 1) && item.MQty != item.Qty)
                {
                    // Reached when double units are off or the row's rate is 1 while the two
                    // quantities differ, e.g. rate 1, Qty 5, MQty 4; with double units on and rate
                    // 12, Qty 24 with MQty 2 is not checked here.
                    BillHandleResultException
                        .ThrowError(string.Format("表体第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！",
                        item.__RowIndex + 1, item.FullName));
                }
            }
        }

        private void CheckPrice()
        {
        }

        private void CheckStockQty()
        {
        }

        private void CheckOrder()
        {
        }

        /// <summary>
        /// 序列号商品
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool IsPrincipal = false;
            // Each row goes to the shared serial-number check with the bill's draft flag and type;
            // the row index is passed as is, without the +1 used in this class's own messages.
            foreach (var item in OtherOutBillEntity.Details)
            {
                // IsPrincipal is recomputed for every row: true only when the row's MUID equals
                // its UID, e.g. 3 and 3, and false for 3 and 5.
                IsPrincipal = item.MUID == item.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(false, OtherOutBillEntity.Draft, OtherOutBillEntity.BillType,
                    item.PID, item.FullName, item.Serial, item.__RowIndex,
                    IsPrincipal, item.Qty, false, false, false, false);
            }
        }

        private void CheckArLimit()
        {
        }

        /// <summary>
        ///     虚拟库存验证
        /// </summary>
        public void CheckVirtualStock()
        {
            //如果需要做虚拟库存验证，则验证虚拟库存
            if (UserConfigSetting.isVirtualStock
                && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((Int32)OtherOutBillEntity.BillType).ToString())
                && UserConfigSetting.DraftPosting.Split(',').Contains(
                 (Convert.ToInt32(!Convert.ToBoolean(OtherOutBillEntity.Draft))).ToString())
                && OtherOutBillEntity.Details != null
                && OtherOutBillEntity.Details.Count > 0
                && !OtherOutBillEntity.SkipVirtualStock)
            {
                var virtualStockParam = new List<VirtualStockEntity>();
                foreach (var detail in OtherOutBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStockParam, detail.KID, detail.PID, detail.ProduceDate,
                        detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID,
                        detail.MUID, detail.GoodsCostPrice);
                }
                // The table is built as in ValidateVirtualStockAfterSave, but it goes to the
                // helper's pre-save check, which is the one CheckBillDetails reaches.
                ValidatorUtil.CheckVirtualStock(OtherOutBillEntity.BillNumberId, (Int32)OtherOutBillEntity.BillType, virtualStockParam);
            }
        }

        private void ValidateCostPrice()
        {
            if (!OtherOutBillEntity.SkipCostPrice)
            {
                if (UserConfigSetting.Costing == 4)
                {
                    var validateParam = new List<CostPriceEntity>();
                    foreach (var detail in OtherOutBillEntity.Details)
                    {
                        if (!detail.IsInputCostPrice
                            && (detail.CostingMethod == 0 || detail.CostingMethod == 2)
                            && UserConfigSetting.PromotCost != 0)
                        {
                            ValidatorUtil.AppendCostPriceToTable(validateParam, detail.KID, detail.PID, detail.ProduceDate,
                                detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, 1);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(validateParam, OtherOutBillEntity.BillNumberId, OtherOutBillEntity.BillType
                        , OtherOutBillEntity.SID, OtherOutBillEntity.BillDate);
                }
                else
                {
                    if ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2)
                        && UserConfigSetting.PromotCost != 0 && OtherOutBillEntity.Details != null && OtherOutBillEntity.Details.Count > 0)
                    {
                        var validateParam = new List<CostPriceEntity>();
                        foreach (var detail in OtherOutBillEntity.Details)
                        {
                            if (!detail.IsInputCostPrice)
                            {
                                ValidatorUtil.AppendCostPriceToTable(validateParam, detail.KID, detail.PID, detail.ProduceDate,
                                    detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, 1);
                            }
                        }
                        ValidatorUtil.ValidateCostPrice(validateParam, OtherOutBillEntity.BillNumberId, OtherOutBillEntity.BillType
                                        , OtherOutBillEntity.SID, OtherOutBillEntity.BillDate);
                    }
                }
            }           
        }
        #endregion

    }
}
